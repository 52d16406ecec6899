/*
 * Protobuf-serialized root of one capture: its creation time plus bags of file and registry
 * records. The bags are concurrent because many scheduler tasks add to them at once, so the order
 * of their items carries no meaning.
 */
using System;
using System.Collections.Concurrent;
using ProtoBuf;

namespace BriroVex.Snapshots
{
    [ProtoContract]
    public class Snapshot
    {
        [ProtoMember(1)]
        public DateTime CreatedOn
        {
            get;
            set;
        }

        [ProtoMember(2)]
        public ConcurrentBag<FileSnapshot> FileSnapshots
        {
            get;
            set;
        } = new ConcurrentBag<FileSnapshot>();

        [ProtoMember(3)]
        public ConcurrentBag<RegistrySnapshot> RegistrySnapshots
        {
            get;
            set;
        } = new ConcurrentBag<RegistrySnapshot>();
    }
}

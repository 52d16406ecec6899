/*
 * Protobuf-serialized record of one registry key: its full path, starting with the hive name, and
 * its captured values keyed by value name. Values starts as a concurrent dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ProtoBuf;

namespace BriroVex.Snapshots
{
    [ProtoContract]
    public class RegistrySnapshot
    {
        [ProtoMember(1)]
        public String Key
        {
            get;
            set;
        }

        [ProtoMember(2)]
        public IDictionary<String, RegistryValue> Values
        {
            get;
            set;
        } = new ConcurrentDictionary<String, RegistryValue>();
    }
}

/*
 * Protobuf-serialized record of one captured file-system entry: whether it is a directory, its
 * full path and its last write time.
 */
using System;
using ProtoBuf;

namespace BriroVex.Snapshots
{
    [ProtoContract]
    public class FileSnapshot
    {
        [ProtoMember(1)]
        public bool IsDirectory
        {
            get;
            set;
        }

        [ProtoMember(2)]
        public String FilePath
        {
            get;
            set;
        }

        [ProtoMember(3)]
        public DateTime LastWriteTime
        {
            get;
            set;
        }
    }
}

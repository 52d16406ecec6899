/*
 * Protobuf record of the license key and email saved to the license file.
 */
using ProtoBuf;

namespace SelraTix.Licensing
{
    [ProtoContract]
    public class LicenseFile
    {
        [ProtoMember(1)]
        public string Email { get; set; }

        [ProtoMember(2)]
        public string LicenseKey { get; set; }
    }
}

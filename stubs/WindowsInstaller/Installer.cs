// Stand-in for Windows Installer's API (msi.dll, under the names DTF gives it): Installer.GetShortcutTarget, as
// MsiGetShortcutTarget does it. It reads the Darwin descriptor of an advertised shortcut from its .lnk file
// (MS-SHLLINK, ExtraData block 0xA0000006) and splits it into product code, feature and component code.
using System;
using System.IO;
using System.Text;

namespace Microsoft.Deployment.WindowsInstaller
{
    public static class Installer
    {
        // The 85 characters of a compressed GUID, by value; 20 of them make a GUID's four 32-bit words, low digit first.
        private const string Base85 = "!$%&'()*+,-.0123456789=?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[]^_`abcdefghijklmnopqrstuvwxyz{}~";
        private const int HeaderSize = 0x4C, DarwinSignature = unchecked((int)0xA0000006), MaxFeatureChars = 38;

        /// <summary>The product, feature and component an advertised shortcut starts; error 1627 for any other file.</summary>
        public static ShortcutTarget GetShortcutTarget(string shortcut)
        {
            try
            {
                string descriptor = DarwinDescriptor(File.ReadAllBytes(shortcut));
                int end = descriptor.IndexOfAny(new[] { '>', '<' }, 20);
                if (end - 20 > MaxFeatureChars)
                {
                    throw new FormatException("feature name too long");
                }
                return new ShortcutTarget(DecodeGuid(descriptor, 0), descriptor.Substring(20, end - 20),
                    descriptor[end] == '>' ? DecodeGuid(descriptor, end + 1) : null);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is FormatException || e is ArgumentException
                || e is IndexOutOfRangeException)
            {
                throw InstallerException.ExceptionFromReturnCode(1627, "Not an advertised shortcut: " + shortcut + " (" + e.Message + ")");
            }
        }

        // Skips the header, LinkTargetIDList, LinkInfo and StringData to the extra data blocks.
        private static string DarwinDescriptor(byte[] data)
        {
            if (data.Length < HeaderSize || BitConverter.ToInt32(data, 0) != HeaderSize)
            {
                throw new FormatException("no shell link header");
            }
            int flags = BitConverter.ToInt32(data, 0x14), pos = HeaderSize;
            if ((flags & 0x1) != 0)
            {
                pos += 2 + BitConverter.ToUInt16(data, pos);
            }
            if ((flags & 0x2) != 0)
            {
                pos += BitConverter.ToInt32(data, pos);
            }
            for (int bit = 0x4; bit <= 0x40; bit <<= 1)
            {
                if ((flags & bit) != 0)
                {
                    pos += 2 + BitConverter.ToUInt16(data, pos) * ((flags & 0x80) != 0 ? 2 : 1);
                }
            }
            for (int size; pos + 8 <= data.Length && (size = BitConverter.ToInt32(data, pos)) >= 8; pos += size)
            {
                if (BitConverter.ToInt32(data, pos + 4) == DarwinSignature && pos + 8 + 260 <= data.Length)
                {
                    // DarwinDataAnsi (260 bytes), then DarwinDataUnicode (520 bytes), which wins when it is there.
                    string unicode = pos + 8 + 780 <= data.Length ? Encoding.Unicode.GetString(data, pos + 268, 520).Split('\0')[0] : string.Empty;
                    return unicode.Length > 0 ? unicode : Encoding.GetEncoding(28591).GetString(data, pos + 8, 260).Split('\0')[0];
                }
            }
            throw new FormatException("no Darwin data block");
        }

        private static string DecodeGuid(string text, int start)
        {
            byte[] bytes = new byte[16];
            for (int word = 0; word < 4; word++)
            {
                uint value = 0, scale = 1;
                for (int i = 0; i < 5; i++, scale *= 85)
                {
                    int digit = Base85.IndexOf(text[start + word * 5 + i]);
                    if (digit < 0)
                    {
                        throw new FormatException("not a compressed GUID");
                    }
                    value += (uint)digit * scale;
                }
                BitConverter.GetBytes(value).CopyTo(bytes, word * 4);
            }
            return new Guid(bytes).ToString("B").ToUpperInvariant();
        }
    }

    /// <summary>What an advertised shortcut starts: product code, feature and component code (null when not given).</summary>
    public struct ShortcutTarget
    {
        internal ShortcutTarget(string productCode, string feature, string componentCode)
        {
            ProductCode = productCode;
            Feature = feature;
            ComponentCode = componentCode;
        }

        public string ProductCode { get; }

        public string Feature { get; }

        public string ComponentCode { get; }
    }
}

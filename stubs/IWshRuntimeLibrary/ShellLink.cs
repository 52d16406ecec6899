// Stand-in for Windows Script Host's shortcut object (wshom.ocx, COM): reads and writes a .lnk file in the
// Shell Link Binary File Format (MS-SHLLINK). The target is read from and written to the LinkInfo's local base
// path; the working directory and arguments are StringData. Parts it does not change are written back as read.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    internal sealed class ShellLink : IWshShortcut
    {
        private const int HeaderSize = 0x4C, FlagsOffset = 0x14;
        private const int HasLinkTargetIdList = 0x1, HasLinkInfo = 0x2, HasName = 0x4, IsUnicode = 0x80;
        // ForceNoLinkInfo, HasExpString, HasDarwinID, HasExpIcon, RunWithShimLayer, EnableTargetMetadata:
        // they tell of the target or of extra data blocks, so they go when the target changes.
        private const int TargetFlags = 0x100 | 0x200 | 0x1000 | 0x4000 | 0x20000 | 0x80000;
        private const int VolumeIdAndLocalBasePath = 0x1, DriveFixed = 3;
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");
        private static readonly Encoding Ansi = Encoding.GetEncoding(28591);

        private readonly string path;
        private readonly byte[] header = new byte[HeaderSize];
        private byte[] idList;
        private byte[] linkInfo;
        // StringData in file order: name, relative path, working directory, arguments, icon location.
        private readonly string[] strings = new string[5];
        private byte[] extraData = new byte[4];
        private string targetPath = string.Empty;

        public ShellLink(string path)
        {
            this.path = path;
            if (File.Exists(path))
            {
                Read(File.ReadAllBytes(path));
            }
            else
            {
                header[0] = HeaderSize;
                LinkClsid.ToByteArray().CopyTo(header, 4);
                header[0x3C] = 1; // ShowCommand SW_SHOWNORMAL
            }
        }

        public string TargetPath
        {
            get { return targetPath; }
            set
            {
                targetPath = value ?? string.Empty;
                idList = null;
                linkInfo = null;
                extraData = new byte[4];
                BitConverter.GetBytes(BitConverter.ToInt32(header, FlagsOffset) & ~TargetFlags).CopyTo(header, FlagsOffset);
            }
        }

        public string Arguments
        {
            get { return strings[3] ?? string.Empty; }
            set { strings[3] = value; }
        }

        public string WorkingDirectory
        {
            get { return strings[2] ?? string.Empty; }
            set { strings[2] = value; }
        }

        public void Save()
        {
            if (linkInfo == null && targetPath.Length > 0)
            {
                linkInfo = NewLinkInfo(targetPath);
            }

            int flags = (BitConverter.ToInt32(header, FlagsOffset) & ~0xFF) | IsUnicode;
            if (idList != null) flags |= HasLinkTargetIdList;
            if (linkInfo != null) flags |= HasLinkInfo;
            for (int i = 0; i < strings.Length; i++)
            {
                if (!string.IsNullOrEmpty(strings[i])) flags |= HasName << i;
            }

            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(header, 0, FlagsOffset);
                writer.Write(flags);
                writer.Write(header, FlagsOffset + 4, HeaderSize - FlagsOffset - 4);
                if (idList != null) writer.Write(idList);
                if (linkInfo != null) writer.Write(linkInfo);
                foreach (var text in strings)
                {
                    if (string.IsNullOrEmpty(text)) continue;
                    writer.Write((ushort)text.Length);
                    writer.Write(Encoding.Unicode.GetBytes(text));
                }
                writer.Write(extraData);
                File.WriteAllBytes(path, stream.ToArray());
            }
        }

        private void Read(byte[] data)
        {
            if (data.Length < HeaderSize || BitConverter.ToInt32(data, 0) != HeaderSize || new Guid(Slice(data, 4, 16)) != LinkClsid)
            {
                throw new InvalidDataException("\"" + path + "\" is not a shortcut.");
            }
            Array.Copy(data, header, HeaderSize);
            int flags = BitConverter.ToInt32(data, FlagsOffset);
            int pos = HeaderSize;
            if ((flags & HasLinkTargetIdList) != 0)
            {
                idList = Slice(data, pos, 2 + BitConverter.ToUInt16(data, pos));
                pos += idList.Length;
            }
            if ((flags & HasLinkInfo) != 0)
            {
                linkInfo = Slice(data, pos, BitConverter.ToInt32(data, pos));
                pos += linkInfo.Length;
                targetPath = LocalPath(linkInfo);
            }
            var encoding = (flags & IsUnicode) != 0 ? Encoding.Unicode : Ansi;
            for (int i = 0; i < strings.Length; i++)
            {
                if ((flags & (HasName << i)) == 0) continue;
                int length = BitConverter.ToUInt16(data, pos) * encoding.GetByteCount("a");
                strings[i] = encoding.GetString(data, pos + 2, length);
                pos += 2 + length;
            }
            extraData = Slice(data, pos, data.Length - pos);
        }

        // LocalBasePath followed by CommonPathSuffix, in Unicode when the LinkInfo header holds their Unicode offsets.
        private static string LocalPath(byte[] info)
        {
            if ((BitConverter.ToInt32(info, 8) & VolumeIdAndLocalBasePath) == 0)
            {
                return string.Empty;
            }
            if (BitConverter.ToInt32(info, 4) >= 0x24)
            {
                return ReadString(info, BitConverter.ToInt32(info, 0x1C), Encoding.Unicode) + ReadString(info, BitConverter.ToInt32(info, 0x20), Encoding.Unicode);
            }
            return ReadString(info, BitConverter.ToInt32(info, 0x10), Ansi) + ReadString(info, BitConverter.ToInt32(info, 0x18), Ansi);
        }

        private static string ReadString(byte[] data, int offset, Encoding encoding)
        {
            int width = encoding.GetByteCount("a"), end = offset;
            while (offset > 0 && end + width <= data.Length && (data[end] != 0 || data[end + width - 1] != 0)) end += width;
            return encoding.GetString(data, offset, end - offset);
        }

        // A LinkInfo for a target on a fixed drive: header with Unicode offsets, VolumeID with an empty label,
        // LocalBasePath and an empty CommonPathSuffix, first in ANSI, then in Unicode.
        private static byte[] NewLinkInfo(string target)
        {
            var ansi = Ansi.GetBytes(target + "\0");
            var unicode = Encoding.Unicode.GetBytes(target + "\0");
            var volumeId = new byte[0x11];
            volumeId[0] = 0x11;
            volumeId[4] = DriveFixed;
            volumeId[12] = 0x10;
            int volumeAt = 0x24, ansiAt = volumeAt + volumeId.Length, suffixAt = ansiAt + ansi.Length;
            int unicodeAt = suffixAt + 1, unicodeSuffixAt = unicodeAt + unicode.Length, size = unicodeSuffixAt + 2;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                foreach (int value in new[] { size, 0x24, VolumeIdAndLocalBasePath, volumeAt, ansiAt, 0, suffixAt, unicodeAt, unicodeSuffixAt })
                {
                    writer.Write(value);
                }
                writer.Write(volumeId);
                writer.Write(ansi);
                writer.Write((byte)0);
                writer.Write(unicode);
                writer.Write((short)0);
                return stream.ToArray();
            }
        }

        private static byte[] Slice(byte[] data, int offset, int length)
        {
            var result = new byte[length];
            Array.Copy(data, offset, result, 0, length);
            return result;
        }
    }
}

/*
 * Reads the icons of icon (.ico) and PNG files, known by their first bytes, and of programs and libraries (.exe, .dll and the .mun
 * files that hold the system libraries' resources): the icon groups (RT_GROUP_ICON) of a PE file's
 * resources are put back together as .ico files with their images (RT_ICON), in the order of the
 * resource directory, which is the order of Windows' icon indexes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace SelraTix.Commons
{
    public static partial class IconExtractor
    {
        private const int ResourceTypeIcon = 3;
        private const int ResourceTypeGroupIcon = 14;

        /// <summary>
        /// The icon at the index as an .ico stream: the index-th icon group of a program or
        /// library (a negative index is the group's resource ID, as in "file,-101"), or the icon
        /// or PNG file itself for index 0. Null when there is no such icon.
        /// </summary>
        public static Stream ExtractIconAsStream(string path, int index)
        {
            var bytes = File.ReadAllBytes(path);
            if (IsIconOrPng(bytes))
            {
                if (index != 0)
                {
                    return null;
                }
                return new MemoryStream(IsPng(bytes) ? PngToIco(bytes) : bytes);
            }

            var resources = new PeResources(bytes);
            var groups = resources.Entries(ResourceTypeGroupIcon);
            var group = index < 0 ? groups.FirstOrDefault(g => g.Id == -index) : groups.Skip(index).FirstOrDefault();
            if (group == null)
            {
                return null;
            }

            var icons = resources.Entries(ResourceTypeIcon).ToDictionary(e => e.Id);
            return new MemoryStream(GroupToIco(group.Data, id => icons.TryGetValue(id, out var icon) ? icon.Data : null));
        }

        /// <summary>
        /// All icons of the file.
        /// </summary>
        public static IEnumerable<Icon> ExtractIcons(string path)
        {
            var bytes = File.ReadAllBytes(path);
            var count = IsIconOrPng(bytes) ? 1 : new PeResources(bytes).Entries(ResourceTypeGroupIcon).Count;
            var icons = new List<Icon>();
            for (var i = 0; i < count; i++)
            {
                using (var stream = ExtractIconAsStream(path, i))
                {
                    icons.Add(new Icon(stream));
                }
            }
            return icons;
        }

        /// <summary>
        /// Where the icons of a file are: a system library keeps its resources in
        /// %SystemRoot%\SystemResources\{name}.mun when that file exists; any other file holds its own.
        /// </summary>
        public static string GetMunIcons(string path)
        {
            var mun = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "SystemResources", Path.GetFileName(path) + ".mun");
            return File.Exists(mun) ? mun : path;
        }

        // An icon and a PNG are known by their first bytes, whatever the file is called.
        private static bool IsIconOrPng(byte[] bytes) => IsPng(bytes) || bytes.Take(4).SequenceEqual(new byte[] { 0, 0, 1, 0 });

        private static bool IsPng(byte[] bytes) => bytes.Take(PngSignature.Length).SequenceEqual(PngSignature);

        private static byte[] GroupToIco(byte[] group, Func<int, byte[]> image)
        {
            // GRPICONDIR: reserved, type, count, then 14-byte entries ending with the RT_ICON ID;
            // an .ico entry is 16 bytes, ending with the image's offset in the file.
            int count = BitConverter.ToUInt16(group, 4);
            var images = Enumerable.Range(0, count).Select(i => image(BitConverter.ToUInt16(group, 6 + i * 14 + 12)) ?? new byte[0]).ToList();
            using (var ico = new MemoryStream())
            using (var writer = new BinaryWriter(ico))
            {
                writer.Write(group, 0, 6);
                var offset = 6 + count * 16;
                for (var i = 0; i < count; i++)
                {
                    writer.Write(group, 6 + i * 14, 8);
                    writer.Write(images[i].Length);
                    writer.Write(offset);
                    offset += images[i].Length;
                }
                images.ForEach(writer.Write);
                return ico.ToArray();
            }
        }

        private static byte[] PngToIco(byte[] png)
        {
            // The PNG's width and height are big-endian in its IHDR chunk; 0 stands for 256.
            int width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            int height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            using (var ico = new MemoryStream())
            using (var writer = new BinaryWriter(ico))
            {
                writer.Write((short)0);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write((byte)(width >= 256 ? 0 : width));
                writer.Write((byte)(height >= 256 ? 0 : height));
                writer.Write((short)0);
                writer.Write((short)1);
                writer.Write((short)32);
                writer.Write(png.Length);
                writer.Write(22);
                writer.Write(png);
                return ico.ToArray();
            }
        }

        private class ResourceEntry
        {
            public int Id { get; set; }
            public byte[] Data { get; set; }
        }

        /// <summary>
        /// The resource section of a PE file (.exe, .dll, .mun).
        /// </summary>
        private class PeResources
        {
            private readonly byte[] _pe;
            private readonly int _root;
            private readonly List<(uint Address, uint Size, uint Raw)> _sections = new List<(uint, uint, uint)>();

            public PeResources(byte[] pe)
            {
                _pe = pe;
                var header = BitConverter.ToInt32(pe, 0x3C);
                if (header <= 0 || header + 24 > pe.Length || BitConverter.ToUInt32(pe, header) != 0x4550)
                {
                    throw new InvalidDataException("Not a program or library file.");
                }

                int sectionCount = BitConverter.ToUInt16(pe, header + 6);
                var optional = header + 24;
                var directories = optional + (BitConverter.ToUInt16(pe, optional) == 0x20B ? 112 : 96);
                var sectionTable = optional + BitConverter.ToUInt16(pe, header + 20);
                for (var i = 0; i < sectionCount; i++)
                {
                    var section = sectionTable + i * 40;
                    _sections.Add((BitConverter.ToUInt32(pe, section + 12), Math.Max(BitConverter.ToUInt32(pe, section + 8), BitConverter.ToUInt32(pe, section + 16)), BitConverter.ToUInt32(pe, section + 20)));
                }

                var resourceRva = BitConverter.ToUInt32(pe, directories + 2 * 8);
                _root = resourceRva == 0 ? -1 : Offset(resourceRva);
            }

            /// <summary>
            /// The resources of the type, named ones first, then by ID, each in its first language.
            /// </summary>
            public List<ResourceEntry> Entries(int type)
            {
                var entries = new List<ResourceEntry>();
                var typeDirectory = _root < 0 ? null : Children(_root).Where(c => c.Id == type).Select(c => (int?)c.Offset).FirstOrDefault();
                if (typeDirectory == null)
                {
                    return entries;
                }

                foreach (var resource in Children(typeDirectory.Value))
                {
                    var language = Children(resource.Offset).First();
                    var data = language.Offset;
                    var bytes = new byte[BitConverter.ToUInt32(_pe, data + 4)];
                    Array.Copy(_pe, Offset(BitConverter.ToUInt32(_pe, data)), bytes, 0, bytes.Length);
                    entries.Add(new ResourceEntry { Id = resource.Id, Data = bytes });
                }
                return entries;
            }

            private IEnumerable<(int Id, int Offset)> Children(int directory)
            {
                // Entries point to subdirectories or data entries by their offset in the section.
                var count = BitConverter.ToUInt16(_pe, directory + 12) + BitConverter.ToUInt16(_pe, directory + 14);
                for (var i = 0; i < count; i++)
                {
                    var entry = directory + 16 + i * 8;
                    var name = BitConverter.ToUInt32(_pe, entry);
                    var offset = BitConverter.ToUInt32(_pe, entry + 4) & 0x7FFFFFFF;
                    yield return ((name & 0x80000000) != 0 ? -1 : (int)name, _root + (int)offset);
                }
            }

            private int Offset(uint rva)
            {
                var section = _sections.First(s => rva >= s.Address && rva < s.Address + s.Size);
                return (int)(rva - section.Address + section.Raw);
            }
        }
    }
}

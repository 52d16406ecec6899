using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace SelraTix.Commons
{
    /// <summary>
    /// Icons as PNG images, for the apps' logos.
    /// </summary>
    public static class IconExtractor
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        /// <summary>
        /// The largest image of an icon (.ico data) as PNG: a PNG image stored in the icon as it
        /// is, a bitmap (1, 4, 8, 24 or 32 bits a pixel, with its transparency mask) converted.
        /// </summary>
        /// <returns>The PNG, or null when the data holds no such image.</returns>
        public static MemoryStream ExtractIconAsStream(Stream iconStream)
        {
            var icon = new MemoryStream();
            iconStream.CopyTo(icon);
            byte[] data = icon.ToArray();
            if (data.Length < 6 || BitConverter.ToUInt16(data, 0) != 0 || BitConverter.ToUInt16(data, 2) != 1)
            {
                return null;
            }

            // The directory entry of the largest image, the deepest colours first among equals.
            int best = Enumerable.Range(0, BitConverter.ToUInt16(data, 4))
                .Select(i => 6 + i * 16)
                .Where(entry => entry + 16 <= data.Length)
                .OrderByDescending(entry => (data[entry] == 0 ? 256 : data[entry]) * (data[entry + 1] == 0 ? 256 : data[entry + 1]))
                .ThenByDescending(entry => BitConverter.ToUInt16(data, entry + 6))
                .DefaultIfEmpty(-1)
                .First();
            if (best < 0)
            {
                return null;
            }

            int offset = BitConverter.ToInt32(data, best + 12);
            int length = BitConverter.ToInt32(data, best + 8);
            if (offset < 0 || length <= 0 || offset + length > data.Length)
            {
                return null;
            }

            if (data.Skip(offset).Take(PngSignature.Length).SequenceEqual(PngSignature))
            {
                return new MemoryStream(data, offset, length);
            }

            byte[] rgba = ReadBitmap(data, offset, out int width, out int height);
            return rgba == null ? null : EncodePng(rgba, width, height);
        }

        // A BITMAPINFOHEADER, its palette, the colour rows then the AND mask rows, both bottom-up.
        private static byte[] ReadBitmap(byte[] data, int offset, out int width, out int height)
        {
            width = BitConverter.ToInt32(data, offset + 4);
            height = BitConverter.ToInt32(data, offset + 8) / 2;
            int bits = BitConverter.ToUInt16(data, offset + 14);
            int colours = BitConverter.ToInt32(data, offset + 32);
            if (width <= 0 || height <= 0 || Array.IndexOf(new[] { 1, 4, 8, 24, 32 }, bits) < 0)
            {
                return null;
            }

            int palette = offset + BitConverter.ToInt32(data, offset);
            int pixels = palette + (bits <= 8 ? (colours == 0 ? 1 << bits : colours) * 4 : 0);
            int stride = (width * bits + 31) / 32 * 4;
            int mask = pixels + stride * height;
            int maskStride = (width + 31) / 32 * 4;
            if (mask + maskStride * height > data.Length)
            {
                return null;
            }

            var rgba = new byte[width * height * 4];
            bool hasAlpha = false;
            for (int y = 0; y < height; y++)
            {
                int row = pixels + (height - 1 - y) * stride;
                for (int x = 0; x < width; x++)
                {
                    int source;
                    if (bits <= 8)
                    {
                        int bit = x * bits;
                        int index = (data[row + bit / 8] >> (8 - bits - bit % 8)) & ((1 << bits) - 1);
                        source = palette + index * 4;
                    }
                    else
                    {
                        source = row + x * bits / 8;
                    }

                    int target = (y * width + x) * 4;
                    rgba[target] = data[source + 2];
                    rgba[target + 1] = data[source + 1];
                    rgba[target + 2] = data[source];
                    rgba[target + 3] = bits == 32 ? data[source + 3] : (byte)255;
                    hasAlpha |= bits == 32 && data[source + 3] != 0;
                }
            }

            // Without an alpha channel the AND mask tells the transparent pixels.
            if (!hasAlpha)
            {
                for (int y = 0; y < height; y++)
                {
                    int row = mask + (height - 1 - y) * maskStride;
                    for (int x = 0; x < width; x++)
                    {
                        bool transparent = (data[row + x / 8] & (0x80 >> (x % 8))) != 0;
                        rgba[(y * width + x) * 4 + 3] = transparent ? (byte)0 : (byte)255;
                    }
                }
            }

            return rgba;
        }

        private static MemoryStream EncodePng(byte[] rgba, int width, int height)
        {
            var png = new MemoryStream();
            png.Write(PngSignature, 0, PngSignature.Length);
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8; // bits a sample
            header[9] = 6; // RGBA
            WriteChunk(png, "IHDR", header);

            // zlib: header, deflated rows (each after filter byte 0), Adler-32 of the rows.
            var rows = new byte[height * (width * 4 + 1)];
            for (int y = 0; y < height; y++)
            {
                Buffer.BlockCopy(rgba, y * width * 4, rows, y * (width * 4 + 1) + 1, width * 4);
            }

            var zlib = new MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x9C);
            using (var deflate = new DeflateStream(zlib, CompressionMode.Compress, true))
            {
                deflate.Write(rows, 0, rows.Length);
            }

            uint a = 1, b = 0;
            foreach (byte value in rows)
            {
                a = (a + value) % 65521;
                b = (b + a) % 65521;
            }

            var adler = new byte[4];
            WriteBigEndian(adler, 0, (b << 16) | a);
            zlib.Write(adler, 0, 4);
            WriteChunk(png, "IDAT", zlib.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            png.Position = 0;
            return png;
        }

        private static void WriteChunk(Stream png, string type, byte[] content)
        {
            var chunk = new byte[content.Length + 12];
            WriteBigEndian(chunk, 0, (uint)content.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Buffer.BlockCopy(content, 0, chunk, 8, content.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length - 4; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }

            WriteBigEndian(chunk, chunk.Length - 4, ~crc);
            png.Write(chunk, 0, chunk.Length);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}

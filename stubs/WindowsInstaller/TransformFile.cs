// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi:
// the transform (.mst) file format, read and written through libgsf, because libmsi's apply-transform fails on
// every table and libmsi has no generate-transform call.
// An .mst is an OLE storage with the transform CLSID. Its streams, named in the installer's stream-name encoding:
// _StringPool/_StringData (its own string table), one stream per changed table (prefix U+4840), one stream per
// changed binary field ("Table.Key1.Key2", no prefix) and \005SummaryInformation. A table stream is a run of rows:
// a uint16 mask, then the columns present (string: string id of 2 or 3 bytes; short: value+0x8000; long:
// value^0x80000000; binary: 2 bytes, 0 when null; 0 is null for each). mask&1: insert, (mask>>8) columns present;
// mask 0: delete, keys only; otherwise update, keys and the columns whose bit (1 << index) is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Deployment.WindowsInstaller
{
    internal sealed class TransformFile
    {
        internal const char TablePrefix = '\u4840';
        internal const string SummaryStream = "\u0005SummaryInformation";
        internal static readonly byte[] TransformClsid = { 0x82, 0x10, 0x0c, 0x00, 0x00, 0x00, 0x00, 0x00, 0xc0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46 };

        // One row of a table stream: its mask and the values of the columns present (string, int, byte[] or null).
        internal sealed class Row
        {
            public int Mask;
            public object[] Values;
            public bool[] Present;
        }

        private readonly List<string> strings = new List<string> { null };
        private readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private readonly List<int> refs = new List<int> { 0 };
        private readonly Dictionary<string, List<KeyValuePair<char, long>>> tables = new Dictionary<string, List<KeyValuePair<char, long>>>();
        private readonly Dictionary<string, byte[]> binaries = new Dictionary<string, byte[]>();
        private int codepage;

        private TransformFile()
        {
        }

        /// <summary>The decoded stream names of the file, with their content.</summary>
        internal Dictionary<string, byte[]> Streams { get; private set; }

        internal bool IsEmpty => tables.Count == 0;

        internal static TransformFile New(int codepage)
        {
            return new TransformFile { codepage = codepage };
        }

        internal static TransformFile Read(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Transform not found: " + path, path);
            }
            byte[] clsid;
            TransformFile file = new TransformFile();
            file.Streams = ReadStorage(path, out clsid).ToDictionary(s => DecodeName(s.Key), s => s.Value);
            if (!clsid.SequenceEqual(TransformClsid))
            {
                throw new InstallerException(1624, "Not a transform: " + path);
            }
            byte[] pool, data;
            file.Streams.TryGetValue(TablePrefix + "_StringPool", out pool);
            file.Streams.TryGetValue(TablePrefix + "_StringData", out data);
            file.LoadStrings(pool ?? new byte[0], data ?? new byte[0]);
            return file;
        }

        /// <summary>The rows of a table stream; binary values come from the streams named by the table and keys.</summary>
        internal IEnumerable<Row> Rows(string table, IList<ColumnInfo> columns, IList<int> keys)
        {
            byte[] raw = Streams[TablePrefix + table];
            int refBytes = RefBytes;
            for (int n = 0; n + 2 <= raw.Length;)
            {
                Row row = new Row { Mask = raw[n] | raw[n + 1] << 8, Values = new object[columns.Count], Present = new bool[columns.Count] };
                n += 2;
                bool insert = (row.Mask & 1) != 0;
                List<int> binary = new List<int>();
                for (int i = 0; i < (insert ? Math.Min(row.Mask >> 8, columns.Count) : columns.Count); i++)
                {
                    if (!insert && !keys.Contains(i) && (row.Mask & (1 << i)) == 0)
                    {
                        continue;
                    }
                    row.Present[i] = true;
                    Type type = columns[i].Type;
                    int size = type == typeof(string) ? refBytes : type == typeof(int) ? 4 : 2;
                    long v = 0;
                    for (int b = 0; b < size; b++)
                    {
                        v |= (long)raw[n + b] << (8 * b);
                    }
                    n += size;
                    if (v == 0)
                    {
                        continue;
                    }
                    if (type == typeof(string))
                    {
                        row.Values[i] = strings[(int)v];
                    }
                    else if (type == typeof(Stream))
                    {
                        binary.Add(i);
                    }
                    else
                    {
                        row.Values[i] = type == typeof(int) ? (int)((uint)v ^ 0x80000000u) : (int)v - 0x8000;
                    }
                }
                foreach (int i in binary)
                {
                    byte[] content;
                    row.Values[i] = Streams.TryGetValue(BinaryName(table, keys.Select(k => row.Values[k])), out content) ? content : new byte[0];
                }
                yield return row;
            }
        }

        /// <summary>Adds a row to a table stream: the columns for which include is true, in order.</summary>
        internal void AddRow(string table, int mask, IList<ColumnInfo> columns, IList<int> keys, object[] values, Func<int, bool> include)
        {
            List<KeyValuePair<char, long>> items;
            if (!tables.TryGetValue(table, out items))
            {
                tables[table] = items = new List<KeyValuePair<char, long>>();
            }
            items.Add(new KeyValuePair<char, long>('2', mask));
            for (int i = 0; i < columns.Count; i++)
            {
                if (!include(i))
                {
                    continue;
                }
                object v = values[i];
                Type type = columns[i].Type;
                if (type == typeof(string))
                {
                    items.Add(new KeyValuePair<char, long>('s', AddString((string)v)));
                }
                else if (type == typeof(Stream))
                {
                    items.Add(new KeyValuePair<char, long>('2', v == null ? 0 : 1));
                    if (v != null)
                    {
                        binaries[BinaryName(table, keys.Select(k => values[k]))] = (byte[])v;
                    }
                }
                else if (type == typeof(int))
                {
                    items.Add(new KeyValuePair<char, long>('4', v == null ? 0 : (uint)Convert.ToInt32(v) ^ 0x80000000u));
                }
                else
                {
                    items.Add(new KeyValuePair<char, long>('2', v == null ? 0 : Convert.ToInt32(v) + 0x8000));
                }
            }
        }

        internal void Save(string path)
        {
            int refBytes = strings.Count > 0xffff ? 3 : 2;
            Encoding enc = GetEncoding(codepage);
            MemoryStream pool = new MemoryStream(), data = new MemoryStream();
            BinaryWriter pw = new BinaryWriter(pool);
            pw.Write((ushort)(codepage & 0xffff));
            pw.Write((ushort)(((codepage >> 16) & 0x7fff) | (refBytes == 3 ? 0x8000 : 0)));
            for (int id = 1; id < strings.Count; id++)
            {
                byte[] b = enc.GetBytes(strings[id]);
                if (b.Length > 0xffff)
                {
                    pw.Write((ushort)0);
                    pw.Write((ushort)refs[id]);
                    pw.Write((ushort)(b.Length & 0xffff));
                    pw.Write((ushort)(b.Length >> 16));
                }
                else
                {
                    pw.Write((ushort)b.Length);
                    pw.Write((ushort)refs[id]);
                }
                data.Write(b, 0, b.Length);
            }
            pw.Flush();
            List<KeyValuePair<string, byte[]>> streams = new List<KeyValuePair<string, byte[]>>
            {
                new KeyValuePair<string, byte[]>(EncodeName(TablePrefix + "_StringPool"), pool.ToArray()),
                new KeyValuePair<string, byte[]>(EncodeName(TablePrefix + "_StringData"), data.ToArray()),
            };
            foreach (KeyValuePair<string, List<KeyValuePair<char, long>>> table in tables)
            {
                MemoryStream ms = new MemoryStream();
                foreach (KeyValuePair<char, long> item in table.Value)
                {
                    int size = item.Key == 's' ? refBytes : item.Key == '4' ? 4 : 2;
                    for (int b = 0; b < size; b++)
                    {
                        ms.WriteByte((byte)(item.Value >> (8 * b)));
                    }
                }
                streams.Add(new KeyValuePair<string, byte[]>(EncodeName(TablePrefix + table.Key), ms.ToArray()));
            }
            streams.AddRange(binaries.Select(b => new KeyValuePair<string, byte[]>(EncodeName(b.Key), b.Value)));
            WriteStorage(path, TransformClsid, streams);
        }

        /// <summary>The streams of an OLE storage, under their stored (encoded) names.</summary>
        internal static List<KeyValuePair<string, byte[]>> ReadStorage(string path, out byte[] clsid)
        {
            IntPtr input = NativeMethods.gsf_input_stdio_new(NativeMethods.Utf8(path), out IntPtr error);
            NativeMethods.Check(error, "Read " + path);
            IntPtr ole = NativeMethods.gsf_infile_msole_new(input, out error);
            NativeMethods.g_object_unref(input);
            if (error != IntPtr.Zero)
            {
                NativeMethods.g_error_free(error);
                throw new InstallerException(1624, "Not a transform (no OLE storage): " + path);
            }
            try
            {
                clsid = new byte[16];
                NativeMethods.gsf_infile_msole_get_class_id(ole, clsid);
                List<KeyValuePair<string, byte[]>> streams = new List<KeyValuePair<string, byte[]>>();
                for (int i = 0, n = NativeMethods.gsf_infile_num_children(ole); i < n; i++)
                {
                    string name = NativeMethods.FromUtf8(NativeMethods.gsf_infile_name_by_index(ole, i));
                    IntPtr child = NativeMethods.gsf_infile_child_by_index(ole, i);
                    byte[] buf = new byte[NativeMethods.gsf_input_size(child)];
                    bool read = buf.Length == 0 || NativeMethods.gsf_input_read(child, (UIntPtr)buf.Length, buf) != IntPtr.Zero;
                    NativeMethods.g_object_unref(child);
                    if (!read)
                    {
                        throw new IOException("Cannot read stream " + name + " of " + path);
                    }
                    streams.Add(new KeyValuePair<string, byte[]>(name, buf));
                }
                return streams;
            }
            finally
            {
                NativeMethods.g_object_unref(ole);
            }
        }

        internal static void WriteStorage(string path, byte[] clsid, IEnumerable<KeyValuePair<string, byte[]>> streams)
        {
            IntPtr sink = NativeMethods.gsf_output_stdio_new(NativeMethods.Utf8(path), out IntPtr error);
            NativeMethods.Check(error, "Write " + path);
            IntPtr ole = NativeMethods.gsf_outfile_msole_new(sink);
            NativeMethods.g_object_unref(sink);
            try
            {
                NativeMethods.gsf_outfile_msole_set_class_id(ole, clsid);
                foreach (KeyValuePair<string, byte[]> s in streams)
                {
                    IntPtr child = NativeMethods.gsf_outfile_new_child(ole, NativeMethods.Utf8(s.Key), false);
                    bool written = child != IntPtr.Zero && (s.Value.Length == 0 || NativeMethods.gsf_output_write(child, (UIntPtr)s.Value.Length, s.Value));
                    if (child != IntPtr.Zero)
                    {
                        NativeMethods.gsf_output_close(child);
                        NativeMethods.g_object_unref(child);
                    }
                    if (!written)
                    {
                        throw new IOException("Cannot write stream " + DecodeName(s.Key) + " to " + path);
                    }
                }
                NativeMethods.gsf_output_close(ole);
            }
            finally
            {
                NativeMethods.g_object_unref(ole);
            }
        }

        /// <summary>The installer's stream-name encoding: pairs of [0-9A-Za-z._] packed into U+3800..U+47FF, singles U+4800..U+483F.</summary>
        internal static string EncodeName(string name)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                int c = Mime(name[i]);
                int next = i + 1 < name.Length ? Mime(name[i + 1]) : -1;
                if (c < 0)
                {
                    sb.Append(name[i]);
                }
                else if (next < 0)
                {
                    sb.Append((char)(0x4800 + c));
                }
                else
                {
                    sb.Append((char)(0x3800 + c + (next << 6)));
                    i++;
                }
            }
            return sb.ToString();
        }

        internal static string DecodeName(string name)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in name)
            {
                if (ch >= 0x3800 && ch < 0x4800)
                {
                    sb.Append(Unmime((ch - 0x3800) & 0x3f)).Append(Unmime((ch - 0x3800) >> 6));
                }
                else if (ch >= 0x4800 && ch < 0x4840)
                {
                    sb.Append(Unmime(ch - 0x4800));
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        private int RefBytes { get; set; } = 2;

        private static string BinaryName(string table, IEnumerable<object> keyValues)
        {
            return table + "." + string.Join(".", keyValues.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)));
        }

        private static int Mime(char c)
        {
            return c >= '0' && c <= '9' ? c - '0' : c >= 'A' && c <= 'Z' ? c - 'A' + 10 : c >= 'a' && c <= 'z' ? c - 'a' + 36
                : c == '.' ? 62 : c == '_' ? 63 : -1;
        }

        private static char Unmime(int x)
        {
            return x < 10 ? (char)('0' + x) : x < 36 ? (char)('A' + x - 10) : x < 62 ? (char)('a' + x - 36) : x == 62 ? '.' : '_';
        }

        private static Encoding GetEncoding(int codepage)
        {
#if NETCOREAPP
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
#endif
            // A neutral (0) code page is the ANSI one of the Windows that reads it: Western (1252) here.
            return codepage == 65001 ? Encoding.UTF8 : Encoding.GetEncoding(codepage == 0 ? 1252 : codepage);
        }

        private int AddString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            int id;
            if (!ids.TryGetValue(s, out id))
            {
                ids[s] = id = strings.Count;
                strings.Add(s);
                refs.Add(0);
            }
            refs[id]++;
            return id;
        }

        // The string table: after the header (code page; bit 15 of its high word for 3-byte ids), an entry
        // (length, refcount) per string id; a string longer than 64K takes an entry (0, refcount) and one
        // (length low, length high). _StringData holds the strings in the code page, one after another.
        private void LoadStrings(byte[] pool, byte[] data)
        {
            Func<int, int> word = i => pool[i * 2] | pool[i * 2 + 1] << 8;
            int count = pool.Length / 4;
            if (count > 0)
            {
                codepage = word(0) | (word(1) & 0x7fff) << 16;
                RefBytes = (word(1) & 0x8000) != 0 ? 3 : 2;
            }
            Encoding enc = GetEncoding(codepage);
            for (int i = 1, offset = 0; i < count;)
            {
                int len = word(i * 2);
                if (len == 0 && word(i * 2 + 1) == 0)
                {
                    strings.Add(null);
                    i++;
                    continue;
                }
                if (len == 0)
                {
                    len = word(i * 2 + 2) | word(i * 2 + 3) << 16;
                    i += 2;
                }
                else
                {
                    i++;
                }
                strings.Add(enc.GetString(data, offset, len));
                offset += len;
            }
        }
    }
}

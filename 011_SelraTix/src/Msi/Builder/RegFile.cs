/*
 * Reads a regedit export into RegistryImportItem entries. The constructor walks the lines once,
 * joining continuation lines and tracking the current key from each [key] header. Each name=data
 * line becomes an item through Parse, and ReadQuoted unquotes both names and string data. Entries
 * ignores case, so a repeated value replaces the earlier item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using SelraTix.Package;
using RegistryValueKind = Microsoft.Win32.RegistryValueKind;

namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// The values a registry file (.reg, as regedit exports it) adds: Entries holds one item per
    /// value, by "key\name", and one per key without values, by "key". Deletions ([-key], "name"=-)
    /// add nothing.
    /// </summary>
    public class RegFile
    {
        public RegFile(string path)
        {
            string key = null;
            // ReadAllText honours a byte order mark, so regedit's UTF-16 exports read as text.
            // Lines are split on LF after CRs are dropped, then trimmed.
            var lines = File.ReadAllText(path).Replace("\r", "").Split('\n').Select(l => l.Trim()).ToList();
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i];
                // A trailing backslash continues wrapped hex data on the next line, and the joined
                // text is parsed as one line.
                while (line.EndsWith("\\") && !line.StartsWith("[") && i + 1 < lines.Count)
                {
                    line = line.Substring(0, line.Length - 1) + lines[++i];
                }

                if (line.StartsWith("["))
                {
                    // A [-key] deletion clears the current key, so the values after it are ignored
                    // until the next header. Otherwise the key is the text up to the last ].
                    key = line.StartsWith("[-") ? null : line.Substring(1, line.LastIndexOf(']') - 1);
                    if (key != null)
                    {
                        // This placeholder stands for a key with no values yet; it is removed when
                        // the key's first value arrives.
                        Entries[key] = new RegistryImportItem { Key = key, Type = RegistryType.String };
                    }
                }
                else if (key != null && (line.StartsWith("\"") || line.StartsWith("@")))
                {
                    int at = 0;
                    // @ is the default value, with an empty name. at ends after a quoted name, so
                    // an = inside the name is skipped.
                    string name = line[0] == '@' ? "" : ReadQuoted(line, ref at);
                    string data = line.Substring(line.IndexOf('=', at) + 1).Trim();
                    // A data part of - deletes the value and adds nothing.
                    if (data != "-")
                    {
                        Entries.Remove(key);
                        Entries[key + "\\" + name] = Parse(key, name, data);
                    }
                }
            }
        }

        public IDictionary<string, RegistryImportItem> Entries { get; } = new Dictionary<string, RegistryImportItem>(StringComparer.OrdinalIgnoreCase);

        private static RegistryImportItem Parse(string key, string name, string data)
        {
            RegistryValueKind kind;
            object value;
            // Quoted data is a string. dword:ffffffff is parsed as unsigned hex and wraps to int
            // -1.
            if (data.StartsWith("\""))
            {
                int at = 0;
                (kind, value) = (RegistryValueKind.String, ReadQuoted(data, ref at));
            }
            else if (data.StartsWith("dword:", StringComparison.OrdinalIgnoreCase))
            {
                (kind, value) = (RegistryValueKind.DWord, unchecked((int)uint.Parse(data.Substring(6), NumberStyles.HexNumber)));
            }
            else
            {
                // hex:bytes is binary, hex(n):bytes the value of kind n.
                int colon = data.IndexOf(':');
                string prefix = data.Substring(0, colon);
                // hex(7) gives kind 7, MultiString, read from the hex digits between the
                // parentheses; plain hex is Binary.
                kind = prefix.Contains("(") ? (RegistryValueKind)int.Parse(prefix.Substring(4).TrimEnd(')'), NumberStyles.HexNumber) : RegistryValueKind.Binary;
                byte[] bytes = data.Substring(colon + 1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(b => byte.Parse(b.Trim(), NumberStyles.HexNumber)).ToArray();
                // The string kinds decode the bytes as UTF-16 LE: hex(2):25,00,41,00,00,00 becomes
                // %A once trailing NULs are trimmed.
                string text = Encoding.Unicode.GetString(bytes);
                switch (kind)
                {
                    case RegistryValueKind.String:
                    case RegistryValueKind.ExpandString:
                        value = text.TrimEnd('\0');
                        break;
                    case RegistryValueKind.MultiString:
                        // Multi-strings split on NUL, with empty parts dropped.
                        value = text.TrimEnd('\0').Split('\0').Where(s => s.Length > 0).ToArray();
                        break;
                    case RegistryValueKind.DWord:
                        // DWORD and QWORD values come from the first four or eight bytes, in
                        // machine byte order.
                        value = BitConverter.ToInt32(bytes, 0);
                        break;
                    case RegistryValueKind.QWord:
                        value = BitConverter.ToInt64(bytes, 0);
                        break;
                    default:
                        value = bytes;
                        break;
                }
            }

            return new RegistryImportItem { Key = key, Name = name, Type = new RegistryType(kind), Value = value };
        }

        // A "quoted" string from position at (its opening quote), with \\ and \" unescaped; at ends after the closing quote.
        private static string ReadQuoted(string line, ref int at)
        {
            var text = new StringBuilder();
            // Reading starts after the opening quote, and a backslash takes the next character
            // literally, so "a\"b" reads as a"b.
            for (at++; at < line.Length && line[at] != '"'; at++)
            {
                text.Append(line[at] == '\\' && at + 1 < line.Length ? line[++at] : line[at]);
            }
            // Skips the closing quote, leaving at just past it.
            at++;
            return text.ToString();
        }
    }
}

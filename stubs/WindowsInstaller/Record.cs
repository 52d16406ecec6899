// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi:
// a record (a row of a view, or the parameters of a query), on a LibmsiRecord.
using System;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class Record : InstallerHandle
    {
        private readonly View view;

        public Record(int fieldCount)
            : base(NativeMethods.libmsi_record_new((uint)fieldCount), "libmsi_record_new")
        {
        }

        /// <summary>A record holding the values: string, int, short, Stream or null.</summary>
        public Record(params object[] fields) : this(fields.Length)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                this[i + 1] = fields[i];
            }
        }

        internal Record(IntPtr handle, View view) : base(handle, "libmsi_query_fetch")
        {
            this.view = view;
        }

        public int FieldCount => (int)NativeMethods.libmsi_record_get_field_count(Handle);

        /// <summary>
        /// The value of a field: String, Int32, Stream or null, by the column type of the view the record came
        /// from (a string when it came from no view). Setting takes String, Int32, Int16, Stream or null.
        /// </summary>
        public object this[int field]
        {
            get
            {
                Type type = view != null && field > 0 && field <= view.Columns.Count ? view.Columns[field - 1].Type : typeof(string);
                if (type == typeof(string))
                {
                    return GetString(field);
                }
                if (type == typeof(Stream))
                {
                    return IsNull(field) ? null : GetStream(field);
                }
                return GetNullableInteger(field);
            }
            set
            {
                if (value == null)
                {
                    SetString(field, null);
                }
                else if (value is int || value is short)
                {
                    SetInteger(field, Convert.ToInt32(value));
                }
                else if (value is Stream)
                {
                    SetStream(field, (Stream)value);
                }
                else
                {
                    SetString(field, value.ToString());
                }
            }
        }

        public object this[string fieldName]
        {
            get { return this[FindColumn(fieldName)]; }
            set { this[FindColumn(fieldName)] = value; }
        }

        public bool IsNull(int field)
        {
            CheckRange(field);
            return NativeMethods.libmsi_record_is_null(Handle, (uint)field);
        }

        public bool IsNull(string fieldName) => IsNull(FindColumn(fieldName));

        /// <summary>The field as a string: "" when it is null, an integer in decimal.</summary>
        public string GetString(int field)
        {
            CheckRange(field);
            IntPtr p = NativeMethods.libmsi_record_get_string(Handle, (uint)field);
            try
            {
                return NativeMethods.FromUtf8(p) ?? string.Empty;
            }
            finally
            {
                NativeMethods.g_free(p);
            }
        }

        public string GetString(string fieldName) => GetString(FindColumn(fieldName));

        /// <summary>The field as an integer, 0 when it is null.</summary>
        public int GetInteger(int field) => GetNullableInteger(field) ?? 0;

        public int GetInteger(string fieldName) => GetInteger(FindColumn(fieldName));

        public int? GetNullableInteger(int field)
        {
            if (IsNull(field))
            {
                return null;
            }
            int value = NativeMethods.libmsi_record_get_int(Handle, (uint)field);
            return value == int.MinValue ? (int?)null : value;
        }

        public int? GetNullableInteger(string fieldName) => GetNullableInteger(FindColumn(fieldName));

        /// <summary>Sets the field to a string; null or "" makes it null.</summary>
        public void SetString(int field, string value)
        {
            CheckRange(field);
            if (!NativeMethods.libmsi_record_set_string(Handle, (uint)field, NativeMethods.Utf8(value)))
            {
                throw new InstallerException("libmsi_record_set_string failed on field " + field);
            }
        }

        public void SetString(string fieldName, string value) => SetString(FindColumn(fieldName), value);

        public void SetInteger(int field, int value)
        {
            CheckRange(field);
            if (!NativeMethods.libmsi_record_set_int(Handle, (uint)field, value))
            {
                throw new InstallerException("libmsi_record_set_int failed on field " + field);
            }
        }

        public void SetInteger(string fieldName, int value) => SetInteger(FindColumn(fieldName), value);

        /// <summary>Sets the field to the content of a file.</summary>
        public void SetStream(int field, string filePath)
        {
            SetStream(field, File.ReadAllBytes(filePath));
        }

        public void SetStream(string fieldName, string filePath) => SetStream(FindColumn(fieldName), filePath);

        /// <summary>Sets the field to the rest of the stream.</summary>
        public void SetStream(int field, Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            SetStream(field, ms.ToArray());
        }

        public void SetStream(string fieldName, Stream stream) => SetStream(FindColumn(fieldName), stream);

        internal void SetStream(int field, byte[] data)
        {
            CheckRange(field);
            IntPtr input = NativeMethods.InputStream(data);
            try
            {
                NativeMethods.libmsi_record_set_stream(Handle, (uint)field, input, (UIntPtr)data.Length, IntPtr.Zero, out IntPtr error);
                NativeMethods.Check(error, "libmsi_record_set_stream");
            }
            finally
            {
                NativeMethods.g_object_unref(input);
            }
        }

        /// <summary>The content of a stream field, or null when the field holds none.</summary>
        public Stream GetStream(int field)
        {
            byte[] data = GetStreamBytes(field);
            return data == null ? null : new MemoryStream(data, false);
        }

        public Stream GetStream(string fieldName) => GetStream(FindColumn(fieldName));

        /// <summary>Writes the content of a stream field to a file.</summary>
        public void GetStream(int field, string filePath)
        {
            File.WriteAllBytes(filePath, GetStreamBytes(field) ?? new byte[0]);
        }

        internal byte[] GetStreamBytes(int field)
        {
            CheckRange(field);
            IntPtr stream = NativeMethods.libmsi_record_get_stream(Handle, (uint)field);
            if (stream == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                return NativeMethods.ReadAll(stream);
            }
            finally
            {
                NativeMethods.g_object_unref(stream);
            }
        }

        public void Clear()
        {
            NativeMethods.libmsi_record_clear(Handle);
        }

        private void CheckRange(int field)
        {
            if (field < 0 || field > FieldCount)
            {
                throw new ArgumentOutOfRangeException(nameof(field));
            }
        }

        private int FindColumn(string fieldName)
        {
            int index = view == null ? -1 : view.Columns.IndexOf(fieldName);
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(fieldName), fieldName);
            }
            return index + 1;
        }
    }
}

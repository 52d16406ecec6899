// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi:
// the native calls into libmsi, GLib/GIO, libgsf (transform storages) and libgcab (cabinets), by full soname.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Deployment.WindowsInstaller
{
    internal static class NativeMethods
    {
        private const string Msi = "libmsi.so.0";
        private const string GLib = "libglib-2.0.so.0";
        private const string GObject = "libgobject-2.0.so.0";
        private const string Gio = "libgio-2.0.so.0";
        private const string Gsf = "libgsf-1.so.114";
        private const string GCab = "libgcab-1.0.so.0";

        // libmsi's LibmsiDbFlags.
        internal const uint DbReadOnly = 1, DbCreate = 2, DbTransact = 4, DbPatch = 8;

        // GLib, GObject, GIO
        [DllImport(GLib)] internal static extern void g_free(IntPtr mem);
        [DllImport(GLib)] internal static extern void g_error_free(IntPtr error);
        [DllImport(GLib)] internal static extern IntPtr g_quark_to_string(uint quark);
        [DllImport(GLib)] internal static extern IntPtr g_bytes_new(byte[] data, UIntPtr size);
        [DllImport(GLib)] internal static extern void g_bytes_unref(IntPtr bytes);
        [DllImport(GObject)] internal static extern void g_object_unref(IntPtr obj);
        [DllImport(Gio)] internal static extern IntPtr g_memory_input_stream_new_from_bytes(IntPtr bytes);
        [DllImport(Gio)] internal static extern IntPtr g_input_stream_read(IntPtr stream, byte[] buffer, UIntPtr count, IntPtr cancellable, out IntPtr error);
        [DllImport(Gio)] internal static extern bool g_output_stream_close(IntPtr stream, IntPtr cancellable, out IntPtr error);
        [DllImport(Gio)] internal static extern IntPtr g_file_new_for_path(byte[] path);
        [DllImport(Gio)] internal static extern IntPtr g_file_replace(IntPtr file, byte[] etag, bool makeBackup, int flags, IntPtr cancellable, out IntPtr error);

        // libmsi
        [DllImport(Msi)] internal static extern IntPtr libmsi_database_new(byte[] path, uint flags, byte[] persist, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_database_is_readonly(IntPtr db);
        [DllImport(Msi)] internal static extern bool libmsi_database_commit(IntPtr db, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_database_export(IntPtr db, byte[] table, int fd, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_database_get_primary_keys(IntPtr db, byte[] table, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_database_is_table_persistent(IntPtr db, byte[] table, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_query_new(IntPtr db, byte[] sql, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_query_execute(IntPtr query, IntPtr rec, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_query_fetch(IntPtr query, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_query_close(IntPtr query, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_query_get_column_info(IntPtr query, int info, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_record_new(uint count);
        [DllImport(Msi)] internal static extern uint libmsi_record_get_field_count(IntPtr rec);
        [DllImport(Msi)] internal static extern bool libmsi_record_is_null(IntPtr rec, uint field);
        [DllImport(Msi)] internal static extern bool libmsi_record_clear(IntPtr rec);
        [DllImport(Msi)] internal static extern bool libmsi_record_set_int(IntPtr rec, uint field, int val);
        [DllImport(Msi)] internal static extern int libmsi_record_get_int(IntPtr rec, uint field);
        [DllImport(Msi)] internal static extern bool libmsi_record_set_string(IntPtr rec, uint field, byte[] val);
        [DllImport(Msi)] internal static extern IntPtr libmsi_record_get_string(IntPtr rec, uint field);
        [DllImport(Msi)] internal static extern bool libmsi_record_set_stream(IntPtr rec, uint field, IntPtr input, UIntPtr count, IntPtr cancellable, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_record_get_stream(IntPtr rec, uint field);
        [DllImport(Msi)] internal static extern IntPtr libmsi_summary_info_new(IntPtr db, uint updateCount, out IntPtr error);
        [DllImport(Msi)] internal static extern int libmsi_summary_info_get_property_type(IntPtr si, int prop, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_summary_info_get_string(IntPtr si, int prop, out IntPtr error);
        [DllImport(Msi)] internal static extern int libmsi_summary_info_get_int(IntPtr si, int prop, out IntPtr error);
        [DllImport(Msi)] internal static extern ulong libmsi_summary_info_get_filetime(IntPtr si, int prop, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_summary_info_set_string(IntPtr si, int prop, byte[] value, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_summary_info_set_int(IntPtr si, int prop, int value, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_summary_info_set_filetime(IntPtr si, int prop, ulong value, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_summary_info_persist(IntPtr si, out IntPtr error);

        // libgsf: OLE storages (transforms)
        [DllImport(Gsf)] internal static extern IntPtr gsf_input_stdio_new(byte[] filename, out IntPtr error);
        [DllImport(Gsf)] internal static extern IntPtr gsf_infile_msole_new(IntPtr source, out IntPtr error);
        [DllImport(Gsf)] internal static extern bool gsf_infile_msole_get_class_id(IntPtr infile, byte[] res);
        [DllImport(Gsf)] internal static extern int gsf_infile_num_children(IntPtr infile);
        [DllImport(Gsf)] internal static extern IntPtr gsf_infile_name_by_index(IntPtr infile, int i);
        [DllImport(Gsf)] internal static extern IntPtr gsf_infile_child_by_index(IntPtr infile, int i);
        [DllImport(Gsf)] internal static extern long gsf_input_size(IntPtr input);
        [DllImport(Gsf)] internal static extern IntPtr gsf_input_read(IntPtr input, UIntPtr numBytes, byte[] buffer);
        [DllImport(Gsf)] internal static extern IntPtr gsf_output_stdio_new(byte[] filename, out IntPtr error);
        [DllImport(Gsf)] internal static extern IntPtr gsf_outfile_msole_new(IntPtr sink);
        [DllImport(Gsf)] internal static extern bool gsf_outfile_msole_set_class_id(IntPtr outfile, byte[] clsid);
        [DllImport(Gsf)] internal static extern IntPtr gsf_outfile_new_child(IntPtr outfile, byte[] name, bool isDir);
        [DllImport(Gsf)] internal static extern bool gsf_output_write(IntPtr output, UIntPtr numBytes, byte[] data);
        [DllImport(Gsf)] internal static extern bool gsf_output_close(IntPtr output);

        // libgcab: cabinets
        [DllImport(GCab)] internal static extern IntPtr gcab_cabinet_new();
        [DllImport(GCab)] internal static extern bool gcab_cabinet_add_folder(IntPtr cab, IntPtr folder, out IntPtr error);
        [DllImport(GCab)] internal static extern bool gcab_cabinet_write_simple(IntPtr cab, IntPtr outStream, GCabFileCallback fileCb, IntPtr userData, IntPtr cancellable, out IntPtr error);
        [DllImport(GCab)] internal static extern IntPtr gcab_folder_new(int comptype);
        [DllImport(GCab)] internal static extern bool gcab_folder_add_file(IntPtr folder, IntPtr file, bool recurse, IntPtr cancellable, out IntPtr error);
        [DllImport(GCab)] internal static extern IntPtr gcab_file_new_with_file(byte[] name, IntPtr gfile);
        [DllImport(GCab)] internal static extern IntPtr gcab_file_get_name(IntPtr file);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate bool GCabFileCallback(IntPtr file, IntPtr userData);

        [StructLayout(LayoutKind.Sequential)]
        private struct GError
        {
            public uint Domain;
            public int Code;
            public IntPtr Message;
        }

        // libmsi's LibmsiResultError, in order, as Win32 error codes.
        private static readonly int[] ResultCodes =
        {
            0, 5, 6, 8, 13, 14, 87, 110, 120, 234, 1168, 1246, 1608, 1615, 1616, 1627, 1628, 1629, 1804
        };

        /// <summary>NUL-terminated UTF-8, as libmsi takes its strings.</summary>
        internal static byte[] Utf8(string s)
        {
            return s == null ? null : Encoding.UTF8.GetBytes(s + "\0");
        }

        internal static string FromUtf8(IntPtr p)
        {
            if (p == IntPtr.Zero)
            {
                return null;
            }
            int n = 0;
            while (Marshal.ReadByte(p, n) != 0)
            {
                n++;
            }
            byte[] b = new byte[n];
            Marshal.Copy(p, b, 0, n);
            return Encoding.UTF8.GetString(b);
        }

        /// <summary>Throws the exception DTF gives for the GError, if one was set, and frees it.</summary>
        internal static void Check(IntPtr error, string what)
        {
            if (error == IntPtr.Zero)
            {
                return;
            }
            int code;
            string message = what + ": " + ErrorMessage(error, out code);
            throw InstallerException.ExceptionFromReturnCode(code, message);
        }

        /// <summary>The message of a GError and its code as a Win32 error code (libmsi's, else 1627); frees it.</summary>
        internal static string ErrorMessage(IntPtr error, out int code)
        {
            GError e = (GError)Marshal.PtrToStructure(error, typeof(GError));
            bool libmsi = FromUtf8(g_quark_to_string(e.Domain)) == "libmsi-result-error-quark";
            code = libmsi && e.Code >= 0 && e.Code < ResultCodes.Length ? ResultCodes[e.Code] : 1627;
            string message = FromUtf8(e.Message);
            g_error_free(error);
            return message;
        }

        internal static byte[] ReadAll(IntPtr gInputStream)
        {
            MemoryStream ms = new MemoryStream();
            byte[] buf = new byte[65536];
            while (true)
            {
                long n = (long)g_input_stream_read(gInputStream, buf, (UIntPtr)buf.Length, IntPtr.Zero, out IntPtr error);
                Check(error, "g_input_stream_read");
                if (n <= 0)
                {
                    return ms.ToArray();
                }
                ms.Write(buf, 0, (int)n);
            }
        }

        /// <summary>A GInputStream over a copy of the bytes; unref it when done.</summary>
        internal static IntPtr InputStream(byte[] data)
        {
            IntPtr bytes = g_bytes_new(data, (UIntPtr)data.Length);
            IntPtr stream = g_memory_input_stream_new_from_bytes(bytes);
            g_bytes_unref(bytes);
            return stream;
        }
    }
}

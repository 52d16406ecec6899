// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi: the
// cabinets that go into a package, under the names of DTF's cabinet packer (Microsoft.Deployment.Compression.Cab,
// on Windows' cabinet.dll), here on libgcab. It packs files into one cabinet, in the order given (the order of
// an MSI's File sequence), MSZIP-compressed.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace Microsoft.Deployment.Compression
{
    /// <summary>How hard to compress; libgcab writes MSZIP for every level but None.</summary>
    public enum CompressionLevel
    {
        None = 0,
        Min = 1,
        Normal = 6,
        Max = 10,
    }

    public enum ArchiveProgressType
    {
        StartFile,
        PartialFile,
        FinishFile,
        StartArchive,
        PartialArchive,
        FinishArchive,
    }

    public class ArchiveProgressEventArgs : EventArgs
    {
        public ArchiveProgressEventArgs(ArchiveProgressType progressType, string currentFileName, int currentFileNumber, int totalFiles, string currentArchiveName)
        {
            ProgressType = progressType;
            CurrentFileName = currentFileName;
            CurrentFileNumber = currentFileNumber;
            TotalFiles = totalFiles;
            CurrentArchiveName = currentArchiveName;
        }

        public ArchiveProgressType ProgressType { get; }

        public string CurrentFileName { get; }

        /// <summary>The 0-based number of the current file.</summary>
        public int CurrentFileNumber { get; }

        public int TotalFiles { get; }

        public string CurrentArchiveName { get; }
    }
}

namespace Microsoft.Deployment.Compression.Cab
{
    public class CabInfo
    {
        private const int GCabCompressionNone = 0, GCabCompressionMszip = 1;

        public CabInfo(string path)
        {
            FullName = Path.GetFullPath(path);
        }

        public string FullName { get; }

        public string Name => Path.GetFileName(FullName);

        public void PackFiles(string sourceDirectory, IList<string> sourceFileNames, IList<string> fileNames)
        {
            PackFiles(sourceDirectory, sourceFileNames, fileNames, CompressionLevel.Normal, null);
        }

        /// <summary>
        /// Packs the files sourceDirectory\sourceFileNames[i] (full paths when sourceDirectory is null) under the names
        /// fileNames[i] (the source names when null), raising StartFile for each file and FinishArchive at the end.
        /// </summary>
        public void PackFiles(string sourceDirectory, IList<string> sourceFileNames, IList<string> fileNames, CompressionLevel compLevel,
            EventHandler<ArchiveProgressEventArgs> progressHandler)
        {
            IntPtr cab = NativeMethods.gcab_cabinet_new();
            IntPtr folder = NativeMethods.gcab_folder_new(compLevel == CompressionLevel.None ? GCabCompressionNone : GCabCompressionMszip);
            try
            {
                for (int i = 0; i < sourceFileNames.Count; i++)
                {
                    string source = sourceDirectory == null ? sourceFileNames[i] : Path.Combine(sourceDirectory, sourceFileNames[i]);
                    if (!File.Exists(source))
                    {
                        throw new FileNotFoundException("Cannot find file to pack: " + source, source);
                    }
                    // A Windows path (\dir\file, which Mono reads under MONO_IOMAP) names the same file to libgcab with /.
                    IntPtr gfile = NativeMethods.g_file_new_for_path(NativeMethods.Utf8(source.Replace('\\', '/')));
                    IntPtr file = NativeMethods.gcab_file_new_with_file(NativeMethods.Utf8(fileNames == null ? sourceFileNames[i] : fileNames[i]), gfile);
                    NativeMethods.g_object_unref(gfile);
                    NativeMethods.gcab_folder_add_file(folder, file, false, IntPtr.Zero, out IntPtr error);
                    NativeMethods.g_object_unref(file);
                    Check(error, source);
                }
                NativeMethods.gcab_cabinet_add_folder(cab, folder, out IntPtr addError);
                Check(addError, FullName);
                int number = 0;
                NativeMethods.GCabFileCallback callback = (file, userData) =>
                {
                    progressHandler?.Invoke(this, new ArchiveProgressEventArgs(ArchiveProgressType.StartFile,
                        NativeMethods.FromUtf8(NativeMethods.gcab_file_get_name(file)), number++, sourceFileNames.Count, Name));
                    return true;
                };
                IntPtr target = NativeMethods.g_file_new_for_path(NativeMethods.Utf8(FullName));
                IntPtr output = NativeMethods.g_file_replace(target, null, false, 0, IntPtr.Zero, out IntPtr openError);
                NativeMethods.g_object_unref(target);
                Check(openError, FullName);
                try
                {
                    NativeMethods.gcab_cabinet_write_simple(cab, output, callback, IntPtr.Zero, IntPtr.Zero, out IntPtr writeError);
                    GC.KeepAlive(callback);
                    Check(writeError, FullName);
                    NativeMethods.g_output_stream_close(output, IntPtr.Zero, out IntPtr closeError);
                    Check(closeError, FullName);
                }
                finally
                {
                    NativeMethods.g_object_unref(output);
                }
                progressHandler?.Invoke(this, new ArchiveProgressEventArgs(ArchiveProgressType.FinishArchive, null, number, sourceFileNames.Count, Name));
            }
            finally
            {
                NativeMethods.g_object_unref(folder);
                NativeMethods.g_object_unref(cab);
            }
        }

        private static void Check(IntPtr error, string what)
        {
            if (error != IntPtr.Zero)
            {
                throw new IOException("Cabinet " + what + ": " + NativeMethods.ErrorMessage(error, out int code));
            }
        }
    }
}

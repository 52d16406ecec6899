using System;
using System.IO;

namespace SelraTix.Commons
{
    /// <summary>
    /// Folders for the applications' temporary files; each is created when asked for.
    /// </summary>
    public static class AppTempDirManager
    {
        /// <summary>
        /// The applications' own temporary folder: SelraTix in the user's temporary folder.
        /// </summary>
        public static string GetTempFileDirPath()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SelraTix")).FullName;
        }

        /// <summary>
        /// The user's temporary folder itself.
        /// </summary>
        public static string GetTempFilesAltDirPath()
        {
            return Directory.CreateDirectory(Path.GetTempPath()).FullName;
        }

        /// <summary>
        /// A new, unused file path in <see cref="GetTempFileDirPath"/>; the file is not created.
        /// </summary>
        public static string GetTempFilePath()
        {
            return Path.Combine(GetTempFileDirPath(), Guid.NewGuid().ToString("N") + ".tmp");
        }
    }
}

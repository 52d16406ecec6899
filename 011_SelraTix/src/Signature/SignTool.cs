using System.IO;

namespace SelraTix.Signature
{
    /// <summary>
    /// Microsoft's signtool.exe, which signs the files: the folder it is taken from.
    /// </summary>
    public static class SignTool
    {
        public static string BinariesDirectory { get; private set; }

        public static string SignToolPath => BinariesDirectory == null ? "signtool.exe" : Path.Combine(BinariesDirectory, "signtool.exe");

        /// <summary>
        /// Takes signtool.exe from the folder (the app's SignTool folder).
        /// </summary>
        public static void ConfigureBinaries(string directory)
        {
            BinariesDirectory = directory;
        }
    }
}

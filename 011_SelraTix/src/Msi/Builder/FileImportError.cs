using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// A file that could not be read into the package (missing, locked, no access).
    /// </summary>
    public class FileImportError
    {
        public FileImportError(FileSystemEntry entry, string message)
        {
            SourcePath = entry.SourcePath;
            TargetPath = entry.TargetPath;
            Message = message;
        }

        public string SourcePath { get; }

        public string TargetPath { get; }

        public string Message { get; }
    }
}

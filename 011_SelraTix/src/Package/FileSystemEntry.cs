namespace SelraTix.Package
{
    /// <summary>
    /// A file (or an empty folder) that a package installs: read from SourcePath, installed at
    /// TargetPath (a full Windows path).
    /// </summary>
    public class FileSystemEntry
    {
        public string SourcePath { get; set; }

        public string TargetPath { get; set; }
    }
}

using System.Collections.Generic;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// What an MSI is built from. The MSI is OutputDirectory\OutputFileName. CabName "#name.cab"
    /// embeds the cabinets in the MSI, "name.cab" writes them beside it (in BuildDirectory, by
    /// default OutputDirectory), an empty one builds an uncompressed package whose files lie beside
    /// it (copied there when CopySourcesToOutput). CabSizeInBytes splits the cabinets (0: one).
    /// TempDirectory holds the cabinets while they are built.
    /// </summary>
    public class MsiPackage
    {
        public List<FileSystemEntry> FileSystemEntries { get; set; } = new List<FileSystemEntry>();

        public List<Registry> Registries { get; set; } = new List<Registry>();

        public string OutputDirectory { get; set; }

        public string OutputFileName { get; set; }

        public string BuildDirectory { get; set; }

        public string TempDirectory { get; set; }

        public string CabName { get; set; }

        public long CabSizeInBytes { get; set; }

        public Platform Platform { get; set; }

        public CompressionLevel CompressionLevel { get; set; }

        public string PackageName { get; set; }

        public string Version { get; set; }

        public string Publisher { get; set; }

        public IconSource Icon { get; set; }

        public bool CopySourcesToOutput { get; set; }
    }
}

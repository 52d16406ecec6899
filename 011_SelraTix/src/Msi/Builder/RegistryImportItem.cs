using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// A registry value brought into a package from a snapshot diff or a .reg file; a changed
    /// value keeps the value it had before in OriginalValue.
    /// </summary>
    public class RegistryImportItem : Registry
    {
        public object OriginalValue { get; set; }
    }
}

using Microsoft.Win32;

namespace SelraTix.Package
{
    /// <summary>
    /// The kind of a packaged registry value.
    /// </summary>
    public class RegistryType
    {
        public static readonly RegistryType String = new RegistryType(RegistryValueKind.String);

        public RegistryType(RegistryValueKind kind)
        {
            Kind = kind;
        }

        public RegistryValueKind Kind { get; }
    }
}

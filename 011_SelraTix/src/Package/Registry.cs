namespace SelraTix.Package
{
    /// <summary>
    /// A registry value that a package writes: Key is the full key path (HKEY_...\...), Name the
    /// value name (null for the key alone).
    /// </summary>
    public class Registry
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public RegistryType Type { get; set; }

        public object Value { get; set; }
    }
}

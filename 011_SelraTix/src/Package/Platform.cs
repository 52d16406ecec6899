namespace SelraTix.Package
{
    /// <summary>
    /// The processor architecture a package is built for.
    /// </summary>
    public enum Platform
    {
        X86,
        X64
    }
}

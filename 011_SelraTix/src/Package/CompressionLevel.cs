namespace SelraTix.Package
{
    /// <summary>
    /// How hard the cabinets of a package are compressed.
    /// </summary>
    public enum CompressionLevel
    {
        None,
        Min,
        Normal,
        Max
    }
}

namespace SelraTix.Database
{
    /// <summary>
    /// How hard the cabinets of a built MSI are compressed (the settings' choice).
    /// </summary>
    public enum CompressionLevel
    {
        None,
        Minimal,
        Medium,
        High
    }
}

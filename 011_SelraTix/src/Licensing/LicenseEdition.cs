namespace SelraTix.Licensing
{
    /// <summary>
    /// The licence's edition ("ed"/"Type"); an unknown name reads as the first, Trial.
    /// </summary>
    public enum LicenseEdition
    {
        Trial,
        Pro,
        Standard,
        SP,
        Floating
    }
}

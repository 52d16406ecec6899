namespace SelraTix.Database
{
    /// <summary>
    /// Where the files of a built MSI go: cabinets inside the MSI, beside it, or uncompressed.
    /// </summary>
    public enum CabBuildMethod
    {
        BuildCabsInside,
        BuildCabsOutside,
        NonCompressed
    }
}

namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// How an MSI build ended.
    /// </summary>
    public enum BuildResult
    {
        Successful,
        NoFilesAdded,
        CabBuildAborted,
        NoChangesRequiringBuild
    }
}

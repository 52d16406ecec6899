namespace GarvoMex.AppDeployToolkit.V3
{
    /// <summary>
    /// v3 removal by product name: exact or partial name match, and the applications to include
    /// (-FilterApplication) or to leave (-ExcludeFromUninstall).
    /// </summary>
    public interface IRemoveMsiUsingProductNameScript : AppDeployToolkit.IRemoveMsiUsingProductNameScript
    {
        bool Exact { get; set; }

        List<RemoveMsiUsingProductNameFilterScript> IncludedApplications { get; set; }

        List<RemoveMsiUsingProductNameFilterScript> ExcludedApplications { get; set; }
    }
}

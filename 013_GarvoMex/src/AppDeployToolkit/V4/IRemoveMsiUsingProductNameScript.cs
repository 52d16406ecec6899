namespace GarvoMex.AppDeployToolkit.V4
{
    /// <summary>
    /// v4 removal by product name: how the name is matched, and filters on the installed
    /// applications, either as a list (simple mode) or as a script block (advanced mode).
    /// </summary>
    public interface IRemoveMsiUsingProductNameScript : AppDeployToolkit.IRemoveMsiUsingProductNameScript
    {
        RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameMatchType? NameMatchType { get; set; }

        RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameFiltersEditingMode FiltersEditingMode { get; set; }

        List<RemoveMsiUsingProductNameFilterScript> Filters { get; set; }

        string FiltersText { get; set; }
    }
}

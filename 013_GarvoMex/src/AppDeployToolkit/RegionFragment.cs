namespace GarvoMex.AppDeployToolkit;

public class RegionFragment : CompositeTextFragment
{
    public RegionFragment(int depth) : base(depth)
    {
    }

    public string RegionName
    {
        get
        {
            string regionName = Children[0].Text.TrimStart();
            int markerLength = RegionMarker.Length;
            return regionName.Substring(markerLength, regionName.Length-markerLength).Trim();
        }
    }

    public static readonly string RegionMarker = "#region";
    public static readonly string EndRegionMarker = "#endregion";
}

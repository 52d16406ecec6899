/*
 * A composite spanning '#region' to '#endregion'. RegionName is the text after the marker in its
 * first child, so '#region RemoveMSI_ProductName' gives 'RemoveMSI_ProductName'.
 */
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
            string markerLine = Children[0].Text.TrimStart();
            int markerLength = RegionMarker.Length;
            return markerLine.Substring(markerLength, markerLine.Length-markerLength).Trim();
        }
    }

    public static readonly string RegionMarker = "#region";
    public static readonly string EndRegionMarker = "#endregion";
}

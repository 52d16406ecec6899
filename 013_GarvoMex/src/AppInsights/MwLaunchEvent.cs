using GarvoMex.Base;
using SelraTix.AppInsights;
using SelraTix.Licensing;

namespace SelraTix.Toolbox.AppInsights;

/// <summary>
/// GarvoMex started: its version and the licence it runs under.
/// </summary>
public class MwLaunchEvent : TelemetryEvent
{
    public MwLaunchEvent(MwAppInfo appInfo, License license) : base("Launch")
    {
        Properties["Product"] = appInfo.ProductName;
        Properties["Version"] = appInfo.VersionDisplay;
        Properties["Edition"] = license?.Edition.ToString() ?? "Community";
    }
}

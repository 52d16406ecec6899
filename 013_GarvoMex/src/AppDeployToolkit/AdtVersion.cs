namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// Major version of a PSAppDeployToolkit project: v3 (Deploy-Application.ps1) or v4 (Invoke-AppDeployToolkit.ps1).
/// </summary>
public enum AdtVersion
{
    V3,
    V4
}

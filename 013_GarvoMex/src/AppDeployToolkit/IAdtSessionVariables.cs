namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// The variables at the top of a deployment script that describe the application and the deployment.
/// </summary>
public interface IAdtSessionVariables
{
    string DeployMode { get; set; }
    bool SuppressRebootPassThru { get; set; }
    bool IsTerminalServerMode { get; set; }
    string AppName { get; set; }
    string AppVersion { get; set; }
    string AppVendor { get; set; }
    string AppArchitecture { get; set; }
    string AppLanguage { get; set; }
    string AppRevision { get; set; }
    string AppScriptAuthor { get; set; }
    string AppScriptDate { get; set; }
    string DeployAppScriptVersion { get; set; }
}

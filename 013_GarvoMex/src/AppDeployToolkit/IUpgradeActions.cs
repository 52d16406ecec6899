namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// An action that removes an older version before the install.
/// </summary>
public interface IUpgradeAction
{
}

/// <summary>
/// The upgrade actions of the pre-install phase, and factories for new ones.
/// </summary>
public interface IUpgradeActions
{
    List<IUpgradeAction> Actions { get; set; }

    IRemoveMsiUsingProductCodeScript NewRemoveMsiUsingProductCodeScript();

    IRemoveExeUsingCommandLineScript NewRemoveExeUsingCommandLineScript();

    IRemoveMsiUsingProductNameScript NewRemoveMsiUsingProductNameScript();
}

/// <summary>
/// Uninstalls an MSI by its product code.
/// </summary>
public interface IRemoveMsiUsingProductCodeScript : IUpgradeAction
{
    string ProductName { get; set; }
    string ProductVersion { get; set; }
    string ProductCode { get; set; }
    string Parameters { get; set; }
    bool ContinueOnError { get; set; }
}

/// <summary>
/// Runs an uninstaller executable with arguments.
/// </summary>
public interface IRemoveExeUsingCommandLineScript : IUpgradeAction
{
    string ProductName { get; set; }
    string ProductVersion { get; set; }
    string UninstallExePath { get; set; }
    string Parameters { get; set; }
    bool ContinueOnError { get; set; }
}

/// <summary>
/// Uninstalls the MSIs whose name matches; the V3 and V4 interfaces add the filters.
/// </summary>
public interface IRemoveMsiUsingProductNameScript : IUpgradeAction
{
    string ProductName { get; set; }
    bool ContinueOnError { get; set; }
    string Parameters { get; set; }
}

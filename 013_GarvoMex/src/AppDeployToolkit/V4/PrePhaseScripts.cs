/*
 * Binds the shared pre-install, pre-uninstall and pre-repair phase scripts to the v4 toolkit: each
 * constructor passes the parsed script root and AdtVersion.V4 to its base class and adds nothing
 * else.
 */
namespace GarvoMex.AppDeployToolkit.V4
{
    /// <summary>
    /// The v4 pre-phases: "## MARK: Pre-Install" etc., with the Show-ADTInstallation* commands.
    /// </summary>
    public class PreInstallScript : AppDeployToolkit.PreInstallScript
    {
        public PreInstallScript(RootFragment psFile) : base(psFile, AdtVersion.V4)
        {
        }
    }

    public class PreUninstallScript : AppDeployToolkit.PreUninstallScript
    {
        public PreUninstallScript(RootFragment psFile) : base(psFile, AdtVersion.V4)
        {
        }
    }

    public class PreRepairScript : AppDeployToolkit.PreRepairScript
    {
        public PreRepairScript(RootFragment psFile) : base(psFile, AdtVersion.V4)
        {
        }
    }
}

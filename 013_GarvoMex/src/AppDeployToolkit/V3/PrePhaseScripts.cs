/*
 * Binds the shared pre-install, pre-uninstall and pre-repair phase scripts to the v3 toolkit: each
 * constructor passes the parsed script root and AdtVersion.V3 to its base class and adds nothing
 * else.
 */
namespace GarvoMex.AppDeployToolkit.V3
{
    /// <summary>
    /// The v3 pre-phases: "##* PRE-INSTALLATION" etc., with the Show-Installation* commands.
    /// </summary>
    public class PreInstallScript : AppDeployToolkit.PreInstallScript
    {
        public PreInstallScript(RootFragment psFile) : base(psFile, AdtVersion.V3)
        {
        }
    }

    public class PreUninstallScript : AppDeployToolkit.PreUninstallScript
    {
        public PreUninstallScript(RootFragment psFile) : base(psFile, AdtVersion.V3)
        {
        }
    }

    public class PreRepairScript : AppDeployToolkit.PreRepairScript
    {
        public PreRepairScript(RootFragment psFile) : base(psFile, AdtVersion.V3)
        {
        }
    }
}

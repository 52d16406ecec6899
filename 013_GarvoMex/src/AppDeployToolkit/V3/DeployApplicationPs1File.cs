/*
 * Creates the v3 phase objects and session-variable parsers over one parsed script tree. Each
 * phase constructor finds its marker and regroups that phase's fragments into a nested fragment in
 * the shared tree. FindPhase does not descend into those groups, so phases built later search
 * around them. The install, uninstall and repair phases get the fragment builder for rewriting
 * their text. The post phases get V3 so their prompt command is looked up as
 * Show-InstallationPrompt.
 */
namespace GarvoMex.AppDeployToolkit.V3
{
    /// <summary>
    /// A v3 Deploy-Application.ps1: variables at the top, phases inside the If/ElseIf blocks of the deployment types.
    /// </summary>
    internal class DeployApplicationPs1File : AppDeployToolkit.DeployApplicationPs1File
    {
        public DeployApplicationPs1File(string text) : base(text)
        {
        }

        protected override void InitFragments(RootFragment psFile, ITextFragmentBuilder<RootFragment> ps1FileFragmentBuilder)
        {
            this.SessionVariables = new AdtSessionVariables();

            this.PreInstall = new PreInstallScript(psFile);
            this.Install = new InstallScript(psFile, ps1FileFragmentBuilder);
            this.PostInstall = new PostInstallScript(psFile, AdtVersion.V3);

            this.PreUninstall = new PreUninstallScript(psFile);
            this.Uninstall = new UninstallScript(psFile, ps1FileFragmentBuilder);
            this.PostUninstall = new PostUninstallScript(psFile, AdtVersion.V3);

            this.PreRepair = new PreRepairScript(psFile);
            this.Repair = new RepairScript(psFile, ps1FileFragmentBuilder);
            this.PostRepair = new PostRepairScript(psFile, AdtVersion.V3);
        }
    }
}

/*
 * Builds the version-4 view of a deployment script from its parsed fragments. It creates the
 * $adtSession variables and the pre, main and post script sections for install, uninstall and
 * repair.
 */
namespace GarvoMex.AppDeployToolkit.V4
{
    internal class DeployApplicationPs1File : AppDeployToolkit.DeployApplicationPs1File
    {
        public DeployApplicationPs1File(string text) : base(text)
        {
        }

        /// <summary>
        /// Each object receives the same parsed root. Only the three main sections also get the
        /// fragment builder, and only the three post sections get the V4 version marker.
        /// </summary>
        protected override void InitFragments(RootFragment psFile, ITextFragmentBuilder<RootFragment> ps1FileFragmentBuilder)
        {
            this.SessionVariables = new AdtSessionVariables(psFile);

            this.PreInstall = new PreInstallScript(psFile);
            this.Install = new InstallScript(psFile, ps1FileFragmentBuilder);
            this.PostInstall = new PostInstallScript(psFile, AdtVersion.V4);

            this.PreUninstall = new PreUninstallScript(psFile);
            this.Uninstall = new UninstallScript(psFile, ps1FileFragmentBuilder);
            this.PostUninstall = new PostUninstallScript(psFile, AdtVersion.V4);

            this.PreRepair = new PreRepairScript(psFile);
            this.Repair = new RepairScript(psFile, ps1FileFragmentBuilder);
            this.PostRepair = new PostRepairScript(psFile, AdtVersion.V4);
        }
    }
}

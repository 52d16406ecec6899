namespace GarvoMex.AppDeployToolkit.V41
{
    /// <summary>
    /// A v4.1 or later script: the v4 model with the v4.1 session variables.
    /// </summary>
    internal class DeployApplicationPs1File : V4.DeployApplicationPs1File
    {
        public DeployApplicationPs1File(string text) : base(text)
        {
        }

        protected override void InitFragments(RootFragment psFile, ITextFragmentBuilder<RootFragment> ps1FileFragmentBuilder)
        {
            base.InitFragments(psFile, ps1FileFragmentBuilder);
            this.SessionVariables = new AdtSessionVariables(psFile);
        }
    }
}

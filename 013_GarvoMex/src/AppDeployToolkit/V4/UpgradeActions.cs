/*
 * Supplies the v4 forms of the three removal scripts to the base class's upgrade handling. New
 * scripts are built at the parent fragment's depth, and a region already in the script is turned
 * back into its script object by matching the region's name.
 */
namespace GarvoMex.AppDeployToolkit.V4
{
    /// <summary>
    /// The upgrade actions of a v4 script.
    /// </summary>
    internal class UpgradeActions : AppDeployToolkit.UpgradeActions
    {
        public UpgradeActions(CompositeTextFragment fragment) : base(fragment)
        {
        }

        protected override IRemoveMsiUsingProductCodeScript NewRemoveMsiUsingProductCodeScript(CompositeTextFragment parentFragment)
            => new RemoveMsiUsingProductCodeScript(parentFragment.Depth);

        protected override IRemoveExeUsingCommandLineScript NewRemoveExeUsingCommandLineScript(CompositeTextFragment parentFragment)
            => new RemoveExeUsingCommandLineScript(parentFragment.Depth);

        protected override IRemoveMsiUsingProductNameScript NewRemoveMsiUsingProductNameScript(CompositeTextFragment parentFragment)
            => new RemoveMsiUsingProductNameScript(parentFragment.Depth);

        protected override bool TryCreateUpgradeActionFromRegion(RegionFragment region, out IUpgradeAction upgradeAction)
        {
            string name = region.RegionName;
            // The region name is compared with each script's Region constant in turn. A name that
            // matches none leaves upgradeAction null, so the method returns false and the region
            // is not taken as an upgrade action.
            upgradeAction = name == RemoveMsiUsingProductCodeScript.Region ? new RemoveMsiUsingProductCodeScript(region)
                : name == RemoveExeUsingCommandLineScript.Region ? new RemoveExeUsingCommandLineScript(region)
                : name == RemoveMsiUsingProductNameScript.Region ? new RemoveMsiUsingProductNameScript(region)
                : null;
            return upgradeAction != null;
        }
    }
}

/*
 * Holds the settings of an upgrade action kept under the region RemoveMSI_ProductName: product
 * name, continue-on-error flag and parameters, as plain properties. Construction is passed to
 * BaseUpgradeAction by level or by existing region.
 */
namespace GarvoMex.AppDeployToolkit;

public abstract class RemoveMsiUsingProductNameScript : BaseUpgradeAction,
    IRemoveMsiUsingProductNameScript
{
    public static readonly string Region = "RemoveMSI_ProductName";
    public RemoveMsiUsingProductNameScript(int level) : base(Region, level)
    {
    }

    public RemoveMsiUsingProductNameScript(RegionFragment region) : base(region)
    {
    }

    private string _productName;
    public string ProductName
    {
        get => _productName;
        set => _productName = value;
    }

    private bool _continueOnError;
    public bool ContinueOnError
    {
        get => _continueOnError;
        set => _continueOnError = value;
    }

    private string _parameters;
    public string Parameters
    {
        get => _parameters;
        set => _parameters = value;
    }
}

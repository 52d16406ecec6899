/*
 * Holds the settings of an upgrade action kept under the region RemoveMSI_ProductCode: product
 * name, version, product code, parameters and a continue-on-error flag, all plain get/set
 * properties with no validation. One constructor takes a nesting level, the other an existing
 * RegionFragment, and both pass it to BaseUpgradeAction.
 */
using System.ComponentModel.Design;

namespace GarvoMex.AppDeployToolkit;

internal abstract class RemoveMsiUsingProductCodeScript : BaseUpgradeAction,
    IRemoveMsiUsingProductCodeScript
{
    public static readonly string Region = "RemoveMSI_ProductCode";

    public RemoveMsiUsingProductCodeScript(int level) : base(Region, level)
    {
    }

    public RemoveMsiUsingProductCodeScript(RegionFragment region) : base(region)
    {
    }


    //ProductName
    private string _productName;

    public string ProductName
    {
        get => _productName;
        set => _productName = value;
    }

    //ProductVersion
    private string _productVersion;

    public string ProductVersion
    {
        get => _productVersion;
        set => _productVersion = value;
    }

    //ProductCode
    private string _productCode;

    public string ProductCode
    {
        get => _productCode;
        set => _productCode = value;
    }

    private string _parameters;
    public string Parameters
    {
        get => _parameters;
        set => _parameters = value;
    }

    //ContinueOnError
    private bool _continueOnError;

    public bool ContinueOnError
    {
        get => _continueOnError;
        set => _continueOnError = value;
    }
}

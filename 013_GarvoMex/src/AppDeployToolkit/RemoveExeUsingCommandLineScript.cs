/*
 * Holds the settings of an upgrade action kept under the region RemoveEXE_CommandLine: product
 * name, version, uninstaller path, parameters and a continue-on-error flag, all plain get/set
 * properties. A static helper reads the uninstaller path from a $uninstallExePath assignment in
 * script text.
 */
using SelraTix.Commons;
using GarvoMex.AppDeployToolkit.RegularExpressions;

namespace GarvoMex.AppDeployToolkit;

internal abstract class RemoveExeUsingCommandLineScript : BaseUpgradeAction,
    IRemoveExeUsingCommandLineScript
{
    public const string Region = "RemoveEXE_CommandLine";

    public RemoveExeUsingCommandLineScript(int level) : base(Region, level)
    {
    }

    public RemoveExeUsingCommandLineScript(RegionFragment region) : base(region)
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

    //UninstallExePath
    private string _uninstallExePath;

    public string UninstallExePath
    {
        get => _uninstallExePath;
        set => _uninstallExePath = value;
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
    
    #region StaticParsingLogic

    protected static readonly RegexGroupParser<string> UninstallExePathParser = new(@"\$uninstallExePath\s*=\s*""(.*)""", new[] { 1 }, null);

    protected static readonly RegexGroupParser<string> UninstallExeAltPathParser = new(@"\$uninstallExePath\s*=\s*'(.*)'", new[] { 1 }, null);
    
    protected static string GetUninstallExePath(string fragment)
    {
        string uninstallExePath = UninstallExePathParser.Read(fragment);
        if (uninstallExePath.IsEmpty())
        {
            uninstallExePath = UninstallExeAltPathParser.Read(fragment);
        }
        return uninstallExePath;
    }
    #endregion
}

/*
 * Supplies the about screen with product, version and license details. The constructor fills in
 * product and version once from the app info and then reads the license. ChangeLicense shows the
 * activation dialog and reads the license again afterwards, so the screen shows whatever was
 * activated. Two helpers turn the license edition and type into display text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Licensing;
using GarvoMex.Base;
using GarvoMex.UI.Commands;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI.Settings;

internal partial class AboutAppViewModel : ObservableObject
{
    private readonly LicenseManager _licenseManager;
    private readonly IDialogManager _dialogManager;

    [ObservableProperty] private string _product;
    [ObservableProperty] private string _version;
    [ObservableProperty] private string _licenseEdition;
    [ObservableProperty] private string _licenseType;
    [ObservableProperty] private int? _licenseCount;
    [ObservableProperty] private string _companyLicensedTo;
    [ObservableProperty] private string _emailRegisteredTo;
    [ObservableProperty] private DateTime? _supportExpires;

    public AboutAppViewModel(LicenseManager licenseManager, IDialogManager dialogManager, MwAppInfo mwAppInfo)
    {
        _licenseManager = licenseManager;
        _dialogManager = dialogManager;
        
        Product = mwAppInfo.ProductName;
        Version = mwAppInfo.VersionDisplay;
        InitLicenseFields();
    }

    /// <summary>
    /// Without a license only the edition is set, to Community; the other license fields are not
    /// assigned.
    /// </summary>
    private void InitLicenseFields()
    {
        License license = _licenseManager.GetLicense();
        if (license is not null)
        {
            LicenseEdition = FormatLicenseEdition(license.Edition);
            LicenseType = FormatLicenseType(license);
            LicenseCount = license.LicenseCount;
            CompanyLicensedTo = license.Company;
            EmailRegisteredTo = license.Email;
            SupportExpires = license.ExpirationDate;
        }
        else
        {
            LicenseEdition = "Community";
        }
    }

    /// <summary>
    /// Pro, Standard and Floating all show as Professional; any edition not listed here falls back
    /// to Community.
    /// </summary>
    private string FormatLicenseEdition(SelraTix.Licensing.LicenseEdition licenseEdition)
    {
        return licenseEdition switch
        {
            SelraTix.Licensing.LicenseEdition.Trial => "Trial",
            SelraTix.Licensing.LicenseEdition.Pro => "Professional",
            SelraTix.Licensing.LicenseEdition.Standard => "Professional",
            SelraTix.Licensing.LicenseEdition.Floating => "Professional",
            SelraTix.Licensing.LicenseEdition.SP => "Service Provider",
            _ => "Community"
        };
    }

    /// <summary>
    /// A Trial edition is checked first and wins over the license type. Any type other than
    /// Perpetual or Subscription reaches the final return and shows Community.
    /// </summary>
    private string FormatLicenseType(License license)
    {
        if (license.Edition == SelraTix.Licensing.LicenseEdition.Trial)
        {
            return "Trial | Per-user";
        }
        else
        {
            if (license.Type == SelraTix.Licensing.LicenseType.Perpetual)
            {
                return "Perpetual | Per-user";
            }
            else if (license.Type == SelraTix.Licensing.LicenseType.Subscription)
            {
                return "Subscription | Per-user";
            }
        }

        return "Community";
    }

    [RelayCommand]
    private async Task ChangeLicense()
    {
        // A new dialog view model is taken from the service container each time. The license is
        // read again only after the awaited dialog closes.
        ActivateLicenseDialogViewModel dialogViewModel = Ioc.Default.GetService<ActivateLicenseDialogViewModel>();
        await _dialogManager.ShowDialogAsync(dialogViewModel);
        InitLicenseFields();
    }
}

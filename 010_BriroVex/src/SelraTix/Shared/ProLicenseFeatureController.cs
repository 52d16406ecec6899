using SelraTix.Commons;
using SelraTix.Licensing;

namespace SelraTix.Shared
{
    /// <summary>
    /// Which features the licence opens: the professional ones with a Pro (or trial, standard, SP,
    /// floating) licence, as the LicenseManager that the program registered last validated it.
    /// </summary>
    public static class ProLicenseFeatureController
    {
        public static bool IsProLicense => DependencyManager.Find<LicenseManager>().IsProLicense;

        public static bool IsTrialLicense => DependencyManager.Find<LicenseManager>().IsTrialLicense;
    }
}

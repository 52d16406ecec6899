using System;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Presentation;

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

        /// <summary>
        /// Tells that the feature needs a professional licence: the affirmative answer runs
        /// openPricing, the first auxiliary one activate; any other answer does nothing.
        /// </summary>
        public static async Task ShowProRequiredWindow(MetroDialogSettings settings, MessageDialogStyle style, Action openPricing, Action activate)
        {
            var result = await WindowManager.ShowMessageAsync("Professional licence required",
                "This feature is available only with a professional licence. Would you like to see the licence options?", style, settings);

            if (result == MessageDialogResult.Affirmative)
            {
                openPricing();
            }
            else if (result == MessageDialogResult.FirstAuxiliary)
            {
                activate();
            }
        }
    }
}

/*
 * Supplies the text and upgrade action for the dialog shown when a gated feature is used. The
 * constructor picks a description from the optional feature value. The upgrade command opens the
 * pricing page through the shared hyperlink commands, and a static property exposes the
 * all-features page address for binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoMex.UI.Commands;

namespace GarvoMex.UI.Help;

internal partial class ProFeatureDialogViewModel : ObservableObject
{
    private const string AllFeaturesNavigateUriConst = "https://www.vendor.example/features";
    private const string PricingNavigateUriConst = "https://www.vendor.example/pricing#Product";
    private const string ScriptExplorerFeatureDescription = "Script Explorer is only available for Pro users.";
    private const string DigitalSignatureFeatureDescription = "Digital Signature is only available for Pro users.";

    public ProFeatureDialogViewModel(ProFeature? proFeature = null)
    {
        // A null or unlisted feature falls to the default arm, so the description is empty rather
        // than null.
        _featureDescription = proFeature switch
        {
            ProFeature.ScriptExplorer => ScriptExplorerFeatureDescription,
            ProFeature.DigitalSignature => DigitalSignatureFeatureDescription,
            _ => string.Empty,
        };
    }

    public static string AllFeaturesNavigateUri => AllFeaturesNavigateUriConst;

    [ObservableProperty]
    private string _featureDescription;

    /// <summary>
    /// The toolkit generates an UpgradeToProCommand property from this method for XAML to bind to.
    /// </summary>
    [RelayCommand]
    private static void UpgradeToPro()
    {
        CommandsLocator.HyperlinkCommands.OpenWebCommand.Execute(PricingNavigateUriConst);
    }

    internal enum ProFeature
    {
        ScriptExplorer,
        DigitalSignature,
    }
}

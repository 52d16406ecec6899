// A way of signing the toolkit files that the digital signature page offers (certificate file,
// certificate thumbprint, Trusted Signing): what the page shows, saves and runs.
using SelraTix.Commons;

namespace GarvoMex.UI.DigitalSignature;

internal interface ISigningMethodViewModel
{
    string DisplayName { get; }

    string ConfigName { get; }

    void Sign(string projectLocation, IEnumerable<string> signables, ProgressCallback progressCallback);

    void SaveToSettings();

    ISigningMethodViewModel Clone();
}

/*
 * Holds what every signing method shares: the timestamp server URL with its validation, saving it
 * to SigningSettings, and the abstract Sign, Clone and naming members. Subclasses call the base
 * constructor to load settings and the copy constructor when they clone.
 */
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.Signature;
using SelraTix.WinUI.Commons.Controls;
using GarvoMex.UI.Validation;

namespace GarvoMex.UI.DigitalSignature;

internal abstract partial class SigningMethodViewModel : ObservableValidatorExt, ISigningMethodViewModel
{
    /// <summary>
    /// The only suggested timestamp server; it is also the default when settings hold none.
    /// </summary>
    private static readonly ImmutableList<string> TimestampServersList =
    [
        "http://timestamp.acs.microsoft.com",
    ];

    private readonly SigningSettings _signingSettings;

    public abstract string DisplayName { get; }

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [ValidUrl(ErrorMessage = "Timestamp server is not a valid URL.")]
    [property: DataCardMetadata(Name = "Timestamp server", ItemSource = nameof(TimestampServers))]
    private string _timeStampServerUrl;
    public abstract string ConfigName { get; }

    public SigningMethodViewModel(SigningSettings signingSettings)
    {
        _signingSettings = signingSettings;
        // An empty saved value falls back to the first list entry, so a fresh install starts with
        // a timestamp server filled in.
        _timeStampServerUrl = StringExtensions.IsNotEmpty(signingSettings.TimeStampServerUrl)
            ? signingSettings.TimeStampServerUrl
            : TimestampServers.FirstOrDefault();
    }

    /// Clone constructor.
    protected SigningMethodViewModel(SigningMethodViewModel self)
    {
        _signingSettings = self._signingSettings;
        // The copy shares the same SigningSettings object; only the edited values are copied.
        _timeStampServerUrl = self._timeStampServerUrl;
    }

    public ImmutableList<string> TimestampServers => TimestampServersList;
    public SigningSettings SigningSettings => _signingSettings;

    public abstract void Sign(string projectLocation, IEnumerable<string> signables, ProgressCallback progressCallback);

    /// <summary>
    /// Overrides add their own fields and call this so the timestamp URL is always saved as well.
    /// </summary>
    public virtual void SaveToSettings()
    {
        SigningSettings.TimeStampServerUrl = TimeStampServerUrl;
    }

    public abstract ISigningMethodViewModel Clone();

    protected static string FormatSigningFileMessage(string signable) => $"Signing {signable}";

    // Custom validation attribute: accepts empty values or absolute http/https URLs.
    protected class ValidUrlAttribute : ValidationAttribute
    {
        /// <summary>
        /// Empty input passes, so the timestamp server is optional; anything else must be an
        /// absolute URL with an http or https scheme.
        /// </summary>
        public override bool IsValid(object? value)
        {
            if (value is not string str)
            {
                return true;
            }

            if (string.IsNullOrEmpty(str))
            {
                return true;
            }

            // A bare host such as "example.com" is not an absolute URI and fails here.
            if (!Uri.TryCreate(str, UriKind.Absolute, out Uri? url))
            {
                return false;
            }

            if (url.Scheme != Uri.UriSchemeHttps && url.Scheme != Uri.UriSchemeHttp)
            {
                return false;
            }

            return true;
        }
    }
}

/*
 * Configures and runs signing with a Trusted Signing account: endpoint, account name, certificate
 * profile and optional correlation ID. Endpoint stores the URL that is saved and used for signing,
 * while EndpointText holds what the combo box shows, either a region label from Endpoints or a URL
 * the user typed. OnEndpointTextChanged maps the text back to the URL. Sign writes a temporary
 * manifest, gets the certificate to learn its hash algorithm, then signs each file through
 * SignTool and reports progress. The manifest is deleted on every exit path.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.Package;
using SelraTix.Package.Helpers;
using SelraTix.Package.Serialization;
using SelraTix.Signature;
using SelraTix.WinUI.Commons.Controls;

namespace GarvoMex.UI.DigitalSignature;

internal partial class TrustedSigningViewModel : SigningMethodViewModel
{
    /// <summary>
    /// Holds the raw URL; it is set only through OnEndpointTextChanged or the constructors, never
    /// from the UI directly.
    /// </summary>
    [ObservableProperty]
    private string _endpoint;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Endpoint is required.")]
    [ValidEndpoint(ErrorMessage = "Endpoint is not a valid URL.")]
    [property: DataCardMetadata(Name = "Account endpoint", ItemSource = $"{nameof(Endpoints)}.Values")]
    private string _endpointText;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Account name is required.")]
    [property: DataCardMetadata(Name = "Account name")]
    private string _accountName;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Certificate profile name is required.")]
    [property: DataCardMetadata(Name = "Certificate profile name")]
    private string _certProfileName;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "CorrelationId (optional)")]
    private string _correlationId;


    public TrustedSigningViewModel(SigningSettings signingSettings) : base(signingSettings)
    {
        _endpoint = StringExtensions.IsNotEmpty(signingSettings.TrustedSigningEndpoint)
            ? signingSettings.TrustedSigningEndpoint
            : Endpoints.First().Key;
        if (
            StringExtensions.IsNotEmpty(_endpoint)
            && Endpoints.TryGetValue(_endpoint, out string? endpointText)
        )
        {
            // The backing field is assigned directly, so OnEndpointTextChanged does not run during
            // construction and Endpoint keeps its loaded value.
            _endpointText = endpointText;
        }
        else
        {
            _endpointText = _endpoint;
        }

        _accountName = signingSettings.TrustedSigningAccountName;
        _certProfileName = signingSettings.TrustedSigningCertProfileName;
        _correlationId = signingSettings.TrustedSigningCorrelationId;
    }

    /// Clone constructor.
    private TrustedSigningViewModel(TrustedSigningViewModel self) : base(self)
    {
        _endpoint = self._endpoint;
        _endpointText = self._endpointText;
        _accountName = self._accountName;
        _certProfileName = self._certProfileName;
        _correlationId = self._correlationId;
    }

    public override string DisplayName => "Trusted Signing";
    public override string ConfigName => nameof(TrustedSigningViewModel);

    public override void Sign(string projectLocation, IEnumerable<string> signables, ProgressCallback progressCallback)
    {
        // Sign all files with Trusted Signing
        progressCallback.AddTotal(signables.Count());
        AzureTrustedSigningSignature signature = new()
        {
            Endpoint = Endpoint,
            CodeSigningAccountName = AccountName,
            CertificateProfileName = CertProfileName,
            CorrelationId = CorrelationId,
            Credentials =
            [
                AzureTrustedSigningCredentials.SharedTokenCacheCredential,
                AzureTrustedSigningCredentials.InteractiveBrowserCredential,
            ],
            // Use the user's temp directory to store the manifest file
            ManifestFile = Path.Combine(
                AppTempDirManager.GetTempFilesAltDirPath(),
                $"manifest-{Guid.NewGuid()}.json"
            ),
        };
        try
        {
            // The manifest must exist on disk before the certificate lookup and the SignTool
            // calls, which read it through ManifestFile.
            AzureTrustedSigningManifestSerializer.Serialize(signature);
            string hashingAlgorithm;
            try
            {
                progressCallback.SetMessage("Authenticating...");
                using var cert = DigitalSignatureHelpers.GetAzureTrustedSigningCertificate(
                    signature,
                    progressCallback.CancellationToken
                );
                // The hash algorithm is read from the account's certificate, so each file is
                // signed with the algorithm that matches it.
                hashingAlgorithm = cert.GetHashingAlgorithmName();
            }
            catch (Exception ex)
            {
                // Cancelling during authentication, possibly wrapped in another exception, ends
                // signing quietly; any other failure is passed to the caller.
                if(ex.Unwrap() is TaskCanceledException)
                {
                    return;
                }

                throw;
            }
            var timeout = DigitalSignatureHelpers.GetSigningTimeout();
            // After authentication the progress switches to a determinate count of files.
            progressCallback.AsIndeterminate(false);

            foreach (string signable in signables)
            {
                // Cancellation is checked before each file, so files already signed stay signed
                // and the rest are skipped.
                if(progressCallback.CancellationToken.IsCancellationRequested)
                {
                    return;
                }
                
                // Signables are treated as paths relative to projectLocation.
                string path = Path.Combine(projectLocation, signable);

                progressCallback.SetMessage(FormatSigningFileMessage(signable));

                // The shared timeout and the cancellation token apply to each file separately.
                SignTool.SignWithTrustedSigning(path, hashingAlgorithm, TimeStampServerUrl, signature.ManifestFile, null, null, timeout, progressCallback.CancellationToken);

                progressCallback.AddProcessed();
            }
        }
        finally
        {
            // Delete the manifest file
            ActionsExtensions.SafeInvoke(() => File.Delete(signature.ManifestFile));
        }
    }

    public override void SaveToSettings()
    {
        // Endpoint, the URL, is saved and not the display label; the base call then adds the
        // timestamp server.
        SigningSettings.TrustedSigningEndpoint = Endpoint;
        SigningSettings.TrustedSigningAccountName = AccountName;
        SigningSettings.TrustedSigningCertProfileName = CertProfileName;
        SigningSettings.TrustedSigningCorrelationId = CorrelationId;
        base.SaveToSettings();
    }

    public override ISigningMethodViewModel Clone()
    {
        return new TrustedSigningViewModel(this);
    }

    partial void OnEndpointTextChanged(string value)
    {
        string? endpointValue = Endpoints.Where(e => e.Value.Equals(value)).Select(e => e.Key).FirstOrDefault();
        if (StringExtensions.IsNotEmpty(endpointValue))
        {
            this.Endpoint = endpointValue;
        }
        else
        {
            // Text that matches no label, such as a typed custom URL, is used as the endpoint
            // unchanged.
            this.Endpoint = value;
        }
    }

    /// <summary>
    /// Keys are endpoint URLs and values are the labels shown in the combo box through the
    /// "Endpoints.Values" item source.
    /// </summary>
    public static ReadOnlyDictionary<string, string> Endpoints { get; } =
        new(
            new Dictionary<string, string>
            {
                {
                    "https://eus.codesigning.azure.net",
                    "East US - https://eus.codesigning.azure.net"
                },
                {
                    "https://wcus.codesigning.azure.net",
                    "West Central US - https://wcus.codesigning.azure.net"
                },
                {
                    "https://wus3.codesigning.azure.net",
                    "West US 3 - https://wus3.codesigning.azure.net"
                },
                {
                    "https://wus2.codesigning.azure.net",
                    "West US 2 - https://wus2.codesigning.azure.net"
                },
                {
                    "https://neu.codesigning.azure.net",
                    "North Europe - https://neu.codesigning.azure.net"
                },
                {
                    "https://weu.codesigning.azure.net",
                    "West Europe - https://weu.codesigning.azure.net"
                }
            }
        );

    // Custom validation attribute 
    // Allows endpoints from the Endpoints dictionary or any valid url format
    private class ValidEndpointAttribute : ValidationAttribute
    {
        private static readonly ValidUrlAttribute ValidUrlAttribute = new();

        public override bool IsValid(object? value)
        {
            if (value is not string str)
            {
                return true;
            }

            // Empty input passes here because the Required attribute reports it.
            if (StringExtensions.IsEmpty(str))
            {
                return true;
            }

            // Labels are accepted because the field holds the label when a listed region is
            // chosen, and a label is not a valid URL.
            if (Endpoints.Values.Contains(str))
            {
                return true;
            }

            return ValidUrlAttribute.IsValid(str);
        }
    }
}

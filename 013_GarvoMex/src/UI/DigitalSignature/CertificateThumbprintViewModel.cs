/*
 * Signs project files with a certificate already installed in a Windows certificate store,
 * identified by its thumbprint. The constructor takes the thumbprint from SigningSettings, and a
 * nested validation attribute checks it as it changes. SaveToSettings writes it back and Clone
 * copies it. Sign looks the certificate up once to get the hashing algorithm and store location,
 * then passes the thumbprint and that location to SignTool for each file, stopping early on
 * cancellation.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Commons;
using SelraTix.Signature;
using SelraTix.WinUI.Commons.Controls;

namespace GarvoMex.UI.DigitalSignature;

internal partial class CertificateThumbprintViewModel : SigningMethodViewModel
{
    [ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessage = "Thumbprint is required."), ValidCertificateThumbprint]
    [property: DataCardMetadata(Name = "Thumbprint")]
    private string _thumbprint;

    public CertificateThumbprintViewModel(SigningSettings signingSettings) : base(signingSettings)
    {
        _thumbprint = signingSettings.CertificateThumbprint!;
    }

    /// <summary>
    /// Used only by Clone; the field is assigned directly, so no change notification or validation
    /// runs.
    /// </summary>
    private CertificateThumbprintViewModel(CertificateThumbprintViewModel self) : base(self)
    {
        _thumbprint = self._thumbprint;
    }

    public override string DisplayName => "Certificate thumbprint";

    public override string ConfigName => nameof(CertificateThumbprintViewModel);

    public override void Sign(string projectLocation, IEnumerable<string> signables, ProgressCallback progressCallback)
    {
        progressCallback.AddTotal(signables.Count());

        // The lookup also yields the store location, which SignTool needs to find the same
        // certificate again for every file.
        using (X509Certificate2? certificate = CertificateHelpers.FindCertificateByThumbprint(Thumbprint, out StoreName storeName, out StoreLocation storeLocation))
        {
            string hashingAlgorithm = CertificateHelpers.GetHashingAlgorithmName(certificate);

            progressCallback.AsIndeterminate(false);

            foreach (string signable in signables)
            {
                // Checked before each file; on cancel the remaining files are skipped and not
                // counted.
                if (progressCallback.CancellationToken.IsCancellationRequested)
                {
                    return;
                }

                string signablePath = System.IO.Path.Combine(projectLocation, signable);

                progressCallback.SetMessage(FormatSigningFileMessage(signable));
                SignTool.SignWithThumbprint(signablePath, hashingAlgorithm, TimeStampServerUrl, Thumbprint, storeLocation, null, null, progressCallback.CancellationToken);
                progressCallback.AddProcessed();
            }
        }
    }

    public override void SaveToSettings()
    {
        SigningSettings.CertificateThumbprint = Thumbprint;

        base.SaveToSettings();
    }

    public override ISigningMethodViewModel Clone()
    {
        return new CertificateThumbprintViewModel(this);
    }

    class ValidCertificateThumbprintAttribute : ValidationAttribute
    {
        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            // Null passes here, so the Required attribute alone reports a missing thumbprint.
            if (value is not string thumbprint)
            {
                return ValidationResult.Success!;
            }

            // Checks run in order and the first failure wins; e.g. an expired certificate without
            // a private key reports only the expiry message.
            using (X509Certificate2? certificate = Read(thumbprint))
            {
                if (certificate == null)
                {
                    return new ValidationResult("Certificate with this thumbprint does not exist in Personal store.");
                }

                if (!Verify(certificate))
                {
                    return new ValidationResult("Certificate with this thumbprint has expired, is not valid yet or is not trusted.");
                }

                if (!certificate.HasPrivateKey)
                {
                    return new ValidationResult("Failed to resolve private key for certificate with this thumbprint.");
                }

                return ValidationResult.Success!;
            }
        }

        /// <summary>
        /// Any exception from the lookup is treated like no match, so it surfaces as the not-found
        /// message.
        /// </summary>
        static X509Certificate2? Read(string thumbprint)
        {
            try
            {
                return CertificateHelpers.FindCertificateByThumbprint(thumbprint, out StoreName _, out StoreLocation _);

            }
            catch
            {
                return null!;
            }
        }

        /// <summary>
        /// An exception during the chain check counts as not valid.
        /// </summary>
        static bool Verify(X509Certificate2 certificate)
        {
            try
            {
                return certificate.Verify();
            }
            catch
            {
                return false;
            }
        }
    }
}

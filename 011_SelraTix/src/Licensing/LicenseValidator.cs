/*
 * Turns a license key into a License by trying two signed formats in turn, using a certificate
 * loaded from an embedded resource, and then runs the email, version and date checks. The first
 * check that fails decides the result and its message. A key that fails IsNotEmpty, or that
 * neither format can read, ends as INVALID with a generic message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelraTix.Commons;
using SelraTix.Security.Cryptography.Xml;

namespace SelraTix.Licensing
{
    public class LicenseValidator
    {
        /// <summary>
        /// Checks run in this order and stop at the first INVALID, so an email mismatch is reported
        /// before any expiry.
        /// </summary>
        private static readonly IReadOnlyCollection<ILicenseValidator> Validators = new List<ILicenseValidator>
        {
            new EmailValidator(),
            new VersionValidator(),
            new LicenseDateValidator()
        }.AsReadOnly();

        public LicenseValidationResult Validate(LicenseValidationParams validationParams)
        {
            if (validationParams.LicenseKey.IsNotEmpty())
            {
                var key = LoadResource(validationParams.CertPath);
                // Removes spaces and the platform newline sequence so that a key pasted across
                // several lines still verifies.
                var licenseKeyFormatted = validationParams.LicenseKey.Replace(" ", string.Empty).Replace(Environment.NewLine, string.Empty);
                License license = null;

                // The signed-XML reader runs first. TryReadLicense skips the JWT attempt once a
                // license has been read, and it swallows exceptions from either reader.
                TryReadLicense(ref license, () => MpSingedXml.Verify<License>(licenseKeyFormatted, key));
                TryReadLicense(ref license, () =>
                {
                    // The same certificate bytes serve both formats; here they become the X509
                    // signing key for the JWT check.
                    using (var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(key))
                    {
                        var securityKey = new Microsoft.IdentityModel.Tokens.X509SecurityKey(cert);
                        return JwtLicenseVerifier.Verify(licenseKeyFormatted, securityKey);
                    }
                }
                );

                if (license != null)
                {
                    foreach (var validator in Validators)
                    {
                        if (validator.Validate(license, validationParams, out var validationMsg) == LicenseStatus.INVALID)
                        {
                            return new LicenseValidationResult(null, LicenseStatus.INVALID, validationMsg, validationParams.LicenseKey);
                        }
                    }

                    // All validations are good
                    return new LicenseValidationResult(license, LicenseStatus.VALID, null, validationParams.LicenseKey);
                }
            }

            return new LicenseValidationResult(null, LicenseStatus.INVALID, "Invalid license key", validationParams.LicenseKey);
        }

        private static void TryReadLicense(ref License license, Func<License> readLicenseAttempt)
        {
            if (license == null)
            {
                try
                {
                    license = readLicenseAttempt.Invoke();
                }
                catch
                {
                    // Ignore invalid/corrupt license keys (throws exceptions), as they are catched at the end of Validate
                }
            }
        }

        private static byte[] LoadResource(string resource)
        {
            // The resource is looked up in this assembly first and then in the entry assembly, by
            // its full manifest resource name.
            var thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            using (var result = new MemoryStream())
            {
                // The app may embed the certificate itself (GarvoMex: "GarvoMex.Resources.SelraTix.cer").
                var file = thisExe.GetManifestResourceStream(resource) ?? System.Reflection.Assembly.GetEntryAssembly()?.GetManifestResourceStream(resource);
                file.CopyTo(result);

                return result.ToArray();
            }
        }
    }
}

/*
 * Immutable bundle of the inputs for one validation: the key, the email, the product, the
 * application version, and the manifest resource name that LicenseValidator loads the certificate
 * from. Instances are built through the static Create method.
 */
using System;

namespace SelraTix.Licensing
{
    public class LicenseValidationParams
    {
        protected LicenseValidationParams(string licenseKey, string email, string product, Version version, string certPath)
        {
            LicenseKey = licenseKey;
            Email = email;
            Product = product;
            Version = version;
            CertPath = certPath;
        }

        public string LicenseKey { get; }

        public string Email { get; }

        public string Product { get; }

        /// <summary>
        /// VersionValidator compares against Build, which is -1 when the Version was created with
        /// only major and minor parts.
        /// </summary>
        public Version Version { get; }

        public string CertPath { get; }

        public static LicenseValidationParams Create(string licenseKey, string email, string product, Version version, string certPath)
        {
            return new LicenseValidationParams(licenseKey, email, product, version, certPath);
        }
    }
}

using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SelraTix.Signature
{
    /// <summary>
    /// The certificates signing takes: a PFX file, or one found by thumbprint in the user's or the machine's store.
    /// </summary>
    public static class CertificateHelpers
    {
        public static X509Certificate2 ReadCertificate(string path, string password)
        {
            return new X509Certificate2(path, password);
        }

        /// <summary>
        /// Looks in My of the current user, then of the local machine; null when neither holds it.
        /// </summary>
        public static X509Certificate2 FindCertificateByThumbprint(string thumbprint, out StoreName storeName, out StoreLocation storeLocation)
        {
            storeName = StoreName.My;
            foreach (StoreLocation location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                using (var store = new X509Store(StoreName.My, location))
                {
                    store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                    X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, (thumbprint ?? string.Empty).Replace(" ", string.Empty), false);
                    if (found.Count > 0)
                    {
                        storeLocation = location;
                        return found[0];
                    }
                }
            }

            storeLocation = StoreLocation.CurrentUser;
            return null;
        }

        /// <summary>
        /// The file digest signtool takes for the certificate (/fd): the hash of its own signature, SHA256 at least.
        /// </summary>
        public static string GetHashingAlgorithmName(this X509Certificate2 certificate)
        {
            string algorithmName = certificate.SignatureAlgorithm.FriendlyName ?? string.Empty;
            if (algorithmName.IndexOf("sha512", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return HashAlgorithmName.SHA512.Name;
            }
            if (algorithmName.IndexOf("sha384", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return HashAlgorithmName.SHA384.Name;
            }
            return HashAlgorithmName.SHA256.Name;
        }
    }
}

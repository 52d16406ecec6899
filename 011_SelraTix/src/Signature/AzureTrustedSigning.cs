using System.Collections.Generic;

namespace SelraTix.Signature
{
    /// <summary>
    /// The Azure credential kinds the Trusted Signing client (the signtool dlib) may try.
    /// </summary>
    public enum AzureTrustedSigningCredentials
    {
        EnvironmentCredential,
        WorkloadIdentityCredential,
        ManagedIdentityCredential,
        SharedTokenCacheCredential,
        VisualStudioCredential,
        VisualStudioCodeCredential,
        AzureCliCredential,
        AzurePowerShellCredential,
        AzureDeveloperCliCredential,
        InteractiveBrowserCredential
    }

    /// <summary>
    /// A Trusted Signing account and certificate profile, and the manifest file the dlib reads them from.
    /// </summary>
    public class AzureTrustedSigningSignature
    {
        public string Endpoint { get; set; }

        public string CodeSigningAccountName { get; set; }

        public string CertificateProfileName { get; set; }

        public string CorrelationId { get; set; }

        public List<AzureTrustedSigningCredentials> Credentials { get; set; } = new List<AzureTrustedSigningCredentials>();

        public string ManifestFile { get; set; }
    }
}

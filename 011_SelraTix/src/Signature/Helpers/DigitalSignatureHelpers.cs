// Stand-in: the Trusted Signing service needs an Azure sign-in, a service not available here.
// GetAzureTrustedSigningCertificate refuses with that message, so a Trusted Signing run ends with
// an error the page shows; the certificate and thumbprint methods sign through signtool as written.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using SelraTix.Signature;

namespace SelraTix.Package.Helpers
{
    public static class DigitalSignatureHelpers
    {
        /// <summary>
        /// How long one file's signing may take (the service round trip included).
        /// </summary>
        public static TimeSpan GetSigningTimeout() => TimeSpan.FromMinutes(5);

        public static X509Certificate2 GetAzureTrustedSigningCertificate(AzureTrustedSigningSignature signature, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            throw new SigningException($"Trusted Signing ({signature.CodeSigningAccountName}/{signature.CertificateProfileName} at {signature.Endpoint}) needs an Azure sign-in, which is not available in this build.");
        }
    }
}

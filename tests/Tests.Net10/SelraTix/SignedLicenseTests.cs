/*
 * Signs licence keys with a throwaway RSA key and checks the two verifiers. The XML key carries an
 * enveloped signature over the whole document and must fail against a different certificate or
 * after its content changes. The token form sends only the payload and signature, so verification
 * relies on the verifier rebuilding the signed header.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Microsoft.IdentityModel.Tokens;
using SelraTix.Licensing;
using SelraTix.Security.Cryptography.Xml;
using Xunit;

namespace Tests.SelraTix
{
    // Keys signed here with a scratch certificate check the verifiers; the shipped placeholder
    // certificate has no private key, so no such key passes the product's licence check.
    public class SignedLicenseTests
    {
        /// <summary>
        /// A self-signed certificate valid for one day. Its DER bytes (RawData) or the certificate
        /// itself is what the verifiers check against.
        /// </summary>
        private static X509Certificate2 NewCertificate(RSA rsa) =>
            new CertificateRequest("CN=test", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1));

        private static string SignXml(string xml, RSA rsa)
        {
            // PreserveWhitespace keeps the text that is hashed identical to the text that is
            // encoded.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            var signedXml = new SignedXml(document) { SigningKey = rsa };
            // An empty URI references the whole document. The enveloped transform leaves the
            // signature element out of its own digest.
            var reference = new Reference(string.Empty);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            // The key is the signed XML in UTF-8, then base64-encoded.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(document.OuterXml));
        }

        [Fact]
        public void XmlLicenseVerifiesOnlyAgainstItsCertificateAndUnchanged()
        {
            using var rsa = RSA.Create(2048);
            using var other = RSA.Create(2048);
            var key = SignXml("<License><Email>user@example.com</Email><Type>Pro</Type><ExpiresInVersion>9600</ExpiresInVersion></License>", rsa);
            // Decodes the key, changes 9600 to 9900 and re-encodes it without re-signing, so the
            // digest no longer matches.
            var tampered = Convert.ToBase64String(Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(Convert.FromBase64String(key)).Replace("9600", "9900")));

            var license = MpSingedXml.Verify<License>(key, NewCertificate(rsa).RawData);

            Assert.Equal("user@example.com", license.Email);
            Assert.Equal(LicenseEdition.Pro, license.Edition);
            Assert.Equal(9600, license.ExpiresInVersion);
            // The signature is intact, but the certificate is not the signer's, so verification
            // returns null.
            Assert.Null(MpSingedXml.Verify<License>(key, NewCertificate(other).RawData));
            Assert.Null(MpSingedXml.Verify<License>(tampered, NewCertificate(rsa).RawData));
        }

        [Fact]
        public void JwtLicenseWithBase64UrlPayloadIsRead()
        {
            using var rsa = RSA.Create(2048);
            var header = "eyJhbGciOiJodHRwOi8vd3d3LnczLm9yZy8yMDAxLzA0L3htbGRzaWctbW9yZSNyc2Etc2hhMjU2Iiwia2lkIjoiOUVEN0U1MjFFODY4NjFBMjUzODhDQkE5QTI4Nzg0OTIwNzJBMzZCRCIsIng1dCI6Im50ZmxJZWhvWWFKVGlNdXBvb2VFa2djcU5yMCIsInR5cCI6IkpXVCJ9";
            var payload = Base64UrlEncoder.Encode("{\"em\":\"user@example.com\",\"o\":\"Acme ~~~ Co\",\"ed\":\"SP\",\"xv\":9600}");
            // The payload must contain base64url characters, so a plain base64 decoder would fail
            // on it.
            Assert.True(payload.Contains('-') || payload.Contains('_'));
            // Signs header.payload with SHA-256 and PKCS#1 padding. The header itself is not
            // passed to Verify, so verification succeeds only if the verifier supplies this same
            // header.
            var signature = Base64UrlEncoder.Encode(rsa.SignData(Encoding.ASCII.GetBytes(header + "." + payload), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

            var license = JwtLicenseVerifier.Verify(payload + "." + signature, new X509SecurityKey(NewCertificate(rsa)));

            Assert.Equal("Acme ~~~ Co", license.Company);
            Assert.Equal(LicenseEdition.SP, license.Edition);
        }
    }
}

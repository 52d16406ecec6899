/*
 * Turns a license key made of a payload and a signature into a full token by prefixing a fixed
 * header, then validates the token's signature against the supplied key. On success it decodes the
 * payload into a License. Verify returns null for an empty key or a failed validation.
 * TryReadLicense returns null for a key that cannot be split, decoded or deserialized.
 */
using System;
using System.Text;
using System.Text.Json;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace SelraTix.Licensing
{
    /// <summary>
    ///     Verifies JWT license keys using JsonWebTokenHandler.
    /// </summary>
    internal sealed class JwtLicenseVerifier
    {
        //This token is expected to have the header value "{"alg":"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256","kid":"9ED7E521E86861A25388CBA9A2878492072A36BD","x5t":"ntflIehoYaJTiMupooeEkgcqNr0","typ":"JWT"}"
        private static readonly string SecurityHeader = "eyJhbGciOiJodHRwOi8vd3d3LnczLm9yZy8yMDAxLzA0L3htbGRzaWctbW9yZSNyc2Etc2hhMjU2Iiwia2lkIjoiOUVEN0U1MjFFODY4NjFBMjUzODhDQkE5QTI4Nzg0OTIwNzJBMzZCRCIsIng1dCI6Im50ZmxJZWhvWWFKVGlNdXBvb2VFa2djcU5yMCIsInR5cCI6IkpXVCJ9";

        public static License Verify(string licenseKey, SecurityKey securityKey)
        {
            if (string.IsNullOrEmpty(licenseKey))
            {
                return null;
            }

            var handler = new JsonWebTokenHandler();

            // Only the signature is checked against IssuerSigningKey. Issuer, audience and
            // lifetime are not validated here, so any expiry rules come from the license's own
            // fields.
            var validationParameters = new TokenValidationParameters
            {
                IssuerSigningKey = securityKey,
                ValidateAudience = false,
                ValidateIssuer = false,
                RequireExpirationTime = false,
                ValidateLifetime = false
            };

            // Merge the security header with the payload
            var securityToken = SecurityHeader + "."
                + licenseKey;

            // The async validation is waited on synchronously, so Verify blocks the calling thread
            // until it completes.
            var validationResult = handler.ValidateTokenAsync(securityToken, validationParameters).GetAwaiter().GetResult();
            if (!validationResult.IsValid)
            {
                return null;
            }

            return TryReadLicense(licenseKey);
        }

        private static License TryReadLicense(string licenseKey)
        {
            if(string.IsNullOrEmpty(licenseKey)) return null;

            // The key carries no header, so segment 0 is the payload. For a key "abc.def" the
            // validated token is the header followed by ".abc.def", and "abc" is what gets decoded
            // here.
            var idx = licenseKey.Split('.');
            if (idx.Length < 2) return null;
            try
            {
                var decodedBytes = Base64UrlEncoder.DecodeBytes(idx[0]);
                return JsonSerializer.Deserialize<License>(Encoding.UTF8.GetString(decodedBytes));
            }
            catch
            {
                return null;
            }
        }
    }
}

/*
 * Turns an AzureTrustedSigningSignature into a small JSON file at its ManifestFile path. The JSON
 * is built by hand with a StringBuilder, and SignTool.SignWithTrustedSigning later hands that path
 * to signtool.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace SelraTix.Package.Serialization
{
    /// <summary>
    /// Writes the metadata file of the Trusted Signing dlib (signtool /dmdf): the account, the
    /// profile, and the credential kinds it must not try (all but the signature's).
    /// </summary>
    public static class AzureTrustedSigningManifestSerializer
    {
        public static void Serialize(SelraTix.Signature.AzureTrustedSigningSignature signature)
        {
            // Every credential kind the enum defines but the signature's Credentials list lacks
            // goes to ExcludeCredentials. For example, with Credentials holding only
            // AzureCliCredential, the other nine names are written; an empty list excludes all
            // ten.
            var excluded = Enum.GetValues(typeof(SelraTix.Signature.AzureTrustedSigningCredentials))
                .Cast<SelraTix.Signature.AzureTrustedSigningCredentials>()
                .Where(credential => !signature.Credentials.Contains(credential))
                .Select(credential => Quote(credential.ToString()));

            var json = new StringBuilder()
                .AppendLine("{")
                .AppendLine($"  \"Endpoint\": {Quote(signature.Endpoint)},")
                .AppendLine($"  \"CodeSigningAccountName\": {Quote(signature.CodeSigningAccountName)},")
                .AppendLine($"  \"CertificateProfileName\": {Quote(signature.CertificateProfileName)},")
                .AppendLine($"  \"CorrelationId\": {Quote(signature.CorrelationId)},")
                .AppendLine($"  \"ExcludeCredentials\": [{string.Join(", ", excluded)}]")
                .AppendLine("}");

            // Creates the manifest's folder first so the write does not fail when it is missing;
            // an existing file at the path is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(signature.ManifestFile));
            File.WriteAllText(signature.ManifestFile, json.ToString());
        }

        /// <summary>
        /// Backslashes are escaped before quotes so the backslash added for a quote is not doubled
        /// again; a null value becomes the JSON literal null, as an unset CorrelationId does.
        /// </summary>
        private static string Quote(string value) =>
            value == null ? "null" : "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }
}

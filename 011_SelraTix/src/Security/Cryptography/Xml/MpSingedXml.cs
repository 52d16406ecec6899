using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SelraTix.Security.Cryptography.Xml
{
    /// <summary>
    /// Reads data signed by the maker: an XML document (as text or Base64 of it) whose root holds
    /// an enveloped XML signature (one reference to the whole document) made with the private key
    /// of the given certificate. The root, without the signature, is the XmlSerializer form of T.
    /// </summary>
    public static class MpSingedXml
    {
        /// <returns>The payload, or null when the signature is missing or does not verify.</returns>
        public static T Verify<T>(string signedXml, byte[] cert) where T : class
        {
            var text = signedXml.Trim();
            if (!text.StartsWith("<", StringComparison.Ordinal))
            {
                text = Encoding.UTF8.GetString(Convert.FromBase64String(text));
            }

            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            using (var reader = XmlReader.Create(new StringReader(text), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                document.Load(reader);
            }

            var signatures = document.DocumentElement.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1 || signatures[0].ParentNode != document.DocumentElement)
            {
                return null;
            }

            var signedDocument = new SignedXml(document);
            signedDocument.LoadXml((XmlElement)signatures[0]);
            if (signedDocument.SignedInfo.References.Count != 1
                || ((Reference)signedDocument.SignedInfo.References[0]).Uri != string.Empty)
            {
                return null;
            }

            using (var certificate = new X509Certificate2(cert))
            {
                if (!signedDocument.CheckSignature(certificate, true))
                {
                    return null;
                }
            }

            document.DocumentElement.RemoveChild(signatures[0]);
            using (var reader = new XmlNodeReader(document.DocumentElement))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}

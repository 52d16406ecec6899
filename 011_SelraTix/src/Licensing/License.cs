/*
 * Holds the fields read from a license, with short JSON names used when a key's payload is
 * deserialized and separate XML element names. The expiration date is kept as text and exposed as
 * a nullable DateTime through a computed property that both JSON and XML ignore.
 */
using System;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace SelraTix.Licensing
{
    public class License
    {
        [JsonPropertyName("em")]
        [XmlElement("Email")]
        public string Email { get; set; }

        [JsonPropertyName("o")]
        [XmlElement("Company")]
        public string Company { get; set; }

        /// <summary>
        /// In XML the edition travels under the element name Type, while the Type property below is
        /// left out of XML entirely.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverterEx))]
        [JsonPropertyName("ed")]
        [XmlElement("Type")]
        public LicenseEdition Edition { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverterEx))]
        [JsonPropertyName("t")]
        [XmlIgnore]
        public LicenseType Type { get; set; }

        [JsonPropertyName("c")]
        [XmlElement("LicenseCount")]
        public int LicenseCount { get; set; }

        [JsonPropertyName("xd")]
        [XmlElement("ExpirationDate")]
        public string ExpirationDateAsText { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public DateTime? ExpirationDate
        {
            get
            {
                // Parsing uses the current culture. Null, empty or unparsable text gives null,
                // which the date validator treats as no expiry.
                if (DateTime.TryParse(ExpirationDateAsText, out var expirationDate))
                {
                    return expirationDate;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                ExpirationDateAsText = value?.ToString("yyyy-MM-dd");
            }
        }

        [JsonPropertyName("xv")]
        [XmlElement("ExpiresInVersion")]
        public int ExpiresInVersion { get; set; }
    }
}

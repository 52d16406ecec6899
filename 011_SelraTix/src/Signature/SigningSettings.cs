using SelraTix.Commons.Config;

namespace SelraTix.Signature
{
    /// <summary>
    /// How the apps sign files: the chosen method and what each method needs (a certificate file
    /// and its password, a certificate in a store by thumbprint, or Azure Trusted Signing), the
    /// timestamp server, and whether GarvoMex signs on save. Kept in %AppData%\SelraTix\signing.config
    /// (no defaults: an empty value means the method's own default). The password is kept as given.
    /// </summary>
    public class SigningSettings : AppSettingsConfig
    {
        public SigningSettings() : base(null, "signing.config", @"%AppData%\SelraTix\signing.config")
        {
        }

        public string SelectedSigningMethod
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string CertificatePath
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string CertificatePasswordAsString
        {
            get { return Get<string>("CertificatePassword"); }
            set { Set("CertificatePassword", value); }
        }

        public string CertificateThumbprint
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string TimeStampServerUrl
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string TrustedSigningEndpoint
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string TrustedSigningAccountName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string TrustedSigningCertProfileName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string TrustedSigningCorrelationId
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// GarvoMex signs the project's scripts each time it saves; null until chosen.
        /// </summary>
        public bool? SignOnSaveMW
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }
    }
}

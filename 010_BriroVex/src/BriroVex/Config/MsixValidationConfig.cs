using SelraTix.Commons.Config;

namespace BriroVex.Config
{
    /// <summary>
    /// MSIX validation settings: the rules as last downloaded (signed and obfuscated, as the rules
    /// server gives them) and that server's address. Defaults from the MsixValidation resource,
    /// MsixValidation.config in the program's folder over them, the user's
    /// %AppData%\SelraTix\MsixValidation.config over both.
    /// </summary>
    public class MsixValidationConfig : AppSettingsConfig
    {
        public MsixValidationConfig() : base(
            Properties.Resources.MsixValidation,
            "MsixValidation.config",
            "%AppData%\\SelraTix\\MsixValidation.config")
        {
        }

        public string Rules
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// The rules server (its api/GetValidationRulesVersion and api/GetValidationRules).
        /// </summary>
        public string RulesServiceUrl
        {
            get { return Get<string>(); }
        }
    }
}

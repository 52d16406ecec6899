/*
 * Settings of the support services: which licence-expiry reminders were shown for which expiry
 * date, and the addresses of the vendor's services (the renewal address and the knowledge
 * articles). The addresses default to this machine; support.config beside the program or the
 * user's %AppData%\SelraTix\support.config points them elsewhere.
 */
using System;
using SelraTix.Commons.Config;

namespace SelraTix.Support
{
    public class SupportSettings : AppSettingsConfig
    {
        public SupportSettings()
            : base(null, "support.config", "%AppData%\\SelraTix\\support.config")
        {
        }

        public DateTime? LicenseExpirationDate
        {
            get { return Get<DateTime?>(); }
            set { Set(value); }
        }

        public bool? FirstSubscriptionNotification
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public bool? FirstSupportNotification
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public bool? SecondSupportNotification
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public bool? ThirdSupportNotification
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public bool? FourthSupportNotification
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Answers with the address where the licence is renewed.
        /// </summary>
        public string UpdateUrlApi => Get<string>() ?? "http://127.0.0.1:7073/api/GetUpdateURL";

        /// <summary>
        /// Answers with the knowledge articles, a JSON list of AppLibraryKnowledgeArticle.
        /// </summary>
        public string AppLibraryApi => Get<string>() ?? "http://127.0.0.1:7073/api/GetAppLibrary";
    }
}

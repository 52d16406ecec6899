/*
 * Adds the v4.1 entries of the $adtSession hashtable on top of the v4 variables. Each property
 * reads and writes through a V4 variable wrapper that the constructor binds to the base's
 * AdtSession with the entry's key.
 */
using SelraTix.Commons;

namespace GarvoMex.AppDeployToolkit.V41
{
    /// <summary>
    /// v4.1 session variables, kept as entries of the $adtSession hashtable. An empty
    /// AppProcessesToClose, and NoOobeDetection or NoSessionDetection set to false, remove their entry.
    /// </summary>
    internal class AdtSessionVariables : V4.AdtSessionVariables, IAdtSessionVariables
    {
        /// <summary>
        /// Each field wraps one hashtable entry; the properties below keep no state of their own.
        /// </summary>
        private readonly V4.AdtSessionStringVariable _appProcessesToClose;
        private readonly V4.AdtSessionBoolVariable _requireAdmin;
        private readonly V4.AdtSessionBoolVariable _noOobeDetection;
        private readonly V4.AdtSessionBoolVariable _noSessionDetection;

        /// <summary>
        /// The base constructor runs first, so AdtSession is already set when the four wrappers are
        /// bound to it.
        /// </summary>
        public AdtSessionVariables(RootFragment rootFragment) : base(rootFragment)
        {
            _appProcessesToClose = new V4.AdtSessionStringVariable(AdtSession, "AppProcessesToClose", true);
            _requireAdmin = new V4.AdtSessionBoolVariable(AdtSession, "RequireAdmin");
            _noOobeDetection = new V4.AdtSessionBoolVariable(AdtSession, "NoOobeDetection", true);
            _noSessionDetection = new V4.AdtSessionBoolVariable(AdtSession, "NoSessionDetection", true);
        }

        public string AppProcessesToClose
        {
            get => _appProcessesToClose.Value;
            // An empty value is handed to the wrapper as null rather than as an empty string.
            set => _appProcessesToClose.Value = value.IsEmpty() ? null : value;
        }

        public bool RequireAdmin
        {
            get => _requireAdmin.Value;
            set => _requireAdmin.Value = value;
        }

        public bool NoOobeDetection
        {
            get => _noOobeDetection.Value;
            set => _noOobeDetection.Value = value;
        }

        public bool NoSessionDetection
        {
            get => _noSessionDetection.Value;
            set => _noSessionDetection.Value = value;
        }
    }
}

using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Database
{
    public static class MsiDatabaseUtils
    {
        /// <summary>
        /// What an advertised shortcut (.lnk) starts, as Windows Installer reads it from the shortcut: product
        /// code, feature and component code, such as "{product} Feature {component}". Null for a shortcut that
        /// is not advertised and for a file that is missing or not a shortcut.
        /// </summary>
        public static string GetAdvertisedShortcutTarget(string lnkPath)
        {
            try
            {
                ShortcutTarget target = Installer.GetShortcutTarget(lnkPath);
                return (target.ProductCode + " " + target.Feature + " " + target.ComponentCode).Replace("  ", " ").Trim();
            }
            catch (InstallerException)
            {
                return null;
            }
        }
    }
}

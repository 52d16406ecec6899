/*
 * Opens the Registry Editor at a key: the editor starts at the key it last showed, which it
 * keeps in HKCU ...\Applets\Regedit\LastKey, so the key is written there first and a new
 * instance (-m) is started.
 */
using System.Diagnostics;
using Microsoft.Win32;

namespace SelraTix.Commons
{
    public static class RegJump
    {
        private const string RegeditSettingsKey = @"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit";

        public static void Jump(string keyPath)
        {
            using (var settings = Registry.CurrentUser.CreateSubKey(RegeditSettingsKey))
            {
                settings.SetValue("LastKey", @"Computer\" + keyPath.TrimEnd('\\'));
            }

            using (Process.Start("regedit.exe", "-m"))
            {
            }
        }
    }
}

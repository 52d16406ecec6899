/*
 * Opens a folder or file in Windows Explorer (with select, the file is selected in its folder)
 * and a web address in the default browser.
 */
using System.Diagnostics;

namespace SelraTix.Tpw.Explorer
{
    public static class ExplorerWrapper
    {
        public static void OpenWinExplorer(string path, bool select = false)
        {
            using (Process.Start("explorer.exe", select ? $"/select,\"{path}\"" : $"\"{path}\""))
            {
            }
        }

        public static void OpenWebExplorer(string url)
        {
            using (Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }))
            {
            }
        }
    }
}

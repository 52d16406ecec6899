// Stand-in for Windows Script Host's WshShell (wshom.ocx, COM): CreateShortcut opens a shortcut (.lnk file),
// or starts a new one when the file does not exist; its IWshShortcut reads and writes the file itself.
namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new ShellLink(PathLink);
        }
    }
}

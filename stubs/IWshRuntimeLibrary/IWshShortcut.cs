// Stand-in for Windows Script Host's IWshShortcut (wshom.ocx, COM): a shortcut opened by WshShell.CreateShortcut.
namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string Arguments { get; set; }

        string WorkingDirectory { get; set; }

        void Save();
    }
}

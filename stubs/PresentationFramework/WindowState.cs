// Stand-in for WPF's System.Windows.WindowState (PresentationFramework): the one WPF type that mrp
// meets (BriroVex's MrpAppSettingsConfig keeps the window's state among its settings).
namespace System.Windows
{
    public enum WindowState
    {
        Normal = 0,
        Minimized = 1,
        Maximized = 2
    }
}

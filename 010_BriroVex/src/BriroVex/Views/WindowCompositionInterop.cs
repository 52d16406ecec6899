/*
 * The user32 SetWindowCompositionAttribute structures that HelpAboutWindow passes to turn on the
 * blur behind the window (values and layouts as user32 reads them).
 */
namespace BriroVex.Views
{
    using System.Runtime.InteropServices;

    internal enum AccentState
    {
        ACCENT_ENABLE_BLURBEHIND = 3
    }

    internal enum WindowCompositionAttribute
    {
        WCA_ACCENT_POLICY = 19
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct AccentPolicy
    {
        public AccentState AccentState;
        public int AccentFlags;
        public int GradientColor;
        public int AnimationId;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct WindowCompositionAttributeData
    {
        public WindowCompositionAttribute Attribute;
        public nint Data;
        public int SizeOfData;
    }
}

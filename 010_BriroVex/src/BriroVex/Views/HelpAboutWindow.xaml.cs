/*
 * Gives the About window a blurred background by passing a blur-behind accent policy for its
 * handle to SetWindowCompositionAttribute once the window has loaded.
 */
namespace BriroVex.Views {
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;


    public partial class HelpAboutWindow : Window {
        [DllImport("user32.dll", SetLastError = false)]
        internal static extern int SetWindowCompositionAttribute (nint hwnd, ref WindowCompositionAttributeData data);

        internal void EnableBlur () {
            var windowHelper = new WindowInteropHelper (this);
            var accent = new AccentPolicy {
                AccentState = AccentState.ACCENT_ENABLE_BLURBEHIND
            };
            // The native call receives only a pointer and a byte count, so the policy is marshaled
            // into an unmanaged buffer of exactly its size.
            int accentStructSize = Marshal.SizeOf (accent);
            nint accentPtr = Marshal.AllocHGlobal (accentStructSize);
            Marshal.StructureToPtr (accent, accentPtr, false);

            var data = new WindowCompositionAttributeData {
                Attribute = WindowCompositionAttribute.WCA_ACCENT_POLICY,
                SizeOfData = accentStructSize,
                Data = accentPtr
            };

            _ = SetWindowCompositionAttribute (windowHelper.Handle, ref data);

            // Released once the call returns, since the buffer has no use after it.
            Marshal.FreeHGlobal (accentPtr);
        }
        public HelpAboutWindow () {
            InitializeComponent ();
            Loaded += HelpAboutWindow_Loaded;
        }
        /// <summary>
        /// Runs on Loaded because the handle read in EnableBlur exists only after the window has
        /// been created.
        /// </summary>
        private void HelpAboutWindow_Loaded (object sender, RoutedEventArgs e) {
            EnableBlur ();
        }
    }
}

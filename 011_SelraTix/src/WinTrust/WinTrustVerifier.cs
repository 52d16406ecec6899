/*
 * Checks a file's Authenticode signature by building the native WINTRUST_FILE_INFO and
 * WINTRUST_DATA structures in unmanaged memory and passing them to WinVerifyTrust with no UI and
 * no revocation checks. The path string and the file-info block are allocated before the call and
 * released in the finally block, so they stay valid for the whole call. A result of zero means
 * trusted; any other result gives false.
 */
using System;
using System.Runtime.InteropServices;

namespace SelraTix.WinTrust
{
    /// <summary>
    /// Whether a file carries an Authenticode signature Windows trusts (WinVerifyTrust, wintrust.dll; Windows only).
    /// </summary>
    public static class WinTrustVerifier
    {
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        public static bool IsTrusted(string path)
        {
            IntPtr fileInfo = IntPtr.Zero;
            IntPtr filePath = Marshal.StringToCoTaskMemUni(path);
            try
            {
                // StructSize tells WinVerifyTrust which version of the structure it was given;
                // FilePath points at the UTF-16 copy of the path made above.
                var file = new WinTrustFileInfo { StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), FilePath = filePath };
                fileInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
                // fDeleteOld is false because the block was just allocated and holds no earlier
                // structure to free.
                Marshal.StructureToPtr(file, fileInfo, false);
                // StateAction 0 keeps no verification state, so no second, closing call to
                // WinVerifyTrust is needed.
                var data = new WinTrustData
                {
                    StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData)),
                    UIChoice = 2, // WTD_UI_NONE
                    RevocationChecks = 0, // WTD_REVOKE_NONE
                    UnionChoice = 1, // WTD_CHOICE_FILE
                    FileInfo = fileInfo,
                    StateAction = 0,
                };
                Guid action = GenericVerifyV2;
                return WinVerifyTrust(IntPtr.Zero, ref action, ref data) == 0;
            }
            finally
            {
                if (fileInfo != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(fileInfo);
                }
                Marshal.FreeCoTaskMem(filePath);
            }
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid action, ref WinTrustData data);

        /// <summary>
        /// Sequential layout keeps the fields in declaration order so they match the native
        /// WINTRUST_FILE_INFO; File and KnownSubject stay zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustFileInfo
        {
            public uint StructSize;
            public IntPtr FilePath;
            public IntPtr File;
            public IntPtr KnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public uint StructSize;
            public IntPtr PolicyCallbackData;
            public IntPtr SipClientData;
            public uint UIChoice;
            public uint RevocationChecks;
            public uint UnionChoice;
            public IntPtr FileInfo;
            public uint StateAction;
            public IntPtr StateData;
            public IntPtr UrlReference;
            public uint ProvFlags;
            public uint UIContext;
            public IntPtr SignatureSettings;
        }
    }
}

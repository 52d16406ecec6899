// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi:
// the base of every object that holds a native handle (here a libmsi GObject).
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    public abstract class InstallerHandle : MarshalByRefObject, IDisposable
    {
        private IntPtr handle;

        internal InstallerHandle(IntPtr handle, string what)
        {
            if (handle == IntPtr.Zero)
            {
                throw new InvalidHandleException(what + " returned no handle");
            }
            this.handle = handle;
        }

        ~InstallerHandle()
        {
            Dispose(false);
        }

        /// <summary>The native handle.</summary>
        public IntPtr Handle
        {
            get
            {
                if (handle == IntPtr.Zero)
                {
                    throw new InvalidHandleException(GetType().Name + " is closed");
                }
                return handle;
            }
        }

        public bool IsClosed => handle == IntPtr.Zero;

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (handle != IntPtr.Zero)
            {
                NativeMethods.g_object_unref(handle);
                handle = IntPtr.Zero;
            }
        }
    }
}

// Stand-in for Windows Installer's database API (msi.dll, under the names DTF gives it) on Debian's libmsi:
// the exceptions DTF throws for the installer's error codes.
using System;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>Base class for Windows Installer exceptions.</summary>
    [Serializable]
    public class InstallerException : SystemException
    {
        public InstallerException()
        {
        }

        public InstallerException(string msg) : base(msg)
        {
        }

        public InstallerException(string msg, Exception innerException) : base(msg, innerException)
        {
        }

        internal InstallerException(int errorCode, string msg) : base(msg)
        {
            ErrorCode = errorCode;
        }

        /// <summary>The Win32 error code of the failure, or 0.</summary>
        public int ErrorCode { get; private set; }

        internal static Exception ExceptionFromReturnCode(int errorCode, string msg)
        {
            msg = msg + " (error " + errorCode + ")";
            switch (errorCode)
            {
                case 2:
                case 3:
                    return new FileNotFoundException(msg);
                case 87:
                    return new ArgumentException(msg);
                case 120:
                    return new NotImplementedException(msg);
                case 1615:
                    return new BadQuerySyntaxException(msg) { ErrorCode = errorCode };
                case 6:
                case 1609:
                    return new InvalidHandleException(msg) { ErrorCode = errorCode };
                default:
                    return new InstallerException(errorCode, msg);
            }
        }
    }

    /// <summary>The SQL of a query is invalid.</summary>
    [Serializable]
    public class BadQuerySyntaxException : InstallerException
    {
        public BadQuerySyntaxException(string msg) : base(msg)
        {
        }
    }

    /// <summary>A handle is invalid or closed.</summary>
    [Serializable]
    public class InvalidHandleException : InstallerException
    {
        public InvalidHandleException(string msg) : base(msg)
        {
        }
    }
}

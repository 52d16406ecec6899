// Stand-in for Windows Installer: the status a custom action returns, with DTF's values
// (ERROR_SUCCESS and ERROR_INSTALL_FAILURE).
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success = 0,
        Failure = 1603
    }
}

// Stand-in for Windows Installer: the CustomActionData property of a deferred custom action (DTF's CustomActionData).
// It keeps the text as given; ToString returns it unchanged.
namespace Microsoft.Deployment.WindowsInstaller
{
    public sealed class CustomActionData
    {
        private readonly string data;

        public CustomActionData(string data)
        {
            this.data = data ?? string.Empty;
        }

        public override string ToString()
        {
            return data;
        }
    }
}

// Stand-in for Windows Installer: marks a method as a custom-action entry point (DTF's CustomActionAttribute).
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }
}

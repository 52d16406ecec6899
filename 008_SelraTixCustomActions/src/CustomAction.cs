/*
 * Windows Installer custom actions that provision an MSIX package for all users and remove it
 * again. Both entry points read their argument text from the session's CustomActionData, split it
 * with the Windows shell's command-line rules in TextToArgs, and pick values with GetArgValue.
 * Install stages the package, finds it by the Identity Name read from its manifest, provisions it
 * for all users, then polls each user's install state a bounded number of times. Uninstall
 * resolves the name from a package path or a -Name argument and removes the package for all users.
 * Each asynchronous deployment call is waited on, so it has finished, or thrown, before the next
 * step runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using Microsoft.Deployment.WindowsInstaller;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace SelraTix.CustomActions
{
    public class CustomAction
    {
        /// <summary>
        /// The argument array this returns is one system-allocated block, which TextToArgs releases
        /// with LocalFree once every string has been read.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CommandLineToArgvW(
            [MarshalAs(UnmanagedType.LPWStr)] string lpCmdLine,
            out int pNumArgs);
        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);

        private const uint SHCNE_ASSOCCHANGED = 0x08000000;
        private const uint SHCNF_IDLIST = 0;

        // notify Windows shell of file association change
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        // install MSIX package
        [CustomAction]
        public static ActionResult Install(Session session)
        {
            session.Log("Begin MP_InstallMsixPackage");
            var arguments = session.CustomActionData.ToString();
            // An empty list here means the data was empty or could not be split, so the action
            // fails before touching the package manager.
            var args = TextToArgs(arguments);
            // check arguments are not null or empty
            if (args.Count == 0)
            {
                session.Log("Arguments to provision MSIX package are not set.");
                return ActionResult.Failure;
            }
            session.Log("Args: " + arguments);
            // MSIX package path is mandatory for adding a package
            var packagePath = GetArgValue(args, "-Path");
            if (string.IsNullOrEmpty(packagePath))
            {
                session.Log("Path to MSIX package is not set.");
                return ActionResult.Failure;
            }
            session.Log($"MSIX package path - \"{packagePath}\".");

            var packageManager = new PackageManager();
            var stagePackageOptions = new StagePackageOptions();
            // With shell splitting, a backslash before a closing quote escapes that quote, so the
            // text -ExternalLocation "C:\app\" arrives as C:\app" and the trim below turns it back
            // into C:\app\.
            string externalLocation = GetArgValue(args, "-ExternalLocation");
            if (!string.IsNullOrEmpty(externalLocation))
            {
                externalLocation = externalLocation.TrimEnd('\"');
                session.Log($"MSIX package external location - \"{externalLocation}\".");
                // A relative or malformed location makes the Uri constructor throw, and the
                // exception leaves the action.
                stagePackageOptions.ExternalLocationUri = new Uri(externalLocation);
            }
            // The name is read from the package file itself, so a missing file or a bad manifest
            // throws here, before anything is staged.
            var packageName = GetPackageName(packagePath);
            var packageUri = new Uri(packagePath);
            packageManager.StagePackageByUriAsync(packageUri, stagePackageOptions).AsTask().GetAwaiter().GetResult();
            // Packages are matched by Identity Name, ignoring case, and only the first match is
            // used when several share that name.
            var package = packageManager.FindPackages().FirstOrDefault(p => string.Equals(p.Id.Name, packageName, StringComparison.OrdinalIgnoreCase));
            if (package == null)
            {
                session.Log($"Package with \"{packageName}\" name not found after staging.");
                return ActionResult.Failure;
            }
            packageManager.ProvisionPackageForAllUsersAsync(package.Id.FamilyName).AsTask().GetAwaiter().GetResult();

            // wait until the provisioning completes for all users
            IEnumerable<PackageUserInformation> userInfo = packageManager.FindUsers(package.Id.FullName);
            // Polling is capped at ten extra checks 200 ms apart, about two seconds, and ends
            // without error even if some user is still not Installed. An empty user list makes Any
            // false at once, which is the case handled below.
            int tryCount = 0;
            while (userInfo.Any(pui => pui.InstallState != PackageInstallState.Installed) && tryCount < 10)
            {
                Thread.Sleep(200);
                userInfo = packageManager.FindUsers(package.Id.FullName);
                tryCount++;
            }
            // a workaround if after successful provisioning PackageManager.FindUsers() returns 0, 
            // then run the command again and wait until it completes
            if (userInfo.Count() == 0)
            {
                // The second round stages again with the same URI and options before provisioning,
                // and its poll has the same cap; the action reports success whatever that poll
                // finds.
                packageManager.StagePackageByUriAsync(packageUri, stagePackageOptions).AsTask().GetAwaiter().GetResult();
                packageManager.ProvisionPackageForAllUsersAsync(package.Id.FamilyName).AsTask().GetAwaiter().GetResult();
                tryCount = 0;
                userInfo = packageManager.FindUsers(package.Id.FullName);
                while (userInfo.Any(pui => pui.InstallState != PackageInstallState.Installed) && tryCount < 10)
                {
                    Thread.Sleep(200);
                    userInfo = packageManager.FindUsers(package.Id.FullName);
                    tryCount++;
                }
            }

            session.Log("MSIX package provisioned successfully.");
            // update shell, so Windows can recognize icons
            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
            session.Log("End MP_InstallMsixPackage");
            return ActionResult.Success;
        }

        // uninstall MSIX package
        [CustomAction]
        public static ActionResult Uninstall(Session session)
        {
            session.Log("Begin MP_UninstallMsixPackage");
            var arguments = session.CustomActionData.ToString();
            var args = TextToArgs(arguments);
            // check arguments are not null or empty
            if (args.Count == 0)
            {
                session.Log("Arguments to provision MSIX package are not set.");
                return ActionResult.Failure;
            }

            // When both are given, -Path wins, and the name found in its manifest replaces the
            // -Name value.
            var packagePath = GetArgValue(args, "-Path");
            var packageName = GetArgValue(args, "-Name");

            // either MSIX package path or package name is required
            if (string.IsNullOrEmpty(packagePath) && string.IsNullOrEmpty(packageName))
            {
                session.Log("MSIX package path (-Path) or name (-Name) arg is not set.");
                return ActionResult.Failure;
            }

            // for convenience, package name can be extracted from the MSIX package
            if (!string.IsNullOrEmpty(packagePath))
            {
                session.Log($"MSIX package path - \"{packagePath}\".");
                packageName = GetPackageName(packagePath);
                session.Log($"Using package name extracted from MSIX package - \"{packageName}\".");
            }
            else if (!string.IsNullOrEmpty(packageName))
            {
                session.Log($"MSIX package name - \"{packageName}\".");
            }

            var packageManager = new PackageManager();
            // The lookup uses the same case-insensitive first match by Identity Name as Install.
            var package = packageManager.FindPackages().FirstOrDefault(p => string.Equals(p.Id.Name, packageName, StringComparison.OrdinalIgnoreCase));
            if (package == null)
            {
                session.Log($"Package with \"{packageName}\" name not found.");
                // A package that is already gone counts as success, so running the uninstall again
                // does not fail the installer.
                return ActionResult.Success;
            }
            // just set RemovalOption.RemoveForAllUsers, not ... | RemovalOption.PreserveApplicationData
            packageManager.RemovePackageAsync(package.Id.FullName, RemovalOptions.RemoveForAllUsers).AsTask().GetAwaiter().GetResult();
            session.Log("MSIX package removed successfully.");
            // update shell, so Windows can recognize icons
            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
            session.Log("End MP_UninstallMsixPackage");
            return ActionResult.Success;
        }

        private static string GetPackageName(string pathToPackage)
        {
            // An MSIX package is a zip archive, and the manifest is read from its root entry. For
            // an Identity element with Name="Example.App" this returns Example.App.
            using (var zip = ZipFile.OpenRead(pathToPackage))
            {
                var entry = zip.GetEntry("AppxManifest.xml");
                if (entry != null)
                {
                    using (var stream = entry.Open())
                    {
                        var doc = new XmlDocument();
                        doc.Load(stream);
                        // namespace Windows10 in AppxManifest.xml
                        var nsmgr = new XmlNamespaceManager(doc.NameTable);
                        // Manifest elements sit in this default namespace, so the XPath needs a
                        // prefix bound to it. A manifest whose root uses another namespace finds
                        // no node and throws.
                        nsmgr.AddNamespace("ns", "http://schemas.microsoft.com/appx/manifest/foundation/windows10");
                        var node = doc.SelectSingleNode("/ns:Package/ns:Identity/@Name", nsmgr);
                        if (node != null)
                        {
                            return node.Value;
                        }
                        else
                        {
                            throw new ArgumentException("Manifest ID not found in the manifest file.");
                        }
                    }
                }
                else
                {
                    throw new ArgumentException("AppxManifest.xml not found in the MSIX package.");
                }
            }
        }

        // splitting a text by Windows rules
        private static List<string> TextToArgs(string text)
        {
            var output = new List<string>();
            // Null or empty text yields an empty list without calling the native splitter.
            if (string.IsNullOrEmpty(text))
            {
                return output;
            }
            int nbSplitArgs;
            IntPtr ptrToSplitArgs = CommandLineToArgvW(text, out nbSplitArgs);
            // A failed split returns a zero pointer, which leaves the list empty.
            if (ptrToSplitArgs != IntPtr.Zero)
            {
                try
                {
                    for (int i = 0; i < nbSplitArgs; i++)
                    {
                        // The block starts with an array of string pointers, so entry i is read at
                        // offset i * IntPtr.Size, for example offset 16 for i = 2 in a 64-bit
                        // process.
                        string arg = Marshal.PtrToStringUni(Marshal.ReadIntPtr(ptrToSplitArgs, i * IntPtr.Size));
                        output.Add(arg);
                    }
                }
                finally
                {
                    // Each string has been turned into a managed string already, so the block can
                    // be freed even if reading a later entry threw.
                    LocalFree(ptrToSplitArgs);
                }
            }
            return output;
        }

        // to get arg value
        private static string GetArgValue(List<string> args, string argName)
        {
            // The element after the first flag that matches, ignoring case, is returned; null when
            // the flag is absent or last. For ["-Path", "a.msix", "-Name"], "-Path" gives "a.msix"
            // and "-Name" gives null. The value is not checked, so ["-Path", "-Name", "x"] gives
            // "-Name" for "-Path".
            return args
                .SkipWhile(arg => !string.Equals(arg, argName, StringComparison.OrdinalIgnoreCase))
                .Skip(1)
                .FirstOrDefault();
        }
    }
}

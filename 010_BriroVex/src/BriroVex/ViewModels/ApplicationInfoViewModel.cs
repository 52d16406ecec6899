/*
 * Builds the list of installed applications a user can pick from when creating an MSI or MSIX
 * package, using the uninstall values found in the captured registry diff of the shared
 * MrpVmContext. CreateAsync is the only way to build an instance: it awaits the app library
 * articles and then runs the constructor on a worker thread, where Init groups the registry values
 * by key, resolves an icon through several fallbacks and adds one ApplicationInfoModel per key
 * that has a DisplayName. If nothing qualifies, a single placeholder model is added, and the first
 * model becomes Selected. Every model keeps PackageName in step with PackageDisplayName through a
 * property-changed handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SelraTix.AppLibrary;
using SelraTix.Commons;
using SelraTix.Msi.Builder;
using SelraTix.Msix.Package;
using SelraTix.Package;
using SelraTix.Presentation;
using BriroVex.Models;
using BriroVex.Services;


namespace BriroVex.ViewModels
{
    public class ApplicationInfoViewModel : NotifyDataErrorInfoSupport
    {
        /// <summary>
        /// Fallback icon source, tried when neither DisplayIcon nor the Installer ProductIcon gives
        /// an icon; with no index part, GetUninstallIcon reads icon 0 of this file.
        /// </summary>
        private static readonly string DefaultIconPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msiexec.exe");

        private ObservableList<ApplicationInfoModel> _models;
        private ApplicationInfoModel _selected;

        private ApplicationInfoViewModel(IEnumerable<AppLibraryKnowledgeArticle> appLibraryArticles, bool isMsix)
        {
            // Must be assigned before Init runs, because Init adds the models straight into this
            // list.
            Models = new ObservableList<ApplicationInfoModel>();
            Init(appLibraryArticles, isMsix);
        }

        public ObservableList<ApplicationInfoModel> Models
        {
            get => _models;
            private set => SetProperty(ref _models, value);
        }

        public ApplicationInfoModel Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        /// <summary>
        /// The constructor is private, so callers go through here. Init reads the registry diff and
        /// extracts icons from disk, which is why construction runs on Task.Run and not on the
        /// caller's thread.
        /// </summary>
        public static async Task<ApplicationInfoViewModel> CreateAsync(bool isMsix = false)
        {
            var appLibraryArticles = await DependencyManager.Find<AppLibrarySearchService>().AppLibrary;
            return await Task.Run(() => new ApplicationInfoViewModel(appLibraryArticles, isMsix));
        }

        public Platform DetectRecommendedPlatform()
        {
            // Reads FileTree without a null check; Init builds the tree if it is missing, so an
            // instance from CreateAsync always has it.
            var context = DependencyManager.Find<MrpVmContext>();
            if (!Environment.Is64BitOperatingSystem)
            {
                return Platform.X86;
            }

            // On a 64-bit OS, X64 is chosen only when an included file comes from a path
            // containing "\Program Files\" or "\Windows\System32". A file under "C:\Program Files
            // (x86)\App" does not match, because a space follows "Files", so such a capture gives
            // X86.
            if (!context.FileTree.IncludedPaths.Where(path => path.SourcePath.IsNotEmpty()).Any(path => path.SourcePath.Contains("\\Program Files\\") || path.SourcePath.Contains("\\Windows\\System32")))
            {
                return Platform.X86;
            }

            return Platform.X64;
        }

        private void Init(IEnumerable<AppLibraryKnowledgeArticle> appLibraryArticles, bool isMsix)
        {
            var context = DependencyManager.Find<MrpVmContext>();

            // Builds the registry and file trees only if they were not built earlier, so repeated
            // construction reuses the existing trees.
            if (context.RegistryTree == null)
            {
                context.InitRegistryTree();
            }

            if (context.FileTree == null)
            {
                context.InitFileTree();
            }

            // Get application uninstall info from captured registry.
            var applicationRegistryItems = context.RegistryDiff.Where(x => (x.Key.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase)
                                                                            || x.Key.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase)
                                                                            || x.Key.StartsWith(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase)
                                                                            || x.Key.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer\Products", StringComparison.OrdinalIgnoreCase))
                                                                           && ("DisplayName".Equals(x.Name, StringComparison.OrdinalIgnoreCase)
                                                                               || "DisplayVersion".Equals(x.Name, StringComparison.OrdinalIgnoreCase)
                                                                               || "DisplayIcon".Equals(x.Name, StringComparison.OrdinalIgnoreCase)
                                                                               || "Publisher".Equals(x.Name, StringComparison.OrdinalIgnoreCase)
                                                                               || "ProductIcon".Equals(x.Name, StringComparison.OrdinalIgnoreCase))).ToList();

            // Group by registry key path.
            var applicationUninstallKeyGroups = applicationRegistryItems.GroupBy(x => x.Key).ToList();

            // Show application choice based on registry info.
            foreach (var uninstallRegistryKey in applicationUninstallKeyGroups)
            {
                var applicationInfoModel = new ApplicationInfoModel();

                // GroupBy above compares keys with the default, case-sensitive comparer, while
                // this filter ignores case. Values from keys that differ only in case are
                // therefore gathered together here, although each of those keys still yields its
                // own group and model.
                var uninstallRegistries = applicationRegistryItems.Where(x => string.Equals(x.Key, uninstallRegistryKey.Key, StringComparison.OrdinalIgnoreCase)).ToList();
                var applicationName = uninstallRegistries.Where(x => "DisplayName".Equals(x.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault().SafeToString();

                // Keys without a DisplayName, such as an Installer\Products key that holds only
                // ProductIcon, produce no model.
                if (applicationName.IsEmpty())
                {
                    continue;
                }

                var applicationVersion = uninstallRegistries.Where(x => "DisplayVersion".Equals(x.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault().SafeToString();
                var vendor = uninstallRegistries.Where(x => "Publisher".Equals(x.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault().SafeToString();
                var uninstallIconFile = uninstallRegistries.Where(x => "DisplayIcon".Equals(x.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault().SafeToString();
                // GetUninstallIcon returns null when the value is empty, the file is missing, the
                // index is not an integer or no icon is extracted, so each fallback below is
                // checked against null.
                var uninstallIcon = GetUninstallIcon(uninstallIconFile);

                if (uninstallIcon == null)
                {
                    // Takes up to 38 characters after the last backslash. A braced product code
                    // such as "{12345678-ABCD-EF01-2345-6789ABCDEF01}" is exactly 38 long, and the
                    // check below accepts it only if it also parses as a Guid once the braces are
                    // trimmed.
                    var productCode = uninstallRegistryKey.Key.SafeSubstring(uninstallRegistryKey.Key.LastIndexOf(@"\") + 1, 38);
                    if (productCode.Length == 38 && Guid.TryParse(productCode.Trim('{').Trim('}'), out var guid))
                    {
                        // Check for Installer key.
                        var installerGuid = GetInstallerGUID(productCode);

                        // Only values already selected into applicationRegistryItems are searched,
                        // so a ProductIcon is found only if it was part of the captured diff.
                        var uninstallIconFileItem = applicationRegistryItems.Where(x => ($@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer\Products\{installerGuid}").Equals(x.Key, StringComparison.OrdinalIgnoreCase))
                                                                        .Where(x => "ProductIcon".Equals(x.Name, StringComparison.OrdinalIgnoreCase))
                                                                        .Select(x => x.Value).FirstOrDefault().SafeToString();

                        uninstallIcon = GetUninstallIcon(uninstallIconFileItem);
                    }
                }

                if (uninstallIcon == null)
                {
                    // Default icon file.
                    uninstallIcon = GetUninstallIcon(DefaultIconPath);
                }

                applicationInfoModel.Name = applicationName;
                // MSIX identity names have stricter rules than display names, so the name is
                // passed through FormatIdentityName for MSIX packages only.
                applicationInfoModel.PackageName = isMsix ? MsixFormatHelpers.FormatIdentityName(applicationName) : applicationName;
                applicationInfoModel.PackageDisplayName = applicationName;
                // For MSIX, AdjustVersion always yields a four-part version; for MSI the
                // DisplayVersion is kept as captured, even when it is empty.
                applicationInfoModel.Version = isMsix ? AdjustVersion(applicationVersion) : applicationVersion;
                applicationInfoModel.Vendor = vendor;
                applicationInfoModel.IsMsix = isMsix;
                // Add all knowledge articles. They will be shown when a matching application has been selected.
                applicationInfoModel.AppLibraryKnowledgeArticles = new ObservableList<AppLibraryKnowledgeArticle>();
                // Every model gets the full article list; AppLibraryArticleFound records whether
                // any article matches this application's name.
                applicationInfoModel.AppLibraryKnowledgeArticles.AddRange(appLibraryArticles);
                var appLibrarySearchService = DependencyManager.Find<AppLibrarySearchService>();
                applicationInfoModel.AppLibraryArticleFound = appLibrarySearchService.GetMatchingArticles(applicationInfoModel.Name).IsNotEmpty();

                if (uninstallIcon.IsNotEmpty())
                {
                    applicationInfoModel.Icon = uninstallIcon;
                }

                // Attached to every model, MSI and MSIX alike, so editing PackageDisplayName later
                // rewrites PackageName in MSIX identity format.
                applicationInfoModel.PropertyChanged += HandlePackageDisplayNameChange;

                Models.Add(applicationInfoModel);
            }

            // add entry if no package has been found
            if (Models.IsEmpty())
            {
                var applicationInfoModel = new ApplicationInfoModel();
                applicationInfoModel.Name = "<Product Name>";
                applicationInfoModel.PackageName = "MyPackage";
                applicationInfoModel.PackageDisplayName = "My Package";
                applicationInfoModel.Version = isMsix ? "1.0.0.0" : "1.0.0";
                applicationInfoModel.IsMsix = isMsix;
                // Add all knowledge articles. They will be shown when a matching application has been selected.
                applicationInfoModel.AppLibraryKnowledgeArticles = new ObservableList<AppLibraryKnowledgeArticle>();
                applicationInfoModel.AppLibraryKnowledgeArticles.AddRange(appLibraryArticles);
                applicationInfoModel.Vendor = "<Manufacturer>";
                applicationInfoModel.Icon = GetUninstallIcon(DefaultIconPath);
                applicationInfoModel.PropertyChanged += HandlePackageDisplayNameChange;

                Models.Add(applicationInfoModel);
            }

            // With the placeholder above, Models is never empty at this point, so Selected is
            // never null after construction.
            Selected = Models.FirstOrDefault();
        }

        /// <summary>
        /// Turns a braced product code into a 32-character key name for Installer\Products, without
        /// braces or dashes. The first group is reversed as a whole, the second and third
        /// 4-character groups are each reversed as a whole, and each 2-character pair of the last
        /// two groups is swapped. For example, "{12345678-ABCD-EF01-2345-6789ABCDEF01}" gives
        /// "87654321DCBA10FE32547698BADCFE10".
        /// </summary>
        private string GetInstallerGUID(string productCode)
        {
            return Reverse(productCode.SafeSubstring(1, 8))
                   + Reverse(productCode.SafeSubstring(12, 2))
                   + Reverse(productCode.SafeSubstring(10, 2))
                   + Reverse(productCode.SafeSubstring(17, 2))
                   + Reverse(productCode.SafeSubstring(15, 2))

                   + Reverse(productCode.SafeSubstring(20, 2))
                   + Reverse(productCode.SafeSubstring(22, 2))
                   + Reverse(productCode.SafeSubstring(25, 2))
                   + Reverse(productCode.SafeSubstring(27, 2))
                   + Reverse(productCode.SafeSubstring(29, 2))

                   + Reverse(productCode.SafeSubstring(31, 2))
                   + Reverse(productCode.SafeSubstring(33, 2))
                   + Reverse(productCode.SafeSubstring(35, 2));
        }

        private string Reverse(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Predefined identifier string describing how to retrieve an icon from a file.
        /// The format is "file-name,index", and "index" is number-based. The index of "0" is the first icon, the index of "1" is the second icon, and so on.
        /// </summary>
        /// <param name="registryValue"></param>
        /// <returns></returns>
        private Icon GetUninstallIcon(string registryValue)
        {
            // An empty value splits into one empty part, so the path check below fails and null is
            // returned. For "\"C:\App\app.exe\",1", the quotes are trimmed from the path and icon
            // index 1 is used.
            var parts = registryValue.Split(",".ToCharArray());
            // Environment variables are expanded so that values like "%SystemRoot%\app.exe"
            // resolve to a real path before File.Exists runs.
            var path = Environment.ExpandEnvironmentVariables(parts[0]).Trim('\u0022');
            var iconIndex = parts.Length > 1 ? parts[1] : "0";

            if (path.IsNotEmpty() && iconIndex.IsNotEmpty() && iconIndex.IsInt() && File.Exists(path))
            {
                // IconExtractor can return null for a file without the requested icon, so that
                // case also falls through to null.
                var icoStream = IconExtractor.ExtractIconAsStream(path, iconIndex.ToInt());
                if (icoStream != null)
                {
                    return new Icon(icoStream);
                }
            }

            return null;
        }

        /// <summary>
        /// Version needs four parts.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        private string AdjustVersion(string version)
        {
            string adjustedVersion;

            if (version.IsNotEmpty())
            {
                try
                {
                    var innerVersion = new Version(version);
                    string majorVersion;
                    string minorVersion;
                    string buildVersion;
                    string revisionVersion;

                    if (innerVersion.Major == -1)
                    {
                        majorVersion = "1";
                    }
                    else
                    {
                        majorVersion = innerVersion.Major.SafeToString();
                    }

                    if (innerVersion.Minor == -1)
                    {
                        minorVersion = "0";
                    }
                    else
                    {
                        minorVersion = innerVersion.Minor.SafeToString();
                    }

                    if (innerVersion.Build == -1)
                    {
                        buildVersion = "0";
                    }
                    else
                    {
                        buildVersion = innerVersion.Build.SafeToString();
                    }

                    if (innerVersion.Revision == -1)
                    {
                        revisionVersion = "0";
                    }
                    else
                    {
                        revisionVersion = innerVersion.Revision.SafeToString();
                    }

                    adjustedVersion = new Version(majorVersion + "." + minorVersion + "." + buildVersion + "." + revisionVersion).ToString();
                }
                catch
                {
                    adjustedVersion = new Version("1.0.0.0").ToString();
                }
            }
            else
            {
                return new Version("1.0.0.0").ToString();
            }

            return adjustedVersion;
        }

        private void HandlePackageDisplayNameChange(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only changes to PackageDisplayName trigger a rewrite. Setting PackageName here
            // raises PropertyChanged again, but with a different property name, so the handler
            // does not loop.
            if (sender is ApplicationInfoModel model && args.PropertyName == nameof(model.PackageDisplayName))
            {
                model.PackageName = MsixFormatHelpers.FormatIdentityName(model.PackageDisplayName);
            }
        }
    }
}

/*
 * A view model for the "build MSI" step lets the user choose a build method, CAB size, compression
 * level, target platform and output path, then turns the current file and registry selections into
 * an MSI package through the shared MsiBuilder. Defaults come from the app settings config; the
 * application info is loaded lazily the first time the tab is selected, and the output path then
 * follows the selected application's name. BuildNow runs a full build and reports its BuildResult,
 * while BuildLater builds only the MSI and skips the CAB step. Both require a Pro license and go
 * through the same checks first: a non-empty path, then UI validation. A license activation
 * message refreshes the two button headers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.AppLibrary;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Msi.Builder;
using SelraTix.Package;
using SelraTix.Presentation;
using SelraTix.Shared;
using SelraTix.Tpw.Explorer;
using SelraTix.ViewModels;
using SelraTix.Views;
using BriroVex.Config;
using BriroVex.Events;
using BriroVex.Models;
using BriroVex.Views;
using CompressionLevel = SelraTix.Database.CompressionLevel;
using Database = SelraTix.Database;
using Package = SelraTix.Package;

namespace BriroVex.ViewModels
{

public class BuildMsiViewModel : MrpNavigableViewModel
{
    /// <summary>
    /// Pairs a CabBuildMethod with its display label; the private constructor means only the three
    /// static instances exist, so the rest of the class compares them by reference.
    /// </summary>
    public sealed class BuildMethod
    {
        public static readonly BuildMethod BuildCabsInside = new BuildMethod(CabBuildMethod.BuildCabsInside, "Build CAB inside msi");
        public static readonly BuildMethod BuildCabsOutside = new BuildMethod(CabBuildMethod.BuildCabsOutside, "Build CAB outside msi");
        public static readonly BuildMethod NonCompressed = new BuildMethod(CabBuildMethod.NonCompressed, "Build as Noncompressed");

        /// <summary>
        /// Source list for the build method picker, in display order.
        /// </summary>
        public static readonly IReadOnlyCollection<BuildMethod> All = new List<BuildMethod>
        {
            BuildCabsInside,
            BuildCabsOutside,
            NonCompressed,
        }.AsReadOnly();

        private BuildMethod(CabBuildMethod cabBuildMethod, string name)
        {
            CabBuildMethod = cabBuildMethod;
            Name = name;
        }

        public string Name { get; }

        public CabBuildMethod CabBuildMethod { get; }

        /// <summary>
        /// Returning the label lets a bound list show it without a separate display template.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Accepts a path when its attributes can be read or when only the file or folder is missing,
    /// since a save target need not exist yet; any other exception thrown by File.GetAttributes
    /// makes the path invalid.
    /// </summary>
    private class ValidSavePath : IPropertyValidator
    {
        public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
        {
            string path = objectToValidate.SafeToString();

            try
            {
                File.GetAttributes(path);

                return true;
            }
            catch (FileNotFoundException)
            {
                return true;
            }
            catch (DirectoryNotFoundException)
            {
                return true;
            }
            catch
            {
                // Reached for every exception other than the two not-found cases.
                return false;
            }
        }
    }

        private const string MsiFileExtension = ".msi";
        private const string MsiFileExtensionDescription = "Windows Installer File (.msi)|*.msi;";
        /// <summary>
        /// Cab size forced into SelectedCabSizeInMB when the non-compressed method is chosen.
        /// </summary>
        private const int NonCompressedCabSizeInMB = 0; 
        /// <summary>
        /// Platform labels shown next to each selectable platform.
        /// </summary>
        private static readonly IDictionary<Platform, string> AvailablePlatformsConst = new SafeKeyAccessDictionary<Platform, string>
        {
            [Platform.X86] = "32-bit",
            [Platform.X64] = "64-bit",
        };

        /// <summary>
        /// Translates the UI compression level into the package's enum at build time; the indexer
        /// throws for a level not listed here.
        /// </summary>
        private static readonly IReadOnlyDictionary<CompressionLevel, Package.CompressionLevel>
            CompressionLevelMapping
                = new ReadOnlyDictionary<CompressionLevel, Package.CompressionLevel>(
                    new Dictionary<CompressionLevel, Package.CompressionLevel>()
                    {
                        { CompressionLevel.None, Package.CompressionLevel.None },
                        { CompressionLevel.Minimal, Package.CompressionLevel.Min },
                        { CompressionLevel.Medium, Package.CompressionLevel.Normal },
                        { CompressionLevel.High, Package.CompressionLevel.Max },
                    });

        private string _msiBuildPath;
        private CompressionLevel _selectedCompressionLevel;
        private BuildMethod _selectedBuildMethod;
        private int _selectedCabSizeInMB;

        /// <summary>
        /// Appended to the product name under a trial license; see GetProductName.
        /// </summary>
        private const string TrialSuffix = " - Saved with trial license (cannot be used in production)";

        private Platform _selectedPlatform;
        private ApplicationInfoViewModel _applicationInfo;

        /// <summary>
        /// The fields are set directly rather than through the properties, so the
        /// SelectedBuildMethod setter's cab-size logic does not run here; the cab size therefore
        /// starts at DefaultInnerCabSize whichever method is the default.
        /// </summary>
        public BuildMsiViewModel()
        {
            var config = DependencyManager.Find<MrpAppSettingsConfig>();

            _selectedBuildMethod = GetDefaultBuildMethod(config);
            _selectedCabSizeInMB = config.DefaultInnerCabSize;
            _selectedCompressionLevel = config.DefaultCompressionLevel;
            // Path built from an empty name, used until HandleTabItemSelected replaces it with one
            // based on the package name.
            _msiBuildPath = DependencyManager.Find<MrpFilesAndDirectories>().GenerateRepackMsiPath("");

            BuildNowCommand = new AsyncCommandDelegate(BuildNow);
            BuildLaterCommand = new AsyncCommandDelegate(BuildLater);
            SelectMsiBuildPathCommand = new CommandDelegate(SelectMsiBuildPath);
            ChangeIconCommand = new CommandDelegate(ChangeIcon, CanChangeIcon);
            SelectAppLibraryKnowledgeArticleCommand = new CommandDelegate(SelectAppLibraryKnowledgeArticle);

            // The handler receives the recipient as r instead of capturing this, and the weak
            // messenger does not by itself keep this view model alive.
            WeakReferenceMessenger.Default.Register<BuildMsiViewModel, LicenseActivatedEvent>(this,
                (r, m) => r.OnLicenseActivated());
        }

        public ICommand BuildNowCommand { get; }

        public ICommand BuildLaterCommand { get; }

        public ICommand SelectMsiBuildPathCommand { get; }

        public ICommand ChangeIconCommand { get; }

        public ICommand SelectAppLibraryKnowledgeArticleCommand { get; }

        /// <summary>
        /// False only for the non-compressed method; the SelectedBuildMethod setter raises the
        /// change notification for both flags.
        /// </summary>
        public bool IsCabSizeEnabled => SelectedBuildMethod != BuildMethod.NonCompressed;

        public bool IsCompressionLevelEnabled => SelectedBuildMethod != BuildMethod.NonCompressed;

        /// <summary>
        /// UpdateSourceOnError keeps an invalid value in the property so it can be flagged, which
        /// is why BuildNow and BuildLater check HasErrors before building.
        /// </summary>
        [PropertyValidator(
            nameof(MsiBuildPath),
            Validator = typeof(ValidSavePath),
            Error = "Invalid file path.",
            UpdateSourceOnError = true)]
        public string MsiBuildPath
        {
            get => _msiBuildPath;
            set => SetProperty(ref _msiBuildPath, value, nameof(MsiBuildPath));
        }

        public BuildMethod SelectedBuildMethod
        {
            get => _selectedBuildMethod;
            // After storing the new method, the cab size is reset to the default for that method,
            // and for non-compressed the compression level is also forced to None. For the two CAB
            // methods only the cab size changes; the compression level keeps its current value.
            set
            {
                var config = DependencyManager.Find<MrpAppSettingsConfig>();

                SetProperty(ref _selectedBuildMethod, value, nameof(SelectedBuildMethod));

                if (SelectedBuildMethod == BuildMethod.NonCompressed)
                {
                    SelectedCabSizeInMB = NonCompressedCabSizeInMB;
                    SelectedCompressionLevel = CompressionLevel.None;
                }
                else if (SelectedBuildMethod == BuildMethod.BuildCabsInside)
                {
                    SelectedCabSizeInMB = config.DefaultInnerCabSize;
                }
                else if (SelectedBuildMethod == BuildMethod.BuildCabsOutside)
                {
                    SelectedCabSizeInMB = config.DefaultOuterCabSize;
                }

                OnPropertyChanged(nameof(IsCabSizeEnabled));
                OnPropertyChanged(nameof(IsCompressionLevelEnabled));
            }
        }

        public CompressionLevel SelectedCompressionLevel
        {
            get => _selectedCompressionLevel;
            set => SetProperty(ref _selectedCompressionLevel, value, nameof(SelectedCompressionLevel));
        }

        public int SelectedCabSizeInMB
        {
            get => _selectedCabSizeInMB;
            set => SetProperty(ref _selectedCabSizeInMB, value, nameof(SelectedCabSizeInMB));
        }

        /// <summary>
        /// The cast to long comes before the multiplication so large values do not overflow int:
        /// 200 MB gives 209,715,200 bytes, and 2048 MB gives 2,147,483,648, which is one more than
        /// int.MaxValue.
        /// </summary>
        public long SelectedCabSizeInBytes => (long)_selectedCabSizeInMB * 1024 * 1024;

        public Platform SelectedPlatform
        {
            get => _selectedPlatform;
            set => SetProperty(ref _selectedPlatform, value, nameof(SelectedPlatform));
        }

        /// <summary>
        /// Lists every value of the enum; each one must have an entry in CompressionLevelMapping
        /// for a build to succeed.
        /// </summary>
        public IEnumerable<CompressionLevel> AvailableCompressionLevels => Enum.GetValues(typeof(CompressionLevel)).Cast<CompressionLevel>();

        public IEnumerable<BuildMethod> AvailableBuildMethods => BuildMethod.All;

        public IDictionary<Platform, string> AvailablePlatforms => AvailablePlatformsConst;

        /// <summary>
        /// Without a Pro license the header carries a Pro marker; OnLicenseActivated raises the
        /// change so the header refreshes after activation.
        /// </summary>
        public string BuildNowHeader =>
            ProLicenseFeatureController.IsProLicense
                ? "Build MSI"
                : "Build MSI *Pro";

        public string BuildLaterHeader =>
            ProLicenseFeatureController.IsProLicense
                ? "Build MSI later"
                : "Build MSI later *Pro";

        public ApplicationInfoViewModel ApplicationInfo
        {
            get => _applicationInfo;
            private set => SetProperty(ref _applicationInfo, value, nameof(ApplicationInfo));
        }

        /// <summary>
        /// Combines this view model's own validation errors, such as an invalid MsiBuildPath, with
        /// those of the selected application model.
        /// </summary>
        private bool HasUIErrors => (this.HasErrors || (_applicationInfo.Selected?.HasErrors ?? false));

        /// <summary>
        /// ApplicationInfo is created only once. On that first pass the output path is derived from
        /// the package name, and change handlers are attached to the view model and to each model
        /// in Models at that time. The platform is re-detected on every selection, so a platform
        /// picked earlier is replaced by the recommendation.
        /// </summary>
        public override async Task HandleTabItemSelected(bool backwards = false)
        {
            if (ApplicationInfo == null)
            {
                ApplicationInfo = await ApplicationInfoViewModel.CreateAsync();
                MsiBuildPath =
                    DependencyManager.Find<MrpFilesAndDirectories>()
                        .GenerateRepackMsiPath(ApplicationInfo.Selected.PackageName);
                
                ApplicationInfo.PropertyChanged += HandleSelectedChanged;
                ApplicationInfo.Models.ForEach(m => m.PropertyChanged += HandleSelectedChanged);
            }

            SelectedPlatform = ApplicationInfo.DetectRecommendedPlatform();
        }

        /// <summary>
        /// The EndsWith check keeps the suffix from being added twice when the name already carries
        /// it.
        /// </summary>
        private static string GetProductName(string productName)
        {
            if (ProLicenseFeatureController.IsTrialLicense && !productName.EndsWith(TrialSuffix))
            {
                return productName + TrialSuffix;
            }

            return productName;
        }

        /// <summary>
        /// Returns true immediately when there are no errors. Otherwise it shows a modal error
        /// window on the UI thread and hands the user's ContinueWithBuild choice back to the
        /// builder.
        /// </summary>
        private static bool HandleFileImportErrorsCallback(IReadOnlyCollection<FileImportError> fileImportErrors)
        {
            if (fileImportErrors.IsEmpty())
            {
                return true;
            }

            var viewModel = new FileImportErrorViewModel(fileImportErrors);
            return PresentationExtensions.RunOnUIThread(() =>
            {
                WindowManager.CreateWindow<FileImportErrorWindow>(viewModel, isWiderDialog: false);
                viewModel.ShowModalWindow();

                return viewModel.ContinueWithBuild;
            });
        }

        /// <summary>
        /// Normalizes the configured name to have no leading '#' and a ".cab" extension, then
        /// re-adds '#' only for CABs stored inside the MSI. For example, "#Data" becomes "Data.cab"
        /// for the outside method, "#Data.cab" for the inside method, and an empty string for
        /// non-compressed builds.
        /// </summary>
        private static string CreateCabName(CabBuildMethod cabBuildMethod)
        {
            string cabName = DependencyManager.Find<MrpAppSettingsConfig>().DefaultCabName;
            
            // Only one leading '#' is removed.
            cabName = cabName.StartsWith("#") ? cabName.Substring(1) : cabName;
            cabName = cabName.EndsWith(".cab") ? cabName : cabName + ".cab";

            switch (cabBuildMethod)
            {
                case CabBuildMethod.BuildCabsInside:
                {
                    cabName = "#" + cabName;
                    break;
                }

                case CabBuildMethod.BuildCabsOutside:
                {
                    break;
                }

                case CabBuildMethod.NonCompressed:
                {
                    cabName = String.Empty;
                    break;
                }
            }

            return cabName;
        }

        /// <summary>
        /// The package build reads FileTree and RegistryTree, so each tree is built here if it does
        /// not exist yet, and a progress message is shown before each step.
        /// </summary>
        private static void InitExclusions(WorkerWithProgressDialog worker)
        {
            var vmContext = DependencyManager.Find<MrpVmContext>();
            if (vmContext.FileTree == null)
            {
                worker.SetMessage("Excluding files...");
                vmContext.InitFileTree();
            }

            if (vmContext.RegistryTree == null)
            {
                worker.SetMessage("Excluding registries...");
                vmContext.InitRegistryTree();
            }
        }

        /// <summary>
        /// Two triggers refresh the output path and the App Library flag: a Name change on one of
        /// the models, or a change of the selected model while a model is selected.
        /// </summary>
        private void HandleSelectedChanged(object sender, PropertyChangedEventArgs args)
        {
            if (sender is ApplicationInfoModel model && args.PropertyName == nameof(ApplicationInfoModel.Name))
            {
                MsiBuildPath = DependencyManager.Find<MrpFilesAndDirectories>().GenerateRepackMsiPath(model.Name);
                AdjustLibraryRecommendation(model);
            }

            if (sender is ApplicationInfoViewModel vm
                && args.PropertyName == nameof(ApplicationInfoViewModel.Selected)
                && vm.Selected != null)
            {
                MsiBuildPath = DependencyManager.Find<MrpFilesAndDirectories>().GenerateRepackMsiPath(vm.Selected.Name);
                AdjustLibraryRecommendation(vm.Selected);
            }
        }

        /// <summary>
        /// Sets the flag to true when the App Library search returns at least one article for the
        /// model's name.
        /// </summary>
        private void AdjustLibraryRecommendation(ApplicationInfoModel model)
        {
            var appLibrarySearchService = DependencyManager.Find<AppLibrarySearchService>();
            model.AppLibraryArticleFound = appLibrarySearchService.GetMatchingArticles(model.Name).IsNotEmpty();
        }

        /// <summary>
        /// Without a Pro license this only shows the Pro-required window. With one, an empty path
        /// throws an AppRuntimeException, and validation errors stop the build without a message.
        /// The build then runs inside the progress worker.
        /// </summary>
        private async Task BuildNow()
        {
            if (ProLicenseFeatureController.IsProLicense)
            {
                if (_msiBuildPath.IsEmpty())
                {
                    throw new AppRuntimeException("Please select msi build path.");
                }

                ValidateUI();

                if (HasUIErrors)
                {
                    return;
                }

                var worker = new WorkerWithProgressDialog();
                worker.ShowProgressImmediately();

                worker.SetMessage("Preparing to build MSI package...");
                // The switch acts on the BuildResult returned from the worker action, and any
                // result not handled below throws.
                switch (await worker.ExecuteAction(() =>
                {
                    var vmContext = DependencyManager.Find<MrpVmContext>();
                    InitExclusions(worker);

                    var cabName = CreateCabName(_selectedBuildMethod.CabBuildMethod);

                    var progress = new ProgressCallback(callback =>
                        {
                            worker.SetMessage(callback.Message);
                        },
                        ProgressCallback.MessageSeverity.Info);

                    // Output and build directories are both the folder of the chosen path, and the
                    // file name is its last segment. Temporary files go to an "MRP" subfolder of
                    // the app temp directory.
                    var package = new MsiPackage()
                    {
                        FileSystemEntries = vmContext.FileTree.IncludedPaths.Select(path =>
                            new FileSystemEntry()
                            {
                                SourcePath = path.SourcePath,
                                TargetPath = path.TargetPath,
                            }).ToList(),
                        Registries = vmContext.RegistryTree.IncludedRegistries.Cast<Package.Registry>().ToList(),
                        OutputDirectory = Path.GetDirectoryName(_msiBuildPath),
                        BuildDirectory = Path.GetDirectoryName(_msiBuildPath),
                        TempDirectory = Path.Combine(AppTempDirManager.GetTempFileDirPath(), "MRP"),
                        OutputFileName = Path.GetFileName(_msiBuildPath),
                        CabName = cabName,
                        CabSizeInBytes = SelectedCabSizeInBytes,
                        Platform = _selectedPlatform,
                        PackageName = GetProductName(_applicationInfo.Selected.Name),
                        Version = _applicationInfo.Selected.Version,
                        Publisher = _applicationInfo.Selected.Vendor,
                        CompressionLevel = CompressionLevelMapping[_selectedCompressionLevel],
                        Icon = IconSource.FromIcon(_applicationInfo.Selected.Icon),
                        CopySourcesToOutput = true,
                };


                    // Builder progress messages are forwarded to the worker's dialog, and file
                    // import errors are routed to HandleFileImportErrorsCallback.
                    var settings = new MsiBuildSettings()
                        { ProgressCallback = progress, HandleFileImportErrorsCallback = HandleFileImportErrorsCallback };

                    return DependencyManager.Find<MsiBuilder>().Build(package, settings);
                }))
                {
                    case BuildResult.Successful:
                    {
                        await WindowManager.ShowMessageAsync("Build successful!");
                        OpenProjectDirectory();
                        break;
                    }

                    case BuildResult.NoFilesAdded:
                    {
                        await WindowManager.ShowMessageAsync("No new files were added to database. CAB build was skipped");
                        OpenProjectDirectory();
                        break;
                    }

                    case BuildResult.CabBuildAborted:
                    {
                        await WindowManager.ShowMessageAsync("MSI created successfully however CAB build was aborted by user");
                        OpenProjectDirectory();
                        break;
                    }

                    // No message is shown in this case; only the folder opens.
                    case BuildResult.NoChangesRequiringBuild:
                    {
                        OpenProjectDirectory();
                        break;
                    }

                    default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                }
            }
            else
            {
                await ShowProRequiredWindow();
            }
        }

        /// <summary>
        /// Follows the same checks and package setup as BuildNow, but sets SkipCabBuild. The
        /// package also leaves out the build directory, the temp directory and CopySourcesToOutput.
        /// </summary>
        private async Task BuildLater()
        {
            if (ProLicenseFeatureController.IsProLicense)
            {
                if (_msiBuildPath.IsEmpty())
                {
                    throw new AppRuntimeException("Please select msi build path.");
                }
        
                ValidateUI();

                if (HasUIErrors)
                {
                    return;
                }

                var worker = new WorkerWithProgressDialog();
                worker.ShowProgressImmediately();

                worker.SetMessage("Preparing to build MSI package...");

                await worker.ExecuteAction(() =>
                {
                    var vmContext = DependencyManager.Find<MrpVmContext>();
                    InitExclusions(worker);

                    var cabName = CreateCabName(_selectedBuildMethod.CabBuildMethod);

                    var progress = new ProgressCallback(callback =>
                        {
                            worker.SetMessage(callback.Message);
                        },
                        ProgressCallback.MessageSeverity.Info);

                    var package = new MsiPackage()
                    {
                        FileSystemEntries = vmContext.FileTree.IncludedPaths.Select(path =>
                            new FileSystemEntry()
                            {
                                SourcePath = path.SourcePath,
                                TargetPath = path.TargetPath,
                            }).ToList(),
                        Registries = vmContext.RegistryTree.IncludedRegistries.Cast<Package.Registry>().ToList(),
                        OutputDirectory = Path.GetDirectoryName(_msiBuildPath),
                        OutputFileName = Path.GetFileName(_msiBuildPath),
                        CabName = cabName,
                        CabSizeInBytes = SelectedCabSizeInBytes,
                        Platform = _selectedPlatform,
                        PackageName = GetProductName(_applicationInfo.Selected.Name),
                        Version = _applicationInfo.Selected.Version,
                        Publisher = _applicationInfo.Selected.Vendor,
                        CompressionLevel = CompressionLevelMapping[_selectedCompressionLevel],
                        Icon = IconSource.FromIcon(_applicationInfo.Selected.Icon),
                    };

                    var settings = new MsiBuildSettings()
                    {
                        SkipCabBuild = true,
                        ProgressCallback = progress,
                        HandleFileImportErrorsCallback = HandleFileImportErrorsCallback,
                    };

                    // The BuildResult is not examined here; the success message below is shown
                    // once the worker action completes.
                    DependencyManager.Find<MsiBuilder>().Build(package, settings);
                });

                await WindowManager.ShowMessageAsync("MSI created successfully");
                OpenProjectDirectory();
            }
            else
            {
                await ShowProRequiredWindow();
            }
        }

        /// <summary>
        /// An empty result from the save dialog leaves the current path unchanged.
        /// </summary>
        private void SelectMsiBuildPath()
        {
            string path = WindowManager.SaveFileDialog(MsiFileExtension, MsiFileExtensionDescription);
            if (path.IsNotEmpty())
            {
                MsiBuildPath = path;
            }
        }

        /// <summary>
        /// The dialog offers the icons of every application model. The selection is applied to the
        /// selected model only when the user confirms and an icon is chosen.
        /// </summary>
        private void ChangeIcon()
        {
            var viewModel = new ChangeIconViewModel(_applicationInfo.Models.Select(model => model.Icon).ToList());
            WindowManager.CreateWindow<ChangeIconWindow>(viewModel);

            viewModel.ShowModalWindow();

            if (viewModel.Confirmed && viewModel.SelectedIcon != null)
            {
                _applicationInfo.Selected.Icon = viewModel.SelectedIcon;
            }
        }

        /// <summary>
        /// Searches the App Library with the selected application's name and shows the matching
        /// articles in a modal window.
        /// </summary>
        private void SelectAppLibraryKnowledgeArticle()
        {
            var appLibrarySearchService = DependencyManager.Find<AppLibrarySearchService>();
            var viewModel = new AppLibraryKnowledgeArticlesViewModel(appLibrarySearchService.GetMatchingArticles(_applicationInfo.Selected.Name));

            WindowManager.CreateWindow<AppLibraryKnowledgeArticlesWindow>(viewModel);
            viewModel.ShowModalWindow();
        }

        /// <summary>
        /// Enables the change-icon command only after the application info is loaded and a model is
        /// selected.
        /// </summary>
        private bool CanChangeIcon()
        {
            return _applicationInfo?.Selected != null;
        }

        /// <summary>
        /// Any configured value other than the two CAB methods falls back to non-compressed.
        /// </summary>
        private BuildMethod GetDefaultBuildMethod(MrpAppSettingsConfig config)
        {
            if (config.DefaultBuildMethod == Database.CabBuildMethod.BuildCabsInside)
            {
                return BuildMethod.BuildCabsInside;
            }

            if (config.DefaultBuildMethod == Database.CabBuildMethod.BuildCabsOutside)
            {
                return BuildMethod.BuildCabsOutside;
            }

            return BuildMethod.NonCompressed;
        }

        /// <summary>
        /// Creates the output folder if it is missing and opens it in Explorer. Only an IOException
        /// is swallowed, so a failure there does not surface after a build has finished.
        /// </summary>
        private void OpenProjectDirectory()
        {
            try
            {
                var dir = Path.GetDirectoryName(_msiBuildPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                ExplorerWrapper.OpenWinExplorer(dir);
            }
            catch (IOException)
            {
                // fail silently
            }
        }

        /// <summary>
        /// Validates only the selected application model; this view model's own property errors are
        /// read through HasErrors in HasUIErrors.
        /// </summary>
        private void ValidateUI()
        {
            _applicationInfo.Selected?.Validate();
        }

        /// <summary>
        /// The license state changes the header text, so both headers are re-read by the bindings.
        /// </summary>
        private void OnLicenseActivated()
        {
            OnPropertyChanged(nameof(BuildLaterHeader));
            OnPropertyChanged(nameof(BuildNowHeader));
        }
    }
}

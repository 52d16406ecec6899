/*
 * Backs the general settings page of a deployment project: DoRead copies session variables and
 * project fields into observable properties, DoWrite copies them back, and DoReset clears them.
 * Picking or dropping an installer routes it by extension to an EXE, MSI/MST/MSP, AppX/MSIX or
 * bundle reader. Each reader first clears the identity fields, then fills name, vendor, version,
 * architecture and logo, then broadcasts the installer path and the executables it found. An ICO
 * or PNG file only sets the logo. After any installer read, version and architecture text is
 * stripped from the name. One shared handler watches name, vendor, version and both admin flags to
 * keep the registry detection key in step, and stays quiet while a project is loading.
 */
using CommunityToolkit.Mvvm.Input;
using GarvoMex.AppDeployToolkit;
using GarvoMex.Extensions;
using GarvoMex.Services;
using GarvoMex.UI.DragAndDrop;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Tpw.Mrm;
using GarvoMex.UI.Dialogs;
using SelraTix.Logging;
using GarvoMex.UI.Messages;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using System.Collections.ObjectModel;
using System.Collections.Immutable;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.DependencyInjection;
using Ioc = CommunityToolkit.Mvvm.DependencyInjection.Ioc;
using GarvoMex.UI.Config;

namespace GarvoMex.UI.General;

internal partial class GeneralPageViewModel : AbstractAppDeployToolkitViewModel, IAsyncDropTarget
{
    private readonly OpenDatabaseService _openDatabaseService;
    private readonly IDialogManager _dialogManager;
    private readonly MwAppSettings _mwAppSettings;
    private readonly ConfigPageViewModel _configPageViewModel;
    /// <summary>
    /// Category names double as the stored values in the project's category list, so DoRead matches
    /// them exactly and DoWrite saves them verbatim.
    /// </summary>
    private const string BooksAndReference = "Books & Reference";
    private const string Business = "Business";
    private const string CollaborationAndSocial = "Collaboration & Social";
    private const string ComputerManagement = "Computer Management";
    private const string DataManagement = "Data Management";
    private const string DevelopmentAndDesign = "Development & Design";
    private const string OtherApps = "Other Apps";
    private const string PhotosAndMedia = "Photos & Media";
    private const string Productivity = "Productivity";
    /// <summary>
    /// Fallback used when a stored architecture is not one DoRead accepts, and whenever installer
    /// fields are cleared before a new read.
    /// </summary>
    private static readonly string DefaultArchitecture = "x86";
    /// <summary>
    /// Case-insensitive, so "SETUP.EXE" passes the picker filter and the drop checks just like
    /// "setup.exe".
    /// </summary>
    private static readonly ImmutableHashSet<string> AllowedInstallerExtensions = ImmutableHashSet.ToImmutableHashSet(new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".msi", ".msix", ".appx", ".appxbundle", ".msixbundle", ".mst", ".msp", ".exe" });
    public static readonly ImmutableHashSet<string> AllowedLogoExtensions = ImmutableHashSet.ToImmutableHashSet(new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".ico", ".png" });
    /// <summary>
    /// Maps an MSI summary Platform string to an architecture; only "x64" maps to x64, so Intel64
    /// and Arm platforms are read as x86.
    /// </summary>
    private static readonly ImmutableDictionary<string, string> ArchitectureMapping = ImmutableDictionary.ToImmutableDictionary(new Dictionary<string, string>{
            { "Arm", "x86" },
            { "Intel", "x86" },
            { "Intel64", "x86" },
            { "x64", "x64" }
        });
    /// <summary>
    /// Prefix marking an AppX manifest value as a reference into the package resource index rather
    /// than literal text.
    /// </summary>
    private const string ResourceIdentifier = "ms-resource:";
    /// <summary>
    /// Each pair is the stored value followed by the display label; version 3 scripts have no Auto
    /// mode, so every entry has a real value.
    /// </summary>
    private static readonly ImmutableList<KeyValuePair<string, string>> DeployModesDisplayValuesV3 =
        [
            KeyValuePair.Create("Interactive", "Interactive"),
            KeyValuePair.Create("Silent", "Silent"),
            KeyValuePair.Create("NonInteractive", "Non-interactive")
        ];
    /// <summary>
    /// The empty key stands for Auto: DoRead turns a null or "Auto" deploy mode into an empty
    /// string so it selects this entry, and DoWrite turns it back into null.
    /// </summary>
    private static readonly ImmutableList<KeyValuePair<string, string>> DeployModesDisplayValuesV4 =
        [
            KeyValuePair.Create(string.Empty, "Auto"),
            KeyValuePair.Create("Interactive", "Interactive"),
            KeyValuePair.Create("Silent", "Silent"),
            KeyValuePair.Create("NonInteractive", "Non-interactive")
        ];
    public ImmutableList<KeyValuePair<string, string>> DeployModesV3
    {
        get => DeployModesDisplayValuesV3;
    }
    public ImmutableList<KeyValuePair<string, string>> DeployModesV4
    {
        get => DeployModesDisplayValuesV4;
    }
    public ImmutableList<string> DetectionMethods
    {
        get => MwAppSettings.DetectionMethodsCollection;
    }
    private static readonly ImmutableList<string> ArchitecturesV3 = ["x86", "x64"];
    private static readonly ImmutableList<string> ArchitecturesV4 = ["x86", "x64", "arm64"];
    /// <summary>
    /// Arm64 is offered only for version 4 projects; IsV4Project comes from the base class, so the
    /// list follows whatever project is loaded.
    /// </summary>
    public ImmutableList<string> Architectures
    {
        get => IsV4Project ? ArchitecturesV4 : ArchitecturesV3;
    }
    /// <summary>
    /// Union of logo and installer extensions that a drag may carry, compared case-insensitively.
    /// </summary>
    private static readonly ImmutableHashSet<string> AllowedDropExtensions = ImmutableHashSet.ToImmutableHashSet(AllowedLogoExtensions.Concat(AllowedInstallerExtensions), StringComparer.OrdinalIgnoreCase);
    [ObservableProperty]
    private GeneralInfo _generalInfo;
    [ObservableProperty]
    private string? _revision;
    [ObservableProperty]
    private string? _scriptDate;
    [ObservableProperty]
    private string? _deployMode;
    [ObservableProperty]
    private bool _suppressRebootPassThru;
    [ObservableProperty]
    private bool _isTerminalServerMode;
    [ObservableProperty]
    private bool _forceWimDetection;
    [ObservableProperty]
    private bool _requireAdmin;
    [ObservableProperty]
    private bool _oobeDetection;
    [ObservableProperty]
    private bool _sessionDetection;
    /// <summary>
    /// Compared against the MwAppSettings method constants; only the registry method lets
    /// TrySetDetectionKey rewrite DetectionKey.
    /// </summary>
    [ObservableProperty]
    private string _detectionMethod;
    [ObservableProperty]
    private string? _detectionKey;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DetectionScriptError))]
    private string? _detectionScript;
    /// <summary>
    /// The detection script's PowerShell syntax errors, shown under it; null when it parses.
    /// </summary>
    public string DetectionScriptError => ScriptUtils.FindSyntaxErrors(DetectionScript);
    [ObservableProperty]
    private string? _notes;
    [ObservableProperty]
    private string? _informationUrl;
    [ObservableProperty]
    private IntuneAppCategory? _selectedIntuneAppCategory;
    [ObservableProperty]
    private ObservableCollection<IntuneAppCategory>? _intuneAppCategories;

    /// <summary>
    /// All three PropertyChanged sources feed TrySetDetectionKey: GeneralInfo raises Name, Vendor
    /// and Version, this view model raises RequireAdmin, and the config page raises
    /// Toolkit_RequireAdmin. The handler filters by property name.
    /// </summary>
    public GeneralPageViewModel(OpenDatabaseService openDatabaseService, IDialogManager dialogManager, MwAppSettings mwAppSettings, ConfigPageViewModel configPageViewModel)
    {
        _openDatabaseService = openDatabaseService;
        _dialogManager = dialogManager;
        _mwAppSettings = mwAppSettings;
        _configPageViewModel = configPageViewModel;
        _generalInfo = new GeneralInfo(_dialogManager);
        _generalInfo.PropertyChanged += TrySetDetectionKey;
        _configPageViewModel.PropertyChanged += TrySetDetectionKey;
        PropertyChanged += TrySetDetectionKey;
    }

    /// <summary>
    /// Loads the page from a project; version-specific flags are read only when the session
    /// variables implement the matching V4 or V41 interface, and are otherwise forced to false.
    /// </summary>
    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        GeneralInfo.Name = project.DeployApplicationPs1File.SessionVariables.AppName;
        GeneralInfo.Version = project.DeployApplicationPs1File.SessionVariables.AppVersion;
        GeneralInfo.Vendor = project.DeployApplicationPs1File.SessionVariables.AppVendor;
        // Keeps the script's architecture only when it is one the project's version offers
        // (x86 or x64, and arm64 for v4); any other value falls back to x86.
        if (!Architectures.Contains(project.DeployApplicationPs1File.SessionVariables.AppArchitecture))
        {
            GeneralInfo.Architecture = DefaultArchitecture;
        }
        else
        {
            GeneralInfo.Architecture = project.DeployApplicationPs1File.SessionVariables.AppArchitecture;
        }
        GeneralInfo.Language = project.DeployApplicationPs1File.SessionVariables.AppLanguage;
        // A script still holding the literal "<author name>" placeholder gets the current Windows
        // user name instead.
        if (project.DeployApplicationPs1File.SessionVariables.AppScriptAuthor.Equals("<author name>"))
        {
            GeneralInfo.ScriptAuthor = Environment.UserName;
        }
        else
        {
            GeneralInfo.ScriptAuthor = project.DeployApplicationPs1File.SessionVariables.AppScriptAuthor;
        }
        GeneralInfo.Description = project.Description;
        GeneralInfo.AppLogo = project.AppLogo;
        // Always builds the same nine categories; each is checked when the project's list contains
        // its exact name, and names outside this set are dropped on the next write.
        IntuneAppCategories = new ObservableCollection<IntuneAppCategory>()
        {
            new IntuneAppCategory(BooksAndReference, this, project.IntuneAppCategories?.Contains(BooksAndReference) ?? false),
            new IntuneAppCategory(Business, this, project.IntuneAppCategories?.Contains(Business) ?? false),
            new IntuneAppCategory(CollaborationAndSocial, this, project.IntuneAppCategories?.Contains(CollaborationAndSocial) ?? false),
            new IntuneAppCategory(ComputerManagement, this, project.IntuneAppCategories?.Contains(ComputerManagement) ?? false),
            new IntuneAppCategory(DataManagement, this, project.IntuneAppCategories?.Contains(DataManagement) ?? false),
            new IntuneAppCategory(DevelopmentAndDesign, this, project.IntuneAppCategories?.Contains(DevelopmentAndDesign) ?? false),
            new IntuneAppCategory(OtherApps, this, project.IntuneAppCategories?.Contains(OtherApps) ?? false),
            new IntuneAppCategory(PhotosAndMedia, this, project.IntuneAppCategories?.Contains(PhotosAndMedia) ?? false),
            new IntuneAppCategory(Productivity, this, project.IntuneAppCategories?.Contains(Productivity) ?? false)
        };
        // Selects the first category and hands it the whole collection; the collection always has
        // nine items here.
        SelectedIntuneAppCategory = IntuneAppCategories.FirstOrDefault();
        SelectedIntuneAppCategory.SetCategoryCount(IntuneAppCategories);

        Revision = project.DeployApplicationPs1File.SessionVariables.AppRevision;
        ScriptDate = project.DeployApplicationPs1File.SessionVariables.AppScriptDate;
        DeployMode = project.DeployApplicationPs1File.SessionVariables.DeployMode;
        // Version 4 stores Auto as an absent or literal "Auto" value; mapping both to an empty
        // string selects the Auto entry in DeployModesV4.
        if (IsV4Project)
        {
            if (DeployMode is null || "Auto".Equals(DeployMode))
            {
                DeployMode = string.Empty;
            }
        }
        SuppressRebootPassThru = project.DeployApplicationPs1File.SessionVariables.SuppressRebootPassThru;
        IsTerminalServerMode = project.DeployApplicationPs1File.SessionVariables.IsTerminalServerMode;
        if (project.DeployApplicationPs1File.SessionVariables is AppDeployToolkit.V4.IAdtSessionVariables v4)
        {
            ForceWimDetection = v4.ForceWimDetection;
        }
        else
        {
            ForceWimDetection = false;
        }
        if (project.DeployApplicationPs1File.SessionVariables is AppDeployToolkit.V41.IAdtSessionVariables v41)
        {
            RequireAdmin = v41.RequireAdmin;
            // The script stores negative switches, so NoOobeDetection true shows as OOBE detection
            // off, and DoWrite inverts it back.
            OobeDetection = !v41.NoOobeDetection;
            SessionDetection = !v41.NoSessionDetection;
        }
        else
        {
            RequireAdmin = false;
            OobeDetection = false;
            SessionDetection = false;
        }

        DetectionScript = project.DetectionScript;
        DetectionKey = project.DetectionKey;
        // On create, a draft takes the app-wide default method. Otherwise the method is inferred,
        // with script taking precedence over registry key, and none when both are empty. On other
        // actions only a non-empty key forces the registry method, and the current method is
        // otherwise left unchanged.
        if (projectAction == ProjectAction.Create)
        {
            if (project.IsDraft)
            {
                DetectionMethod = _mwAppSettings.DefaultDetectionMethod;
            }
            else if (project.DetectionScript.IsNotEmpty())
            {
                DetectionMethod = MwAppSettings.DetectionMethodScript;
            }
            else if (project.DetectionKey.IsNotEmpty())
            {
                DetectionMethod = MwAppSettings.DetectionMethodRegistry;
            }
            else
            {
                DetectionMethod = MwAppSettings.DetectionMethodNone;
            }
        }
        else
        {
            if (project.DetectionKey.IsNotEmpty())
            {
                DetectionMethod = MwAppSettings.DetectionMethodRegistry;
            }
        }

        Notes = project.Notes;
        InformationUrl = project.InformationUrl;
    }

    /// <summary>
    /// Copies the page back into the project; version-specific flags are written only when the
    /// session variables implement the V4 or V41 interface.
    /// </summary>
    protected override void DoWrite(AppDeployToolkitProject project)
    {
        project.DeployApplicationPs1File.SessionVariables.AppName = GeneralInfo.Name;
        project.DeployApplicationPs1File.SessionVariables.AppVersion = GeneralInfo.Version;
        project.DeployApplicationPs1File.SessionVariables.AppVendor = GeneralInfo.Vendor;
        project.DeployApplicationPs1File.SessionVariables.AppArchitecture = GeneralInfo.Architecture;
        project.DeployApplicationPs1File.SessionVariables.AppLanguage = GeneralInfo.Language;
        project.DeployApplicationPs1File.SessionVariables.AppScriptAuthor = GeneralInfo.ScriptAuthor;
        project.DeployApplicationPs1File.SessionVariables.AppRevision = Revision;
        // The script date is stamped with today's date in the current culture's short date format,
        // not taken from ScriptDate.
        project.DeployApplicationPs1File.SessionVariables.AppScriptDate = DateTime.Today.ToString("d");
        // For version 4 an empty selection means Auto: the stored mode becomes null unless the
        // script already holds the literal "Auto", which is kept as is. Version 3 projects always
        // store the selected mode.
        if (IsV4Project && DeployMode.IsEmpty())
        {
            if (!"Auto".Equals(project.DeployApplicationPs1File.SessionVariables.DeployMode))
            {
                project.DeployApplicationPs1File.SessionVariables.DeployMode = null;
            }
        }
        else
        {
            project.DeployApplicationPs1File.SessionVariables.DeployMode = DeployMode;
        }
        project.DeployApplicationPs1File.SessionVariables.SuppressRebootPassThru = SuppressRebootPassThru;
        project.DeployApplicationPs1File.SessionVariables.IsTerminalServerMode = IsTerminalServerMode;
        if (project.DeployApplicationPs1File.SessionVariables is AppDeployToolkit.V4.IAdtSessionVariables v4)
        {
            v4.ForceWimDetection = ForceWimDetection;
        }
        if (project.DeployApplicationPs1File.SessionVariables is AppDeployToolkit.V41.IAdtSessionVariables v41)
        {
            v41.RequireAdmin = RequireAdmin;
            v41.NoOobeDetection = !OobeDetection;
            v41.NoSessionDetection = !SessionDetection;
        }

        project.DetectionKey = DetectionKey;
        project.DetectionScript = DetectionScript;
        project.Description = GeneralInfo.Description;
        // Saves only the names of checked categories; with no category collection an empty list is
        // stored.
        project.IntuneAppCategories = IntuneAppCategories?.Where(c => c.IsChecked).Select(c => c.Name).ToList() ?? [];
        project.AppLogo = GeneralInfo.AppLogo;
        project.Notes = Notes;
        project.InformationUrl = InformationUrl;
    }

    /// <summary>
    /// Clears the fields when no project is shown. The category collection becomes null, which
    /// DoWrite and the subscription methods treat as having no categories.
    /// </summary>
    protected override void DoReset()
    {
        GeneralInfo.Name = null;
        GeneralInfo.Version = null;
        GeneralInfo.Vendor = null;
        GeneralInfo.Architecture = null;
        GeneralInfo.Language = null;
        GeneralInfo.ScriptAuthor = null;
        GeneralInfo.Description = null;
        GeneralInfo.AppLogo = null;
        Revision = null;
        ScriptDate = null;
        DeployMode = null;
        SuppressRebootPassThru = false;
        IsTerminalServerMode = false;
        ForceWimDetection = false;
        RequireAdmin = false;
        OobeDetection = false;
        SessionDetection = false;
        DetectionMethod = null;
        DetectionKey = null;
        DetectionScript = null;
        Notes = null;
        IntuneAppCategories = null;
        SelectedIntuneAppCategory = null;
    }

    /// <summary>
    /// The page is editable whenever any project is loaded.
    /// </summary>
    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        return project != null;
    }

    /// <summary>
    /// Besides the base subscriptions, edits inside GeneralInfo and checkbox changes on each
    /// current category also mark the project modified.
    /// </summary>
    protected override void SubscribeToProjectModifiedMessages()
    {
        base.SubscribeToProjectModifiedMessages();
        GeneralInfo.PropertyChanged += SendProjectModifiedMessages;
        if (IntuneAppCategories != null)
        {
            foreach (IntuneAppCategory category in IntuneAppCategories)
            {
                category.PropertyChanged += SendProjectModifiedMessages;
            }
        }
    }

    /// <summary>
    /// Detaches from the items the category collection holds now, so it mirrors the subscribe only
    /// if the collection was not replaced in between.
    /// </summary>
    protected override void UnsubscribeToProjectModifiedMessages()
    {
        base.UnsubscribeToProjectModifiedMessages();
        GeneralInfo.PropertyChanged -= SendProjectModifiedMessages;
        if (IntuneAppCategories != null)
        {
            foreach (IntuneAppCategory category in IntuneAppCategories)
            {
                category.PropertyChanged -= SendProjectModifiedMessages;
            }
        }
    }

    /// <summary>
    /// Acts only when exactly one file is dropped and its extension is allowed. Installers go
    /// through PrefillGeneralInfo, while ICO and PNG files only replace the logo; other payloads
    /// are ignored.
    /// </summary>
    public async Task DropAsync(DragInfo dragInfo)
    {
        if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths) && filePaths.Count() == 1)
        {
            string filePath = filePaths.FirstOrDefault();
            switch (Path.GetExtension(filePath)?.ToLower())
            {
                case ".exe":
                case ".msi":
                case ".mst":
                case ".msp":
                case ".msix":
                case ".appx":
                case ".appxbundle":
                case ".msixbundle":
                    await PrefillGeneralInfo(filePath);
                    return;
                case ".ico":
                case ".png":
                    PrefillLogoFromFilePath(filePath);
                    return;
            }
        }
    }

    /// <summary>
    /// Accepts the drag when any carried path has an allowed extension; DropAsync narrows this to a
    /// single file.
    /// </summary>
    public void DragOver(DragInfo dragInfo)
    {
        if (dragInfo.Data is IEnumerable<string> filePaths && IsFileAllowedForDrop(filePaths))
        {
            dragInfo.AcceptedOperation = DataPackageOperation.Move;
        }
    }

    /// <summary>
    /// Path.GetExtension keeps the leading dot, which matches the stored set entries; a path
    /// without an extension yields an empty string and is rejected.
    /// </summary>
    private static bool IsFileAllowedForDrop(IEnumerable<string> filePaths)
    {
        return filePaths.Any(path => AllowedDropExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Clears the fields an installer read can fill, so values from a previous file don't survive
    /// when the new one lacks them; architecture returns to x86 rather than null.
    /// </summary>
    private void ResetGeneralInfo()
    {
        GeneralInfo.Name = null;
        GeneralInfo.Architecture = DefaultArchitecture;
        GeneralInfo.Version = null;
        GeneralInfo.Vendor = null;
        GeneralInfo.AppLogo = null;
    }

    /// <summary>
    /// Shows the window progress indicator for the whole read and hides it in the finally block,
    /// even if a reader throws. Each installer branch clears the identity fields first; an unknown
    /// extension leaves them intact, though SanitizeAppName still runs on the current name.
    /// </summary>
    public async Task PrefillGeneralInfo(string filePath)
    {
        try
        {
            Messenger.Send(new RequestWindowProgressMessage(true));
            if (filePath is not null)
            {
                switch (Path.GetExtension(filePath)?.ToLower())
                {
                    case ".exe":
                        ResetGeneralInfo();
                        PrefillFromExe(filePath);
                        break;
                    case ".msi":
                    case ".mst":
                    case ".msp":
                        ResetGeneralInfo();
                        await PrefillFromDatabase([filePath]);
                        break;
                    case ".msix":
                    case ".appx":
                        ResetGeneralInfo();
                        PrefillFromAppX(filePath);
                        break;
                    case ".appxbundle":
                    case ".msixbundle":
                        ResetGeneralInfo();
                        PrefillFromAppXBundle(filePath);
                        break;
                }
                SanitizeAppName();
            }
        }
        finally
        {
            Messenger.Send(new RequestWindowProgressMessage(false));
        }
    }

    /// <summary>
    /// Keeps DetectionKey in step with the app identity and the admin setting. It does nothing
    /// while either view model reports a project change, so keys loaded by DoRead are not
    /// overwritten.
    /// </summary>
    private void TrySetDetectionKey(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (IsProjectChanging || _configPageViewModel.IsProjectChanging)
        {
            return;
        }
        // Regenerates the key only under the registry method, and only when the key is empty or,
        // ignoring its first four characters, starts with the configured key path minus its first
        // four characters and trailing backslashes. That matches keys generated earlier under
        // either hive, so a key typed by hand elsewhere is left alone.
        if (e.PropertyName == "Vendor" || e.PropertyName == "Name" || e.PropertyName == "Version" || e.PropertyName == "RequireAdmin")
        {
            if (DetectionMethod == MwAppSettings.DetectionMethodRegistry)
            {
                if (DetectionKey.IsEmpty() || DetectionKey.Length >= 4 && DetectionKey.AsSpan(4).StartsWith(_mwAppSettings.DetectionRegistryKeyPath.AsSpan(4).ToString().TrimEnd('\\')))
                {
                    DetectionKey = GenerateAppDetectionKey();
                }
            }
        }
        else if (e.PropertyName == "Toolkit_RequireAdmin")
        {
            // The toolkit admin switch moves an existing key between hives by swapping its
            // four-character prefix: with admin off an HKLM key becomes HKCU, with admin on an
            // HKCU key becomes HKLM, and the rest of the path is kept.
            if (DetectionMethod == MwAppSettings.DetectionMethodRegistry && DetectionKey.IsNotEmpty())
            {
                if (!_configPageViewModel.Toolkit_RequireAdmin && DetectionKey.StartsWith("HKLM"))
                {
                    DetectionKey = string.Concat("HKCU", DetectionKey.AsSpan(4));
                }
                else if (_configPageViewModel.Toolkit_RequireAdmin && DetectionKey.StartsWith("HKCU"))
                {
                    DetectionKey = string.Concat("HKLM", DetectionKey.AsSpan(4));
                }
            }
        }
    }

    /// <summary>
    /// Returns null unless vendor, name and version are all set. Version 4.1 projects decide by
    /// their own RequireAdmin, older ones by the toolkit setting on the config page. With admin the
    /// configured path is used as is; otherwise its first four characters are replaced by HKCU. For
    /// vendor Acme, name Tool and version 2.0, both keys end in \Acme_Tool_2.0.
    /// </summary>
    public string GenerateAppDetectionKey()
    {
        if (GeneralInfo.Vendor.IsEmpty() || GeneralInfo.Name.IsEmpty() || GeneralInfo.Version.IsEmpty())
        {
            return null;
        }
        if ((IsV41Project && RequireAdmin) || (!IsV41Project && _configPageViewModel.Toolkit_RequireAdmin))
        {
            return $"{_mwAppSettings.DetectionRegistryKeyPath}\\{GeneralInfo.Vendor}_{GeneralInfo.Name}_{GeneralInfo.Version}";
        }
        return $"HKCU{_mwAppSettings.DetectionRegistryKeyPath.AsSpan(4)}\\{GeneralInfo.Vendor}_{GeneralInfo.Name}_{GeneralInfo.Version}";

    }

    private void SanitizeAppName()
    {
        if (string.IsNullOrEmpty(GeneralInfo.Version) || string.IsNullOrEmpty(GeneralInfo.Name))
        {
            return;
        }
        string appName = GeneralInfo.Name;
        string version = GeneralInfo.Version;
        appName = appName.Replace(version, string.Empty);
        // Shorter prefixes are tried only for versions System.Version can parse, which needs two
        // to four numeric segments. Three segments are removed before two, so a longer match isn't
        // broken up first.
        if (Version.TryParse(GeneralInfo.Version, out _))
        {
            // Extract all version segments (e.g., 321.14.46.0 → ["321", "14", "46", "0"])
            string[] segments = version.Split('.');
            // Attempt to remove combinations iteratively (from full version to smaller parts)
            if (segments.Count() >= 3)
            {
                string part = string.Join(".", segments.Take(3));
                appName = appName.Replace(part, string.Empty);
            }
            if (segments.Count() >= 2)
            {
                string part = string.Join(".", segments.Take(2));
                appName = appName.Replace(part, string.Empty);
            }
        }
        // Also removes the version with a trailing dot and single digit dropped, so "2.5.1"
        // removes "2.5"; a version without such an ending is removed whole again, which changes
        // nothing.
        appName = appName.Replace(EndsWithDotDigitRegex().Replace(version, string.Empty), string.Empty);
        // Removes a dangling separator: "Tool - 2.0" minus the version leaves "Tool - ", and this
        // step turns it into "Tool".
        appName = EndsWithHyphenRegex().Replace(appName, string.Empty);
        appName = ArchitectureRegex().Replace(appName, string.Empty);
        appName = DoubleSpacesRegex().Replace(appName, " ").Trim();
        GeneralInfo.Name = appName;
    }

    /// <summary>
    /// Lets the user pick a file with any allowed installer extension; cancelling the picker
    /// changes nothing.
    /// </summary>
    [RelayCommand]
    private async Task ReadInstallerMetadata()
    {
        StorageFile storageFile = await _dialogManager.PickFile(AllowedInstallerExtensions.ToArray());
        if (storageFile != null)
        {
            await PrefillGeneralInfo(storageFile.Path);
        }
    }

    /// <summary>
    /// Edits the notes on a dialog copy; the result is taken only on the primary button and when
    /// the dialog reports no validation errors.
    /// </summary>
    [RelayCommand]
    private async Task EditNotes()
    {
        EditNotesDialogViewModel vm = new() { Notes = Notes };
        if (await _dialogManager.ShowDialogAsync(vm) == ContentDialogResult.Primary && !vm.HasErrors)
        {
            Notes = vm.Notes;
        }
    }

    [RelayCommand]
    private async Task BrowseDetectionScript()
    {
        // Replaces the detection script with the whole text of the chosen PowerShell file, read
        // synchronously; cancelling leaves the script unchanged.
        StorageFile storageFile = await _dialogManager.PickFile(".ps1");
        if (storageFile != null)
        {
            DetectionScript = File.ReadAllText(storageFile.Path);
        }
    }

    [RelayCommand]
    private async Task EditDetectionScript()
    {
        // The dialog view model comes from the service container and gets the current script; the
        // edit is kept only on the primary button.
        EditDetectionScriptDialogViewModel vm = Ioc.Default.GetService<EditDetectionScriptDialogViewModel>();
        vm.DetectionScript = DetectionScript;
        if (await _dialogManager.ShowDialogAsync(vm) == ContentDialogResult.Primary)
        {
            DetectionScript = vm.DetectionScript;
        }
    }

    [RelayCommand]
    private void ClearDetectionScript()
    {
        DetectionScript = null;
    }

    /// <summary>
    /// Case-sensitive, so only a lowercase .png extension is stripped from a manifest logo name.
    /// </summary>
    [GeneratedRegex(@"\.png$")]
    private static partial Regex PngFileRegex();

    /// <summary>
    /// Looks up a resource in the dumped PRI XML: the first NamedResource whose name attribute
    /// equals resourceName, then its candidate with isDefault "true", ignoring case. Returns that
    /// candidate's text, or null when either element is missing; a blank name throws
    /// ArgumentException.
    /// </summary>
    private static string GetNamedResource(XDocument doc, string resourceName)
    {
        if (string.IsNullOrWhiteSpace(resourceName))
        {
            throw new ArgumentException("Resource name cannot be empty", nameof(resourceName));
        }
        XElement namedResourceElement = doc
         .Descendants("NamedResource")
         .FirstOrDefault(element => element.Attribute("name")?.Value == resourceName);
        if (namedResourceElement == null)
        {
            return null;
        }
        XElement candidateElement = namedResourceElement
            .Descendants("Candidate")
            .FirstOrDefault(element => string.Equals(element.Attribute("isDefault")?.Value, "true", StringComparison.OrdinalIgnoreCase));
        return candidateElement?.Value;
    }

    /// <summary>
    /// Captures the first CN value up to the next comma, so "CN=Acme Corp, O=Acme Corp" yields
    /// "Acme Corp".
    /// </summary>
    [GeneratedRegex(@"CN=([^,]+)")]
    private static partial Regex CompanyNameRegex();

    [GeneratedRegex(@"(?:Copyright|\(c\)|©|All\s+rights\s+reserved\.?|\d{4}-20\d{2}|20\d{2}|(?<!Inc)\.)", RegexOptions.IgnoreCase, "en-US")]
    private static partial Regex CopyrightRegEx();

    /// <summary>
    /// Matches architecture tags with optional parentheses and an optional following edition or
    /// installer word. The dot in 64.bit matches any character, so "64-bit" and "64 bit" both
    /// match. Example: "Tool (x64 Edition)" becomes "Tool ".
    /// </summary>
    [GeneratedRegex(@"\(?(?:x86_64|64\.bit|32\.bit|x64|x86)(?:\s+(?:edition|installer))?\)?", RegexOptions.IgnoreCase, "en-US")]
    private static partial Regex ArchitectureRegex();

    /// <summary>
    /// Resolves an "ms-resource:" value through the PRI document by its name after removing the
    /// prefix, so "ms-resource:AppName" looks up "AppName"; plain, null or empty values, and any
    /// value when there is no PRI document, come back unchanged.
    /// </summary>
    private static string GetAppxValueResourceOrDefault(string value, XDocument resourceDoc)
    {
        if (value.IsNotEmpty())
        {
            if (value.StartsWith(ResourceIdentifier) && resourceDoc != null)
            {
                return GetNamedResource(resourceDoc, value.Replace(ResourceIdentifier, string.Empty));
            }
        }
        return value;
    }

    /// <summary>
    /// LogoSource failures are logged and swallowed, so a bad image never aborts the surrounding
    /// installer read.
    /// </summary>
    private void PrefillLogoFromFilePath(string filePath)
    {
        try
        {
            GeneralInfo.AppLogo = new LogoSource(filePath);
        }
        catch (Exception ex)
        {
            Logger.Error(ex.ToString(), ex);
        }
    }

    /// <summary>
    /// Buffers the whole stream into a byte array, so the logo no longer depends on the zip entry
    /// stream, which callers dispose right after.
    /// </summary>
    private void PrefillLogoFromStream(Stream fileStream)
    {
        using MemoryStream memoryStream = new();
        fileStream.CopyTo(memoryStream);
        memoryStream.Position = 0;
        GeneralInfo.AppLogo = new LogoSource(memoryStream.ToArray());
    }

    /// <summary>
    /// Reads the PE machine field: offset 0x3C holds the position of the PE header, whose signature
    /// is followed by the machine type. Only AMD64 counts as 64-bit; other machine types, non-PE
    /// files and any read error return false.
    /// </summary>
    private static bool Is64bit(string filePath)
    {
        try
        {
            using FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            using BinaryReader br = new BinaryReader(fs);
            fs.Seek(0x3C, SeekOrigin.Begin);
            int peOffset = br.ReadInt32();
            fs.Seek(peOffset, SeekOrigin.Begin);
            uint peSignature = br.ReadUInt32();
            if (peSignature != 0x00004550) // "PE\0\0"
            {
                return false;
            }
            fs.Seek(peOffset + 4, SeekOrigin.Begin);
            ushort machine = br.ReadUInt16();
            if (machine == 0x014C) // IMAGE_FILE_MACHINE_I386
            {
                return false;
            }
            else if (machine == 0x8664) // IMAGE_FILE_MACHINE_AMD64
            {
                return true;
            }
            return false;
        }
        catch
        {
            return false;
        }
    }

    private void PrefillFromExe(string filePath)
    {
        var fileInfo = FileVersionInfo.GetVersionInfo(filePath);
        Match productNameX64Match = Match.Empty;

        try
        {
            using var cert = X509Certificate.CreateFromSignedFile(filePath);
            var subject = cert.Subject;
            Match companyNameMatch = CompanyNameRegex().Match(subject);
            if (companyNameMatch.Success)
            {
                GeneralInfo.Vendor = companyNameMatch.Groups[1].Value.Trim('\"').Trim();
            }
        }
        catch
        {
            if (fileInfo.LegalCopyright.IsNotEmpty())
            {
                GeneralInfo.Vendor = CopyrightRegEx().Replace(fileInfo.LegalCopyright, string.Empty).Trim();
            }
        }
        if (fileInfo.ProductName.IsNotEmpty())
        {
            GeneralInfo.Name = fileInfo.ProductName?.Trim();
            productNameX64Match = X64Regex().Match(GeneralInfo.Name);
        }
        if (fileInfo.ProductVersion.IsNotEmpty())
        {
            GeneralInfo.Version = fileInfo.ProductVersion?.Trim();
        }
        else if (fileInfo.FileVersion.IsNotEmpty())
        {
            GeneralInfo.Version = fileInfo.FileVersion?.Trim();
        }
        // x64 is chosen when the file name or product name matches the case-sensitive X64Regex,
        // else from the PE header; otherwise the x86 set by ResetGeneralInfo stays.
        if (X64Regex().Match(Path.GetFileName(filePath)).Success || productNameX64Match.Success)
        {
            GeneralInfo.Architecture = "x64";
        }
        else if (Is64bit(filePath))
        {
            GeneralInfo.Architecture = "x64";
        }
        // The executable path itself is passed as the logo source, and the loaded message carries
        // an empty executable list.
        PrefillLogoFromFilePath(filePath);
        WeakReferenceMessenger.Default.Send(new MainInstallerLoadedMessage(filePath, []));
    }

    /// <summary>
    /// Case-sensitive: matches "x64", "win64", or "64" followed anywhere later by "bit", so
    /// "Setup64bit.exe" matches but "X64" does not.
    /// </summary>
    [GeneratedRegex(@"x64|64.*bit|win64")]
    private static partial Regex X64Regex();

    /// <summary>
    /// The archive stays open until the message is sent, because both the manifest read and the
    /// executable search use it.
    /// </summary>
    private void PrefillFromAppX(string filePath)
    {
        using ZipArchive archive = ZipFile.OpenRead(filePath);
        SetGeneralInformationFromAppXManifest(archive);
        List<string> executables = ExecutablesSearch.SearchAppx(archive);
        WeakReferenceMessenger.Default.Send(new MainInstallerLoadedMessage(filePath, executables));
    }

    /// <summary>
    /// Reads the bundle manifest to find the main package, preferring a Package with Type
    /// application and falling back to the first Package. It opens that inner package as a nested
    /// zip and fills the fields from its manifest; executables are searched by the bundle path. A
    /// missing manifest, Packages element, FileName attribute or package entry ends the read
    /// silently, leaving the cleared fields.
    /// </summary>
    private void PrefillFromAppXBundle(string filePath)
    {
        using ZipArchive archive = ZipFile.OpenRead(filePath);
        ZipArchiveEntry bundleMetadataEntry = archive.GetEntryIgnoreCase("AppxMetadata\\AppxBundleManifest.xml");
        if (bundleMetadataEntry == null)
        {
            return;
        }
        using Stream bundleMetadataStream = bundleMetadataEntry.Open();
        XDocument bundleMetadataDoc = XDocument.Load(bundleMetadataStream);
        XElement packagesElement = bundleMetadataDoc.Root.XPathSelectElement("//*[local-name()='Packages']");
        if (packagesElement == null)
        {
            return;
        }
        XElement? mainPackageElement = packagesElement.XPathSelectElement("//*[local-name()='Package' and @Type='application']");
        mainPackageElement ??= packagesElement.XPathSelectElement("//*[local-name()='Package']");
        string mainPackageName = mainPackageElement.Attribute("FileName")?.Value;
        if (mainPackageName == null)
        {
            return;
        }
        ZipArchiveEntry mainPackageEntry = archive.GetEntryIgnoreCase(mainPackageName);
        if (mainPackageEntry == null)
        {
            return;
        }
        using Stream mainPackageStream = mainPackageEntry.Open();
        {
            using ZipArchive mainPackageArchive = new ZipArchive(mainPackageStream, ZipArchiveMode.Read);
            SetGeneralInformationFromAppXManifest(mainPackageArchive);
            List<string> executables = ExecutablesSearch.SearchAppxBundle(filePath).ToList();
            WeakReferenceMessenger.Default.Send(new MainInstallerLoadedMessage(filePath, executables));
        }
    }

    /// <summary>
    /// The local-name() XPath queries ignore XML namespaces, so manifests using different schema
    /// namespaces read the same. A missing manifest, Identity or Properties element leaves the
    /// fields as cleared.
    /// </summary>
    private void SetGeneralInformationFromAppXManifest(ZipArchive archive)
    {
        ZipArchiveEntry entry = archive.GetEntryIgnoreCase("AppxManifest.xml");
        if (entry == null)
        {
            return;
        }
        using Stream manifestStream = entry.Open();
        XDocument manifestDoc = XDocument.Load(manifestStream);
        XElement identityElement = manifestDoc.Root.XPathSelectElement("//*[local-name()='Identity']");
        XElement propertiesElement = manifestDoc.Root.XPathSelectElement("//*[local-name()='Properties']");
        if (identityElement == null || propertiesElement == null)
        {
            return;
        }
        // May be null when the package has no Resources.pri or it can't be dumped.
        XDocument resourcesDoc = ReadResourcesPriFile(archive);
        GeneralInfo.Version = GetAppxValueResourceOrDefault(identityElement.Attribute("Version")?.Value, resourcesDoc)?.Trim();
        string appxArchitecture = identityElement.Attribute("ProcessorArchitecture")?.Value;
        GeneralInfo.Name = GetAppxValueResourceOrDefault(propertiesElement.XPathSelectElement("//*[local-name()='DisplayName']")?.Value, resourcesDoc)?.Trim();
        string publisherDisplayName = GetAppxValueResourceOrDefault(propertiesElement.XPathSelectElement("//*[local-name()='PublisherDisplayName']")?.Value, resourcesDoc);
        if (publisherDisplayName.IsNotEmpty())
        {
            GeneralInfo.Vendor = CopyrightRegEx().Replace(publisherDisplayName, string.Empty)?.Trim();
        }
        string logoFileName = GetAppxValueResourceOrDefault(propertiesElement.XPathSelectElement("//*[local-name()='Logo']")?.Value, resourcesDoc);
        // Sets x64 when the Identity ProcessorArchitecture matches X64Regex; other values keep the
        // default.
        if (appxArchitecture.IsNotEmpty() && X64Regex().Match(appxArchitecture.Trim()).Success)
        {
            GeneralInfo.Architecture = "x64";
        }
        if (logoFileName.IsEmpty())
        {
            return;
        }
        // Manifests name a base logo file while packages usually hold scaled variants. For
        // "Assets\StoreLogo.png" the pattern becomes the escaped "Assets\StoreLogo" followed by
        // .scale, and the last match in name order is taken, such as scale-400 after scale-200.
        Regex logoRegEx = new Regex(Regex.Escape(PngFileRegex().Replace(logoFileName, string.Empty)) + @"\.scale.*", RegexOptions.IgnoreCase);
        ZipArchiveEntry logoEntry = archive.Entries
            .Where(entry => logoRegEx.IsMatch(entry.FullName)).OrderBy(entry => entry.FullName).LastOrDefault();
        // Zip entry names use forward slashes, so a backslash path that found nothing is retried
        // as "Assets/StoreLogo".
        if (logoEntry == null)
        {
            logoRegEx = new Regex(Regex.Escape(PngFileRegex().Replace(logoFileName.Replace("\\", "/"), string.Empty)) + @"\.scale.*", RegexOptions.IgnoreCase);
            logoEntry = archive.Entries
            .Where(entry => logoRegEx.IsMatch(entry.FullName)).OrderBy(entry => entry.FullName).LastOrDefault();
        }
        if (logoEntry != null)
        {
            using Stream logoStream = logoEntry.Open();
            PrefillLogoFromStream(logoStream);
            return;
        }
        // Without scaled variants, the exact logo file is used if present.
        logoEntry = archive.GetEntryIgnoreCase(logoFileName.Replace("\\", "/"));
        if (logoEntry != null)
        {
            using Stream logoStream = logoEntry.Open();
            PrefillLogoFromStream(logoStream);
        }
    }

    [GeneratedRegex(@"\.\d$")]
    private static partial Regex EndsWithDotDigitRegex();

    [GeneratedRegex(@"\s+-\s*$")]
    private static partial Regex EndsWithHyphenRegex();

    [GeneratedRegex(@"\s+")]
    private static partial Regex DoubleSpacesRegex();

    /// <summary>
    /// Collects the database files off the UI thread and does nothing if collection did not
    /// complete. The opened database is held by MsiDatabaseManager and is closed in the finally
    /// block whatever happens after opening.
    /// </summary>
    private async Task PrefillFromDatabase(IEnumerable<string> filePaths)
    {
        OpenDatabaseFiles dbFiles = await Task.Run(() => _openDatabaseService.CollectDatabaseFiles(filePaths));
        if (dbFiles.CollectionCompleted)
        {
            try
            {
                await Task.Run(() =>
                {
                    _openDatabaseService.OpenDatabase(dbFiles, ProgressCallback.Empty);
                });
                MsiDatabase database = MsiDatabaseManager.GetDatabase();
                // Patches carry their identity in MsiPatchMetadata, with line breaks removed from
                // the display name, and the version comes from the single MsiPatchSequence row; a
                // missing table leaves the field null.
                if (database.IsMsp)
                {
                    MsiDataTable patchMetadataTable = database.FindTable("MsiPatchMetadata");
                    GeneralInfo.Name = patchMetadataTable?.FindRows().Where("Property", "DisplayName").GetSingleResult()?["Value"].ValueAsString().Replace("\r", string.Empty).Replace("\n", string.Empty).Trim();
                    GeneralInfo.Vendor = patchMetadataTable?.FindRows().Where("Property", "ManufacturerName").GetSingleResult()?["Value"].ValueAsString().Trim();
                    InformationUrl = patchMetadataTable?.FindRows().Where("Property", "MoreInfoURL").GetSingleResult()?["Value"].ValueAsString().Trim();
                    MsiDataTable patchSequenceTable = database.FindTable("MsiPatchSequence");
                    GeneralInfo.Version = patchSequenceTable?.FindRows().GetSingleResult()?["Sequence"].ValueAsString().Trim();
                }
                else
                {
                    MsiDataTable propertyTable = database.FindTable("Property");
                    GeneralInfo.Name = propertyTable?.FindRows().Where("Property", "ProductName").GetSingleResult()?["Value"].ValueAsString().Trim();
                    GeneralInfo.Version = propertyTable?.FindRows().Where("Property", "ProductVersion").GetSingleResult()?["Value"].ValueAsString().Trim();
                    GeneralInfo.Vendor = propertyTable?.FindRows().Where("Property", "Manufacturer").GetSingleResult()?["Value"].ValueAsString().Trim();
                    // Unknown summary platforms default to x86.
                    GeneralInfo.Architecture = ArchitectureMapping.TryGetValue(database.SummaryInfo.Platform, out string arch) ? arch : "x86";
                    InformationUrl = propertyTable.FindRows().Where("Property", "ARPURLINFOABOUT").GetSingleResult()?["Value"].ValueAsString().Trim();
                    // ARPPRODUCTICON names a row in the Icon table; its binary data is converted
                    // to PNG and used as the logo when conversion yields a stream.
                    string iconName = propertyTable.FindRows().Where("Property", "ARPPRODUCTICON").GetSingleResult()?["Value"].ValueAsString();
                    if (iconName.IsNotEmpty())
                    {
                        if (database.FindTable("Icon")?.FindRows().Where("Name", iconName).GetSingleResult()?["Data"].Value is Stream stream)
                        {
                            using (stream)
                            {
                                using MemoryStream iconPng = IconExtractor.ExtractIconAsStream(stream);
                                if (iconPng != null)
                                {
                                    GeneralInfo.AppLogo = new LogoSource(iconPng.ToArray());
                                }
                            }
                        }
                    }
                }
                List<string> executables = await Task.Run(() => ExecutablesSearch.SearchDatabase(MsiDatabaseManager.GetDatabase()));
                // A transform is reported as the main installer when one is among the paths,
                // otherwise the first path; PrefillGeneralInfo passes a single path, so it is that
                // file.
                string selectedFilePath = filePaths.FirstOrDefault(path => path.EndsWith(".mst", StringComparison.OrdinalIgnoreCase)) ?? filePaths.First();
                WeakReferenceMessenger.Default.Send(new MainInstallerLoadedMessage(selectedFilePath, executables));
            }
            finally
            {
                MsiDatabaseManager.CloseDatabase();
            }
        }
    }

    /// <summary>
    /// Dumps the package resource index to XML for ms-resource lookups. Any failure is logged and
    /// yields null, so the manifest read continues with literal values.
    /// </summary>
    private static XDocument? ReadResourcesPriFile(ZipArchive archive)
    {
        try
        {
            ZipArchiveEntry priEntry = archive.GetEntryIgnoreCase("Resources.pri");
            if (priEntry is null)
            {
                return null;
            }
            using Stream priStream = priEntry.Open();
            using MemoryStream memoryStream = new();
            priStream.CopyTo(memoryStream);
            string priContent = ResourcesIndexer.Dump(memoryStream.ToArray());
            return XDocument.Parse(priContent);
        }
        catch (Exception ex)
        {
            Logger.Error("Failed to dump PRI file.", ex);
            return null;
        }
    }
}

/*
 * Backs the title bar by mirroring the open deployment project's name, folder and toolkit version,
 * and by exposing commands for project files, templates, snippets and version info. As a project
 * action processor it refreshes its observable properties on Open, ReadScript, Close, Modified and
 * Saved, and asks to run first on Close. The app name carries a license edition label and is
 * re-announced when a license-activated message arrives through the messenger registered in the
 * constructor.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.AppDeployToolkit;
using GarvoMex.UI.Help;
using GarvoMex.UI.MainMenu;
using GarvoMex.UI.Settings;
using GarvoMex.UI.Templates;
using Microsoft.Extensions.DependencyInjection;

namespace GarvoMex.UI.TitleBar;

internal partial class TitleBarViewModel : ObservableRecipient, IProjectActionProcessor
{
    private readonly LicenseManager _licenseManager;
    private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;
    /// <summary>
    /// Keyed service resolved under the script explorer key; the snippets command shows this
    /// window.
    /// </summary>
    private readonly IWindowManager _windowManager;
    private readonly IDialogManager _dialogManager;
    private readonly TemplatesViewModel _templatesViewModel;

    [ObservableProperty] private bool _isProjectOpened;
    [ObservableProperty] private string _projectName;
    [ObservableProperty] private string _projectPath;
    /// <summary>
    /// Holds the project version as text; IsLowerPsadtVersionDetected parses this property, so it
    /// must be set before that check runs.
    /// </summary>
    [ObservableProperty] private string _psadtVersion;
    [ObservableProperty] private bool _lowerPsadtVersionDetected;

    public TitleBarViewModel(LicenseManager licenseManager, IAppDeployToolkitProjectManager appDeployToolkitProjectManager,
        [FromKeyedServices("ScriptExplorerWindowManager")]
        IWindowManager windowManager, IDialogManager dialogManager, TemplatesViewModel templatesViewModel)
    {
        _licenseManager = licenseManager;
        _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
        _windowManager = windowManager;
        _dialogManager = dialogManager;
        _templatesViewModel = templatesViewModel;

        Messenger.Register<TitleBarViewModel, LicenseActivatedMessage>(this, (r, m) => r.Receive(m));
    }

    /// <summary>
    /// Computed from the current license on each read, so a binding only sees a new edition after a
    /// change notification, which Receive raises.
    /// </summary>
    public string AppName => $"GarvoMex - {GetLicenseEdition()}";

    public void Process(ProjectActionProcessorArgs args)
    {
        if (args.Action == ProjectAction.Open || args.Action == ProjectAction.ReadScript)
        {
            IsProjectOpened = true;
            ProjectName = CreateProjectName(args.Project);
            // Drafts have no path to show or open in Explorer, so the path is cleared for them.
            ProjectPath = args.Project.IsDraft ? null : args.Project.Path;
            PsadtVersion = args.Project.Version.ToString();
            // Runs after PsadtVersion is assigned because the check parses that property.
            LowerPsadtVersionDetected = IsLowerPsadtVersionDetected();
        }

        if (args.Action == ProjectAction.Close)
        {
            IsProjectOpened = false;
            ProjectName = CreateProjectName(args.Project);
            ProjectPath = null;
            PsadtVersion = null;
            // PsadtVersion is null by now, so the check cannot parse it and always yields false
            // here.
            LowerPsadtVersionDetected = IsLowerPsadtVersionDetected();
        }

        // Modified and Saved refresh the same fields as Open but leave IsProjectOpened unchanged.
        if (args.Action == ProjectAction.Modified || args.Action == ProjectAction.Saved)
        {
            ProjectName = CreateProjectName(args.Project);
            ProjectPath = args.Project.IsDraft ? null : args.Project.Path;
            PsadtVersion = args.Project.Version.ToString();
            LowerPsadtVersionDetected = IsLowerPsadtVersionDetected();
        }
    }

    public int Order(ProjectActionProcessorArgs args)
    {
        // force execution as soon as possible
        if (args.Action.HasFlag(ProjectAction.Close))
            return int.MinValue;

        return 0;
    }

    /// <summary>
    /// Example: a saved project whose path ends in folder App, with unsaved changes, gives "App *";
    /// a draft gives "Draft" whatever its changes; null gives null.
    /// </summary>
    private string CreateProjectName(AppDeployToolkitProject project)
    {
        if (project == null)
        {
            return null;
        }

        StringBuilder name = new StringBuilder();

        if (project.IsDraft)
        {
            name.Append("Draft");
        }
        else
        {
            name.Append($"{System.IO.Path.GetFileName(project.Path)}");

            // The unsaved-changes marker comes from the manager's state, not from the project
            // passed in.
            if (_appDeployToolkitProjectManager.IsModified())
            {
                name.Append(" *");
            }
        }

        return name.ToString();
    }

    /// <summary>
    /// Pro, Standard and Floating share one label; no license or any unlisted edition falls back to
    /// Community.
    /// </summary>
    private string GetLicenseEdition()
    {
        License license = _licenseManager.GetLicense();
        if (license != null)
        {
            if (license.Edition == LicenseEdition.Trial)
            {
                return "Trial";
            }

            if (license.Edition == LicenseEdition.Pro || license.Edition == LicenseEdition.Standard ||
                license.Edition == LicenseEdition.Floating)
            {
                return "Professional";
            }

            if (license.Edition == LicenseEdition.SP)
            {
                return "Service Provider";
            }
        }

        return "Community";
    }

    [RelayCommand]
    private async Task New()
    {
        // A new project starts from the path of the templates view model's current default
        // template.
        await _appDeployToolkitProjectManager.New(_templatesViewModel.DefaultTemplate.Path);
    }

    [RelayCommand]
    private async Task Open()
    {
        await _appDeployToolkitProjectManager.Open(null);
    }

    [RelayCommand]
    private async Task Save()
    {
        // Save, SaveAs and Close do nothing when no project is loaded.
        if (_appDeployToolkitProjectManager.GetProject() != null)
        {
            await _appDeployToolkitProjectManager.Save();
        }
    }

    [RelayCommand]
    private async Task SaveAs()
    {
        if (_appDeployToolkitProjectManager.GetProject() != null)
        {
            await _appDeployToolkitProjectManager.SaveAs();
        }
    }

    [RelayCommand(CanExecute = nameof(CanSaveAsNewTemplate))]
    private void SaveAsNewTemplate()
    {
        // Requests the Templates menu page first, then runs the templates view model's command
        // with no parameter.
        Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Templates));
        _templatesViewModel.NewFromCurrentProjectCommand.Execute(null);
    }

    private bool CanSaveAsNewTemplate()
    {
        // Any non-null license, Trial included, enables the command.
        return _licenseManager.GetLicense() != null;
    }

    [RelayCommand]
    private async Task Close()
    {
        if (_appDeployToolkitProjectManager.GetProject() != null)
        {
            await _appDeployToolkitProjectManager.Close();
        }
    }

    [RelayCommand]
    private void OpenInExplorer()
    {
        // Explorer opens only for a saved project whose folder still exists; quoting keeps a path
        // with spaces as one argument, and the using releases the Process handle without waiting
        // for Explorer.
        if (ProjectPath.IsNotEmpty() && System.IO.Directory.Exists(ProjectPath))
        {
            using var process = System.Diagnostics.Process.Start("explorer.exe",
                "\"" + ProjectPath + "\"");
        }
    }

    [RelayCommand]
    private async Task ShowPSADTVersionInfo()
    {
        if (LowerPsadtVersionDetected)
        {
            // The flag is only true while a project is loaded, which is why the project is
            // dereferenced without a null check.
            string latestVersion = _appDeployToolkitProjectManager.GetProject()!.Config.LatestVersion;
            await _dialogManager.ShowDialogAsync(string.Empty,
                $"Project is using an outdated version of PSADT. Latest toolkit version available in GarvoMex is {latestVersion}, however current project version is using {PsadtVersion}.",
                null, "Ok");
        }
        else
        {
            await _dialogManager.ShowDialogAsync(string.Empty,
                "Project is using the latest toolkit version available in GarvoMex.", null, "Ok");
        }
    }

    [RelayCommand]
    private async Task ShowSnippets()
    {
        // Snippets need any license; without one a pro-feature dialog for the script explorer is
        // shown instead.
        if (_licenseManager.GetLicense() != null)
        {
            _windowManager.Show();
        }
        else
        {
            await _dialogManager.ShowDialogAsync(
                new ProFeatureDialogViewModel(ProFeatureDialogViewModel.ProFeature.ScriptExplorer));
        }
    }

    /// <summary>
    /// Example: latest 3.10.2 against project 3.9.0 gives true, since Version compares each part
    /// numerically where a string compare would not; no project or an unparseable version gives
    /// false.
    /// </summary>
    private bool IsLowerPsadtVersionDetected()
    {
        AppDeployToolkitProject project = _appDeployToolkitProjectManager.GetProject();
        if (project == null)
        {
            return false;
        }

        if (!Version.TryParse(project.Config.LatestVersion, out Version wrapperVersion))
        {
            return false;
        }

        if (!Version.TryParse(PsadtVersion, out Version projectVersion))
        {
            return false;
        }

        return projectVersion < wrapperVersion;
    }

    private void Receive(LicenseActivatedMessage message)
    {
        // Only the computed AppName is re-announced; nothing is cached, so the next read picks up
        // the new edition.
        OnPropertyChanged(nameof(AppName));
    }
}

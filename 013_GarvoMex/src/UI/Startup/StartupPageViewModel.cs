/*
 * Backs the start page. It shows the templates and license state, runs the create and open
 * commands through the project manager, and keeps the recently opened list in step with the stored
 * settings. The constructor loads the saved paths, showing only those that are still valid
 * projects, and subscribes to license and template messages. As a project action processor,
 * Process moves each saved or non-draft new project to the front of both lists, caps them at five
 * and saves the settings.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Licensing;
using GarvoMex.UI.Messages;
using System.Collections.ObjectModel;
using System.Diagnostics;
using GarvoMex.AppDeployToolkit;
using GarvoMex.Base;
using GarvoMex.UI.Settings;
using SelraTix.Logging;
using GarvoMex.UI.Templates;

namespace GarvoMex.UI.Startup;

internal partial class StartupPageViewModel : ObservableRecipient, IProjectActionProcessor
{
    private readonly MwAppSettings _settings;
    private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;
    private readonly LicenseManager _licenseManager;
    private readonly TemplatesViewModel _templatesViewModel;

    [ObservableProperty] private TemplateViewModel _selectedTemplate;
    [ObservableProperty] private ObservableCollection<RecentlyOpenedProjectViewModel> _recentlyOpenedProjects;

    public StartupPageViewModel(
        MwAppSettings settings,
        IAppDeployToolkitProjectManager appDeployToolkitProjectManager,
        LicenseManager licenseManager,
        TemplatesViewModel templatesViewModel)
    {
        _settings = settings;
        _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
        _licenseManager = licenseManager;
        _templatesViewModel = templatesViewModel;
        // Starts on the default template so the create command has a selection before the user
        // picks one.
        _selectedTemplate = templatesViewModel.DefaultTemplate;

        _recentlyOpenedProjects = new ObservableCollection<RecentlyOpenedProjectViewModel>();
        // Paths that no longer form a valid project are left out of the view but stay in the
        // settings.
        foreach (string path in _settings.RecentlyOpenedProjects)
        {
            if (AppDeployToolkitProject.IsValidProject(path))
            {
                AppDeployToolkitProject project = AppDeployToolkitProject.Open(path);
                _recentlyOpenedProjects.Add(new RecentlyOpenedProjectViewModel(project));
            }
        }
        
        // The recipient is passed in as r, so the handlers reach Receive without the lambdas
        // capturing this.
        Messenger.Register<StartupPageViewModel, LicenseActivatedMessage>(this, (r, m) => r.Receive(m));
        Messenger.Register<StartupPageViewModel, TemplatesUpdatedMessage>(this, (r, m) => r.Receive(m));
    }

    public ObservableCollection<TemplateViewModel> Templates { get => _templatesViewModel.Templates; }
    
    /// <summary>
    /// Worked out on each read, so it raises no change notification by itself; the license message
    /// handler raises it.
    /// </summary>
    public bool IsLicensed { get => _licenseManager.GetLicense() is not null; }
    
    public void Process(ProjectActionProcessorArgs args)
    {
        // Only New actions for non-draft projects and Saved actions change the list; drafts and
        // other actions leave it as it is.
        if ((args.Action == ProjectAction.New && !args.Project.IsDraft) || args.Action == ProjectAction.Saved)
        {
            // ToList loops over a copy, because removing from the collection being enumerated
            // would throw. Matching ignores case, so paths that differ only in letter case count
            // as the same project.
            foreach (string path in _settings.RecentlyOpenedProjects.ToList())
            {
                if (path.Equals(args.Project.Path, StringComparison.OrdinalIgnoreCase))
                {
                    _settings.RecentlyOpenedProjects.Remove(path);
                }
            }

            foreach (RecentlyOpenedProjectViewModel projectViewModel in RecentlyOpenedProjects.ToList())
            {
                if (projectViewModel.FullPath.Equals(args.Project.Path, StringComparison.OrdinalIgnoreCase))
                {
                    RecentlyOpenedProjects.Remove(projectViewModel);
                }
            }

            // Removing first and then inserting at the front moves a reopened project to the top
            // instead of listing it twice.
            _settings.RecentlyOpenedProjects.AddFirst(args.Project.Path);
            RecentlyOpenedProjects.Insert(0, new RecentlyOpenedProjectViewModel(args.Project));
            
            // Example: with five entries, saving a new project makes six and drops the oldest.
            // Saving one already listed removes it first, so the count stays at five and nothing
            // is dropped.
            if (_settings.RecentlyOpenedProjects.Count > 5)
            {
                _settings.RecentlyOpenedProjects.RemoveLast();
                RecentlyOpenedProjects.RemoveAt(RecentlyOpenedProjects.Count - 1);
            }

            _settings.Save();
        }
    }

    /// <summary>
    /// Every action gets the same order value, the largest an int can hold.
    /// </summary>
    public int Order(ProjectActionProcessorArgs args) => int.MaxValue;

    [RelayCommand]
    public async Task CreateNew()
    {
        await _appDeployToolkitProjectManager.New(SelectedTemplate.Path);
    }

    /// <summary>
    /// The path defaults to null when the command runs without a parameter, and it is passed to
    /// Open unchanged.
    /// </summary>
    [RelayCommand]
    public async Task OpenExisting(string path = null)
    {
        await _appDeployToolkitProjectManager.Open(path);
    }

    private void Receive(LicenseActivatedMessage message)
    {
        // A new license may change which templates are offered, so both properties are raised and
        // the selection goes back to the default.
        OnPropertyChanged(nameof(IsLicensed));
        OnPropertyChanged(nameof(Templates));
        SelectedTemplate = _templatesViewModel.DefaultTemplate;
    }

    private void Receive(TemplatesUpdatedMessage message)
    {
        OnPropertyChanged(nameof(Templates));
        SelectedTemplate = _templatesViewModel.DefaultTemplate;
    }
}

/*
 * Drives the templates page of a WinUI app: it keeps a sorted, observable list of PSADT template
 * view models built from the templates stored in app settings, plus one selected template that is
 * edited on a separate page. Commands for new, open, add, save and delete change the selection,
 * write the settings file and send navigation messages between the list page and the template
 * page. A shared flag and two event handlers keep exactly one template marked default whenever
 * items or their Default flags change. Project-saved notifications and license activation messages
 * refresh logo, version and licensing state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.AppDeployToolkit;
using GarvoMex.AppDeployToolkit.V4;
using GarvoMex.Services.Search;
using GarvoMex.Templates;
using GarvoMex.UI.Help;
using GarvoMex.UI.MainMenu;
using GarvoMex.UI.Messages;
using GarvoMex.UI.Settings;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Controls;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.Generic;

namespace GarvoMex.UI.Templates
{
    internal partial class TemplatesViewModel : ObservableRecipient, IProjectActionProcessor
    {
        /// <summary>
        /// One shared comparer, used only as the last tie-breaker on names in SortTemplates.
        /// </summary>
        private static readonly AlphanumericComparer AlphanumericComparer = new();

        private readonly IDialogManager _dialogManager;
        private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;

        private readonly MwAppSettings _settings;
        private readonly LicenseManager _licenseManager;

        [ObservableProperty]
        private ObservableCollection<TemplateViewModel> _templates;
        [ObservableProperty]
        private TemplateViewModel _selectedTemplate;
        [ObservableProperty]
        private string _selectedTemplateHeader;
        [ObservableProperty]
        private string _selectedTemplateDescription;

        /// <summary>
        /// Set while this class itself rewrites Default flags, so the PropertyChanged events raised
        /// by that rewrite return early instead of triggering another adjustment.
        /// </summary>
        private bool _defaultTemplateChanging;

        public TemplatesViewModel(IDialogManager dialogManager,
                                  IAppDeployToolkitProjectManager appDeployToolkitProjectManager,
                                  MwAppSettings mwAppSettings,
                                  LicenseManager licenseManager)
        {
            _dialogManager = dialogManager;
            _appDeployToolkitProjectManager = appDeployToolkitProjectManager;

            _settings = mwAppSettings;
            _licenseManager = licenseManager;

            // The list is filled before the CollectionChanged handler is attached, so loading
            // raises no TemplatesUpdatedMessage and no default adjustment.
            _templates = [];
            foreach (TemplateViewModel template in LoadTemplates())
            {
                _templates.Add(template);
            }
            foreach (TemplateViewModel template in _templates)
            {
                template.PropertyChanged += TemplateViewModel_PropertyChanged;
            }

            // Listen for changes of templates list
            _templates.CollectionChanged += Templates_CollectionChanged;

            // Make sure at least one template is marked as default
            TemplateViewModel? defaultTemplate = _templates.FirstOrDefault(template => template.Default);
            if (defaultTemplate == null || defaultTemplate.HasErrors)
            {
                // Setting Default here raises PropertyChanged on an already subscribed item, so
                // the handler clears Default on all other templates and saves the settings. After
                // sorting, index 0 is the standard V4 template when it is present.
                _templates[0].Default = true;
            }

            // Register recipient for license changes
            Messenger.Register<TemplatesViewModel, LicenseActivatedMessage>(this, (r, m) => r.Receive(m));
        }

        public TemplateViewModel? DefaultTemplate => Templates.FirstOrDefault(template => template.Default);
        /// <summary>
        /// Any non-null license counts as licensed; every Can* check below depends on this.
        /// </summary>
        public bool IsLicensed => _licenseManager.GetLicense() != null;

        /// <summary>
        /// Only the Saved action is handled: each listed template whose path matches the saved
        /// project, ignoring case, gets its logo, dark logo, version and latest version refreshed
        /// from that project.
        /// </summary>
        public void Process(ProjectActionProcessorArgs args)
        {
            if (args.Action == ProjectAction.Saved)
            {
                foreach (var template in Templates)
                {
                    if (args.Project.Path.Equals(template.Path, StringComparison.OrdinalIgnoreCase))
                    {
                        template.LogoPath = args.Project.Config.Assets_Logo;
                        // The dark logo exists only on the V4 config type, so for other configs
                        // the previous dark logo value is kept.
                        if (args.Project.Config is IAdtConfig adtConfigV4)
                        {
                            template.LogoDarkPath = adtConfigV4.Assets_LogoDark;
                        }
                        template.Version = args.Project.Version.ToString();
                        template.LatestVersion = args.Project.Config.LatestVersion;
                    }
                }
            }
        }

        [RelayCommand]
        private void New()
        {
            SelectedTemplateHeader = "Add template";
            SelectedTemplateDescription = "Save your custom PSADT template";

            // A fresh Template gives a new Id that is not in the list yet, which makes CanAdd true
            // and CanSave and CanDelete false for this selection.
            SelectedTemplate = new TemplateViewModel(this, _dialogManager, _settings, new GarvoMex.Templates.Template());

            // Replace the link on the breadcrumb with our header and description.
            var requestMessage = Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Template));
            // Send returns the request message, and renaming its Response changes the breadcrumb
            // entry for the template page.
            requestMessage.Response.Name = "Add template";

            // Enable edit mode.
            SelectedTemplate.EditCommand.Execute(null);
        }

        [RelayCommand]
        private void NewFromCurrentProject()
        {
            SelectedTemplateHeader = "Add template";
            SelectedTemplateDescription = "Save your custom PSADT template";

            // Marked as coming from the current project, so Add first asks the project manager to
            // save the project as a template at the chosen path before opening it.
            SelectedTemplate = new TemplateViewModel(this, _dialogManager, _settings, new GarvoMex.Templates.Template(), default, default, default, default, default, fromCurrentProject: true);

            // Replace the link on the breadcrumb with our header and description.
            var requestMessage = Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Template));
            requestMessage.Response.Name = "Add template";

            // Enable edit mode.
            SelectedTemplate.EditCommand.Execute(null);
        }

        [RelayCommand]
        private void Open(TemplateViewModel template)
        {
            SelectedTemplateHeader = "Edit template";
            SelectedTemplateDescription = "Edit your custom PSADT template";

            // Editing works on a copy, so the listed item changes only when Save copies Name, Path
            // and Default back; cancelling simply drops the copy.
            SelectedTemplate = template.Clone();
            SelectedTemplate.Validate();

            // Replace the link on the breadcrumb with our header and description.
            var requestMessage = Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Template));
            requestMessage.Response.Name = "Edit Template";
        }

        [RelayCommand(CanExecute = nameof(CanAdd))]
        private async Task Add()
        {
            // Validation runs again here because the command can be invoked while field errors are
            // still present; an invalid template is neither stored nor listed.
            SelectedTemplate.Validate();

            if (SelectedTemplate.HasErrors)
            {
                return;
            }

            if (SelectedTemplate.FromCurrentProject)
            {
                var saved = await _appDeployToolkitProjectManager.SaveAsTemplate(SelectedTemplate.Path);
                // When saving the project fails, nothing is added and the user stays on the edit
                // page.
                if (!saved)
                {
                    return;
                }

                SelectedTemplate.FromCurrentProject = false;
            }

            // The template folder is opened as a project to read its logo and version details for
            // display.
            AppDeployToolkitProject templateProject = AppDeployToolkitProject.Open(SelectedTemplate.Path);
            SelectedTemplate.LogoPath = templateProject.Config.Assets_Logo;
            if (templateProject.Config is IAdtConfig adtConfigV4)
            {
                SelectedTemplate.LogoDarkPath = adtConfigV4.Assets_LogoDark;
            }
            SelectedTemplate.Version = templateProject.Version.ToString();
            SelectedTemplate.LatestVersion = templateProject.Config.LatestVersion;

            // Cleared before navigating away, so OnNavigatingFrom cannot run and no
            // unsaved-changes prompt appears.
            SelectedTemplate.HasUnsavedChanges = false;

            _settings.TemplatesSettings.Templates.Add(SelectedTemplate.Template);
            _settings.TemplatesSettings.Save();

            // Fake a new entry for the template sorting
            List<TemplateViewModel> templates = [.. Templates, SelectedTemplate];
            // Templates is already sorted, so the index of the new item in a sorted copy is where
            // it belongs. For example, list Standard, A, C plus new B sorts to Standard, A, B, C,
            // giving index 2.
            SortTemplates(templates);

            int index = templates.IndexOf(SelectedTemplate);
            // The insert raises CollectionChanged, which subscribes to the new item and, if it is
            // marked default, makes it the only default.
            Templates.Insert(index, SelectedTemplate);

            // Back to the templates page. 
            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Templates));
        }

        private bool CanAdd()
        {
            // True only for a selection whose Id is not yet listed, which means a new, unsaved
            // template.
            return IsLicensed && SelectedTemplate != null && !Templates.Any(template => template.Id == SelectedTemplate.Id);
        }

        [RelayCommand(CanExecute = nameof(CanSave))]
        private void Save()
        {
            SelectedTemplate.Validate();

            if (SelectedTemplate.HasErrors)
            {
                return;
            }

            SelectedTemplate.HasUnsavedChanges = false;

            // Locate the corresponding template.
            var template = Templates.First(template => template.Id == SelectedTemplate.Id);

            // Update the properties of the corresponding template.
            template.Name = SelectedTemplate.Name;
            template.Path = SelectedTemplate.Path;
            // Changing Default on the listed item fires its PropertyChanged handler: true makes it
            // the sole default, false schedules the first template to become default.
            template.Default = SelectedTemplate.Default;

            // UI properties
            var templateProject = AppDeployToolkitProject.Open(SelectedTemplate.Path);
            template.LogoPath = templateProject.Config.Assets_Logo;
            if (templateProject.Config is IAdtConfig adtConfigV4)
            {
                template.LogoDarkPath = adtConfigV4.Assets_LogoDark;
            }
            template.Version = templateProject.Version.ToString();
            template.LatestVersion = templateProject.Config.LatestVersion;

            // Save the settings file.
            _settings.TemplatesSettings.Save();

            // Back to the list page. 
            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Templates));
        }

        private bool CanSave()
        {
            // Edits are allowed only on listed templates that are not the standard ones, and only
            // with a license.
            return IsLicensed && SelectedTemplate != null && !SelectedTemplate.Standard && Templates.Any(template => template.Id == SelectedTemplate.Id);
        }

        [RelayCommand(CanExecute = nameof(CanDelete))]
        private async Task Delete()
        {
            // Deletion acts on the listed original found by Id, not on the edited copy.
            var template = Templates.First(template => template.Id == SelectedTemplate.Id);

            await DeleteTemplate(template);
        }

        private bool CanDelete()
        {
            return IsLicensed && SelectedTemplate != null && !SelectedTemplate.Standard && Templates.Any(template => template.Id == SelectedTemplate.Id);
        }

        [RelayCommand(CanExecute = nameof(CanDeleteFromContextMenu))]
        private async Task DeleteFromContextMenu(TemplateViewModel template)
        {
            await DeleteTemplate(template);
        }

        private async Task DeleteTemplate(TemplateViewModel template)
        {
            // Nothing is removed unless the user confirms with the primary button.
            var result = await _dialogManager.ShowDeleteConfirmation();

            if (result == ContentDialogResult.Primary)
            {
                if (SelectedTemplate != null)
                {
                    // Clearing the flag keeps the unsaved-changes prompt from appearing during the
                    // navigation that follows.
                    SelectedTemplate.HasUnsavedChanges = false;
                }

                _settings.TemplatesSettings.Templates.Remove(template.Template);
                _settings.TemplatesSettings.Save();

                // Removal triggers CollectionChanged, which unsubscribes the item and, if it was
                // default, makes the first remaining template default.
                Templates.Remove(template);

                // Back to the list page. 
                Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Templates));
            }
        }

        private bool CanDeleteFromContextMenu(TemplateViewModel template)
        {
            // Takes the row's template directly, so it works without a selected template.
            return template != null && !template.Standard && IsLicensed;
        }

        [RelayCommand]
        private void Cancel()
        {
            // Back to the templates page. 
            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Templates));
        }

        [RelayCommand(CanExecute = nameof(CanExecuteOnNavigatingFrom))]
        private async Task OnNavigatingFrom(MainMenuPageItemId navigatingTo)
        {
            // Detect unsaved changes
            ContentDialogResult contentDialogResult;
            // CanAdd distinguishes a template that was never added from edits to an existing one,
            // choosing the wording of the prompt.
            if (CanAdd())
            {
                contentDialogResult = await _dialogManager.ShowDialogAsync("Unsaved changes", "Item has not been added yet. Would you like to continue editing?", "Yes", "No");
            }
            else
            {
                contentDialogResult = await _dialogManager.ShowDialogAsync("Unsaved changes", "Item has not been saved yet. Would you like to continue editing?", "Yes", "No");
            }
            // The primary button means continue editing; any other result repeats the requested
            // navigation, which now runs without a prompt only if HasUnsavedChanges has been
            // cleared elsewhere.
            if (contentDialogResult != ContentDialogResult.Primary)
            {
                Messenger.Send(new RequestMainMenuNavigationMessage(navigatingTo));
            }
        }

        private bool CanExecuteOnNavigatingFrom()
        {
            // The navigation guard is active only while the selected template has unsaved changes.
            return SelectedTemplate is { HasUnsavedChanges: true };
        }

        [RelayCommand]
        private void OnNavigatedFrom()
        {
            // Leaving the template page drops the edited copy and its page texts.
            SelectedTemplate = null;
            SelectedTemplateHeader = null;
            SelectedTemplateDescription = null;
        }

        [RelayCommand]
        private async Task ShowGetPro()
        {
            await _dialogManager.ShowDialogAsync(new ProFeatureDialogViewModel());
        }

        private void Templates_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Handlers are moved with the items so removed templates stop reporting Default
            // changes and added ones start.
            if (e.OldItems != null)
            {
                foreach (TemplateViewModel template in e.OldItems)
                {
                    template.PropertyChanged -= TemplateViewModel_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (TemplateViewModel template in e.NewItems)
                {
                    template.PropertyChanged += TemplateViewModel_PropertyChanged;
                }
            }

            try
            {
                _defaultTemplateChanging = true;
                TemplateViewModel? template;     

                // Adjust which template is chosen default
                template = e.NewItems?.OfType<TemplateViewModel>().FirstOrDefault(template => template.Default);
                if (template != null)
                {
                    AdjustDefaultTemplateSelection(template);
                }

                // Adjust which template is chosen default on deletion
                template = e.OldItems?.OfType<TemplateViewModel>().FirstOrDefault(template => template.Default);
                if (template != null)
                {
                    AdjustDefaultTemplateSelection(Templates[0]);
                }
            }
            finally
            {
                _defaultTemplateChanging = false;
            }

            // Notify recipients that templates have been updated. 
            Messenger.Send(new TemplatesUpdatedMessage());
        }

        private void TemplateViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TemplateViewModel.Default))
            {
                // Events caused by this class's own adjustments end here.
                if (_defaultTemplateChanging)
                {
                    return;
                }

                bool adjustSelection = false;
                try
                {
                    _defaultTemplateChanging = true;

                    if (sender is TemplateViewModel template && template.Default)
                    {
                        AdjustDefaultTemplateSelection(template);
                    }
                    else
                    {
                        // A template lost its default mark, so another must be chosen; this is
                        // deferred rather than done inside the guarded block.
                        adjustSelection = true;
                    }
                }
                finally
                {
                    _defaultTemplateChanging = false;
                }

                if (adjustSelection)
                {
                    // Queued on the UI dispatcher to run after this handler returns and the flag
                    // is cleared, so setting Default to true re-enters the handler and makes the
                    // first template the sole default.
                    App.Window.DispatcherQueue.TryEnqueue(() =>
                    {
                        Templates[0].Default = true;
                    });
                }

                // Notify recipients that templates have been updated. 
                Messenger.Send(new TemplatesUpdatedMessage());
            }
        }

        private void AdjustDefaultTemplateSelection(TemplateViewModel selectedTemplate)
        {
            foreach (var template in Templates)
            {
                // Compares by reference, so only that exact instance stays default; for example,
                // choosing the third of three templates leaves false, false, true.
                template.Default = ReferenceEquals(selectedTemplate, template);
            }

            // Each adjustment persists the new default at once.
            _settings.TemplatesSettings.Save();
        }

        private List<TemplateViewModel> LoadTemplates()
        {
            List<TemplateViewModel> templates = [];

            foreach (var template in _settings.TemplatesSettings.Templates)
            {
                // Relative paths in settings are resolved against the app base directory; absolute
                // paths are used as they are.
                string path = Path.IsPathFullyQualified(template.Path) ? template.Path : Path.GetFullPath(template.Path, _settings.BaseDirectory);

                if (!template.AppTemplate && !IsLicensed)
                {
                    // Without a license, user templates are skipped and lose their default mark on
                    // the settings object, which is not saved at this point.
                    template.Default = false;
                    continue;
                }

                // Get file info.
                string? version = default;
                string? logoPath = default;
                string? logoDarkPath = default;
                string? latestVersion = default;
                // Version and logo details are read only from a valid project; otherwise they stay
                // null and the template is still listed.
                if (AppDeployToolkitProject.IsValidProject(path))
                {
                    AppDeployToolkitProject project = AppDeployToolkitProject.Open(path);

                    version = project.Version.ToString();
                    logoPath = project.Config.Assets_Logo;
                    if (project.Config is IAdtConfig adtConfigV4)
                    {
                        logoDarkPath = adtConfigV4.Assets_LogoDark;
                    }
                    latestVersion = project.Config.LatestVersion;
                }

                // Create templates.
                var templateViewModel = new TemplateViewModel(this, _dialogManager, _settings, template, logoPath, logoDarkPath, version, latestVersion, template.AppTemplate);
                // Validating each item here makes HasErrors available for the default check in the
                // constructor.
                templateViewModel.Validate();
                templates.Add(templateViewModel);
            }

            SortTemplates(templates);
            return templates;
        }

        private void Receive(LicenseActivatedMessage message)
        {
            // Raising the change lets bindings on IsLicensed re-read the current license state.
            OnPropertyChanged(nameof(IsLicensed));
        }

        private void SortTemplates(List<TemplateViewModel> templates)
        {
            // Sort templates a-z.
            templates.Sort((t1, t2) =>
            {
                // Sort app templates above user templates

                return "Standard V4 PSADT Template".Equals(t1.Name) != "Standard V4 PSADT Template".Equals(t2.Name) ? ("Standard V4 PSADT Template".Equals(t1.Name) ? -1 : 1) :
                       t1.Path.StartsWith(_settings.BaseDirectory) != t2.Path.StartsWith(_settings.BaseDirectory) ? (t1.Path.StartsWith(_settings.BaseDirectory) ? -1 : 1) :
                       AlphanumericComparer.Compare(t1.Name, t2.Name);
            });
        }
    }
}

/*
 * Holds one template settings entry for editing and keeps it in step with that entry. The
 * constructors fill the backing fields from the entry, and the generated change hooks write each
 * later change of name, folder or default back into the same entry. Edit works on a clone that
 * wraps its own Template instance and shows it in a dialog. Only when the primary button is chosen
 * does it assign the clone's values back through the properties, which updates the entry and marks
 * the view model unsaved.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoMex.Templates;
using GarvoMex.UI.Validation;
using Microsoft.UI.Xaml.Controls;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI.Templates;

/// <summary>
/// A project template (a toolkit project folder) as the templates page and the start page show it:
/// its settings entry (name, folder, default) and what its project says (logo, toolkit version).
/// Edit changes the name and folder in a dialog over a copy.
/// </summary>
internal partial class TemplateViewModel : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;
    private readonly MwAppSettings _settings;

    /// <summary>
    /// NotifyDataErrorInfo makes each set of Name validate it, so clearing the name raises the
    /// Required error at once.
    /// </summary>
    [ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessage = "Name is required.")]
    [property: DataCardMetadata(Name = "Name", Description = "The name the template is listed under.")]
    private string _name;

    /// <summary>
    /// Each set is checked against both Required and ValidPath.
    /// </summary>
    [ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessage = "Folder is required."), ValidPath(ErrorMessage = "Invalid folder path syntax.")]
    [property: DataCardMetadata(Name = "Folder", Description = "The toolkit project folder the template copies.")]
    private string _path;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Default", Description = "New projects start from this template.")]
    private bool _default;

    /// <summary>
    /// These carry no DataCardMetadata, so the edit dialog shows no editor for them.
    /// </summary>
    [ObservableProperty] private string _logoPath;
    [ObservableProperty] private string _logoDarkPath;
    [ObservableProperty] private string _version;
    [ObservableProperty] private string _latestVersion;
    [ObservableProperty] private bool _hasUnsavedChanges;

    public TemplateViewModel(TemplatesViewModel templates, IDialogManager dialogManager, MwAppSettings settings, Template template,
        string logoPath = null, string logoDarkPath = null, string version = null, string latestVersion = null,
        bool standard = false, bool fromCurrentProject = false)
    {
        Templates = templates;
        _dialogManager = dialogManager;
        _settings = settings;
        Template = template;
        // A new identity per instance; the copy constructor puts the source's Id back, so a clone
        // matches its original.
        Id = Guid.NewGuid();
        _name = template.Name;
        // Fields are set here instead of properties, so the change hooks don't run and the entry
        // keeps its own path; a relative one is resolved only for this view model, e.g.
        // Templates\Basic with base directory C:\App gives C:\App\Templates\Basic, while a null or
        // fully qualified path stays as it is.
        _path = template.Path == null || System.IO.Path.IsPathFullyQualified(template.Path)
            ? template.Path
            : System.IO.Path.GetFullPath(template.Path, settings.BaseDirectory);
        _default = template.Default;
        _logoPath = logoPath;
        _logoDarkPath = logoDarkPath;
        _version = version;
        _latestVersion = latestVersion;
        Standard = standard;
        FromCurrentProject = fromCurrentProject;
    }

    /// <summary>
    /// The chained constructor gets a separate Template built from the entry, so the clone's hooks
    /// write there and not to the shared entry; the lines below then replace what it derived with
    /// the original's current values.
    /// </summary>
    private TemplateViewModel(TemplateViewModel self)
        : this(self.Templates, self._dialogManager, self._settings, new Template(self.Template), self.LogoPath, self.LogoDarkPath,
            self.Version, self.LatestVersion, self.Standard, self.FromCurrentProject)
    {
        Id = self.Id;
        _name = self.Name;
        _path = self.Path;
        _default = self.Default;
    }

    public TemplatesViewModel Templates { get; }

    /// <summary>
    /// The settings entry (TemplatesSettings.Templates).
    /// </summary>
    public Template Template { get; }

    public Guid Id { get; private set; }

    /// <summary>
    /// Shipped with the app: it can't be changed or deleted.
    /// </summary>
    public bool Standard { get; }

    /// <summary>
    /// Added from the open project (saved to Path when added).
    /// </summary>
    public bool FromCurrentProject { get; set; }

    public TemplateViewModel Clone() => new(this);

    /// <summary>
    /// Writes through to the entry on every change made via the property, including the ones Edit
    /// makes.
    /// </summary>
    partial void OnNameChanged(string value) => Template.Name = value;

    partial void OnPathChanged(string value) => Template.Path = value;

    partial void OnDefaultChanged(bool value) => Template.Default = value;

    [RelayCommand]
    private async Task Edit()
    {
        var copy = Clone();
        // Validated first so the copy's errors are already set before the user changes anything.
        copy.Validate();
        if (await _dialogManager.ShowDialogAsync(copy) == ContentDialogResult.Primary)
        {
            // Set through the properties so the hooks carry the accepted values into Template; a
            // cancelled dialog leaves this instance and its entry unchanged.
            Name = copy.Name;
            Path = copy.Path;
            Default = copy.Default;
            HasUnsavedChanges = true;
            Validate();
        }
    }
}

/*
 * Holds the editable state for choosing installed MSI products to uninstall by product-name
 * filters. It keeps a list of filter view models, a free-text filter script and an editing mode
 * whose description follows the mode. The add, edit and delete commands open dialogs through the
 * dialog manager and change the list only when the primary button is chosen. Every listed filter
 * is subscribed to Filter_PropertyChanged, so a change to any filter sets HasUnsavedChanges; the
 * constructors and AddFilter subscribe, and DeleteFilter unsubscribes. Clone returns a copy whose
 * filters are each cloned and subscribed separately.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Validation;
using GarvoMex.AppDeployToolkit.V4;
using GarvoMex.UI.PowerShell;

namespace GarvoMex.UI.Upgrade;

internal partial class RemoveMsiUsingProductNameFiltersViewModelV4 : ObservableValidatorExt
{
    /// <summary>
    /// Path of the filter script inside the editor workspace, e.g. a workspace "C:\w" gives
    /// "C:\w\__mw\filter.ps1".
    /// </summary>
    public string EditedFile => Path.Combine(_powerShellEditorWorkspaceViewModel.Workspace, "__mw", "filter.ps1");

    public PowerShellEditorWorkspaceViewModel PSE => _powerShellEditorWorkspaceViewModel;

    /// <summary>
    /// Sample single-line PowerShell script block for the advanced mode, combining conditions with
    /// -or and -and.
    /// </summary>
    public static readonly string AdvancedFilterEditingModeExample = "{($_.DisplayVersion -match '8.*' -or $_.DisplayVersion -match '7.*') -and $_.Publisher -eq 'Oracle' -and $_.Is64BitApplication -eq $true}";

    private static readonly string SimpleFilterEditingModeDescription = $"Use the user interface to add filters.{Environment.NewLine}All conditions are combined using the \"-and\" operator.";

    /// <summary>
    /// Joins every value of the filter property enum with ", ", so the listed properties always
    /// match the enum.
    /// </summary>
    private static readonly string AdvancedFilterEditingModeDescription = $"Provide a custom filter script. The script block should be in a single line.{Environment.NewLine}Available properties - {string.Join(", ", Enum.GetValues<RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty>())}";

    /// <summary>
    /// Built once at type load from every value of the editing mode enum.
    /// </summary>
    private static readonly ImmutableList<RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameFiltersEditingMode> FiltersEditingModeList = ImmutableList.Create(Enum.GetValues<RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameFiltersEditingMode>().ToArray());

    /// <summary>
    /// Gets the collection of available editing modes for removing MSI products using product name filters.
    /// </summary>
    public static ImmutableList<RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameFiltersEditingMode> FiltersEditingModes => FiltersEditingModeList;

    [ObservableProperty]
    private string? _header;

    [ObservableProperty]
    private string? _description;

    [ObservableProperty]
    [Valid]
    private ObservableCollection<RemoveMsiUsingProductNameFilterViewModelV4> _filters;

    [ObservableProperty]
    private string? _filtersText;

    [ObservableProperty]
    private RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameFiltersEditingMode _filtersEditingMode;

    [ObservableProperty]
    private string _filtersEditingModeDescription;

    [ObservableProperty]
    private bool _hasUnsavedChanges;

    private readonly IDialogManager _dialogManager;
    private readonly PowerShellEditorWorkspaceViewModel _powerShellEditorWorkspaceViewModel;

    public RemoveMsiUsingProductNameFiltersViewModelV4(IDialogManager dialogManager, PowerShellEditorWorkspaceViewModel powerShellEditorWorkspaceViewModel)
    {
        _dialogManager = dialogManager;
        _powerShellEditorWorkspaceViewModel = powerShellEditorWorkspaceViewModel;

        // Assigning the backing fields raises no change notifications while the object is still
        // being built.
        _filters = [];
        _filtersEditingMode = RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameFiltersEditingMode.Simple;
        // Assigning the mode field above skips OnFiltersEditingModeChanged, so the matching
        // description is set here by hand.
        _filtersEditingModeDescription = SimpleFilterEditingModeDescription;

        // The collection was just created empty, so this subscribes nothing; AddFilter subscribes
        // each filter added later.
        foreach (var filter in _filters)
        {
            filter.PropertyChanged += Filter_PropertyChanged;
        }

        SubscribeToChildErrorsChangedEvents();
    }

    private RemoveMsiUsingProductNameFiltersViewModelV4(RemoveMsiUsingProductNameFiltersViewModelV4 self)
    {
        _dialogManager = self._dialogManager;
        _powerShellEditorWorkspaceViewModel = self._powerShellEditorWorkspaceViewModel;

        _header = self._header;
        _description = self._description;

        _filtersEditingMode = self._filtersEditingMode;
        _filtersEditingModeDescription = self.FiltersEditingModeDescription;
        _filtersText = self._filtersText;

        // Each filter is cloned, so the copy and the source share no filter instances; the
        // subscriptions below attach only to the clones.
        _filters = [.. self._filters.Select(filter => filter.Clone())];

        _hasUnsavedChanges = self._hasUnsavedChanges;
        foreach (var filter in _filters)
        {
            filter.PropertyChanged += Filter_PropertyChanged;
        }

        SubscribeToChildErrorsChangedEvents();
    }

    public RemoveMsiUsingProductNameFiltersViewModelV4 Clone()
    {
        return new RemoveMsiUsingProductNameFiltersViewModelV4(this);
    }

    [RelayCommand]
    private async Task AddFilter()
    {
        // The new filter joins the list only if the dialog returns Primary; otherwise it is
        // dropped without ever being subscribed.
        var filter = new RemoveMsiUsingProductNameFilterViewModelV4();

        var result = await _dialogManager.ShowDialogAsync(filter);
        if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
        {
            filter.PropertyChanged += Filter_PropertyChanged;

            Filters.Add(filter);
            HasUnsavedChanges = true;
        }
    }

    [RelayCommand]
    private async Task EditFilter(RemoveMsiUsingProductNameFilterViewModelV4 filter)
    {
        // The dialog edits a clone, so cancelling leaves the listed filter untouched; Validate
        // runs on the clone before the dialog opens.
        var editedFilter = filter.Clone();
        editedFilter.Validate();

        var result = await _dialogManager.ShowDialogAsync(editedFilter);
        if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
        {
            // Unlike add and delete, this does not set HasUnsavedChanges itself; the flag relies
            // on the listed filter raising PropertyChanged for these assignments, which
            // Filter_PropertyChanged handles.
            filter.Property = editedFilter.Property;
            filter.MatchType = editedFilter.MatchType;
            filter.Value = editedFilter.Value;
        }
    }

    [RelayCommand]
    private async Task DeleteFilter(RemoveMsiUsingProductNameFilterViewModelV4 filter)
    {
        var result = await _dialogManager.ShowDeleteConfirmation();
        if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
        {
            // Unsubscribing first means a removed filter can no longer mark this screen as
            // changed.
            filter.PropertyChanged -= Filter_PropertyChanged;

            Filters.Remove(filter);
            HasUnsavedChanges = true;
        }
    }

    private void Filter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Changes reported under the name HasUnsavedChanges are ignored; any other property name,
        // including null, sets the flag.
        if (e.PropertyName != nameof(HasUnsavedChanges))
        {
            HasUnsavedChanges = true;
        }
    }

    /// <summary>
    /// Runs after FiltersEditingMode changes; Simple gets the simple description, and every other
    /// mode falls to the advanced one.
    /// </summary>
    partial void OnFiltersEditingModeChanged(RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameFiltersEditingMode value)
    {
        switch (value)
        {
            case RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameFiltersEditingMode.Simple:
                FiltersEditingModeDescription = SimpleFilterEditingModeDescription;
                break;

            default:
                FiltersEditingModeDescription = AdvancedFilterEditingModeDescription;
                break;
        }
    }
}

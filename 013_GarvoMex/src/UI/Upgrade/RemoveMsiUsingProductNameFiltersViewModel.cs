/*
 * View model for a list of filter entries. It can be deep-copied through Clone, and it tracks
 * whether the list has unsaved changes. Add, edit and delete commands open dialogs through the
 * dialog manager and change the collection only when the primary button is chosen. A
 * PropertyChanged handler is attached to every child so that any change to a child sets
 * HasUnsavedChanges.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoMex.UI.Dialogs;
using GarvoMex.UI.Validation;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Upgrade;

partial class RemoveMsiUsingProductNameFiltersViewModel : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;

    // ReSharper disable once ConvertToPrimaryConstructor
    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    public RemoveMsiUsingProductNameFiltersViewModel(IDialogManager dialogManager, string header, string description,
                                                     ObservableCollection<RemoveMsiUsingProductNameFilterViewModel> applications)
    {
        // Assigning the backing fields directly skips the generated setters, so no change
        // notifications fire and HasUnsavedChanges stays false.
        _dialogManager = dialogManager;
        _header = header;
        _description = description;
        _applications = applications;

        // Items supplied at construction need the same handler that AddApplication attaches to new
        // ones.
        foreach (RemoveMsiUsingProductNameFilterViewModel option in _applications)
        {
            option.PropertyChanged += Application_PropertyChanged;
        }

        SubscribeToChildErrorsChangedEvents();
    }

    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    private RemoveMsiUsingProductNameFiltersViewModel(RemoveMsiUsingProductNameFiltersViewModel self)
    {
        _dialogManager = self._dialogManager;
        _header = self._header;
        _description = self._description;
        // Each item is replaced by its Clone() result, so edits made through the copy are not
        // written into the source's items.
        _applications = new ObservableCollection<RemoveMsiUsingProductNameFilterViewModel>(self._applications.Select(app => app.Clone()));
        _hasUnsavedChanges = self._hasUnsavedChanges;

        foreach (RemoveMsiUsingProductNameFilterViewModel option in _applications)
        {
            option.PropertyChanged += Application_PropertyChanged;
        }

        SubscribeToChildErrorsChangedEvents();
    }

    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    public RemoveMsiUsingProductNameFiltersViewModel Clone()
    {
        return new(this);
    }

    [ObservableProperty]
    private string _header;

    [ObservableProperty]
    private string _description;

    [ObservableProperty]
    [Valid]
    private ObservableCollection<RemoveMsiUsingProductNameFilterViewModel> _applications;

    [ObservableProperty]
    private bool _hasUnsavedChanges;

    [RelayCommand]
    private async Task AddApplication()
    {
        RemoveMsiUsingProductNameFilterViewModel application = new();
        // The new item is subscribed and added only after the dialog is confirmed, so a cancelled
        // dialog leaves no handler or entry behind.
        if (await _dialogManager.ShowDialogAsync(application) == ContentDialogResult.Primary)
        {
            application.PropertyChanged += Application_PropertyChanged;
            Applications.Add(application);
            HasUnsavedChanges = true;
        }
    }

    [RelayCommand]
    [RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    private async Task EditApplication(RemoveMsiUsingProductNameFilterViewModel application)
    {
        // The dialog edits a clone. Cancelling therefore leaves the original untouched. Validate
        // runs first so that existing errors show as soon as the dialog opens.
        var editedApplication = application.Clone();
        editedApplication.Validate();

        if (await _dialogManager.ShowDialogAsync(editedApplication) == ContentDialogResult.Primary)
        {
            // Copying the three values back raises PropertyChanged on the original whenever a
            // value differs, and the handler then sets HasUnsavedChanges.
            application.Property  = editedApplication.Property;
            application.MatchType = editedApplication.MatchType;
            application.Value     = editedApplication.Value;
        }
    }

    [RelayCommand]
    private async Task DeleteApplication(RemoveMsiUsingProductNameFilterViewModel application)
    {
        if (await _dialogManager.ShowDeleteConfirmation() == ContentDialogResult.Primary)
        {
            // The handler is detached so that the removed item can no longer mark this list as
            // changed.
            application.PropertyChanged -= Application_PropertyChanged;
            Applications.Remove(application);
            HasUnsavedChanges = true;
        }
    }

    private void Application_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A change to a property named HasUnsavedChanges is ignored; any other property name marks
        // the list as changed.
        if (e.PropertyName != nameof(HasUnsavedChanges))
        {
            HasUnsavedChanges = true;
        }
    }
}

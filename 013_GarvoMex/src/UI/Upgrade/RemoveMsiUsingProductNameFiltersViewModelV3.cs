/*
 * Holds the editable list of MSI product-name filters for the upgrade settings and tracks whether
 * it differs from what was last saved. Add, edit and delete run as relay commands that open a
 * dialog through the dialog manager, and they only change the list when the dialog returns
 * Primary. Every child filter in the list is subscribed to, so that a property change on it sets
 * HasUnsavedChanges. Clone builds an independent copy with cloned children and its own
 * subscriptions, so a caller can edit the copy and discard it without affecting this instance.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Validation;

using Microsoft.UI.Xaml.Controls;
using Microsoft.Windows.ApplicationModel.Resources;

using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GarvoMex.UI.Upgrade
{
    internal partial class RemoveMsiUsingProductNameFiltersViewModelV3 : ObservableValidatorExt
    {
        private readonly IDialogManager _dialogManager;

        [ObservableProperty]
        private string _header;
        [ObservableProperty]
        private string _description;

        /// <summary>
        /// Each child in this list must carry the Application_PropertyChanged subscription; the
        /// constructors and AddApplication attach it, and DeleteApplication detaches it.
        /// </summary>
        [ObservableProperty]
        [Valid]
        private ObservableCollection<RemoveMsiUsingProductNameFilterViewModelV3> _applications;

        [ObservableProperty]
        private bool _hasUnsavedChanges;

        /// <summary>
        /// The given collection is used as-is, not copied, so its existing items gain a
        /// subscription to this view model.
        /// </summary>
        public RemoveMsiUsingProductNameFiltersViewModelV3(IDialogManager dialogManager, string header, string description, ObservableCollection<RemoveMsiUsingProductNameFilterViewModelV3> applications)
        {
            _dialogManager = dialogManager;

            _header = header;
            _description = description;

            _applications = applications;

            foreach (RemoveMsiUsingProductNameFilterViewModelV3 application in _applications)
            {
                application.PropertyChanged += Application_PropertyChanged;
            }

            SubscribeToChildErrorsChangedEvents();
        }

        private RemoveMsiUsingProductNameFiltersViewModelV3(RemoveMsiUsingProductNameFiltersViewModelV3 self)
        {
            _dialogManager = self._dialogManager;

            _header = self._header;
            _description = self._description;

            // Children are cloned rather than shared, so edits and subscriptions on the copy never
            // reach the source's filter objects.
            _applications = new ObservableCollection<RemoveMsiUsingProductNameFilterViewModelV3>(self._applications.Select(app => app.Clone()));

            _hasUnsavedChanges = self._hasUnsavedChanges;

            foreach (RemoveMsiUsingProductNameFilterViewModelV3 application in _applications)
            {
                application.PropertyChanged += Application_PropertyChanged;
            }

            SubscribeToChildErrorsChangedEvents();
        }

        public RemoveMsiUsingProductNameFiltersViewModelV3 Clone()
        {
            return new RemoveMsiUsingProductNameFiltersViewModelV3(this);
        }

        #region Applications

        [RelayCommand]
        private async Task AddApplication()
        {
            // The new filter joins the list only on Primary; on any other result it is dropped and
            // the unsaved flag stays as it was.
            RemoveMsiUsingProductNameFilterViewModelV3 application = new RemoveMsiUsingProductNameFilterViewModelV3();

            ContentDialogResult result = await _dialogManager.ShowDialogAsync(application);

            if (result == ContentDialogResult.Primary)
            {
                application.PropertyChanged += Application_PropertyChanged;
                Applications.Add(application);
                HasUnsavedChanges = true;
            }
        }

        [RelayCommand]
        private async Task EditApplication(RemoveMsiUsingProductNameFilterViewModelV3 application)
        {
            // The dialog edits a clone, so cancelling leaves the listed filter untouched; on
            // Primary only Property, MatchType and Value are copied back.
            RemoveMsiUsingProductNameFilterViewModelV3 editedApplication = application.Clone();
            editedApplication.Validate();

            ContentDialogResult result = await _dialogManager.ShowDialogAsync(editedApplication);

            if (result == ContentDialogResult.Primary)
            {
                application.Property = editedApplication.Property;
                application.MatchType = editedApplication.MatchType;
                application.Value = editedApplication.Value;
            }
        }

        [RelayCommand]
        private async Task DeleteApplication(RemoveMsiUsingProductNameFilterViewModelV3 application)
        {
            ContentDialogResult result = await _dialogManager.ShowDeleteConfirmation();

            if (result == ContentDialogResult.Primary)
            {
                // Detached before removal so a removed filter can no longer set the unsaved flag.
                application.PropertyChanged -= Application_PropertyChanged;
                Applications.Remove(application);
                HasUnsavedChanges = true;
            }
        }

        private void Application_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Notifications named HasUnsavedChanges are ignored, so only changes to a filter's
            // other properties mark the list as unsaved.
            if (e.PropertyName != nameof(HasUnsavedChanges))
            {
                HasUnsavedChanges = true;
            }
        }

        #endregion
    }
}

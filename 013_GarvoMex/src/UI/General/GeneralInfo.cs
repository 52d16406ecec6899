/*
 * Holds an app's descriptive metadata (name, version, vendor, architecture, language, script
 * author, description) plus a logo, all as observable properties. Edit shows a dialog over a copy
 * of the data and writes the seven text fields back only when the dialog closes with its primary
 * button, so a cancelled edit leaves this instance untouched. ChangeLogo lets the user pick a file
 * limited to the page's allowed logo extensions and replaces AppLogo with it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using System.Threading.Tasks;
using GarvoMex.AppDeployToolkit;
using System.Linq;

namespace GarvoMex.UI.General
{
    internal partial class GeneralInfo : ObservableRecipient
    {
        private readonly IDialogManager _dialogManager;

        public GeneralInfo(IDialogManager dialogManager)
        {
            _dialogManager = dialogManager;
        }

        /// <summary>
        /// Copies the seven text fields but not AppLogo; Edit uses this to build a throwaway
        /// working copy for the dialog.
        /// </summary>
        public GeneralInfo(GeneralInfo self, IDialogManager dialogManager) : this(dialogManager)
        {
            this.Name = self.Name;
            this.Version = self.Version;
            this.Vendor = self.Vendor;
            this.Architecture = self.Architecture;
            this.Language = self.Language;
            this.ScriptAuthor = self.ScriptAuthor;
            this.Description = self.Description;
        }

        /// <summary>
        /// Only Name, Version and Vendor carry NotifyPropertyChangedRecipients, so only their
        /// changes are also broadcast as property-changed messages through the recipient's
        /// messenger.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedRecipients]
        string? _name;
        [ObservableProperty, NotifyPropertyChangedRecipients]
        string? _version;
        [ObservableProperty, NotifyPropertyChangedRecipients]
        string? _vendor;
        [ObservableProperty]
        string? _architecture;
        [ObservableProperty]
        string? _language;
        [ObservableProperty]
        string? _scriptAuthor;
        [ObservableProperty]
        string? _description;

        [ObservableProperty]
        LogoSource _appLogo;

        [RelayCommand]
        private async Task Edit()
        {
            var editedModel = new GeneralInfo(this, _dialogManager);
            // The dialog binds to editedModel, so typing there never touches this instance until
            // the copy-back below.
            var dialogResult = await _dialogManager.ShowDialogAsync(editedModel);
            if (dialogResult == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                this.Name = editedModel.Name;
                this.Version = editedModel.Version;
                this.Vendor = editedModel.Vendor;
                this.Architecture = editedModel.Architecture;
                this.Language = editedModel.Language;
                this.ScriptAuthor = editedModel.ScriptAuthor;
                this.Description = editedModel.Description;
            }
        }

        [RelayCommand]
        private async Task ChangeLogo()
        {
            // If the picker returns null, for example when nothing is chosen, AppLogo keeps its
            // current value.
            var file = await _dialogManager.PickFile(GeneralPageViewModel.AllowedLogoExtensions.ToArray());
            if (file != null)
            {
                AppLogo = new LogoSource(file.Path);
            }
        }
    }
}

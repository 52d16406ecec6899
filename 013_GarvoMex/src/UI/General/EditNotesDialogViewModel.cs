/*
 * Holds dialog notes text capped at 1024 characters, with a Save command that triggers validation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoMex.UI.Validation;
using System.ComponentModel.DataAnnotations;

namespace GarvoMex.UI.General
{
    internal partial class EditNotesDialogViewModel : ObservableValidatorExt
    {
        /// <summary>
        /// NotifyDataErrorInfo makes the generated setter check the length rule whenever Notes is
        /// set, not only on Save.
        /// </summary>
        [ObservableProperty]
        [NotifyDataErrorInfo]
        [StringLength(1024, ErrorMessage = "The maximum length of the notes text is 1024 characters.")]
        private string _notes;

        [RelayCommand]
        private void Save()
        {
            Validate();
        }
    }
}

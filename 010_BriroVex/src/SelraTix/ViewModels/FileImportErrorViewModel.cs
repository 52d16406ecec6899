/*
 * Lists the files an MSI build could not read and asks whether the build goes on without them;
 * ContinueWithBuild is the answer, false unless the user chose to continue.
 */
using System.Collections.Generic;
using System.Windows.Input;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    public class FileImportErrorViewModel : WindowViewModel
    {
        public FileImportErrorViewModel(IReadOnlyCollection<FileImportError> errors)
        {
            Errors = errors;
            ContinueCommand = new CommandDelegate(() =>
            {
                ContinueWithBuild = true;
                CloseWindow();
            });
        }

        public IReadOnlyCollection<FileImportError> Errors { get; }

        public bool ContinueWithBuild { get; private set; }

        public ICommand ContinueCommand { get; }
    }
}

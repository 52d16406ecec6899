/*
 * Checks the included captured files and registry entries against MSIX validation rules and shows
 * what fails. The constructor takes the included target paths and registries from the shared
 * context. Validate loads the rules and fills Models with one entry per finding, and ShowResult
 * then reports either a pass message or a results window bound to this view model. Validate has to
 * finish before ShowResult, since ShowResult only reads Models.
 */
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using BriroVex.Models;
using BriroVex.MsixValidation;
using BriroVex.Services;
using BriroVex.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BriroVex.ViewModels
{
    public class MsixValidationViewModel : WindowViewModel
    {
        public MsixValidationViewModel()
        {
            var context = DependencyManager.Find<MrpVmContext>();
            // Both lists are taken once, here, so entries included or excluded after construction
            // are not part of the check. Both trees must already exist in the context.
            FileDiff = context.FileTree.IncludedPaths.Select(path => path.TargetPath).ToList();
            RegistryDiff = context.RegistryTree.IncludedRegistries;
            Models = new ObservableList<MsixValidationModel>();
            CancelCommand = new CommandDelegate(Cancel);
        }

        public async Task Validate(ProgressCallback callback)
        {
            var msixValidationService = DependencyManager.Find<MsixValidationService>();
            callback.SetMessage("Loading validation rules...");
            var loadResult = await msixValidationService.LoadRules();
            
            // A rule-loading error is shown to the user, and validation still goes on with
            // whatever loadResult holds.
            if(loadResult.Error is not null)
            {
                await WindowManager.ShowMessageAsync(loadResult.Error, MessageDialogStyle.Affirmative);
            }

            callback.SetMessage("Validating...");
            // Rule matching runs on a worker thread, and each finding is copied into a model for
            // the results window.
            await Task.Run(() =>
            {
                var result = DependencyManager.Find<MsixValidationService>().Validate(FileDiff, RegistryDiff, loadResult);
                if (result.IsNotEmpty())
                {
                    foreach (var item in result)
                    {
                        MsixValidationModel model = new()
                        {
                            Type = item.Type,
                            Description = item.Description,
                            Path = item.Path,
                            Url = item.Url
                        };
                        Models.Add(model);
                    }
                }
            });
        }

        public void ShowResult()
        {
            // No findings means the package passed, so only a message is shown and no window is
            // opened.
            if (Models.IsEmpty())
            {
                WindowManager.ShowMessageAsync("Validation passed. Package is MSIX compatible.", MessageDialogStyle.Affirmative);
                return;
            }
            WindowManager.CreateWindow<MSIXValidationOutputWindow>(this, true);
            ShowWindow();
        }

        private IEnumerable<string> FileDiff { get; }
        private IEnumerable<RegistryImportItem> RegistryDiff { get; }

        private void Cancel()
        {
            this.CloseWindow();
        }

        #region COMMANDS
        public ICommand CancelCommand { get; }
        #endregion
        public ObservableList<MsixValidationModel> Models { get; }
    }
}

/*
 * Holds an editable copy of one snippet's fields for the edit dialog, and checks that the name,
 * prefix and body are present and that no other snippet uses the name. Save copies the fields into
 * the wrapped UISnippet. That is a new one when adding and the listed one when editing. The base
 * page updates UsePSES while the dialog is open.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoMex.UI.Validation;
using SelraTix.Commons;
using System.IO;

namespace GarvoMex.UI.ScriptExplorer;

internal partial class EditSnippetDialogViewModel : ObservableValidatorExt
{
    private readonly UISnippet _snippet;
    /// <summary>
    /// Names of the other snippets, compared with the set's default case-sensitive string equality,
    /// so "Loop" and "loop" count as different names.
    /// </summary>
    private readonly ImmutableHashSet<string> _knownSnippetNames;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Name is required.")]
    [NameMustBeUnique(ErrorMessage = "Snippet with such name already exists.")]
    private string? _name;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Prefix is required.")]
    private string? _prefix;

    [ObservableProperty]
    private string? _description;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Body is required.")]
    private string? _body;

    [ObservableProperty]
    private string? _dialogTitle;

    [ObservableProperty]
    private string? _workspace;

    [ObservableProperty]
    private string? _editedFile;

    [ObservableProperty]
    private bool _usePSES;

    public EditSnippetDialogViewModel(bool usePSES, IEnumerable<UISnippet> snippets, IAppDeployToolkitProjectManager projectManager, UISnippet? snippet = null)
    {
        if (snippet is null)
        {
            _snippet = new UISnippet();
            _dialogTitle = "Add new snippet";
            _knownSnippetNames = snippets.Select(s => s.Name!).ToImmutableHashSet();
        }
        else
        {
            _snippet = snippet;

            _dialogTitle = "Edit snippet";
            _name = _snippet.Name;
            _prefix = _snippet.Prefix;
            _description = _snippet.Description;
            _body = _snippet.Body;

            // The edited snippet's own name is left out, so keeping it unchanged is not flagged as
            // a duplicate.
            _knownSnippetNames = snippets.Select(s => s.Name!).Except(_snippet.Name).ToImmutableHashSet();
        }

        _workspace = projectManager.GetProject().Path;
        // The edited file sits under the project path; for example, a project at C:\Proj gives
        // C:\Proj\__mw/snippet.ps1.
        _editedFile = Path.Combine(_workspace, "__mw/snippet.ps1");
        _usePSES = usePSES;
    }

    public UISnippet Snippet => _snippet;

    [RelayCommand(CanExecute = nameof(CanSave))]
    private void Save()
    {
        _snippet.Name = Name;
        _snippet.Prefix = Prefix;
        _snippet.Description = Description;
        _snippet.Body = Body;
    }

    /// <summary>
    /// Checking the required fields here as well keeps Save disabled whenever one is empty, whether
    /// or not validation has run yet.
    /// </summary>
    private bool CanSave() => !HasErrors && Name.IsNotEmpty() && Prefix.IsNotEmpty() && Body.IsNotEmpty();

    private class NameMustBeUniqueAttribute : ValidationAttribute
    {
        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            // A null name passes this check; the Required attribute reports it instead.
            if (value is string name)
            {
                var vm = (EditSnippetDialogViewModel)validationContext.ObjectInstance;
                if (vm._knownSnippetNames.Contains(name))
                {
                    return new ValidationResult(ErrorMessage);
                }
            }
            return ValidationResult.Success;
        }
    }
}

/*
 * Lists the snippets of one SnippetSource as UISnippet items sorted by name, and hides those that
 * do not match the search text. For the User source only, it also adds, edits and deletes snippets
 * through an edit dialog and a delete confirmation. Every change goes through
 * UpdateUIAndWriteSnippets, which writes the whole list back through SnippetsManager and then
 * sends SnippetsUpdatedMessage. A SettingsUpdatedMessage either reloads the list when the user
 * snippets file changes or passes the PSES flag to an open edit dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml.Controls;
using GarvoMex.Snippets;
using GarvoMex.UI.Settings;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI.ScriptExplorer;

internal partial class BaseSnippetsPageViewModel : ObservableRecipient, ISearchableScriptExplorerViewModel
{
    private const string PrefixSeparator = ";";

    private readonly MwAppSettings _mwAppSettings;
    private readonly SnippetsManager _snippetsManager;
    private readonly IDialogManager _dialogManager;
    private readonly SnippetSource _snippetSource;
    private readonly string _description;

    [ObservableProperty]
    private ObservableCollection<UISnippet> _snippets;

    /// <summary>
    /// Set only while an edit dialog is open, so Receive can pass a changed EnablePSES to it; null
    /// at all other times.
    /// </summary>
    private EditSnippetDialogViewModel? _editSnippetDialogViewModel;
    private readonly IAppDeployToolkitProjectManager _projectManager;

    public BaseSnippetsPageViewModel(MwAppSettings mwAppSettings, SnippetsManager snippetsManager, IDialogManager dialogManager, SnippetSource source, string description, IAppDeployToolkitProjectManager projectManager)
    {
        _mwAppSettings = mwAppSettings;
        _snippetsManager = snippetsManager;
        _dialogManager = dialogManager;
        _snippetSource = source;
        _description = description;
        _snippets = ReadSnippets();
        _projectManager = projectManager;
        // Sends SettingsUpdatedMessage to the private Receive method below.
        Messenger.Register<BaseSnippetsPageViewModel, SettingsUpdatedMessage>(this, (r, m) => r.Receive(m));
    }

    public string Description => _description;

    /// <summary>
    /// When StringExtensions.IsEmpty reports the text empty, every snippet is shown. Otherwise a
    /// snippet stays visible when its name or prefix contains the text, ignoring case, so "for"
    /// keeps a snippet named "ForEach loop".
    /// </summary>
    public void Search(string? text)
    {
        foreach (var snippet in Snippets)
        {
            if (StringExtensions.IsEmpty(text))
            {
                snippet.IsVisible = true;
            }
            else
            {
                snippet.IsVisible = Search(text, snippet.Name!) || Search(text, snippet.Prefix);
            }
        }
    }

    /// <summary>
    /// A null value, such as a missing prefix, counts as no match, because null == true is false.
    /// </summary>
    private static bool Search(string searchableText, string? value) => value?.Contains(searchableText, StringComparison.OrdinalIgnoreCase) == true;

    /// <summary>
    /// Each wrapper gets this page's Edit and Delete commands so that list items can call them, and
    /// the result is ordered by name.
    /// </summary>
    private ObservableCollection<UISnippet> ReadSnippets()
        => new(_snippetsManager.Read(_snippetSource)
                .Select(snippet => new UISnippet(snippet)
                {
                    EditCommand = EditCommand,
                    DeleteCommand = DeleteCommand
                })
                .OrderBy(snippet => snippet.Name));

    private void WriteSnippets()
    {
        var snippets = Snippets.Select(snippet => snippet.Snippet).ToList();
        _snippetsManager.Write(snippets);
    }

    /// <summary>
    /// On any exception the list is reloaded from SnippetsManager, so the UI drops the unsaved
    /// change, and the exception is rethrown. SnippetsUpdatedMessage is sent whether or not the
    /// write succeeded.
    /// </summary>
    private void UpdateUIAndWriteSnippets(Action? updateAction = null)
    {
        try
        {
            updateAction?.Invoke();
            WriteSnippets();
        }
        catch
        {
            Snippets = ReadSnippets();
            throw;
        }
        finally
        {
            Messenger.Send(new SnippetsUpdatedMessage());
        }
    }

    /// <summary>
    /// Keeps the dialog's view model in _editSnippetDialogViewModel only while the dialog is shown,
    /// and clears it even if showing the dialog throws.
    /// </summary>
    private async Task<ContentDialogResult> ShowEditSnippetsDialog(EditSnippetDialogViewModel viewModel)
    {
        try
        {
            _editSnippetDialogViewModel = viewModel;
            return await _dialogManager.ShowDialogAsync(_editSnippetDialogViewModel);
        }
        finally
        {
            _editSnippetDialogViewModel = null;
        }    
    }

    /// <summary>
    /// Controls New, Edit and Delete, so App snippets cannot be changed.
    /// </summary>
    private bool CanModify() => _snippetSource == SnippetSource.User;

    [RelayCommand(CanExecute = nameof(CanModify))]
    private async Task New()
    {
        var editVM = new EditSnippetDialogViewModel(_mwAppSettings.EnablePSES, Snippets, _projectManager);
        if (await ShowEditSnippetsDialog(editVM) == ContentDialogResult.Primary)
        {
            UpdateUIAndWriteSnippets(() =>
            {
                // The new snippet is marked as a User snippet and given the commands before it
                // joins the list. It is added at the end, not in name order.
                var snippet = editVM.Snippet;
                snippet.Source = SnippetSource.User;
                snippet.EditCommand = EditCommand;
                snippet.DeleteCommand = DeleteCommand;
                Snippets.Add(snippet);
            });
        }
    }

    [RelayCommand(CanExecute = nameof(CanModify))]
    private async Task Edit(UISnippet snippet)
    {
        try
        {
            var editVM = new EditSnippetDialogViewModel(_mwAppSettings.EnablePSES, Snippets, _projectManager, snippet);
            if (await ShowEditSnippetsDialog(editVM) == ContentDialogResult.Primary)
            {
                // No update action is needed: the dialog's Save writes its values into this same
                // UISnippet instance, so only saving them remains.
                UpdateUIAndWriteSnippets();
            }
        }
        finally
        {
            _editSnippetDialogViewModel = null;
        }
    }

    [RelayCommand(CanExecute = nameof(CanModify))]
    private async Task Delete(UISnippet snippet)
    {
        if (await _dialogManager.ShowDeleteConfirmation() == ContentDialogResult.Primary)
        {
            UpdateUIAndWriteSnippets(() =>
            {
                Snippets.Remove(snippet);
            });
        }
    }

    private void Receive(SettingsUpdatedMessage message)
    {
        if (_snippetSource == SnippetSource.User)
        {
            // A different user snippets file means different content, so the list is rebuilt;
            // other settings leave the list as it is.
            if (message.IsUpdated(nameof(MwAppSettings.UserSnippetsFile)))
            {
                Snippets = ReadSnippets();
            }
            else if (message.IsUpdated(nameof(MwAppSettings.EnablePSES)) &&
                     _editSnippetDialogViewModel is not null)
            {
                _editSnippetDialogViewModel.UsePSES = message.Settings.EnablePSES;
            }
        }
    }
}

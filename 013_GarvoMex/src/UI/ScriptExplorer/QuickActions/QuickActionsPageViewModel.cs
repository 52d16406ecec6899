/*
 * Holds the quick actions shown on the page and filters them by header text. It keeps each
 * action's UsePSES flag in step with the EnablePSES setting and navigates into a chosen action or
 * back to this list. Both actions are built with the same dialog manager, the same workspace
 * folder and the EnablePSES value current at construction. Later changes to that setting arrive
 * through the messenger registration made in the constructor and are handled by Receive.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.Extensions.DependencyInjection;
using GarvoMex.UI.Navigation;
using GarvoMex.UI.Settings;


namespace GarvoMex.UI.ScriptExplorer.QuickActions;


[SuppressMessage("ReSharper", "MemberCanBeMadeStatic.Local")]
internal partial class QuickActionsPageViewModel : ObservableRecipient, ISearchableScriptExplorerViewModel
{
    private readonly INavigationService _quickActionsNavigationService;

    [ObservableProperty] private ObservableCollection<IQuickActionViewModel> _quickActions;

    /// <summary>
    /// Resolves to Toolkit/v4 under the application's base directory and is computed once per
    /// process, then shared by every action.
    /// </summary>
    private static readonly string DefaultWorkspace = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Toolkit", "v4");


    public QuickActionsPageViewModel(MwAppSettings mwAppSettings,
        [FromKeyedServices("QuickActionsNavigationService")]
        INavigationService quickActionsNavigationService,
        [FromKeyedServices("ScriptExplorerDialogManager")]
        IDialogManager dialogManager)
    {
         _quickActionsNavigationService = quickActionsNavigationService;
        _quickActions = new ObservableCollection<IQuickActionViewModel>
        {
            new SetADTRegistryKeyQuickActionViewModel(dialogManager, DefaultWorkspace, mwAppSettings.EnablePSES),
            new FirewallRuleQuickActionViewModel(dialogManager, DefaultWorkspace, mwAppSettings.EnablePSES),
        };
        // The static lambda captures nothing and receives this instance as r, so the handler can
        // call the private Receive.
        Messenger.Register<QuickActionsPageViewModel, SettingsUpdatedMessage>(this, static (r, m) => r.Receive(m));
    }


    public void Search(string text)
    {
        foreach (IQuickActionViewModel viewModel in QuickActions)
        {
            // An empty query makes every action visible again instead of matching each header
            // against it.
            if (text.IsEmpty())
            {
                viewModel.IsVisible = true;
            }
            else
            {
                viewModel.IsVisible = Search(text, viewModel.Header);
            }
        }
    }


    /// <summary>
    /// This is a case-insensitive substring match, so "fire" matches a header such as "Firewall
    /// Rule"; a null header never matches.
    /// </summary>
    private static bool Search(string searchableText, string? value) => value?.Contains(searchableText, StringComparison.OrdinalIgnoreCase) == true;


    private void Receive(SettingsUpdatedMessage message)
    {
        // Only a change to EnablePSES is acted on, and all other settings updates are ignored.
        if (message.IsUpdated(nameof(MwAppSettings.EnablePSES)))
        {
            foreach (IQuickActionViewModel viewModel in QuickActions)
            {
                // UsePSES is set on each concrete type separately; any other action type in the
                // list is left unchanged.
                if (viewModel is SetADTRegistryKeyQuickActionViewModel setADTRegistryKeyQuickAction)
                {
                    setADTRegistryKeyQuickAction.UsePSES = message.Settings.EnablePSES;
                }

                if (viewModel is FirewallRuleQuickActionViewModel firewallRuleQuickAction)
                {
                    firewallRuleQuickAction.UsePSES = message.Settings.EnablePSES;
                }
            }
        }
    }


    [RelayCommand]
    private void Open(IQuickActionViewModel quickAction)
    {
        // Cleanup runs before navigation, so the action is handed to its page only after that
        // call.
        quickAction.Cleanup();
        // The action view model itself is the navigation target, and its page receives it as the
        // parameter.
        _quickActionsNavigationService.Navigate(quickAction);
    }


    [RelayCommand]
    private void Back() => _quickActionsNavigationService.Navigate(this);
}

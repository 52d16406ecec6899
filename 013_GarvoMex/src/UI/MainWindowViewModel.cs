/*
 * Turns command-line arguments into startup actions (clearing the script editor cache, starting a
 * new package from an installer, or opening a project), mirrors progress requests into
 * ShowProgress, and answers window-close requests through the project manager's save check. Both
 * kinds of message arrive through the messenger registrations made in the constructor. Startup
 * work runs through the generated OpenProjectFromArgs command, which can only execute when
 * arguments exist. Cache clearing runs before the wrap or open handling, so one invocation can do
 * both.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.WinUI.Commons.Automation;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Messages;
using GarvoMex.UI.General;
using GarvoMex.UI.Messages;
using GarvoMex.UI.Startup;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
namespace GarvoMex.UI;


internal partial class MainWindowViewModel : ObservableRecipient
{
    public const string ClearCacheCommand = "clearcache";
    public const string OpenCommand = "open";
    private const string WrapCommand = "wrap";
    private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;
    private readonly StartupPageViewModel _startupPageViewModel;
    private readonly GeneralPageViewModel _generalPageViewModel;
    private readonly MwAppSettings _mwAppSettings;
    private readonly IDialogManager _dialogManager;

    /// <summary>
    /// The generated ShowProgress property raises change notifications and is set here only from
    /// progress messages.
    /// </summary>
    [ObservableProperty] private bool _showProgress;

    public MainWindowViewModel(IAppDeployToolkitProjectManager appDeployToolkitProjectManager,
        StartupPageViewModel startupPageViewModel,
        GeneralPageViewModel generalPageViewModel, MwAppSettings mwAppSettings, IDialogManager dialogManager)
    {
        _mwAppSettings = mwAppSettings;
        _dialogManager = dialogManager;
        _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
        _startupPageViewModel = startupPageViewModel;
        _generalPageViewModel = generalPageViewModel;
        // Registration happens in the constructor, so both handlers are live as soon as the
        // instance exists.
        Messenger.Register<MainWindowViewModel, RequestWindowClosingMessage>(this, (r, m) => r.Receive(m));
        Messenger.Register<MainWindowViewModel, RequestWindowProgressMessage>(this, (r, m) => r.Receive(m));
    }


    private void Receive(RequestWindowProgressMessage message)
    {
        ShowProgress = message.Show;
    }


    private void Receive(RequestWindowClosingMessage message)
    {
        // The reply is the pending task itself, so the requester awaits the save check instead of
        // getting an immediate answer.
        message.Reply(ValidateIfWindowCanBeClosed());
    }

    private async Task<bool> ValidateIfWindowCanBeClosed()
    {
        // The result stays true unless CheckIfSaveNeeded invokes the callback, which turns it to
        // false.
        var cancel = true;
        await _appDeployToolkitProjectManager.CheckIfSaveNeeded(() => { cancel = false; });
        return cancel;
    }


    [RelayCommand(CanExecute = nameof(CanOpenProjectFromArgs))]
    private async Task OpenProjectFromArgs()
    {
        // Keywords are matched as whole tokens, case-sensitively, anywhere in the list; for
        // example ["wrap", "C:\a\setup.msi"] takes the wrap branch with the token after the
        // keyword as its path.
        var argsList = CommandLineArgHolder.Args.ToList();

        if (argsList.Contains(ClearCacheCommand))
        {
            try
            {
                var appData = MwAppSettings.UserDataDirectory;
                // When the directory value is empty, deletion is skipped but the success dialog
                // still shows.
                if (appData.IsNotEmpty())
                {
                    var webviewData = Path.Combine(appData, "EBWebView");
                    if (Directory.Exists(webviewData)) Directory.Delete(webviewData, true);
                }

                await _dialogManager.ShowDialogAsync("Cache cleared", "Script Editor cache cleared successfully!", "Ok");
            }
            catch (Exception e)
            {
                // Any failure, including one from the dialog, is rethrown as AppRuntimeException
                // and skips the remaining argument handling.
                throw new AppRuntimeException("Unable to delete script editor cache.", e);
            }
        }

        // When both wrap and open are present, wrap wins.
        if (argsList.Contains(WrapCommand))
        {
            var index = argsList.IndexOf(WrapCommand);
            // ElementAtOrDefault yields null when the keyword is the last token, which leads to
            // the invalid-arguments log.
            var filePath = argsList.ElementAtOrDefault(index + 1);
            if (filePath != null)
            {
                if (!File.Exists(filePath))
                {
                    Logger.Error($"File \"{filePath}\" does not exist.");
                    return;
                }

                // Lowercasing lets "Setup.MSI" match the supported list.
                var extension = Path.GetExtension(filePath)?.ToLower();
                if (extension is ".exe" or ".msi" or ".mst" or ".msp")
                {
                    // A new project is created first so the general page has a project to prefill
                    // from the installer.
                    await _startupPageViewModel.CreateNew();
                    await _generalPageViewModel.PrefillGeneralInfo(filePath);
                }
                else
                {
                    Logger.Error($"""
                                          Unable to load "{filePath}". 
                                          "{extension}" extension is not supported.
                                          """);
                }
            }
            else
            {
                Logger.Error("Invalid command line arguments.");
            }
        }
        else if (argsList.Contains(OpenCommand))
        {
            var index = argsList.IndexOf(OpenCommand);
            var filePath = argsList.ElementAtOrDefault(index + 1);
            if (filePath != null)
            {
                if (!File.Exists(filePath))
                {
                    Logger.Error($"File \"{filePath}\" does not exist.");
                    return;
                }

                // The project is opened by the file's containing directory, not by the file path
                // itself.
                await _startupPageViewModel.OpenExisting(Path.GetDirectoryName(filePath));
            }
        }
        else if (argsList.Count > 0 && !argsList.Contains(ClearCacheCommand))
        {
            Logger.Error("Invalid command line arguments.");
        }
    }


    /// <summary>
    /// Acts as the generated command's CanExecute; with no arguments the command cannot run.
    /// </summary>
    private bool CanOpenProjectFromArgs()
    {
        return CommandLineArgHolder.Args.Any();
    }
}

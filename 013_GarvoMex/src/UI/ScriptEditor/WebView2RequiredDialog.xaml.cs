/*
 * Shows a page telling the user that the WebView2 runtime is missing. Its view model offers two
 * commands: one opens the runtime's download page in the default browser and then quits the app,
 * and the other just quits.
 */
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.ScriptEditor;

public sealed partial class WebView2RequiredDialog : Page
{
    public WebView2RequiredDialog()
    {
        this.InitializeComponent();
    }
}

internal partial class WebView2RequiredDialogViewModel : ObservableObject
{
    [RelayCommand]
    private static void OpenInstallUrl()
    {
        // Open the download page in the default browser
        string url = "https://developer.microsoft.com/en-us/microsoft-edge/webview2/?form=MA13LH#download";
        ProcessStartInfo startInfo = new ProcessStartInfo
        {
            FileName = url,
            UseShellExecute = true // Required to open URL in default browser
        };
        // The returned process handle is disposed at once; the browser keeps running on its own.
        using var process = Process.Start(startInfo);
        // Exiting right after the browser launch means the app never continues without the
        // runtime.
        App.Current.Exit();
    }

    [RelayCommand]
    private static void Close()
    {
        App.Current.Exit();
    }
}

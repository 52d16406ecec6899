using System.Diagnostics;
using CommunityToolkit.Mvvm.Input;

namespace SelraTix.WinUI.Commons.Commands;

/// <summary>
/// Opens web addresses in the user's browser.
/// </summary>
public partial class HyperlinkCommands
{
    [RelayCommand]
    private static void OpenWeb(string url)
    {
        using var process = Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }
}

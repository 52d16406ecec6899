/*
 * A bindable command that copies text to the clipboard.
 */
using CommunityToolkit.Mvvm.Input;
using Windows.ApplicationModel.DataTransfer;

namespace SelraTix.WinUI.Commons.Commands;

/// <summary>
/// Copies text to the clipboard.
/// </summary>
public partial class ClipboardCommands
{
    [RelayCommand]
    private static void Copy(string text)
    {
        var package = new DataPackage();
        package.SetText(text ?? string.Empty);
        // Replaces the clipboard content; null text is copied as empty.
        Clipboard.SetContent(package);
    }
}

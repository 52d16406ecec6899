using Microsoft.UI.Xaml.Controls;

namespace SelraTix.WinUI.Commons.Controls;

/// <summary>
/// A button with the copy glyph; its Command (ClipboardCommands.CopyCommand) copies the CommandParameter.
/// </summary>
public partial class CopyButton : Button
{
    public CopyButton()
    {
        Content = new FontIcon { Glyph = "\uE8C8", FontSize = 14 };
        ToolTipService.SetToolTip(this, "Copy");
    }
}

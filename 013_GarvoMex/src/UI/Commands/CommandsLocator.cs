/*
 * Exposes the hyperlink and clipboard command objects, fetched from the default IoC container on
 * every access.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.WinUI.Commons.Commands;

namespace GarvoMex.UI.Commands;

static class CommandsLocator
{
    public static HyperlinkCommands HyperlinkCommands => Ioc.Default.GetService<HyperlinkCommands>();
    public static ClipboardCommands ClipboardCommands => Ioc.Default.GetService<ClipboardCommands>();
}

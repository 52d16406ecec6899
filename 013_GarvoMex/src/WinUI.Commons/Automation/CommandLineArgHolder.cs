namespace SelraTix.WinUI.Commons.Automation;

/// <summary>
/// The command line the app was started with (set by Main), for the start-up actions.
/// </summary>
public static class CommandLineArgHolder
{
    public static string[] Args { get; set; } = [];
}

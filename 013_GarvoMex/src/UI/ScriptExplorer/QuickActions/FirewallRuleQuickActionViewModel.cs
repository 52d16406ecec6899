/*
 * Quick action "Firewall rule": from a rule name, a program, the direction, the action, the
 * protocol and the ports it writes the lines that add the rule at install (New-NetFirewallRule)
 * and remove it at uninstall (Remove-NetFirewallRule), ready to copy into a script.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GarvoMex.AppDeployToolkit;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI.ScriptExplorer.QuickActions;

internal partial class FirewallRuleQuickActionViewModel(IDialogManager dialogManager, string workspace, bool usePSES)
    : QuickActionViewModel(dialogManager, workspace, usePSES, "firewall-rule")
{
    /// <summary>
    /// The chosen string is written into the command as it stands.
    /// </summary>
    public static IReadOnlyList<string> Directions { get; } = ["Inbound", "Outbound"];

    public static IReadOnlyList<string> Actions { get; } = ["Allow", "Block"];

    public static IReadOnlyList<string> Protocols { get; } = ["Any", "TCP", "UDP"];

    public override string Header => "Firewall rule";

    public string Description => "Adds a Windows firewall rule at install and removes it at uninstall.";

    /// <summary>
    /// The rule name feeds both scripts, so it notifies both; the other fields change only
    /// InstallScript.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallScript), nameof(UninstallScript))]
    private string? _ruleName;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallScript))]
    private string? _program;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallScript))]
    private string _direction = "Inbound";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallScript))]
    private string _action = "Allow";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallScript))]
    private string _protocol = "Any";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallScript))]
    private string? _localPort;

    public string InstallScript
    {
        get
        {
            // Without a rule name there is no rule to add, so the install box stays empty.
            if (RuleName.IsEmpty())
            {
                return string.Empty;
            }

            // With the name App and the defaults, this gives New-NetFirewallRule -DisplayName, the
            // quoted name, then -Direction Inbound -Action Allow -Protocol Any.
            string script = $"New-NetFirewallRule -DisplayName {ScriptUtils.Quote(RuleName)} -Direction {Direction} -Action {Action} -Protocol {Protocol}";
            if (Program.IsNotEmpty())
            {
                script += $" -Program {ScriptUtils.Quote(Program)}";
            }
            // Ports need a protocol that has them.
            if (LocalPort.IsNotEmpty() && Protocol != "Any")
            {
                // The port text goes in unquoted, so TCP with 443 adds -LocalPort 443; with Any, a
                // filled-in port is dropped.
                script += $" -LocalPort {LocalPort}";
            }
            return script;
        }
    }

    /// <summary>
    /// Removes the rule by display name alone; -ErrorAction SilentlyContinue lets the uninstall go
    /// on when the rule is already gone.
    /// </summary>
    public string UninstallScript => RuleName.IsEmpty()
        ? string.Empty
        : $"Remove-NetFirewallRule -DisplayName {ScriptUtils.Quote(RuleName)} -ErrorAction SilentlyContinue";

    /// <summary>
    /// Restores the same defaults the fields start with, so a reopened action shows an empty form.
    /// </summary>
    public override void Cleanup()
    {
        RuleName = null;
        Program = null;
        Direction = "Inbound";
        Action = "Allow";
        Protocol = "Any";
        LocalPort = null;
    }
}

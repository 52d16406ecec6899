/*
 * Quick action "Set registry key": from a key, a value name, its data and its type it writes the
 * PSADT v4 lines that set the value at install (Set-ADTRegistryKey) and remove it at uninstall
 * (Remove-ADTRegistryKey), ready to copy into a script.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GarvoMex.AppDeployToolkit;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;

namespace GarvoMex.UI.ScriptExplorer.QuickActions;

internal partial class SetADTRegistryKeyQuickActionViewModel(IDialogManager dialogManager, string workspace, bool usePSES)
    : QuickActionViewModel(dialogManager, workspace, usePSES, "registry-key")
{
    public static IReadOnlyList<string> ValueTypes { get; } = ["String", "ExpandString", "MultiString", "DWord", "QWord", "Binary"];

    public override string Header => "Set registry key";

    public string Description => "Sets a registry value at install and removes it at uninstall.";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallScript), nameof(UninstallScript))]
    private string? _key;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallScript), nameof(UninstallScript))]
    private string? _name;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallScript))]
    private string? _value;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallScript))]
    private string _type = "String";

    public string InstallScript => Key.IsEmpty()
        ? string.Empty
        : $"Set-ADTRegistryKey -Key {ScriptUtils.Quote(Key)}" +
          (Name.IsEmpty() ? string.Empty : $" -Name {ScriptUtils.Quote(Name)} -Value {ScriptUtils.Quote(Value ?? string.Empty)} -Type {Type}");

    public string UninstallScript => Key.IsEmpty()
        ? string.Empty
        : $"Remove-ADTRegistryKey -Key {ScriptUtils.Quote(Key)}" + (Name.IsEmpty() ? string.Empty : $" -Name {ScriptUtils.Quote(Name)}");

    public override void Cleanup()
    {
        Key = null;
        Name = null;
        Value = null;
        Type = "String";
    }
}

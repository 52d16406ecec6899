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
    : ObservableObject, IQuickActionViewModel
{
    public static IReadOnlyList<string> ValueTypes { get; } = ["String", "ExpandString", "MultiString", "DWord", "QWord", "Binary"];

    public string Header => "Set registry key";

    public string Description => "Sets a registry value at install and removes it at uninstall.";

    public string Workspace { get; } = workspace;

    // The install and uninstall editors' files (PowerShellEditor creates its editor only for a file).
    public string InstallEditedFile => Path.Combine(Workspace, "__mw", "registry-key-install.ps1");

    public string UninstallEditedFile => Path.Combine(Workspace, "__mw", "registry-key-uninstall.ps1");

    public IDialogManager DialogManager { get; } = dialogManager;

    [ObservableProperty]
    private bool _isVisible = true;

    [ObservableProperty]
    private bool _usePSES = usePSES;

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

    public void Cleanup()
    {
        Key = null;
        Name = null;
        Value = null;
        Type = "String";
    }

}

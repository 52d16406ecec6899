namespace GarvoMex.UI.MainMenu;

/// <summary>
/// The entries of the main menu and their sub-pages.
/// </summary>
public enum MainMenuPageItemId
{
    General,
    MainActions,
    PreActions,
    PostActions,
    Upgrade,
    Upgrade_Action,
    Editor,
    Separator,
    Configuration,
    GetPro,
    DigitalSignature,
    Templates,
    Template,
    Settings,
}

namespace GarvoMex.UI;

/// <summary>
/// Where and how the main window was last shown; WindowStartupPositionManager restores it at start
/// and saves it on close. Built with GarvoMex.Core (MwAppSettings implements it).
/// </summary>
public interface IWindowStartupPositionSettings
{
    int? WindowHeight { get; set; }

    int? WindowWidth { get; set; }

    int? WindowTop { get; set; }

    int? WindowLeft { get; set; }

    WindowState WindowState { get; set; }

    ulong? DisplayId { get; set; }

    void Save();
}

public enum WindowState
{
    Restored,
    Minimized,
    Maximized
}

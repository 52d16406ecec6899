namespace GarvoMex.UI;

/// <summary>
/// Shows a window of the app (see WindowManager).
/// </summary>
internal interface IWindowManager
{
    void Show();
}

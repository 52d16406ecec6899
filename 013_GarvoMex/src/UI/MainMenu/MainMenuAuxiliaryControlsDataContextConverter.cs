using Microsoft.UI.Xaml.Data;

namespace GarvoMex.UI.MainMenu;

/// <summary>
/// The data context of the main menu's auxiliary controls: the one the shown page gives, else
/// DefaultDataContext (the main menu's own).
/// </summary>
internal class MainMenuAuxiliaryControlsDataContextConverter : IValueConverter
{
    public object? DefaultDataContext { get; set; }

    public object? Convert(object? value, Type targetType, object parameter, string language) => value ?? DefaultDataContext;

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

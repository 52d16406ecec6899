using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Navigation;

/// <summary>
/// Shows a view model's page (the start page, the main menu) in the main window's frame. MainWindow
/// hands over its frame and which page shows which view model.
/// </summary>
internal class MainWindowNavigationService : INavigationService
{
    public Frame? Frame { get; set; }

    public Dictionary<Type, Type> Pages { get; } = new();

    public void Navigate(object viewModel)
    {
        var page = Pages[viewModel.GetType()];
        if (Frame != null && Frame.CurrentSourcePageType != page)
        {
            Frame.Navigate(page);
        }
    }
}

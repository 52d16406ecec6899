namespace GarvoMex.UI.Navigation;

/// <summary>
/// Shows the page of a view model in a frame.
/// </summary>
internal interface INavigationService
{
    void Navigate(object viewModel);
}

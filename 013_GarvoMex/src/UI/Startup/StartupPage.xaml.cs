using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Startup;

/// <summary>
/// The start page: a new project from a template, or an opened one (picked or recent).
/// </summary>
public sealed partial class StartupPage : Page
{
    public StartupPage()
    {
        InitializeComponent();
    }

    internal StartupPageViewModel ViewModel => ViewModelLocator.StartupPage;

    private void RecentList_ItemClick(object sender, ItemClickEventArgs e)
    {
        ViewModel.OpenExistingCommand.Execute(((RecentlyOpenedProjectViewModel)e.ClickedItem).FullPath);
    }
}

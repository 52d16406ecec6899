using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using GarvoMex.UI.Helpers;
using GarvoMex.UI.MainMenu;
using GarvoMex.UI.Navigation;
using GarvoMex.UI.Startup;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using SelraTix.WinUI.Commons.Messages;

namespace GarvoMex.UI;

/// <summary>
/// The main window: the title bar (drawn in the window's own title bar area), a progress bar and
/// the frame that shows the start page or the main menu. Closing asks the project manager's save
/// check first (RequestWindowClosingMessage); the first activation runs the command line's actions.
/// </summary>
public sealed partial class MainWindow : Window
{
    private bool _closingChecked;
    private bool _started;

    public MainWindow()
    {
        InitializeComponent();

        ExtendsContentIntoTitleBar = true;
        SetTitleBar(TitleBar);
        WindowHelpers.SetWindowTitleAndIcon(AppWindow, TitleBar.WindowTitle, TitleBar.WindowIcon);
        WindowHelpers.ApplyTitleBarActionButtonBackgroundCorrection(AppWindow);
        WindowHelpers.ConfigureClickableTitleBarElements(AppWindow.Id, TitleBar,
            TitleBar.ClickableSnippets, TitleBar.ClickableTemplate, TitleBar.ClickableTitleBarButtons);

        var navigationService = Ioc.Default.GetRequiredService<MainWindowNavigationService>();
        navigationService.Frame = RootFrame;
        navigationService.Pages[typeof(StartupPageViewModel)] = typeof(StartupPage);
        navigationService.Pages[typeof(MainMenuPageViewModel)] = typeof(MainMenuPage);
        navigationService.Navigate(ViewModelLocator.StartupPage);

        AppWindow.Closing += AppWindow_Closing;
        Activated += MainWindow_Activated;
    }

    internal MainWindowViewModel ViewModel => Ioc.Default.GetRequiredService<MainWindowViewModel>();

    private async void AppWindow_Closing(AppWindow sender, AppWindowClosingEventArgs args)
    {
        if (_closingChecked)
        {
            return;
        }

        args.Cancel = true;
        var cancel = await WeakReferenceMessenger.Default.Send(new RequestWindowClosingMessage());
        if (!cancel)
        {
            _closingChecked = true;
            Close();
        }
    }

    private void MainWindow_Activated(object sender, WindowActivatedEventArgs args)
    {
        if (_started)
        {
            return;
        }

        _started = true;
        if (ViewModel.OpenProjectFromArgsCommand.CanExecute(null))
        {
            ViewModel.OpenProjectFromArgsCommand.Execute(null);
        }
    }
}

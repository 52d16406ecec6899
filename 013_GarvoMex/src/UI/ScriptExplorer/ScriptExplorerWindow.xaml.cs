/*
 * Hosts the script explorer window and drives navigation between its three pages. The constructor
 * binds the view model, sizes and centers the window over the main window, wires the title bar and
 * events, and reveals the main grid once the content has loaded. Selecting or tapping the selector
 * bar navigates the frame, with a slide direction derived from the previous index. Typing in the
 * search box is debounced before the text is pushed to its binding source, and the box is enabled
 * only while the shown page's data context is searchable.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.WinUI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using System;
using System.Threading.Tasks;

namespace GarvoMex.UI.ScriptExplorer;

public sealed partial class ScriptExplorerWindow : Window
{
    /// <summary>
    /// Minimum size: the computed width and height are never allowed below 1000x620.
    /// </summary>
    private static readonly Windows.Graphics.SizeInt32 DefaultWindowSize = new(1000, 620);
    /// <summary>
    /// One timer is shared by every TextChanged event, so only the last keystroke within 0.3 s
    /// triggers UpdateSource.
    /// </summary>
    private readonly Microsoft.UI.Dispatching.DispatcherQueueTimer _searchTextBoxTimer;
    /// <summary>
    /// Index of the last page navigated to; it starts at 0 and is compared with the new index to
    /// choose the slide direction.
    /// </summary>
    private int _previousSelectedIndex;

    public ScriptExplorerWindow()
    {
        InitializeComponent();
        // The search box binds its SearchText.
        ((FrameworkElement)Content).DataContext = Ioc.Default.GetRequiredService<ScriptExplorerWindowViewModel>();

        _searchTextBoxTimer = Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread().CreateTimer();
        _previousSelectedIndex = 0;

        ExtendsContentIntoTitleBar = true;
        SetTitleBar(TitleBar);

        var appWindow = AppWindow;
        var mainWindow = Ioc.Default.GetService<WindowProvider<MainWindow>>().Provide().AppWindow;
        // Example: a 1600x900 main window gives 1120x720, while a 1200x700 main window gives 840
        // and 560, which are raised to 1000 and 620.
        var widthPercentage = (int)(mainWindow.Size.Width * 0.7);
        var heightPercentage = (int)(mainWindow.Size.Height * 0.8);
        var newWidth = widthPercentage < DefaultWindowSize.Width ? DefaultWindowSize.Width : widthPercentage;
        var newHeight = heightPercentage < DefaultWindowSize.Height ? DefaultWindowSize.Height : heightPercentage;
        // Math.Abs keeps the offset positive, so a new window larger than the main window is
        // shifted right and down rather than left and up. For example, with a 1200-wide main
        // window and a 1000-wide new window, the offset is X+100; with an 800-wide main window it
        // is also X+100.
        var xOffset = mainWindow.Position.X + (Math.Abs(mainWindow.Size.Width - newWidth) / 2);
        var yOffset = mainWindow.Position.Y + (Math.Abs(mainWindow.Size.Height - newHeight) / 2);
        appWindow.MoveAndResize(new Windows.Graphics.RectInt32(xOffset, yOffset, newWidth, newHeight));
        Helpers.WindowHelpers.SetWindowTitleAndIcon(appWindow, WindowTitle, WindowIcon);
        Helpers.WindowHelpers.ConfigureClickableTitleBarElements(
            AppWindow.Id,
            TitleBar,
            SearchTextBox);

        Helpers.WindowHelpers.ApplyTitleBarActionButtonBackgroundCorrection(appWindow);

        ContentFrame.Navigated += ContentFrame_Navigated;
        SearchTextBox.TextChanged += SearchTextBox_TextChanged;

        ((Content as FrameworkElement)!).Loaded += async (_, _) =>
        {
            // Queuing at low priority lets higher-priority queued work run before MainGrid is
            // shown and the progress indicator is hidden; Task.Run only posts the enqueue from a
            // pool thread.
            await Task.Run(() => this.DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, () =>
            {
                MainGrid.Visibility = Visibility.Visible;
                UIProgress.Visibility = Visibility.Collapsed;
            }));
        };
    }

    private void ContentFrame_Navigated(object sender, Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
    {
        // Any other page, or content that is not a Page, disables search.
        if (ContentFrame.Content is Page page && page.DataContext is ISearchableScriptExplorerViewModel)
        {
            SearchTextBox.IsEnabled = true;
        }
        else
        {
            SearchTextBox.IsEnabled = false;
        }
    }

    private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        _searchTextBoxTimer.Debounce(() =>
        {
            SearchTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }, TimeSpan.FromSeconds(0.3));
    }

    private void SelectorBar_SelectionChanged(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
    {
        NavigateToPage(sender);
    }

    /// <summary>
    /// Tapping re-runs navigation for the already-selected item, which SelectionChanged does not
    /// report.
    /// </summary>
    private void SelectorBar_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        if (sender is SelectorBar selectorBar)
        {
            NavigateToPage(selectorBar);
        }
    }

    private void NavigateToPage(SelectorBar selectorBar)
    {
        var selectedItem = selectorBar.SelectedItem;
        var selectedIndex = selectorBar.Items.IndexOf(selectedItem);

        // Any index other than 0 or 1, including -1 when nothing is selected, goes to
        // BuiltInSnippetsPage.
        var pageType = selectedIndex switch
        {
            0 => typeof(QuickActions.QuickActionsPage),
            1 => typeof(UserSnippetsPage),
            _ => typeof(BuiltInSnippetsPage),
        };

        // Example: moving to 2 from 0 slides from the right, while re-tapping the current item
        // slides from the left.
        var slideDirection = selectedIndex - _previousSelectedIndex > 0
                            ? SlideNavigationTransitionEffect.FromRight
                            : SlideNavigationTransitionEffect.FromLeft;

        // Navigate to the selected page
        _ = ContentFrame.Navigate(pageType, null, new SlideNavigationTransitionInfo
        {
            Effect = slideDirection,
        });

        // Recorded after navigating, so the next call compares against this page.
        _previousSelectedIndex = selectedIndex;
    }
}

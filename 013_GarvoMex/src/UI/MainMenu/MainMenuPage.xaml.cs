using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Config;
using GarvoMex.UI.DigitalSignature;
using GarvoMex.UI.General;
using GarvoMex.UI.Help;
using GarvoMex.UI.Helpers;
using GarvoMex.UI.MainActions;
using GarvoMex.UI.PostActions;
using GarvoMex.UI.PreActions;
using GarvoMex.UI.ScriptEditor;
using GarvoMex.UI.Settings;
using GarvoMex.UI.Templates;
using GarvoMex.UI.Upgrade;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GarvoMex.UI.MainMenu;

/// <summary>
/// MainMenuPage represents the main menu page for GarvoMex
/// </summary>
public sealed partial class MainMenuPage : Page
{
    private MainMenuPageItem? _previousNavViewSelectedItem;
    private MainMenuPageItem? _previousSelectedPage;
    private bool _navigating = false;
    private bool _navigationStopped = false;

    /// <summary>
    /// Instantiates a new MainMenuPage object.
    /// </summary>
    public MainMenuPage()
    {
        InitializeComponent();

        BreadcrumbBar.ItemClicked += BreadcrumbBar_ItemClicked;
        NavView.ItemInvoked       += NavView_ItemInvoked;
        NavView.SelectionChanged  += NavView_SelectionChanged;
        NavView.Loaded            += (_,_) => Navigate(MainMenuPageHelpers.GetSelectedPage(this));

        RegisterPropertyChangedCallback(MainMenuPageHelpers.SelectedPageProperty, OnSelectedPageChangedHandler);

        NavViewFrame.NavigationStopped += NavViewFrame_NavigationStopped;
    }

    /// <summary>
    /// Gets the PageId associated with the specified Page Type.
    /// </summary>
    /// <param name="pageType">The Type of the Page class to get the PageId for.</param>
    /// <returns>The PageId associated with the Page Type.</returns>
    public static MainMenuPageItemId PageTypeToPageId(Type pageType)
    {
        return PageRegistry
               .Where(entry => entry.Value == pageType)
               .Select(entry => entry.Key)
               .FirstOrDefault();
    }

    /// <inheritdoc/>
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (_previousSelectedPage is null)
        {
            OnSelectedPageChangedHandler(this, MainMenuPageHelpers.SelectedPageProperty);
        }
    }

    /// <inheritdoc/>
    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        _previousSelectedPage = null;
        _previousNavViewSelectedItem = null;
    }

    /// <summary>
    /// SelectedPageProperty PropertyChanged Callback
    /// </summary>
    private static void OnSelectedPageChangedHandler(DependencyObject d, DependencyProperty dp)
    {
        MainMenuPage page = (MainMenuPage)d;

        if (page.NavView.IsLoaded && MainMenuPageHelpers.GetSelectedPage(d) is MainMenuPageItem selectedPage)
        {
            page.Navigate(selectedPage);
        }
    }

    /// <summary>
    /// Handles BreadcrumbNav Item Clicks
    /// </summary>
    private void BreadcrumbBar_ItemClicked(BreadcrumbBar sender, BreadcrumbBarItemClickedEventArgs args)
    {
        Navigate(args.Item as MainMenuPageItem);
    }

    /// <summary>
    /// Handles NavigationView Selection Changed Event
    /// </summary>
    private void NavView_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
    {
        Navigate(args.SelectedItem as MainMenuPageItem);
    }

    /// <summary>
    /// Handles NavigationView Item Clicked Event
    /// </summary>
    private void NavView_ItemInvoked(NavigationView sender, NavigationViewItemInvokedEventArgs args)
    {
        if (args.InvokedItemContainer.DataContext is MainMenuPageItem menuItem)
        {
            if (menuItem.Id == MainMenuPageItemId.GetPro)
            {
                Ioc.Default.GetService<IDialogManager>().ShowDialogAsync(new ProFeatureDialogViewModel(null));
            }
        }
    }

    /// <summary>
    /// Handles NavigationStopped event to stop back navigation
    /// </summary>
    private void NavViewFrame_NavigationStopped(object sender, NavigationEventArgs e)
    {
        _navigationStopped = true;
    }

    /// <summary>
    /// Navigates to the Page of the specified MainMenuPageItemId.
    /// </summary>
    private void Navigate(MainMenuPageItem? item)
    {
        if (_navigating || item is null)
        {
            return;
        }

        try
        {
            // NavigateWindow can interrupt current navigation.
            _navigating = true;

            // Navigation

            bool isMainPage = PageRegistry.TryGetValue(item.Id, out Type? pageType);
            if (isMainPage)
            {
                int newSelectedItemIndex = GetIndexOfSelectedItem(item);
                int previousSelectedItemIndex = GetIndexOfSelectedItem(_previousNavViewSelectedItem);

                if (_previousNavViewSelectedItem is null)
                {
                    NavViewFrame.Navigate(pageType);
                }
                else if (newSelectedItemIndex > previousSelectedItemIndex)
                {
                    NavViewFrame.Navigate(pageType, null, new SlideNavigationTransitionInfo { Effect = SlideNavigationTransitionEffect.FromRight });
                }
                else
                {
                    NavViewFrame.Navigate(pageType, null, new SlideNavigationTransitionInfo { Effect = SlideNavigationTransitionEffect.FromLeft });
                }
            }
            else if (SubPageRegistry.TryGetValue(item.Id, out Type? subPage))
            {
                NavViewFrame.Navigate(subPage, null, new SlideNavigationTransitionInfo { Effect = SlideNavigationTransitionEffect.FromRight });
            }


            // Post Navigation

            // If the NavView Back button was pressed, cancel the navigation. Navigation needs
            // to be handled in the NavView Back button invoked handler, if Invoked handler does
            // not stop the navigation from happening, there will be problems when the back button
            // is pressed multiple times
            // (About back navigation: https://learn.microsoft.com/en-us/uwp/api/windows.ui.xaml.navigation.frame.goback?view=winrt-26100)
            if (_navigationStopped)
            {
                _navigationStopped = false;
                NavView.SelectedItem = _previousNavViewSelectedItem;
                MainMenuPageHelpers.SetSelectedPage(this, _previousSelectedPage);
            }
            else
            {
                if (isMainPage)
                {
                    NavView.SelectedItem = item;
                    _previousNavViewSelectedItem = item;
                }
                MainMenuPageHelpers.SetSelectedPage(this, item);

                _previousSelectedPage = item;

                UpdateAuxControls();
            }
        }
        finally
        {
            _navigating = false;
        }
    }

    /// <summary>
    /// Binds the auxiliary controls to the data context provided by the current frame content.
    /// </summary>
    private void UpdateAuxControls()
    {
        if (NavViewFrame.Content is not DependencyObject frameContent)
        {
            return;
        }

        BindingProxy dataContextProxy = new()
        {
            Data = MainMenuPageHelpers.GetAuxControlsDataContext(frameContent),
        };

        Binding auxControlsContentBinding = new()
        {
            Source = dataContextProxy,
            Path = new PropertyPath(nameof(BindingProxy.Data)),
            Mode = BindingMode.OneWay,
            Converter = new MainMenuAuxiliaryControlsDataContextConverter
            {
                DefaultDataContext = MainMenuPageHelpers.GetAuxControlsDataContext(this)
            }
        };
        AuxControls.SetBinding(DataContextProperty, auxControlsContentBinding);
    }

    /// <summary>
    /// Gets the index of the specified item in the NavView menu and footer menu items.
    /// </summary>
    private int GetIndexOfSelectedItem(object? selectedItem)
    {
        IEnumerable<object> menuItems = (NavView.MenuItemsSource as IEnumerable).OfType<object>();
        IEnumerable<object> footerMenuItems = (NavView.FooterMenuItemsSource as IEnumerable).OfType<object>();

        return menuItems
               .Concat(footerMenuItems)
               .TakeWhile(item => item != selectedItem)
               .Count();
    }

    private static readonly Dictionary<MainMenuPageItemId, Type> PageRegistry = new()
    {
        [MainMenuPageItemId.General]         = typeof(GeneralPage),
        [MainMenuPageItemId.MainActions]     = typeof(MainActionsPage),
        [MainMenuPageItemId.PreActions]      = typeof(PreActionsPage),
        [MainMenuPageItemId.PostActions]     = typeof(PostActionsPage),
        [MainMenuPageItemId.Upgrade]         = typeof(UpgradePage),
        [MainMenuPageItemId.Editor]          = typeof(ScriptEditorPage),
        [MainMenuPageItemId.Configuration]   = typeof(ConfigPage),
        [MainMenuPageItemId.DigitalSignature]= typeof(DigitalSignaturePage),
        [MainMenuPageItemId.Templates]       = typeof(TemplatesPage),
        [MainMenuPageItemId.Settings]        = typeof(SettingsPage)
    };

    private static readonly Dictionary<MainMenuPageItemId, Type> SubPageRegistry = new()
    {
        [MainMenuPageItemId.Template]        = typeof(TemplatePage),
        [MainMenuPageItemId.Upgrade_Action]  = typeof(UpgradeActionPage)
    };
}

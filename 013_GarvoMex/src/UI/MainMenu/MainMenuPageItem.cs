/*
 * Observable data for one main-menu entry: its id, display name, logo, visibility and child
 * entries. Change notifications are generated from the annotated fields, so bound menu controls
 * update when a property changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace GarvoMex.UI.MainMenu;

/// <summary>
/// MainMenuPageItem represents a page in the main menu
/// </summary>
public partial class MainMenuPageItem : ObservableObject
{
    [ObservableProperty] private MainMenuPageItemId             _id;
    [ObservableProperty] private string                         _name;
    [ObservableProperty] private string                         _logo;
    [ObservableProperty] private bool                           _selectsOnInvoked;
    /// <summary>
    /// The constructor does not assign this field, so it stays false until the generated IsSubPage
    /// property is set.
    /// </summary>
    [ObservableProperty] private bool                           _isSubPage;
    [ObservableProperty] private bool                           _isVisible;
    [ObservableProperty] private ObservableCollection<MainMenuPageItem> _subPages;

    public MainMenuPageItem
    (
        MainMenuPageItemId id,
        string name,
        string logo,
        bool selectsOnInvoked = true,
        bool isVisible = true,
        ObservableCollection<MainMenuPageItem>? subPages = null
    )
    {
        _id   = id;
        _name = name;
        _logo = logo;
        _selectsOnInvoked = selectsOnInvoked;
        _isVisible = isVisible;
        // A null subPages argument becomes an empty collection, so SubPages starts non-null.
        _subPages = subPages ?? [];
    }
}

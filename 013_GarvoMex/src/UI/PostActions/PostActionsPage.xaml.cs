/*
 * Code-behind of the post-actions page; it only loads its XAML content.
 */
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.PostActions;

public sealed partial class PostActionsPage : Page
{
    public PostActionsPage()
    {
        InitializeComponent();
    }
}

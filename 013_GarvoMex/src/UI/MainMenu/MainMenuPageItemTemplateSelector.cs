/*
 * Picks the menu item template by id: items whose id is Separator get SeparatorTemplate, and every
 * other item gets PageTemplate.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.MainMenu;

/// <summary>
/// MainMenuPageItemTemplateSelector is used to customize templating for NavigationViewItems
/// </summary>
class MainMenuPageItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate? PageTemplate { get; set; }
    public DataTemplate? SeparatorTemplate { get; set; }

    protected override DataTemplate? SelectTemplateCore(object item)
    {
        // The cast throws for any item that is not a MainMenuPageItem.
        if (((MainMenuPageItem)item).Id == MainMenuPageItemId.Separator)
        {
            return SeparatorTemplate;
        }

        return PageTemplate;
    }
}

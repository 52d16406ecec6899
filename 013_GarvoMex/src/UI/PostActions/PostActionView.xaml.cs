/*
 * Code-behind for a control that, once loaded, sets the custom-prompt card's description and syncs
 * a settings expander with the view model's editability. Both handlers read the view model through
 * DataContext, and ActionVerb is inserted into the description text.
 */
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Foundation.Collections;
namespace GarvoMex.UI.PostActions;

public sealed partial class PostActionView : UserControl
{
  public PostActionView()
  {
    InitializeComponent();
    Loaded += PostActionView_Loaded;
    PostActionViewExpander.Loaded += PostActionViewExpander_Loaded;
  }

  public string Header { get; set; }
  public string Description { get; set; }
  public IconElement HeaderIcon { get; set; }
  public string ActionVerb { get; set; }

  internal BasePostActionViewModel ViewModel => DataContext as BasePostActionViewModel;

  private void PostActionView_Loaded(object sender, RoutedEventArgs e)
  {
    // Without a BasePostActionViewModel as DataContext, the description is left unchanged.
    if (ViewModel == null)
      return;
    // V41 projects also get the supported formatting tags listed.
    if (ViewModel.IsV41Project)
      CustomPromptSettingsCard.Description = $"Displays a PSADT prompt with custom text after {ActionVerb}. You can use the following tags to format text: [url], [accent], [bold], and [italic]. For example: [bold]example[/bold]";
    else
      CustomPromptSettingsCard.Description = $"Displays a PSADT prompt with custom text after {ActionVerb}";
  }

  private void PostActionViewExpander_Loaded(object sender, RoutedEventArgs e)
  {
    var expander = (SettingsExpander)sender;
    if (ViewModel == null)
      return;
    // Losing editability collapses the expander and gaining it expands it; if the enabled state
    // already matches, IsExpanded stays as it was.
    if (expander.IsEnabled && !ViewModel.IsEditable)
    {
      expander.IsExpanded = false;
    }
    else if (!expander.IsEnabled && ViewModel.IsEditable)
    {
      expander.IsExpanded = true;
    }
    // Set last, because the checks above compare the old enabled state with the new editability.
    expander.IsEnabled = ViewModel.IsEditable;
  }
}

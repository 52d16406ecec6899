/*
 * Drives a settings expander for a pre-install or pre-removal step, with its countdown, custom
 * prompt and welcome options, and reads state from a BasePreActionViewModel taken from
 * DataContext. Once loaded, it sets the custom-prompt help text by script version and refreshes
 * the countdown help text. The force-countdown toggle also refreshes that text whenever it
 * changes. The expander's own load handler matches its enabled and expanded state to the view
 * model's editability.
 */
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace GarvoMex.UI.PreActions
{
    public sealed partial class PreActionView : UserControl
    {
        public PreActionView()
        {
            InitializeComponent();
            Loaded += PreActionView_Loaded;
            PreActionViewExpander.Loaded += PreActionViewExpander_Loaded;
            // The same handler is also called directly with null arguments, which it ignores.
            ForceCountdownTimeToggle.Toggled += UpdateCountDownDescription;
        }

        public string Header { get; set; }
        public string Description { get; set; }
        public IconElement HeaderIcon { get; set; }
        public string ActionVerb { get; set; }

        /// <summary>
        /// Null when DataContext is unset or of another type.
        /// </summary>
        internal BasePreActionViewModel ViewModel => DataContext as BasePreActionViewModel;

        void PreActionView_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null) return;

            if (ViewModel.IsV41Project)
            {
                CustomPromptSettingsCard.Description = $"Displays a PSADT prompt with custom text before {ActionVerb}. You can use the following tags to format text: [url], [accent], [bold], and [italic]. For example: [bold]example[/bold]";
            }
            else
            {
                CustomPromptSettingsCard.Description = $"Displays a PSADT prompt with custom text before {ActionVerb}";
            }
            // Toggled fires only on later changes, so the text is set here to match the toggle's
            // initial state.
            UpdateCountDownDescription(null, null);
        }

        void PreActionViewExpander_Loaded(object sender, RoutedEventArgs e)
        {
            var currentExpander = (SettingsExpander)sender;
            if (ViewModel == null) return;

            // Collapses an expander that is switching from enabled to read-only and expands one
            // switching from disabled to editable. Otherwise its expansion is left unchanged.
            if (currentExpander.IsEnabled == true && ViewModel.IsEditable == false)
            {
                currentExpander.IsExpanded = false;
            }
            else if (currentExpander.IsEnabled == false && ViewModel.IsEditable == true)
            {
                currentExpander.IsExpanded = true;
            }

            currentExpander.IsEnabled = ViewModel.IsEditable;
        }

        void UpdateCountDownDescription(object sender, RoutedEventArgs e)
        {
            // When on, the text leaves out the deferral condition that applies to an unforced
            // countdown.
            if (ForceCountdownTimeToggle.IsOn)
            {
                CountdownSettingsCard.Description = "Seconds until the specified processes are automatically closed. Cannot be greater than UI timeout in configuration";
                return;
            }
            CountdownSettingsCard.Description = "Seconds until the specified processes are automatically closed. Cannot be greater than UI timeout in configuration. This only takes effect if deferral is not allowed or has expired";
        }
    }
}

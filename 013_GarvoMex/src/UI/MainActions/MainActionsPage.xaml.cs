using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.MainActions {
    /// <summary>
    /// Represents the page that hosts the main installation actions.
    /// </summary>
    public sealed partial class MainActionsPage : Page {
        public MainActionsPage() {
            InitializeComponent();
        }
    }
}

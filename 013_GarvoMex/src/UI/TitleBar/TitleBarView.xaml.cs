/*
 * User control that exposes its DataContext as a typed view model and holds no state of its own.
 */
namespace GarvoMex.UI.TitleBar
{
    public sealed partial class TitleBarView : global::Microsoft.UI.Xaml.Controls.UserControl
    {
        public TitleBarView()
        {
            this.InitializeComponent();
        }
        internal TitleBarViewModel ViewModel
        {
            get
            {
                // Yields null when DataContext is unset or holds another type.
                return this.DataContext as TitleBarViewModel;
            }
        }
    }
}

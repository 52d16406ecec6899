/*
 * Code-behind of a MahApps Metro window; its constructor only loads its XAML.
 */
namespace SelraTix.Presentation.Views
{
    using MahApps.Metro.Controls;

    public partial class MultiErrorMessageWindow : MetroWindow
    {
        public MultiErrorMessageWindow()
        {
            InitializeComponent();
        }
    }
}

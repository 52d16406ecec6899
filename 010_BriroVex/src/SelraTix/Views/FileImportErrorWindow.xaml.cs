/*
 * Code-behind of a MahApps Metro window; its constructor only loads its XAML.
 */
namespace SelraTix.Views
{
    using MahApps.Metro.Controls;

    public partial class FileImportErrorWindow : MetroWindow
    {
        public FileImportErrorWindow()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind of a MetroWindow whose constructor only loads its XAML.
 */
namespace BriroVex.Views
{
    using MahApps.Metro.Controls;

    public partial class ChangeIconWindow : MetroWindow
    {
        public ChangeIconWindow()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind of the settings MetroWindow, whose constructor only loads its XAML.
 */
namespace BriroVex.Views
{
    using MahApps.Metro.Controls;

    public partial class SettingsWindow : MetroWindow
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }
    }
}

/*
 * Hands the tree's and the list's selections to the view model, which WPF can't bind.
 */
namespace SelraTix.Views
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using BriroVex.Models;
    using BriroVex.ViewModels;
    using MahApps.Metro.Controls;

    public partial class CapturedRegistryManagerWindow : MetroWindow
    {
        public CapturedRegistryManagerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts DataContext to CapturedRegistryManagerViewModel, so a null DataContext or one of
        /// another type throws; a newly selected node that is not a CapturedRegistry sets
        /// SelectedNode to null.
        /// </summary>
        private void OnSelectedNodeChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((CapturedRegistryManagerViewModel)DataContext).SelectedNode = e.NewValue as CapturedRegistry;
        }

        /// <summary>
        /// Each change copies the whole current selection, not just the items in e, into a new
        /// list; Cast throws if any selected item is not a CapturedRegistryValue.
        /// </summary>
        private void OnSelectedItemsChanged(object sender, SelectionChangedEventArgs e)
        {
            ((CapturedRegistryManagerViewModel)DataContext).SelectedItems = ((ListView)sender).SelectedItems.Cast<CapturedRegistryValue>().ToList();
        }
    }
}

/*
 * A link opens its page in the browser.
 */
namespace BriroVex.Views
{
    using System.Windows.Navigation;
    using MahApps.Metro.Controls;
    using SelraTix.Tpw.Explorer;

    public partial class AppLibraryKnowledgeArticlesWindow : MetroWindow
    {
        public AppLibraryKnowledgeArticlesWindow()
        {
            InitializeComponent();
        }

        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passes the link's target, in its absolute string form, to ExplorerWrapper.
            ExplorerWrapper.OpenWebExplorer(e.Uri.AbsoluteUri);
            // Marking it handled stops the routed event from bubbling to handlers higher up the
            // element tree.
            e.Handled = true;
        }
    }
}

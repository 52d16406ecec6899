/*
 * Exposes the application's view models as properties for binding. Each property resolves its view
 * model through DependencyManager.Find on every read, so the locator keeps no instances or other
 * state of its own.
 */
using SelraTix.Commons;

namespace BriroVex.ViewModels
{
    internal class ViewModelLocator
    {
        public TabControlViewModel TabControl
        {
            get { return DependencyManager.Find<TabControlViewModel>(); }
        }

        public MainWindowViewModel MainWindow
        {
            get { return DependencyManager.Find<MainWindowViewModel>(); }
        }

        public CleanupViewModel Cleanup
        {
            get { return DependencyManager.Find<CleanupViewModel>(); }
        }

        public BuildViewModel Build
        {
            get { return DependencyManager.Find<BuildViewModel>(); }
        }

        public BuildMsiViewModel BuildMsi
        {
            get { return DependencyManager.Find<BuildMsiViewModel>(); }
        }

        public BuildMsixViewModel BuildMsix
        {
            get { return DependencyManager.Find<BuildMsixViewModel>(); }
        }
    }
}

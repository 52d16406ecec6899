/*
 * Moves between wizard tabs, letting the target tab's view model run its selection handler before
 * the index changes. Indexes 0 to 2 share MainWindowViewModel, while 3 and 4 map to
 * CleanupViewModel and BuildViewModel. Each is looked up through DependencyManager and cast to
 * MrpNavigableViewModel.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace BriroVex.ViewModels
{
    public class TabControlViewModel : NotifyDataErrorInfoSupport
    {
        private static readonly IDictionary<int, Type> VMsByTab = new Dictionary<int, Type>
        {
            { 0, typeof(MainWindowViewModel) },
            { 1, typeof(MainWindowViewModel) },
            { 2, typeof(MainWindowViewModel) },
            { 3, typeof(CleanupViewModel) },
            { 4, typeof(BuildViewModel) }
        };

        private int selectedTabIndex;

        public TabControlViewModel()
        {
            NextCommand = new AsyncCommandDelegate(Next);
            BackCommand = new AsyncCommandDelegate(Back);
        }

        public IAsyncCommand NextCommand { get; }
        public IAsyncCommand BackCommand { get; }

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set { SetProperty(ref selectedTabIndex, value); }
        }

        /// <summary>
        /// SelectedTabIndex is set only after the handler finishes, so a handler that throws leaves
        /// the tab unchanged. Next passes false and Back passes true. Next from tab 4 looks up key
        /// 5, which the dictionary lacks, so the indexer throws KeyNotFoundException; Back from tab
        /// 0 does the same with -1.
        /// </summary>
        private async Task Next()
        {
            int nextIndex = SelectedTabIndex + 1;
            await ((MrpNavigableViewModel)DependencyManager.Find(VMsByTab[nextIndex])).HandleTabItemSelected(false);
            SelectedTabIndex = nextIndex;
        }

        private async Task Back()
        {
            int previousIndex = SelectedTabIndex - 1;
            await ((MrpNavigableViewModel)DependencyManager.Find(VMsByTab[previousIndex])).HandleTabItemSelected(true);
            SelectedTabIndex = previousIndex;
        }
    }
}

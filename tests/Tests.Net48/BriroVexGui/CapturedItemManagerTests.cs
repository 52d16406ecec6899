/*
 * Tests CapturedFileManagerViewModel and the captured tree types on a small tree that the
 * constructor builds afresh, as xUnit makes a new instance for each test. The commands act on
 * SelectedNode or SelectedItems. The Included property reads the tree through CapturedFileTree to
 * see which files remain. The last test checks that ObservableList's bulk change respects the lock
 * a view reads under.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BriroVex.Models;
using BriroVex.Services;
using BriroVex.ViewModels;
using SelraTix.Presentation;
using Tests.BriroVex;
using Xunit;

namespace Tests.BriroVexGui
{
    /// <summary>
    /// The captured file manager's commands on a tree (C:\Program Files\App with app.exe and
    /// readme.txt, C:\Temp with x.tmp), as the cleanup step hands it over.
    /// </summary>
    [Collection("BriroVex")]
    public class CapturedItemManagerTests
    {
        private readonly CapturedDirectory _root = new CapturedDirectory("C:");
        private readonly CapturedDirectory _programFiles = new CapturedDirectory(@"C:\Program Files");
        private readonly CapturedDirectory _app = new CapturedDirectory(@"C:\Program Files\App");
        private readonly CapturedDirectory _temp = new CapturedDirectory(@"C:\Temp");
        private readonly CapturedFileManagerViewModel _manager;

        public CapturedItemManagerTests()
        {
            Assert.NotNull(BriroVexEnv.Dir);
            _root.AddChildNode(_programFiles);
            _root.AddChildNode(_temp);
            _programFiles.AddChildNode(_app);
            _app.AddItem(new CapturedFile(_app, @"C:\Program Files\App\app.exe"));
            _app.AddItem(new CapturedFile(_app, @"C:\Program Files\App\readme.txt"));
            _temp.AddItem(new CapturedFile(_temp, @"C:\Temp\x.tmp"));
            // The manager gets the root as its only top node.
            _manager = new CapturedFileManagerViewModel(new[] { _root });
        }

        /// <summary>
        /// A new CapturedFileTree is built on each read, so the result follows the current
        /// exclusion flags.
        /// </summary>
        private IEnumerable<string> Included => new CapturedFileTree(new List<CapturedDirectory> { _root }).IncludedPaths.Select(p => p.TargetPath);

        [Fact]
        public void ExcludingANodeExcludesItsSubtreeAndIncludingAFileBringsItsFoldersBack()
        {
            // App is Program Files' only child, so excluding App also marks Program Files. C:
            // still holds Temp and stays included, and the command is then disabled on App.
            _manager.SelectedNode = _app;
            _manager.ExcludeNodeCommand.Execute(null);

            Assert.True(_app.Items.All(f => f.IsExcluded));
            Assert.True(_programFiles.IsExcluded);
            Assert.False(_root.IsExcluded);
            Assert.False(_manager.ExcludeNodeCommand.CanExecute(null));
            Assert.Equal(new[] { @"C:\Temp\x.tmp" }, Included);

            // Including one file clears the exclusion on its folder and the folders above it,
            // while app.exe stays excluded.
            _manager.SelectedItems = _app.Items.Where(f => f.FileName == "readme.txt").ToList();
            _manager.IncludeItemCommand.Execute(null);

            Assert.False(_app.IsExcluded);
            Assert.False(_programFiles.IsExcluded);
            Assert.Equal(new[] { @"C:\Program Files\App\readme.txt", @"C:\Temp\x.tmp" }, Included);
        }

        [Fact]
        public void AddingAFolderNamedAsACapturedOneReadsTheChosenFolder()
        {
            // The private CreateDirOrUseExisting is reached by reflection. For a folder named like
            // an existing child, it returns that child, sets its source to the chosen folder and
            // keeps its target.
            var app = typeof(CapturedFileManagerViewModel).GetMethod("CreateDirOrUseExisting", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_manager, new object[] { _programFiles, @"D:\New\App" });

            Assert.Same(_app, app);
            Assert.Equal((@"D:\New\App", @"C:\Program Files\App"), (_app.SourcePath, _app.TargetPath));
        }

        [Fact]
        public void FilterHidesWhatDoesNotMatchAndShowOnlyExcludedSetsTheMode()
        {
            _manager.FilterText = "readme";

            // A folder with a match below it stays shown, so C:, Program Files and App are visible
            // and Temp is hidden. Within App only app.exe is hidden.
            Assert.Equal(new[] { false, false, false, true }, new[] { _root, _programFiles, _app, _temp }.Select(n => n.Visibility.HasFlag(CapturedTreeVisibility.Hidden)));
            Assert.Equal(new[] { true, false }, _app.Items.Select(f => f.Visibility.HasFlag(CapturedTreeVisibility.Hidden)));
            Assert.True(_temp.Items.Single().Visibility.HasFlag(CapturedTreeVisibility.Hidden));

            _manager.FilterText = string.Empty;
            // The filter is cleared first, leaving only the excluded-only mode, which every node
            // and file then takes.
            _manager.ShowOnlyExcludedCommand.Execute(true);

            Assert.All(new[] { _root, _programFiles, _app, _temp }, n => Assert.Equal(CapturedTreeVisibility.VisibleIfExcluded, n.Visibility));
            Assert.All(_app.Items, f => Assert.Equal(CapturedTreeVisibility.VisibleIfExcluded, f.Visibility));
        }

        [Fact]
        public void ExcludingAFileAnnouncesExcludedContentOnItsFolderAndTheRoot()
        {
            var announced = new List<CapturedDirectory>();
            foreach (var node in new[] { _root, _temp })
            {
                // node is declared in the loop, so each handler records its own folder.
                node.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(CapturedDirectory.HasExcludedContent)) announced.Add(node); };
            }

            _temp.Items.Single().IsExcluded = true;

            // The folder announces first, then the root.
            Assert.Equal(new[] { _temp, _root }, announced);
            Assert.True(_temp.HasExcludedContent && _root.HasExcludedContent);
        }

        /// <summary>
        /// A bound view reads the list under the lock it registered; a bulk change from a worker waits for it.
        /// </summary>
        [Fact]
        public void ABulkChangeWaitsWhileAViewReadsUnderTheListsLock()
        {
            var list = new ObservableList<int>(new[] { 1 });
            // The private lock is read by reflection: the lock that a bound view would take.
            var viewLock = typeof(ObservableList<int>).GetField("_syncLock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
            Task reset;

            lock (viewLock)
            {
                // Reset runs on a worker while this thread holds the lock. Not finishing in 300
                // ms, with the old content still there, shows that it waits.
                reset = Task.Run(() => list.Reset(new[] { 2, 3 }));
                Assert.False(reset.Wait(300));
                Assert.Equal(new[] { 1 }, list);
            }

            // Once the lock is released, the reset completes with the new items.
            reset.Wait();
            Assert.Equal(new[] { 2, 3 }, list);
        }
    }
}

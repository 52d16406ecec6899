/*
 * Lets the user browse captured file or registry trees, filter them by text, switch between
 * showing everything, only included or only excluded entries, and include or exclude whole
 * subtrees or selected items. The trees arrive already built, and every command works by walking
 * them with WalkTreeDownWithAction or WalkTreeUpWithAction and changing node flags in place, so
 * all edits land in the caller's tree objects. The view sets SelectedNode and SelectedItems, and
 * these gate the node and item commands. Visibility is a flag set: the text filter only adds or
 * removes Hidden, while the show-only toggles replace the mode through SetVisibilityDownTheTree.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using BriroVex.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BriroVex.ViewModels
{
    /// <summary>
    /// TN is the node type and TI the item type held in each node's Items. Both carry Match,
    /// Visibility and IsExcluded, and the filter and the commands rely on these.
    /// </summary>
    public class CapturedItemManagerViewModel<TN, TI> : WindowViewModel where TN : CapturedTreeNode<TN, TI> where TI : CapturedTreeItem<TN>
    {
        #region FIELDS
        #region Private fields
        private TN _selectedNode;
        private TI _selectedItem;
        private List<TI> _selectedItems;
        /// <summary>
        /// ShowOnlyIncluded and ShowOnlyExcluded keep these two flags from both being true, because
        /// each one clears the other when it turns on.
        /// </summary>
        private bool _isShowOnlyIncludedChecked = false;
        private bool _isShowOnlyExcludedChecked = false;
        private bool _isFilterFocused = false;
        private string _filterText;
        private ObservableList<TN> _roots;
        #endregion
        #endregion

        public CapturedItemManagerViewModel(IEnumerable<TN> roots)
        {
            Roots = new ObservableList<TN>(roots);
            // Starts as an empty list rather than null, so CanExcludeItem and CanIncludeItem can
            // read it before the view reports any selection.
            _selectedItems = new List<TI>();

            ExcludeNodeCommand = new CommandDelegate(ExcludeNode, CanExcludeNode);
            IncludeNodeCommand = new CommandDelegate(IncludeNode, CanIncludeNode);

            ExcludeItemCommand = new CommandDelegate(ExcludeItem, CanExcludeItem);
            IncludeItemCommand = new CommandDelegate(IncludeItem, CanIncludeItem);

            CollapseAllCommand = new CommandDelegate(CollapseAll);
            ExpandAllCommand = new CommandDelegate(ExpandAll);

            CollapseSubtreeCommand = new CommandDelegate(CollapseSubtree, IsNodeSelected);
            ExpandSubtreeCommand = new CommandDelegate(ExpandSubtree, IsNodeSelected);

            ShowOnlyIncludedCommand = new CommandDelegate<bool>(ShowOnlyIncluded);
            ShowOnlyExcludedCommand = new CommandDelegate<bool>(ShowOnlyExcluded);

            FocusFilterCommand = new CommandDelegate(() => IsFilterFocused = true);

            CopyNodePathCommand = new CommandDelegate(CopyNodePath, IsNodeSelected);

            // Resets the display mode of every node to Visible before the window is shown. The
            // trees can come from shared state and may still carry a mode set in an earlier
            // window.
            Roots.ForEach((root) =>
            {
                root.WalkTreeDownWithAction((node) => node.SetVisibilityDownTheTree(CapturedTreeVisibility.Visible));
            });
        }

        #region COMMANDS
        public ICommand ExcludeNodeCommand { get; }
        public ICommand IncludeNodeCommand { get; }
        public ICommand ExcludeItemCommand { get; }
        public ICommand IncludeItemCommand { get; }
        public ICommand CollapseAllCommand { get; }
        public ICommand ExpandAllCommand { get; }
        public ICommand CollapseSubtreeCommand { get; }
        public ICommand ExpandSubtreeCommand { get; }
        public ICommand ShowOnlyIncludedCommand { get; }
        public ICommand ShowOnlyExcludedCommand { get; }
        public ICommand FocusFilterCommand { get; }
        public ICommand AddPathConfig { get; }
        public ICommand RemovePathFromConfig { get; }
        public ICommand CopyNodePathCommand { get; }
        #endregion

        #region PROPERTIES
        public ObservableList<TN> Roots 
        { 
            get => _roots; 
            set => SetProperty(ref _roots, value);
        }
        public TN SelectedNode 
        { 
            get => _selectedNode; 
            set => SetProperty(ref _selectedNode, value); 
        }
        public TI SelectedItem 
        { 
            get => _selectedItem; 
            set => SetProperty(ref _selectedItem, value); 
        }
        public List<TI> SelectedItems 
        { 
            get => _selectedItems; 
            set => SetProperty(ref _selectedItems, value); 
        }
        public bool IsShowOnlyIncludedChecked 
        { 
            get => _isShowOnlyIncludedChecked; 
            set => SetProperty(ref _isShowOnlyIncludedChecked, value); 
        }
        public bool IsShowOnlyExcludedChecked
        {
            get => _isShowOnlyExcludedChecked; 
            set => SetProperty(ref _isShowOnlyExcludedChecked, value);
        }
        public bool IsFilterFocused 
        { 
            get => _isFilterFocused; 
            set => SetProperty(ref _isFilterFocused, value); 
        }
        public string FilterText 
        { 
            get => _filterText;
            set
            {
                // Assigned directly instead of through SetProperty, so the change is announced by
                // the explicit OnPropertyChanged at the end, after visibility has been recomputed.
                _filterText = value;

                // An empty filter only removes the Hidden bit from every node and item, and leaves
                // the show-only mode bits set elsewhere as they are.
                if (_filterText.IsEmpty())
                {
                    Roots.ForEach((root) =>
                    {
                        root.WalkTreeDownWithAction((node) =>
                        {
                            node.Visibility &= ~CapturedTreeVisibility.Hidden;

                            node.Items.ForEach((item) => { item.Visibility &= ~CapturedTreeVisibility.Hidden; });
                        });
                    });
                }
                else
                {
                    // The walk goes down, so a parent is handled before its children. A parent
                    // with no match of its own gets Hidden, and a matching descendant visited
                    // later clears it again by walking up. For example, if the filter matches only
                    // a file deep inside a folder, the folders above it are first hidden and then
                    // revealed by that walk up.
                    Roots.ForEach((root) =>
                    {
                        root.WalkTreeDownWithAction((node) =>
                        {
                            // A matching node shows all of its items, whether they match or not,
                            // and clears Hidden walking up from the node.
                            if (node.Match(_filterText))
                            {
                                node.WalkTreeUpWithAction((upNode) => upNode.Visibility &= ~CapturedTreeVisibility.Hidden);
                                node.Items.ForEach((item) => { item.Visibility &= ~CapturedTreeVisibility.Hidden; });
                            }
                            else
                            {
                                // The node itself does not match, so each item is shown or hidden
                                // by its own match. The node stays visible only if at least one
                                // item matched.
                                bool itemMatching = false;
                                foreach (var item in node.Items)
                                {
                                    if (item.Match(_filterText))
                                    {
                                        itemMatching = true;
                                        item.Visibility &= ~CapturedTreeVisibility.Hidden;
                                    }
                                    else
                                    {
                                        item.Visibility |= CapturedTreeVisibility.Hidden;
                                    }
                                }
                                if (itemMatching)
                                {
                                    node.WalkTreeUpWithAction((upNode) => upNode.Visibility &= ~CapturedTreeVisibility.Hidden);
                                }
                                else
                                {
                                    // This can be cleared again later in the same walk if a
                                    // descendant node or item matches.
                                    node.Visibility |= CapturedTreeVisibility.Hidden;
                                }
                            }
                        });
                    });
                }

                // Marks the filter box as focused whenever the text changes.
                IsFilterFocused = true;
                OnPropertyChanged(nameof(FilterText));
            } 
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Excludes the selected node and everything under it, then has the parent recompute its
        /// own exclusion state and carry it upward so the ancestors reflect the change. A root has
        /// no parent, so nothing above it is recomputed. CanExcludeNode gates the command on a
        /// selected node that is not yet excluded.
        /// </summary>
        private void ExcludeNode()
        {
            SelectedNode.SetExclusionsDownTheTree(true);
            var parent = SelectedNode.Parent;
            if (parent is null) { return; }
            parent.EvaluateExclusionsUpTheTree();
        }
        private bool CanExcludeNode()
        {
            return SelectedNode is not null && !SelectedNode.IsExcluded;
        }
        /// <summary>
        /// Mirror of ExcludeNode: it clears exclusion on the whole subtree and re-evaluates the
        /// ancestors.
        /// </summary>
        private void IncludeNode()
        {
            SelectedNode.SetExclusionsDownTheTree(false);
            var parent = SelectedNode.Parent;
            if (parent is null) { return; }
            parent.EvaluateExclusionsUpTheTree();
        }
        private bool CanIncludeNode()
        {
            return SelectedNode is not null && SelectedNode.IsExcluded;
        }
        /// <summary>
        /// Sets IsExcluded on each selected item and touches nothing else in the tree.
        /// </summary>
        private void ExcludeItem()
        {
            foreach (var item in SelectedItems) { item.IsExcluded = true; }
        }
        /// <summary>
        /// Enabled when at least one selected item is still included. A mixed selection enables
        /// both this and CanIncludeItem, and an empty selection enables neither.
        /// </summary>
        private bool CanExcludeItem()
        {
            if (SelectedItems.IsNotEmpty())
            {
                return SelectedItems.Where(si => !si.IsExcluded).Any();
            }

            return false;
        }
        private void IncludeItem()
        {
            foreach (var item in SelectedItems)
            {
                item.IsExcluded = false;
                // Runs once per item, so the parent and its ancestors recompute their exclusion
                // state from the changed item.
                item.Parent.EvaluateExclusionsUpTheTree();
            }
        }
        private bool CanIncludeItem()
        {
            if (SelectedItems.IsNotEmpty())
            {
                return SelectedItems.Where(si => si.IsExcluded).Any();
            }

            return false;
        }
        /// <summary>
        /// showOnlyIncluded is the toggle's new state. Turning it on clears the opposite toggle and
        /// sets every subtree to show only included entries. Turning it off sets everything back to
        /// Visible, whatever the other toggle shows.
        /// </summary>
        private void ShowOnlyIncluded(bool showOnlyIncluded) 
        { 
            Roots.ForEach((root) => root.WalkTreeDownWithAction(
                (node) =>
                {
                    if (showOnlyIncluded)
                    {
                        if (IsShowOnlyIncludedChecked)
                        {
                            IsShowOnlyExcludedChecked = false;
                        }
                        node.SetVisibilityDownTheTree(CapturedTreeVisibility.VisibleIfIncluded);
                    }
                    else
                    {
                        node.SetVisibilityDownTheTree(CapturedTreeVisibility.Visible);
                    }
                }));
        }
        /// <summary>
        /// Same scheme as ShowOnlyIncluded with the roles swapped, using VisibleIfExcluded.
        /// </summary>
        private void ShowOnlyExcluded(bool showOnlyExcluded)
        {
            Roots.ForEach((root) => root.WalkTreeDownWithAction(
                (node) =>
                {
                    if (showOnlyExcluded)
                    {
                        if (IsShowOnlyExcludedChecked)
                        {
                            IsShowOnlyIncludedChecked = false;
                        }
                        node.SetVisibilityDownTheTree(CapturedTreeVisibility.VisibleIfExcluded);
                    }
                    else
                    {
                        node.SetVisibilityDownTheTree(CapturedTreeVisibility.Visible);
                    }
                }));
        }

        /// <summary>
        /// Clears the clipboard when the node has no target path, so after this command the
        /// clipboard never holds a path from an earlier selection.
        /// </summary>
        private void CopyNodePath()
        {
            var path = SelectedNode.TargetPath;

            if (path is not null)
            {
                Clipboard.SetText(path);
            }
            else
            {
                Clipboard.Clear();
            }
        }

        private bool IsNodeSelected()
        {
            return SelectedNode is not null;
        }

        /// <summary>
        /// CollapseAll and ExpandAll walk every root. The subtree versions walk only from
        /// SelectedNode, which IsNodeSelected requires to be set.
        /// </summary>
        private void CollapseAll() 
        {
            foreach (var root in Roots) { root.WalkTreeDownWithAction((node) => node.IsExpanded = false); }
        }

        private void ExpandAll()
        {
            foreach (var root in Roots) { root.WalkTreeDownWithAction((node) => node.IsExpanded = true); }
        }

        private void CollapseSubtree()
        {
            SelectedNode.WalkTreeDownWithAction((node) => node.IsExpanded = false);
        }

        private void ExpandSubtree()
        {
            SelectedNode.WalkTreeDownWithAction((node) => node.IsExpanded = true);
        }
        #endregion
    }
}

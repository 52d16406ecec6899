using SelraTix.Presentation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriroVex.Models
{
    /// <summary>
    /// A node of a captured file or registry tree: child nodes, leaf items and the flags the
    /// manager windows bind to. A node with content counts as excluded when all of it is excluded.
    /// </summary>
    public abstract class CapturedTreeNode<TN, TI> : NotifyDataErrorInfoSupport
        where TN : CapturedTreeNode<TN, TI>
        where TI : CapturedTreeItem<TN>
    {
        private bool _isExcluded;
        private bool _isExpanded;
        private bool _isSelected;
        private CapturedTreeVisibility _visibility;

        public TN Parent { get; private set; }

        public List<TN> Children { get; } = new List<TN>();

        public List<TI> Items { get; } = new List<TI>();

        public abstract string Name { get; }

        public abstract string TargetPath { get; }

        public bool IsExcluded
        {
            get => _isExcluded;
            set
            {
                SetProperty(ref _isExcluded, value);
                AnnounceExcludedContentUpTheTree();
            }
        }

        /// <summary>
        /// True when this node or anything below it is excluded: what "Only excluded" shows.
        /// </summary>
        public bool HasExcludedContent => IsExcluded || Items.Any(item => item.IsExcluded) || Children.Any(child => child.HasExcludedContent);

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public CapturedTreeVisibility Visibility
        {
            get => _visibility;
            set => SetProperty(ref _visibility, value);
        }

        public virtual bool Match(string text)
        {
            return Name != null && Name.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public void AddChildNode(TN node)
        {
            node.Parent = (TN)this;
            Children.Add(node);
        }

        public void RemoveChildNode(TN node)
        {
            Children.Remove(node);
            node.Parent = null;
        }

        public void AddItem(TI item)
        {
            Items.Add(item);
            item.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(IsExcluded))
                {
                    AnnounceExcludedContentUpTheTree();
                }
            };
        }

        public void Sort()
        {
            Children.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            Items.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Runs the action on this node, then on each subtree in turn (parents before children).
        /// </summary>
        public void WalkTreeDownWithAction(Action<TN> action)
        {
            action((TN)this);
            foreach (var child in Children.ToList())
            {
                child.WalkTreeDownWithAction(action);
            }
        }

        /// <summary>
        /// Runs the action on this node and then on each ancestor up to the root.
        /// </summary>
        public void WalkTreeUpWithAction(Action<TN> action)
        {
            for (var node = (TN)this; node != null; node = node.Parent)
            {
                action(node);
            }
        }

        public void SetExclusionsDownTheTree(bool isExcluded)
        {
            WalkTreeDownWithAction(node =>
            {
                node.IsExcluded = isExcluded;
                node.Items.ForEach(item => item.IsExcluded = isExcluded);
            });
        }

        /// <summary>
        /// Recomputes this node and its ancestors from their content: excluded when every child
        /// and item is excluded, included otherwise. A node without content keeps its flag.
        /// </summary>
        public void EvaluateExclusionsUpTheTree()
        {
            WalkTreeUpWithAction(node =>
            {
                if (node.Children.Any() || node.Items.Any())
                {
                    node.IsExcluded = node.Children.All(child => child.IsExcluded) && node.Items.All(item => item.IsExcluded);
                }
            });
        }

        /// <summary>
        /// Announces HasExcludedContent on this node and each ancestor, so the tree's bindings hold its current value.
        /// </summary>
        private void AnnounceExcludedContentUpTheTree()
        {
            WalkTreeUpWithAction(node => node.OnPropertyChanged(nameof(HasExcludedContent)));
        }

        public void SetVisibilityDownTheTree(CapturedTreeVisibility visibility)
        {
            WalkTreeDownWithAction(node =>
            {
                node.Visibility = visibility;
                node.Items.ForEach(item => item.Visibility = visibility);
            });
        }
    }
}

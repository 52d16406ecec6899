using SelraTix.Presentation;
using System;

namespace BriroVex.Models
{
    /// <summary>
    /// A leaf entry (a file or a registry value) held in the Items of a captured tree node.
    /// </summary>
    public abstract class CapturedTreeItem<TN> : NotifyPropertyChangedSupport where TN : class
    {
        private bool _isExcluded;
        private CapturedTreeVisibility _visibility;

        protected CapturedTreeItem(TN parent)
        {
            Parent = parent;
        }

        public TN Parent { get; }

        public abstract string Name { get; }

        public bool IsExcluded
        {
            get => _isExcluded;
            set => SetProperty(ref _isExcluded, value);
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
    }
}

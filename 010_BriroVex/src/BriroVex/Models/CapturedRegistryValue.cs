using SelraTix.Msi.Builder;

namespace BriroVex.Models
{
    /// <summary>
    /// A captured registry value (or a bare key, whose Name is null) under its key node.
    /// </summary>
    public class CapturedRegistryValue : CapturedTreeItem<CapturedRegistry>
    {
        private RegistryImportItem _item;

        public CapturedRegistryValue(CapturedRegistry parent, RegistryImportItem item) : base(parent)
        {
            _item = item;
        }

        public RegistryImportItem Item
        {
            get => _item;
            private set => SetProperty(ref _item, value);
        }

        public override string Name => Item.Name;

        public void UpdateItem(RegistryImportItem item)
        {
            Item = item;
        }
    }
}

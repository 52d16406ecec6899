using SelraTix.Presentation;

namespace BriroVex.Models
{
    /// <summary>
    /// A captured directory. SourcePath is where it is read from; TargetPath is where it goes in the
    /// package, built from the parent's TargetPath and DirectoryName, so renamed and added folders
    /// land under their new name.
    /// </summary>
    public class CapturedDirectory : CapturedTreeNode<CapturedDirectory, CapturedFile>
    {
        private string _directoryName;
        private bool _isEditing;
        private string _tempEditedValue;

        public CapturedDirectory(string path)
        {
            SourcePath = path;
            _directoryName = path?.Substring(path.LastIndexOf('\\') + 1);
        }

        public string SourcePath { get; set; }

        public string DirectoryName
        {
            get => _directoryName;
            set => SetProperty(ref _directoryName, value);
        }

        public override string Name => DirectoryName;

        public override string TargetPath => Parent == null ? SourcePath ?? DirectoryName : Parent.TargetPath + "\\" + DirectoryName;

        public bool IsEditing
        {
            get => _isEditing;
            set => SetProperty(ref _isEditing, value);
        }

        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Folder name is required")]
        public string TempEditedValue
        {
            get => _tempEditedValue;
            set => SetProperty(ref _tempEditedValue, value);
        }
    }
}

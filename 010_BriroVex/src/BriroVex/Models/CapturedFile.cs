namespace BriroVex.Models
{
    /// <summary>
    /// A captured file: read from SourcePath, installed as FileName in its parent's TargetPath.
    /// </summary>
    public class CapturedFile : CapturedTreeItem<CapturedDirectory>
    {
        public CapturedFile(CapturedDirectory parent, string path) : base(parent)
        {
            SourcePath = path;
            FileName = path.Substring(path.LastIndexOf('\\') + 1);
        }

        public string FileName { get; }

        public string SourcePath { get; set; }

        public string TargetPath => Parent.TargetPath + "\\" + FileName;

        public override string Name => FileName;
    }
}

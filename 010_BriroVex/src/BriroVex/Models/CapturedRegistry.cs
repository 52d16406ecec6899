namespace BriroVex.Models
{
    /// <summary>
    /// A captured registry key: Key is its full path (HKEY_...\...), Name its last part.
    /// </summary>
    public class CapturedRegistry : CapturedTreeNode<CapturedRegistry, CapturedRegistryValue>
    {
        public CapturedRegistry(string key, string name)
        {
            Key = key;
            Name = name;
        }

        public string Key { get; }

        public override string Name { get; }

        public bool IsRoot { get; set; }

        public override string TargetPath => Key;
    }
}

/*
 * Stores a configuration root as an XML file and reads it back with the one XmlSerializer each
 * instance builds for TRoot; the string source is the file's path, and Exists lets a caller check
 * for the file before Load.
 */
using System.IO;
using System.Xml.Serialization;

namespace SelraTix.Commons.Config
{
    /// <summary>
    /// Keeps a configuration as an XML file (XmlSerializer); the source is the file's path.
    /// </summary>
    public class OnDiskXmlSerializer<TRoot> : IConfigSerializer<TRoot, string> where TRoot : IConfigRoot
    {
        private readonly XmlSerializer _serializer = new XmlSerializer(typeof(TRoot));

        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public TRoot Load(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                // File.OpenRead throws when the file is missing, so a caller checks Exists first.
                return (TRoot)_serializer.Deserialize(stream);
            }
        }

        public void Save(TRoot config, string path)
        {
            // The path is made absolute first so a bare file name still yields a folder to create;
            // a missing parent folder would make File.Create fail.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            // File.Create truncates an existing file, so the previous content is replaced.
            using (var stream = File.Create(path))
            {
                _serializer.Serialize(stream, config);
            }
        }
    }
}

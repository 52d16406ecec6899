using System.Collections.Immutable;
using System.IO;

namespace GarvoMex.AppDeployToolkit
{
    /// <summary>
    /// The layout of a toolkit project folder for one major version. Paths are relative to the project folder.
    /// </summary>
    public interface IAdtFilesAndFolders
    {
        /// <summary>
        /// The toolkit folders shipped with the app: one subfolder per major version ("v3", "v4").
        /// </summary>
        static string DefaultToolkitRootDirectory => Path.Combine(AppContext.BaseDirectory, "Toolkit");

        string DefaultToolkitDirectory { get; }

        string ADTScriptRelativePath { get; }

        ImmutableList<string> Signables { get; }

        string FilesDirectoryRelativePath => "Files";

        string SupportFilesDirectoryRelativePath => "SupportFiles";

        string DetectionScriptSupportFileRelativePath => Path.Combine(SupportFilesDirectoryRelativePath, "DetectionScript.ps1");
    }
}

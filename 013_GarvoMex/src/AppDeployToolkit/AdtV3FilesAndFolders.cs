/*
 * Describes the layout of a version 3 toolkit folder: where its default copy sits under the shared
 * toolkit root, which script drives a deployment, and which files are listed for signing.
 */
using System.Collections.Immutable;
using System.IO;

namespace GarvoMex.AppDeployToolkit
{
    internal class AdtV3FilesAndFolders : IAdtFilesAndFolders
    {
        public string DefaultToolkitDirectory => Path.Combine(IAdtFilesAndFolders.DefaultToolkitRootDirectory, "v3");

        public string ADTScriptRelativePath => "Deploy-Application.ps1";

        /// <summary>
        /// Built anew on each access, and it pulls in the main script path and the interface's
        /// detection support file, so changes to those members carry over here.
        /// </summary>
        public ImmutableList<string> Signables =>
        [
            "Deploy-Application.exe",
            ADTScriptRelativePath,
            @"AppDeployToolkit\AppDeployToolkitExtensions.ps1",
            @"AppDeployToolkit\AppDeployToolkitHelp.ps1",
            @"AppDeployToolkit\AppDeployToolkitMain.ps1",
            @"AppDeployToolkit\RunHidden.vbs",
            ((IAdtFilesAndFolders)this).DetectionScriptSupportFileRelativePath
        ];
    }
}

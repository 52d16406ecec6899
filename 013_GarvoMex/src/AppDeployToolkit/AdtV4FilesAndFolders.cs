/*
 * Describes the version 4 toolkit layout: its default folder under the shared root, the main
 * script, the files listed for signing, and the module manifest path.
 */
using System.Collections.Immutable;
using System.IO;

namespace GarvoMex.AppDeployToolkit
{
    internal class AdtV4FilesAndFolders : IAdtFilesAndFolders
    {
        public string DefaultToolkitDirectory => Path.Combine(IAdtFilesAndFolders.DefaultToolkitRootDirectory, "v4");

        public string ADTScriptRelativePath => "Invoke-AppDeployToolkit.ps1";

        public ImmutableList<string> Signables =>
        [
            ADTScriptRelativePath,
            ((IAdtFilesAndFolders)this).DetectionScriptSupportFileRelativePath,
            @"PSAppDeployToolkit\PSAppDeployToolkit.psm1",
            @"PSAppDeployToolkit.Extensions\PSAppDeployToolkit.Extensions.psm1"
        ];

        /// <summary>
        /// The manifest is not among the signables.
        /// </summary>
        public string ModuleManifest => @"PSAppDeployToolkit\PSAppDeployToolkit.psd1";
    }
}

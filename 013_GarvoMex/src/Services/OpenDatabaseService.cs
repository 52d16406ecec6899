/*
 * Works out which Windows Installer database and transform to open from a set of chosen paths,
 * then opens them. CollectDatabaseFiles first rejects unsupported or repeated extensions. It then
 * builds an OpenDatabaseFiles from a single .msi, .msp or .mst file, or from a multi-selection;
 * for a lone transform it looks for the matching .msi beside it or asks the user. OpenDatabase
 * runs every registered IOpenDatabaseAction that supports the result in ascending Order, so the
 * base database opens before a transform is applied.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.Commons;
using GarvoMex.Base;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GarvoMex.Services
{
    public class OpenDatabaseService
    {
        /// <summary>
        /// Extensions are lowercased before they are compared with this list, so its entries must
        /// stay lowercase.
        /// </summary>
        private static readonly List<string> SupportedExtensions = [".msi", ".mst", ".msp"];

        private readonly IDialogService _dialogService;

        public OpenDatabaseService(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        /// <summary>
        /// An empty selection passes validation and falls to the multi-selection branch, which
        /// finds nothing, so the new, unfilled object is returned; callers tell success apart by
        /// CollectionCompleted.
        /// </summary>
        public async Task<OpenDatabaseFiles> CollectDatabaseFiles(IEnumerable<string> filePaths)
        {
            ValidateAgainstSupportedFiles(filePaths);

            OpenDatabaseFiles dbFiles = new();

            if (filePaths.Count() == 1 && IsPathOfExtension(filePaths.ElementAt(0), ".msi"))
            {
                dbFiles = new OpenDatabaseFiles()
                {
                    MsiPath = filePaths.ElementAt(0),
                    CollectionCompleted = true,
                };
            }
            else if (filePaths.Count() == 1 && IsPathOfExtension(filePaths.ElementAt(0), ".msp"))
            {
                // A patch is stored in MsiPath, so the open action for the base database opens it
                // through the same call.
                dbFiles = new OpenDatabaseFiles()
                {
                    MsiPath = filePaths.ElementAt(0),
                    CollectionCompleted = true,
                };
            }
            else if (filePaths.Count() == 1 && IsPathOfExtension(filePaths.ElementAt(0), ".mst"))
            {
                var mstPath = filePaths.ElementAt(0);
                // May prompt the user; if no path comes back, dbFiles stays unfilled.
                var msiPath = await SelectMsiPathForTransform(mstPath);

                if (msiPath.IsNotEmpty())
                {
                    dbFiles = new OpenDatabaseFiles()
                    {
                        MsiPath = msiPath,
                        MstPath = mstPath,
                        CollectionCompleted = true,
                    };
                }
            }
            else
            {
                // It is multi-selection
                var msiPath = filePaths.Where((path) => IsPathOfExtension(path, ".msi")).FirstOrDefault();
                // Validation allows at most one file per extension, so each lookup finds at most
                // one. For {a.msi, a.mst, a.msp} the .msp is ignored, and an .msi with only an
                // .msp collects nothing.
                var mstPath = filePaths.Where((path) => IsPathOfExtension(path, ".mst")).FirstOrDefault();

                if (msiPath.IsNotEmpty() && mstPath.IsNotEmpty())
                {
                    dbFiles = new OpenDatabaseFiles()
                    {
                        MsiPath = msiPath,
                        MstPath = mstPath,
                        CollectionCompleted = true,
                    };
                }
            }

            return dbFiles;
        }

        public void OpenDatabase(OpenDatabaseFiles files, ProgressCallback progress)
        {
            Ioc.Default.GetServices<IOpenDatabaseAction>()
                .Where((action) => action.IsSupported(files))
                .OrderBy((action) => action.Order())
                .ForEach((action) => action.Execute(files, progress));
        }

        private bool IsPathOfExtension(string path, string expectedExtension)
        {
            // Lowercasing both sides makes ".MSI" match ".msi".
            return expectedExtension.ToLower().Equals(Path.GetExtension(path).ToLower());
        }

        private void ValidateAgainstSupportedFiles(IEnumerable<string> filePaths)
        {
            // Except also removes duplicates: {"x.txt", "y.TXT", "z.doc"} gives ".txt, .doc
            // extensions are not supported."
            var unsupportedExtensions = filePaths
                .Select((path) => Path.GetExtension(path).ToLower())
                .Except(SupportedExtensions)
                .ToList();
            if (unsupportedExtensions.Count() > 0)
            {
                var verb = unsupportedExtensions.Count() > 1 ? "are" : "is";
                var nounSuffix = unsupportedExtensions.Count() > 1 ? "s" : string.Empty;

                throw new AppRuntimeException(string.Join(", ", unsupportedExtensions) + $" extension{nounSuffix} {verb} not supported.");
            }

            // The second check rejects repeats even when the case differs: a.msi with B.MSI forms
            // one ".msi" group of two and throws.
            var multipleExtensionsCount = filePaths
                .GroupBy((path) => Path.GetExtension(path).ToLower())
                .Where((group) => group.Count() > 1)
                .Count();
            if (multipleExtensionsCount > 0)
            {
                throw new AppRuntimeException("Multiple files with same extension were requested to be opened. Operation is not supported.");
            }
        }

        // We use below logic for finding MSI file based on MST file selection:
        //
        // If only one MSI exists at the given folder, assume it is the result MSI.
        // If there are multiple MSI files, try finding result MSI by same name.
        // If no MSI is found, popup file picker and ask from the user to select the MSI to applying the given MST file.
        private async Task<string> SelectMsiPathForTransform(string mstFilePath)
        {
            var fileWithoutExtension = Path.GetFileNameWithoutExtension(mstFilePath);
            var files = Directory.GetFiles(Path.GetDirectoryName(mstFilePath));

            // With one .msi in the folder, it is taken whatever its name. With app.msi and
            // other.msi beside app.mst, the case-sensitive name match picks app.msi. With no
            // match, the result is null.
            var msiPath = files.Where((file) => Path.GetExtension(file).ToLower() == ".msi").Count() == 1
                ? files.Where((file) => Path.GetExtension(file).ToLower() == ".msi").SingleOrDefault()
                : files.SingleOrDefault((file) =>
                    Path.GetFileNameWithoutExtension(file) == fileWithoutExtension
                    &&
                    Path.GetExtension(file).ToLower() == ".msi"
                );

            if (msiPath.IsEmpty())
            {
                // The picker's result is returned as is, and the caller checks it for emptiness.
                msiPath = await _dialogService.PickFile([".msi"]);
            }
            return msiPath;
        }
    }
}

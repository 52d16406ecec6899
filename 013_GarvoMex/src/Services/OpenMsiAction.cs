/*
 * Opens the database at MsiPath whenever one is set; its order of int.MinValue puts it ahead of
 * every action with a higher order, such as the transform action.
 */
using SelraTix.Commons;
using SelraTix.Database;

namespace GarvoMex.Services
{
    internal class OpenMsiAction : IOpenDatabaseAction
    {
        public void Execute(OpenDatabaseFiles files, ProgressCallback progress)
        {
            // It also receives .msp paths, because CollectDatabaseFiles stores patches in MsiPath.
            MsiDatabaseManager.OpenDatabase(files.MsiPath, progress);
        }

        public bool IsSupported(OpenDatabaseFiles files)
        {
            return files.MsiPath.IsNotEmpty();
        }

        public int Order()
        {
            return int.MinValue;
        }
    }
}

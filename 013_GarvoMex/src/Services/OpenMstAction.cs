/*
 * Applies the chosen transform to the database MsiDatabaseManager currently holds and reports the
 * transform's file name through the progress callback; it runs only when MstPath is set.
 */
using SelraTix.Commons;
using SelraTix.Database;
using System.IO;

namespace GarvoMex.Services
{
    internal class OpenMstAction : IOpenDatabaseAction
    {
        public void Execute(OpenDatabaseFiles files, ProgressCallback progress)
        {
            // The callback may be null, in which case no message is sent.
            progress?.SetMessage("Applying transform: " + Path.GetFileName(files.MstPath));
            // This works on whatever GetDatabase returns, so it depends on the open action running
            // earlier in the same OpenDatabase pass.
            MsiDatabaseManager.GetDatabase().ApplyTransform(files.MstPath, errorCondition: false);
        }

        public bool IsSupported(OpenDatabaseFiles files)
        {
            return files.MstPath.IsNotEmpty();
        }

        public int Order()
        {
            // Transform has to be applied after base MSI opened.
            return 0;
        }
    }
}

namespace BriroVex.Services
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using BriroVex.Snapshots;

	public class FileDiffCollector : ISnapshotDiffCollector<FileSnapshot>
    {
        public List<FileSnapshot> GetDiff(Snapshot beforeInstall, Snapshot afterInstall)
        {
            // Create a dictionary for easier lookups
            var filesBeforeInstallDict = beforeInstall.FileSnapshots.ToDictionary(f => f.FilePath, f => f);

            var filesToReturn = new List<FileSnapshot>();

            // Check for any installed files.
            foreach (var fileAfterInstall in afterInstall.FileSnapshots)
            {

                FileSnapshot fileBeforeInstall;
                if (filesBeforeInstallDict.TryGetValue(fileAfterInstall.FilePath, out fileBeforeInstall))
                {

                    if (!fileBeforeInstall.IsDirectory)
                    {
                        // Check to see if file was updated.
                        if (DateTime.Compare(fileBeforeInstall.LastWriteTime, fileAfterInstall.LastWriteTime) != 0)
                        {
                            // Add the item for the output
                            filesToReturn.Add(fileAfterInstall);
                        }
                    }
                }
                else
                {
                    // file was added after install
                    filesToReturn.Add(fileAfterInstall);
                }
            }

            return filesToReturn;
        }
    }
}

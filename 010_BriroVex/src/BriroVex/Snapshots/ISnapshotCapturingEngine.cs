using SelraTix.Commons;

namespace BriroVex.Snapshots
{
    /// <summary>
    /// Captures the state of the files and registry of this machine into a snapshot file.
    /// </summary>
    public interface ISnapshotCapturingEngine
    {
        Snapshot Capture(string snapshotPath, ProgressCallback progressCallback = null);
    }
}

using BriroVex.Snapshots;
using System.Collections.Generic;

namespace BriroVex.Services
{
    /// <summary>
    /// Collects what was added or changed between the snapshot taken before an installation and
    /// the one taken after it.
    /// </summary>
    public interface ISnapshotDiffCollector<T>
    {
        List<T> GetDiff(Snapshot beforeInstall, Snapshot afterInstall);
    }
}

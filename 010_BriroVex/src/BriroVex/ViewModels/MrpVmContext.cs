/*
 * Holds the state shared across the capture workflow: the two snapshot paths and snapshots, the
 * file and registry diffs, and the trees built from them. Both Init methods do nothing until both
 * snapshots are set. Each one runs its diff collector on the pair and builds the matching tree
 * with its exclusion config, both looked up through DependencyManager.
 */
using BriroVex.Exclusions;
using BriroVex.Services;
using BriroVex.Snapshots;
using SelraTix.Commons;
using SelraTix.Msi.Builder;

using System.Collections.Generic;

namespace BriroVex.ViewModels
{
    public class MrpVmContext
    {
        internal string FirstSnapshotPath { get; set; }

        internal string SecondSnapshotPath { get; set; }

        internal Snapshot FirstSnapshot { get; set; }

        internal Snapshot SecondSnapshot { get; set; }

        internal IEnumerable<FileSnapshot> FileDiff { get; private set; }

        internal IEnumerable<RegistryImportItem> RegistryDiff { get; private set; }

        internal CapturedFileTree FileTree { get; private set; }

        internal CapturedRegistryTree RegistryTree { get; private set; }

        /// <summary>
        /// Computes the registry diff lazily, only while both snapshots are set and the held diff
        /// is empty, so later calls reuse the stored result.
        /// </summary>
        internal IEnumerable<RegistryImportItem> GetRegistryDiff()
        {
            if (FirstSnapshot != null && SecondSnapshot != null && RegistryDiff.IsEmpty())
            {
                RegistryDiff = DependencyManager.Find<RegistryDiffCollector>().GetDiff(FirstSnapshot, SecondSnapshot);
            }
            return RegistryDiff;
        }

        internal void InitFileTree()
        {
            if (FirstSnapshot != null && SecondSnapshot != null)
            {
                FileDiff = DependencyManager.Find<FileDiffCollector>().GetDiff(FirstSnapshot, SecondSnapshot);
                FileTree = new CapturedFileTreeBuilder().Build(FileDiff, DependencyManager.Find<FileSystemExclusionConfig>());
            }
        }

        /// <summary>
        /// Unlike GetRegistryDiff, this always recomputes the diff when both snapshots are set,
        /// replacing any earlier one.
        /// </summary>
        internal void InitRegistryTree()
        {
            if (FirstSnapshot != null && SecondSnapshot != null)
            {
                RegistryDiff = DependencyManager.Find<RegistryDiffCollector>().GetDiff(FirstSnapshot, SecondSnapshot);
                RegistryTree = DependencyManager.Find<CapturedRegistryTreeBuilder>().Build(RegistryDiff, DependencyManager.Find<RegistryExclusionConfig>());
            }
        }
    }
}

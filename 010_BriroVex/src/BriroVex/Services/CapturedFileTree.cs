/*
 * Turns a captured directory tree into a flat list of target and source path pairs to include, and
 * holds the shared state used while building such a tree. CapturedFileTree keeps the roots, and
 * IncludedPaths walks each root, emitting either a whole directory or its individual files.
 * CapturedFileTreeBuilderContext collects directories and files keyed by path, plus error messages
 * and root directories. Both of its path dictionaries compare keys case-insensitively.
 */
using SelraTix.Commons;
using BriroVex.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriroVex.Services
{
    public class CapturedFileTree
    {
        public CapturedFileTree(ICollection<CapturedDirectory> roots)
        {
            Roots = roots;
        }

        public ICollection<CapturedDirectory> Roots { get; }
        /// <summary>
        /// The list is rebuilt on every read. For a node that is not excluded, if every child and
        /// every item is excluded, the directory itself is added as a single entry. Otherwise each
        /// included item is added on its own. A node with no children and no items also takes the
        /// first branch, because All on an empty sequence is true, so an empty included directory
        /// is still listed.
        /// </summary>
        public List<CapturedFilePath> IncludedPaths
        {
            get
            {
                var paths = new List<CapturedFilePath>();
                Roots.ForEach((root) => root.WalkTreeDownWithAction((node) =>
                {
                    if (!node.IsExcluded)
                    {
                        var allChildrenExcluded = node.Children.All((child) => child.IsExcluded);
                        var allItemsExcluded = node.Items.All((item) => item.IsExcluded);
                        if (allChildrenExcluded && allItemsExcluded)
                        {
                            paths.Add(new CapturedFilePath(node.TargetPath, node.SourcePath));
                            // This only ends the callback for this node, so its items are not
                            // added one by one; the callback returns nothing, so it cannot stop
                            // the walk.
                            return;
                        }

                        node.Items.ForEach((item) =>
                        {
                            if (!item.IsExcluded)
                            {
                                paths.Add(new CapturedFilePath(item.TargetPath, item.SourcePath));
                            }
                        });
                    }
                }));

                return paths;
            }
        }
    }

    public class CapturedFileTreeBuilderContext
    {
        public IDictionary<string, CapturedDirectory> DirectoriesByPath { get; } = new SafeKeyAccessDictionary<string, CapturedDirectory>(StringComparer.OrdinalIgnoreCase);
        public IDictionary<string, CapturedFile> FilesByPath { get; } = new SafeKeyAccessDictionary<string, CapturedFile>(StringComparer.OrdinalIgnoreCase);
        public List<string> Errors { get; } = new List<string>();
        public List<CapturedDirectory> Roots { get; } = new List<CapturedDirectory>();
    }

    public class CapturedFilePath
    {
        public CapturedFilePath(string targetPath, string sourcePath)
        {
            TargetPath = targetPath;
            SourcePath = sourcePath;
        }

        public string TargetPath { get; }
        public string SourcePath { get; }
    }
}

namespace BriroVex.Services {
    using SelraTix.Commons;
    using BriroVex.Exclusions;
    using BriroVex.Models;
    using BriroVex.Snapshots;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class CapturedFileTreeBuilder {
        private const char _delimiter = '\\';

        public CapturedFileTree Build(
            IEnumerable<FileSnapshot> fileDiff,
            FileSystemExclusionConfig exclusions) {

            var context = new CapturedFileTreeBuilderContext();

            // Add the raw paths to the tree
            foreach (var path in fileDiff.Select(item => item.FilePath)) {

                try {

                    if (Directory.Exists(path)) {

                        // It's a directory
                        AddDirectory(path, context);

                    } else if (File.Exists(path)) {

                        // It's a file
                        File.OpenRead(path).Close(); // test access to the file

                        AddFile(path, context);

                    } else {

                        // Unknown.
                        context.Errors.Add(path);

                    }
                } catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) {
                    context.Errors.Add(path);
                }
            }

            // Evaluate exclusions rules for directories
            context.DirectoriesByPath.OrderBy(entry => entry.Key).ForEach(entry => {

                // if this directory is excluded then its children are excluded
                if (exclusions.IsExcluded(entry.Key, true)) {
                    entry.Value.SetExclusionsDownTheTree(true);
                    entry.Value.Parent?.EvaluateExclusionsUpTheTree();
                }
            });

            // Now add the file items.
            context.FilesByPath.OrderBy(entry => entry.Key).ForEach(entry => {

                // check for exclusion
                if (exclusions.IsExcluded(entry.Key, false)) {
                    entry.Value.IsExcluded = true;
                    entry.Value.Parent?.EvaluateExclusionsUpTheTree();
                }
            });
            
            // Expand the roots and sort the children of all directories.
            context.Roots.ForEach(rootNode => {
                rootNode.IsExpanded = true;
                rootNode.WalkTreeDownWithAction(node => node.Sort());
            });

            return new CapturedFileTree(context.Roots);
        }

        private void AddDirectory(string path, CapturedFileTreeBuilderContext buildContext) {

            // Find all folders in order until the directory already exists in the structure
            List<string> paths = new List<string>();
            for (string directoryPath = path; directoryPath.IsNotEmpty(); directoryPath = GetDirectoryName(directoryPath))
            {
                paths.Add(directoryPath);
            }
            paths.Reverse();

            // Walk the paths to find a folder that has not been added to the structure
            // At the end of the list is the current directory
            // Walking from the root to the end ensures that the tree will not have double entries

            foreach (string directoryPath in paths)
            {
                var thisPath = directoryPath.TrimEnd(_delimiter);
                var parentPath = GetDirectoryName(thisPath)?.TrimEnd(_delimiter);

                var thisDirectory = buildContext.DirectoriesByPath[thisPath];
                var parentDirectory = buildContext.DirectoriesByPath[parentPath];

                // The new item has not been added yet?
                if (thisDirectory == null)
                {

                    // Create the new folder and add it to the structure
                    thisDirectory = new CapturedDirectory(thisPath);
                    buildContext.DirectoriesByPath[thisPath] = thisDirectory;

                    // is this a root node?
                    if (parentDirectory == null)
                    {
                        buildContext.Roots.Add(thisDirectory);
                    }
                    else
                    {
                        parentDirectory.AddChildNode(thisDirectory);
                    }
                }
            }
        }

        // The parent of a Windows path, cut at the last delimiter (null for a root such as "C:"),
        // so the tree comes out the same on every platform that reads the snapshot.
        private static string GetDirectoryName(string path) {
            var index = path.TrimEnd(_delimiter).LastIndexOf(_delimiter);
            return index > 0 ? path.Substring(0, index) : null;
        }

        private void AddFile(string path, CapturedFileTreeBuilderContext buildContext) {
            var file = buildContext.FilesByPath[path];

            // Has this item been added yet?
            if (file == null)
            {
                var parentPath = GetDirectoryName(path).TrimEnd(_delimiter);

                var parentDirectory = buildContext.DirectoriesByPath[parentPath];
                if (parentDirectory == null)
                {
                    // The directory does not exist yet, so add it.
                    AddDirectory(parentPath, buildContext);
                    parentDirectory = buildContext.DirectoriesByPath[parentPath];
                }

                // Create the file and add it to the parent directory.
                file = new CapturedFile(parentDirectory, path);
                parentDirectory.AddItem(file);
                buildContext.FilesByPath[path] = file;
            }
        }
    }
}

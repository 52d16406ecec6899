/*
 * Edits the captured file tree, where directory nodes hold file items, through commands whose
 * can-execute checks depend on the current SelectedNode or SelectedItem. Files and folders picked
 * in dialogs are merged into the selected node on a background progress dialog. Existing entries
 * are matched by name ignoring case, so adding them again updates and re-includes them instead of
 * duplicating them. Adding files, folders or a new node is followed by EvaluateExclusionsUpTheTree
 * and Roots.Refresh. A new folder starts in edit mode and is either renamed or removed when
 * editing ends. The Explorer commands open the node's target path or the file within it.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using BriroVex.Models;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Tpw.Explorer;
using System.IO;
using System.Windows.Input;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Linq;

namespace BriroVex.ViewModels
{
    public class CapturedFileManagerViewModel : CapturedItemManagerViewModel<CapturedDirectory, CapturedFile>
    {
        public CapturedFileManagerViewModel(IEnumerable<CapturedDirectory> roots) : base(roots)
        {
            AddFilesCommand = new AsyncCommandDelegate(AddFiles, CanAddFiles);
            AddDirectoriesCommand = new AsyncCommandDelegate(AddDirectories, CanAddDirectories);
            AddNewNodeCommand = new CommandDelegate(AddNewNode, CanAddNewNode);
            FinishEditingNodeCommand = new CommandDelegate(FinishEditingNode, CanFinishEditingNode);
            CancelEditingNodeCommand = new CommandDelegate(CancelEditingNode, CanCancelEditingNode);
            OpenDirectoryInExplorerCommand = new CommandDelegate(OpenDirectoryInExplorer, CanOpenDirectoryInExplorer);
            OpenFileInExplorerCommand = new CommandDelegate(OpenFileInExplorer, CanOpenFileInExplorer);
        }

        public ICommand AddFilesCommand { get; private set; }

        public ICommand AddDirectoriesCommand { get; private set; }

        public ICommand AddNewNodeCommand { get; }

        public ICommand FinishEditingNodeCommand { get; }

        public ICommand CancelEditingNodeCommand { get; }

        public ICommand OpenDirectoryInExplorerCommand { get; }

        public ICommand OpenFileInExplorerCommand { get; }

        /// <summary>
        /// Files go into the node selected when the dialog closes. DereferenceLinks is off, so
        /// picking a shortcut adds the .lnk file itself rather than its target. Cancelling the
        /// dialog or returning no names does nothing.
        /// </summary>
        public async Task AddFiles()
        {
            var dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            dlg.DereferenceLinks = false;

            var dialogResult = dlg.ShowDialog();
            if (dialogResult == true)
            {
                if (dlg.FileNames != null && dlg.FileNames.Length > 0)
                {
                    await ActionWithProgressDialog.Create()
                                                  .WithInitialMessage("Adding Files...")
                                                  .InvokeBackground(awpd =>
                                                  {
                                                      // The merge runs inside the background action.
                                                      // Afterwards, exclusion state is re-evaluated from
                                                      // the selected node upward and the roots are
                                                      // refreshed so the tree reflects the new items.
                                                      AddFilesInDirectory(SelectedNode, dlg.FileNames);
                                                      SelectedNode.EvaluateExclusionsUpTheTree();
                                                      Roots.Refresh();
                                                  });
                }
            }
        }

        private bool CanAddFiles()
        {
            return SelectedNode != null;
        }

        /// <summary>
        /// Merges file paths into one directory by file name, ignoring case. Example: adding
        /// C:\new\Setup.EXE to a node holding setup.exe repoints that item's SourcePath and clears
        /// IsExcluded. A name not already present becomes a new CapturedFile created with
        /// targetDirectory and added to it.
        /// </summary>
        private void AddFilesInDirectory(CapturedDirectory targetDirectory, IEnumerable<string> filePaths)
        {
            // The lookup is built once, before the loop, from the directory's current items.
            // ToDictionary throws if two existing items share a name ignoring case.
            var existingItems = targetDirectory.Items.ToDictionary(item => item.FileName, StringComparer.OrdinalIgnoreCase);
            foreach (var filePath in filePaths)
            {
                var fileName = Path.GetFileName(filePath);
                if (existingItems.TryGetValue(fileName, out var existingFile))
                {
                    // update existing file
                    // replace the new file
                    // uncheck the file if it was previously excluded
                    existingFile.SourcePath = filePath;
                    existingFile.IsExcluded = false;
                }
                else
                {
                    var newFile = new CapturedFile(targetDirectory, filePath);
                    targetDirectory.AddItem(newFile);
                }
            }
        }

        /// <summary>
        /// Imports whole folder hierarchies under the selected node, using a folder picker that
        /// allows several selections.
        /// </summary>
        private async Task AddDirectories()
        {
            var dlg = new CommonOpenFileDialog();
            dlg.Multiselect = true;
            dlg.IsFolderPicker = true;

            var dialogResult = dlg.ShowDialog();
            if (dialogResult == CommonFileDialogResult.Ok)
            {
                if (dlg.FileNames != null && dlg.FileNames.Count() > 0)
                {
                    await ActionWithProgressDialog.Create()
                         .WithInitialMessage("Adding Directories...")
                         .InvokeBackground(awpd =>
                         {
                             // An explicit stack walks the chosen folders depth-first without
                             // recursion. Each picked folder is first matched or created under
                             // SelectedNode. Every popped directory then has its files merged and
                             // its subfolders matched or created and pushed. Example: picking
                             // C:\Tools, which has a subfolder bin, yields a Tools node holding
                             // Tools' files, then a child bin holding bin's files.
                             var directoriesToProcess = new Stack<CapturedDirectory>();
                             dlg.FileNames.ForEach(dirPath =>
                             {
                                 var createdOrExisting = CreateDirOrUseExisting(SelectedNode, dirPath);
                                 directoriesToProcess.Push(createdOrExisting);
                             });

                             while (directoriesToProcess.Any())
                             {
                                 var directoryToProcess = directoriesToProcess.Pop();
                                 AddFilesInDirectory(directoryToProcess, Directory.EnumerateFiles(directoryToProcess.SourcePath));
                                 Directory.EnumerateDirectories(directoryToProcess.SourcePath)
                                          .ForEach(directoryPath =>
                                          {
                                              var createdOrExisting = CreateDirOrUseExisting(directoryToProcess, directoryPath);
                                              directoriesToProcess.Push(createdOrExisting);
                                          });
                             }

                             // The selected node is expanded so the imported folders are visible.
                             // Exclusions and the view are refreshed once for the whole import
                             // rather than per folder.
                             SelectedNode.IsExpanded = true;
                             SelectedNode.EvaluateExclusionsUpTheTree();
                             Roots.Refresh();
                         });
                }
            }
        }

        /// <summary>
        /// Finds the child of target whose DirectoryName equals the last segment of dirPath
        /// ignoring case (C:\Data\Logs gives Logs), or creates and attaches a new one. Either way
        /// the node ends with SourcePath set to dirPath and IsExcluded cleared, so importing a
        /// folder again re-includes it and points it at the new source.
        /// </summary>
        private CapturedDirectory CreateDirOrUseExisting(CapturedDirectory target, string dirPath)
        {
            var dirName = Path.GetFileName(dirPath);
            var dir = target.Children
                            .Where(child => dirName.Equals(child.DirectoryName, StringComparison.OrdinalIgnoreCase))
                            .FirstOrDefault();
            if (dir == null)
            {
                dir = new CapturedDirectory(dirPath);
                target.AddChildNode(dir);
            }

            if (dir.SourcePath != dirPath)
            {
                dir.SourcePath = dirPath;
            }

            if (dir.IsExcluded)
            {
                dir.IsExcluded = false;
            }
            return dir;
        }

        private bool CanAddDirectories()
        {
            return SelectedNode != null;
        }

        /// <summary>
        /// Adds a placeholder folder with a null source path under the selected node. The
        /// placeholder is selected and put in edit mode with the proposed name New Folder in
        /// TempEditedValue. Validate runs at once so its error state matches that proposed name
        /// before any typing.
        /// </summary>
        private void AddNewNode()
        {
            var newNode = new CapturedDirectory(null) { TempEditedValue = "New Folder" };
            SelectedNode.IsExpanded = true;
            SelectedNode.AddChildNode(newNode);
            SelectedNode.EvaluateExclusionsUpTheTree();
            Roots.Refresh();
            newNode.IsSelected = true;
            newNode.IsEditing = true;
            newNode.Validate();
        }

        private bool CanAddNewNode()
        {
            // A new folder can't be added while the selected node is itself being edited.
            return SelectedNode != null && !SelectedNode.IsEditing;
        }

        /// <summary>
        /// Commits the edited name only when validation passes, the text is non-empty and it
        /// differs from the current DirectoryName ignoring case. In every other case it takes the
        /// cancel path, which removes the node. Example: clearing the text removes the folder
        /// rather than keeping it unnamed.
        /// </summary>
        private void FinishEditingNode()
        {
            SelectedNode.Validate();
            if (SelectedNode.HasErrors || StringExtensions.IsEmpty(SelectedNode.TempEditedValue) || SelectedNode.TempEditedValue.Equals(SelectedNode.DirectoryName, StringComparison.OrdinalIgnoreCase))
            {
                CancelEditingNode();
            }
            else
            {
                SelectedNode.DirectoryName = SelectedNode.TempEditedValue;
                SelectedNode.IsEditing = false;
                SelectedNode.TempEditedValue = null;
            }
        }

        private bool CanFinishEditingNode()
        {
            return SelectedNode != null && SelectedNode.IsEditing;
        }

        /// <summary>
        /// Cancelling removes the selected node from its parent and moves the selection to the
        /// parent. SelectedNode must have a parent, since parent is used without a null check.
        /// </summary>
        private void CancelEditingNode()
        {
            var parent = SelectedNode.Parent;
            parent.RemoveChildNode(SelectedNode);
            Roots.Refresh();
            parent.IsSelected = true;
        }

        private bool CanCancelEditingNode()
        {
            return SelectedNode != null && SelectedNode.IsEditing;
        }

        private void OpenDirectoryInExplorer()
        {
            ExplorerWrapper.OpenWinExplorer(SelectedNode.TargetPath, false);
        }

        /// <summary>
        /// Enabled only for a non-empty TargetPath that parses as an absolute URI and exists as a
        /// directory on disk.
        /// </summary>
        private bool CanOpenDirectoryInExplorer()
        {
            if (SelectedNode == null || StringExtensions.IsEmpty(SelectedNode.TargetPath))
            {
                return false;
            }
            return IsValidDirPath(SelectedNode.TargetPath);
        }

        /// <summary>
        /// Selects the file in Explorer when it exists under the node's target path, otherwise
        /// opens the containing folder. These are the two cases CanOpenFileInExplorer accepts.
        /// </summary>
        private void OpenFileInExplorer()
        {
            var fileDirPath = SelectedNode.TargetPath;
            var filePath = Path.Combine(fileDirPath, SelectedItem.FileName);
            if (IsValidFilePath(filePath))
            {
                ExplorerWrapper.OpenWinExplorer(filePath, true);
            }
            else
            {
                ExplorerWrapper.OpenWinExplorer(fileDirPath, false);
            }
        }

        private bool CanOpenFileInExplorer()
        {
            if (SelectedItem == null || StringExtensions.IsEmpty(SelectedItem.FileName))
            {
                return false;
            }
            var fileDirPath = SelectedNode.TargetPath;
            var filePath = Path.Combine(fileDirPath, SelectedItem.FileName);
            // Enabled when the file exists or, failing that, when its folder exists, so the
            // fallback in OpenFileInExplorer always has a target.
            return IsValidFilePath(filePath) || IsValidDirPath(fileDirPath);
        }

        /// <summary>
        /// UriKind.Absolute rejects relative paths before the disk check. A rooted path such as
        /// C:\x\a.txt parses as a file URI.
        /// </summary>
        private bool IsValidFilePath(string filePath)
        {
            return Uri.TryCreate(filePath, UriKind.Absolute, out var _) && File.Exists(filePath);
        }

        private bool IsValidDirPath(string dirPath)
        {
            return Uri.TryCreate(dirPath, UriKind.Absolute, out var _) && Directory.Exists(dirPath);
        }
    }
}

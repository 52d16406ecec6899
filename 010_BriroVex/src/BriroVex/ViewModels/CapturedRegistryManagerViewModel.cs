/*
 * Manages the captured registry tree with two commands. Import lets the user pick .reg files, then
 * on a background progress dialog parses each one and feeds its entries to the tree builder,
 * starting from the shared context's RegistryTree, before refreshing the roots. Open in RegEdit
 * jumps to the selected key's target path and is enabled only when that key exists on this
 * machine.
 */
using Microsoft.Win32;
using SelraTix.Commons;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading.Tasks;
using System;

using CapturedRegistry = BriroVex.Models.CapturedRegistry;
using CapturedRegistryValue = BriroVex.Models.CapturedRegistryValue;

namespace BriroVex.ViewModels
{
    public class CapturedRegistryManagerViewModel : CapturedItemManagerViewModel<CapturedRegistry, CapturedRegistryValue>
    {
        public CapturedRegistryManagerViewModel(IEnumerable<CapturedRegistry> roots) : base(roots)
        {
            ImportRegistryCommand = new AsyncCommandDelegate(ImportRegistry);
            OpenInRegEditCommand = new CommandDelegate(OpenInRegEdit, CanOpenInRegEdit);
        }

        public ICommand ImportRegistryCommand { get; }

        public ICommand OpenInRegEditCommand { get; }

        private async Task ImportRegistry()
        {
            var filePaths = WindowManager.OpenFileDialog(".reg", "Registry Files|*.reg", true);
            await ActionWithProgressDialog.Create()
                                          .WithInitialMessage("Importing registry...")
                                          .InvokeBackground(awpd =>
                                          {
                                              var tree = DependencyManager.Find<MrpVmContext>().RegistryTree;
                                              // Each file's result becomes the input tree for the
                                              // next, so entries from all selected files
                                              // accumulate in order. The null argument is passed
                                              // where the context passes its exclusion config.
                                              foreach (var filePath in filePaths)
                                              {
                                                  var reg = new RegFile(filePath);
                                                  tree = DependencyManager.Find<Services.CapturedRegistryTreeBuilder>().Build(reg.Entries.Values, null, tree);
                                              }
                                              Roots.Refresh();
                                          });
        }

        private void OpenInRegEdit()
        {
            RegJump.Jump(SelectedNode.TargetPath);
        }

        private bool CanOpenInRegEdit()
        {
            if (SelectedNode == null || StringExtensions.IsEmpty(SelectedNode.TargetPath))
            {
                return false;
            }
            // Registry.GetValue returns null only when the key itself is missing. With a null
            // value name and string.Empty as the default, an existing key gives a non-null result
            // even if it has no default value.
            return Registry.GetValue(SelectedNode.TargetPath, null, string.Empty) != null;
        }
    }
}

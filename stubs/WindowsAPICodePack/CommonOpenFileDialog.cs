/*
 * Stand-in for the Windows API Code Pack's CommonOpenFileDialog: with IsFolderPicker it asks for
 * a folder (Windows Forms' folder browser, one folder at a time), otherwise for files.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : System.IDisposable
    {
        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public bool IsFolderPicker { get; set; }

        public bool Multiselect { get; set; }

        public IEnumerable<string> FileNames { get; private set; } = Enumerable.Empty<string>();

        public string FileName => FileNames.FirstOrDefault();

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory ?? string.Empty })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return CommonFileDialogResult.Cancel;
                    }
                    FileNames = new[] { dialog.SelectedPath };
                }
            }
            else
            {
                using (var dialog = new OpenFileDialog { Title = Title, InitialDirectory = InitialDirectory, Multiselect = Multiselect })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return CommonFileDialogResult.Cancel;
                    }
                    FileNames = dialog.FileNames;
                }
            }

            return CommonFileDialogResult.Ok;
        }

        // Each dialog above is disposed when it closes; the real one is disposed here.
        public void Dispose()
        {
        }
    }
}

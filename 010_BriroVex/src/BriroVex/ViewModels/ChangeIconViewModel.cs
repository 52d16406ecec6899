/*
 * Lets the user pick an application icon from a starting list or from icons pulled out of a chosen
 * file. Browsing copies the source into a temporary file, extracts its icons into AvailableIcons
 * and then deletes the copy. The caller reads Confirmed and SelectedIcon after the window closes,
 * and Confirmed is only set through ConfirmCommand.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.Presentation;
using Microsoft.Win32;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BriroVex.ViewModels
{
    public class ChangeIconViewModel : WindowViewModel
    {
        private Icon selectedIcon;
        public ChangeIconViewModel(System.Collections.Generic.List<Icon> icons)
        {
            BrowseIconsCommand = new CommandDelegate(BrowseIcons);
            ConfirmCommand = new CommandDelegate(() => 
            { 
                // Set before closing so the caller, reading it after the window closes, can tell a
                // confirm from a plain close.
                Confirmed = true;
                CloseWindow();
            });
            AvailableIcons = new ObservableList<Icon>();
            AvailableIcons.AddRange(icons);
        }

        private void BrowseIcons()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    DefaultExt = ".ico",
                    Filter = "(.ico,.png,.exe,.dll,.mun)|*.ico;*.png;*.exe;*.dll;*.mun"
                };

                bool? opened = openFileDialog.ShowDialog();

                // A cancelled dialog returns false or null, and nothing changes.
                if (opened == true && openFileDialog.FileName.IsNotEmpty())
                {
                    // GetMunIcons gives the path to read icons from for the chosen file, and that
                    // path, not the chosen file, is what gets copied.
                    string sourceFilePath = IconExtractor.GetMunIcons(openFileDialog.FileName);
                    string destinationPath = AppTempDirManager.GetTempFilePath();
                    // Icons are extracted from a temporary copy, which is deleted once extraction
                    // is done.
                    File.Copy(sourceFilePath, destinationPath);

                    AvailableIcons.AddRange(IconExtractor.ExtractIcons(destinationPath));

                    // An existing choice is kept. Otherwise the first icon in the whole list is
                    // selected, which is an icon from the starting list when there was one, not a
                    // newly added one.
                    if (SelectedIcon is null) 
                    { 
                        SelectedIcon = AvailableIcons.FirstOrDefault(); 
                    }

                    File.Delete(destinationPath);
                }
            }
            catch (IOException) { }
            catch (System.UnauthorizedAccessException) { }

            return;
        }

        #region COMMANDS
        public ICommand BrowseIconsCommand { get; }
        public ICommand ConfirmCommand { get; }
        #endregion

        #region PROPERTIES
        public ObservableList<Icon> AvailableIcons { get; }
        public bool Confirmed { get; private set; }
        public Icon SelectedIcon 
        { 
            get => selectedIcon; 
            set => SetProperty(ref selectedIcon, value); 
        }
        #endregion
    }
}

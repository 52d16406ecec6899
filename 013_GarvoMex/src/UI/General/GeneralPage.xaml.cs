/*
 * Code-behind for the general page that handles changes to the detection-method combo box. When
 * the user switches away from script detection while a script exists, it asks for confirmation and
 * restores the previous selection if the answer is not the primary "Yes". It then clears whichever
 * of DetectionScript and DetectionKey the new method does not use, and generates a fresh key for
 * registry detection.
 */
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using GarvoMex.UI.Settings;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using GarvoMex.AppDeployToolkit;

namespace GarvoMex.UI.General
{
    public partial class GeneralPage : Page
    {
        public GeneralPage()
        {
            this.InitializeComponent();
        }

        private async void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = (GeneralPageViewModel)this.DataContext;
            // Ignores events with no added or no removed item, such as the first selection, and
            // any change made while the view model reports a project change, so only a switch
            // between two methods is handled.
            if (e.AddedItems.Count == 0 || e.RemovedItems.Count == 0 || vm.IsProjectChanging) return;
            string addedItem = e.AddedItems[0].ToString();
            string removedItem = e.RemovedItems[0].ToString();

            if (removedItem == MwAppSettings.DetectionMethodScript
                && vm.DetectionScript.IsNotEmpty())
            {
                var confirmationResult = await Ioc.Default.GetService<IDialogManager>().ShowDialogAsync("Confirm selection",
                    "The detection script content will be cleared if detection method is changed. Are you sure you want to change detection method?",
                    "Yes",
                    "No");
                if(confirmationResult != ContentDialogResult.Primary)
                {
                    ((ComboBox)sender).SelectedItem = removedItem;
                    return;
                }
            }

            if (addedItem == MwAppSettings.DetectionMethodRegistry)
            {
                vm.DetectionScript = null;
                // Each switch to registry detection generates a new key, replacing any earlier
                // one.
                vm.DetectionKey = vm.GenerateAppDetectionKey();
            }
            else if (addedItem == MwAppSettings.DetectionMethodScript)
            {
                vm.DetectionKey = null;
            }
            else if (addedItem == MwAppSettings.DetectionMethodNone)
            {
                vm.DetectionScript = null;
                vm.DetectionKey = null;
            }
        }
    }
}

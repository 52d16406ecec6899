/*
 * Passes the base pre-action view model a selector that reads the PreRepair section from a
 * project's deployment script file.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.WinUI.Converters;
using GarvoMex.AppDeployToolkit;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace GarvoMex.UI.PreActions
{
    internal class PreRepairViewModel : BasePreActionViewModel
    {
        public PreRepairViewModel() : base((project) => project.DeployApplicationPs1File.PreRepair)
        {
        }
    }
}

/*
 * Passes the base pre-action view model a selector that reads the PreInstall section from a
 * project's deployment script file.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.WinUI.Converters;
using GarvoMex.AppDeployToolkit;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace GarvoMex.UI.PreActions
{
    internal class PreInstallViewModel : BasePreActionViewModel
    {
        public PreInstallViewModel() : base((project) => project.DeployApplicationPs1File.PreInstall)
        {
        }
    }
}

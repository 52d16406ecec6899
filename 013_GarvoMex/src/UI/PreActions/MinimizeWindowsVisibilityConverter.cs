/*
 * Converts a bound value into a Visibility for the pre-action UI. It reads the current project
 * from the app's service container and returns the converter's false result when no project is
 * loaded or the project's toolkit version is 4.1 or later. Only older projects pass the bound
 * value through.
 */
using System;
using System.Text;
using Microsoft.UI.Xaml.Data;

using CommunityToolkit.WinUI.Converters;

using GarvoMex.AppDeployToolkit;


namespace GarvoMex.UI.PreActions
{
    internal class MinimizeWindowsVisibilityConverter : Microsoft.UI.Xaml.Data.IValueConverter
    {
        /// <summary>
        /// One shared converter instance serves every call, so the false-to-Visibility mapping is
        /// the same in all three branches.
        /// </summary>
        private static readonly BoolToVisibilityConverter BoolToVisibilityConverter = new();

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            AppDeployToolkitProject? project = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<IAppDeployToolkitProjectManager>().GetProject();
            if (project == null)
            {
                return BoolToVisibilityConverter.Convert(false, targetType, parameter, language);
            }
            // Examples: 4.0 passes the bound value through, while 4.1 and 5.0 both take the false
            // branch.
            if (project.Version.Major > 4 || (project.Version.Major == 4 && project.Version.Minor >= 1))
            {
                return BoolToVisibilityConverter.Convert(false, targetType, parameter, language);
            }
            return BoolToVisibilityConverter.Convert(value, targetType, parameter, language);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Binding back from Visibility is not supported, so a two-way binding would throw
            // here.
            throw new NotImplementedException();
        }
    }
}

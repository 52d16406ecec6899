/*
 * Turns a bound boolean into a Visibility, but only for the version named in the converter
 * parameter. It looks up the current project through the service locator and delegates every
 * result to a shared BoolToVisibilityConverter, so inversion and other behaviour come from it.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.WinUI.Converters;
using GarvoMex.AppDeployToolkit;
using Microsoft.UI.Xaml.Data;
using System;
using System.Text;

namespace GarvoMex.UI.PreActions
{
    internal class ProcessesToCloseVisibilityConverter : IValueConverter
    {
        private static readonly BoolToVisibilityConverter BoolToVisibilityConverter = new();

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            AppDeployToolkitProject? appDeployToolkitProject = Ioc.Default.GetService<IAppDeployToolkitProjectManager>().GetProject();

            if (appDeployToolkitProject is null)
            {
                return BoolToVisibilityConverter.Convert(false, targetType, parameter,language);
            }

            // Compares the two values as text, so a parameter of 4 matches only a project whose
            // MajorVersion prints as 4.
            if (appDeployToolkitProject.MajorVersion.ToString() != parameter.ToString())
            {
                return BoolToVisibilityConverter.Convert(false, targetType, parameter, language);
            }

            // Project exists and versions match, so the bound value alone decides visibility.
            return BoolToVisibilityConverter.Convert(value, targetType, parameter, language);

        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Shows a captured tree node or item from its CapturedTreeVisibility flags and IsExcluded (the
 * two bound values, in that order): Hidden hides it, VisibleIfIncluded shows it only when
 * included, VisibleIfExcluded only when excluded.
 */
namespace BriroVex.Views
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using BriroVex.Models;

    public class CapturedTreeVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = values[0] is CapturedTreeVisibility v ? v : CapturedTreeVisibility.Visible;
            var isExcluded = values[1] is bool b && b;

            if (visibility.HasFlag(CapturedTreeVisibility.Hidden)
                || (visibility.HasFlag(CapturedTreeVisibility.VisibleIfIncluded) && isExcluded)
                || (visibility.HasFlag(CapturedTreeVisibility.VisibleIfExcluded) && !isExcluded))
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Shows a captured tree node or item from its CapturedTreeVisibility flags, IsExcluded and, for a
 * node, HasExcludedContent (the bound values, in that order): Hidden hides it, VisibleIfIncluded
 * shows it only when included, VisibleIfExcluded only when it or anything below it is excluded.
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
            var hasExcludedContent = values.Length > 2 ? values[2] is bool c && c : isExcluded;

            if (visibility.HasFlag(CapturedTreeVisibility.Hidden)
                || (visibility.HasFlag(CapturedTreeVisibility.VisibleIfIncluded) && isExcluded)
                || (visibility.HasFlag(CapturedTreeVisibility.VisibleIfExcluded) && !hasExcludedContent))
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

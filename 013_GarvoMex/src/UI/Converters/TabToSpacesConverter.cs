/*
 * Two one-way WinUI binding converters: one expands tabs in text to four spaces, the other shows
 * an element only while an integer lies within an inclusive range.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace GarvoMex.UI.Converters
{
    internal class TabToSpacesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if(value is string text)
            {
                return text.Replace("\t", "    "); // Replace tab with four spaces
            }
            // Any non-string value, null included, becomes null instead of being passed through.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
    internal class VisibilityBaseOnCollectionSizeConverter : IValueConverter
    {
        public int MinSize { get; set; }
        public int MaxSize { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Both bounds are inclusive: with MinSize 1 and MaxSize 3, sizes 1 to 3 give Visible,
            // while 0, 4 or any non-int value give Collapsed.
            if (value is int size && size >= MinSize && size <= MaxSize)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

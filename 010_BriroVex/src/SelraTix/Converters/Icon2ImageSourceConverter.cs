/*
 * Turns a System.Drawing Icon into a WPF bitmap frame for bindings by saving the icon to memory,
 * decoding it and returning its widest frame. Any other value, or an exception while saving or
 * decoding, yields null.
 */
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace SelraTix.Converters;
public class Icon2ImageSourceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Icon icon)
        {
            try
            {
                using MemoryStream stream = new();
                icon.Save(stream);
                stream.Position = 0;
                // OnLoad decodes the pixels before the stream is disposed, and for an icon with
                // 16- and 32-pixel frames the 32-pixel one is returned.
                return BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad)
                        .Frames
                        .OrderByDescending(f => f.Width)
                        .FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return new NotSupportedException();
    }
}

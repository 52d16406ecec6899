using GarvoMex.AppDeployToolkit;
using Microsoft.UI.Xaml.Media.Imaging;

namespace GarvoMex.UI.General;

/// <summary>
/// The logo as the General page shows it: AppIcon (its largest image) and IconMapping (each of its
/// images), made from the logo's data when the page first binds them.
/// </summary>
internal class LogoImageSource(byte[] data) : LogoSource(data)
{
    private List<BitmapImage> _iconMapping;

    public BitmapImage AppIcon => IconMapping.FirstOrDefault();

    public List<BitmapImage> IconMapping => _iconMapping ??= Images.Select(ToBitmapImage).ToList();

    private static BitmapImage ToBitmapImage(byte[] png)
    {
        var image = new BitmapImage();
        image.SetSource(new MemoryStream(png).AsRandomAccessStream());
        return image;
    }
}

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace SelraTix.Commons;

/// <summary>
/// Image conversions with System.Drawing (Windows only).
/// </summary>
public static class ImageExtensions
{
    /// <summary>
    /// The image (PNG, ICO, BMP, JPEG...) as PNG.
    /// </summary>
    public static byte[] ImageToPng(this byte[] imageBytes)
    {
        using var input = new MemoryStream(imageBytes);
        using var image = Image.FromStream(input);
        using var output = new MemoryStream();
        image.Save(output, ImageFormat.Png);
        return output.ToArray();
    }

    public static Bitmap Resize(this Image image, int width, int height)
    {
        var resized = new Bitmap(width, height);
        resized.SetResolution(image.HorizontalResolution, image.VerticalResolution);
        using var graphics = Graphics.FromImage(resized);
        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        graphics.DrawImage(image, 0, 0, width, height);
        return resized;
    }
}

/*
 * Provides an attached Source property that loads a file path or a byte array into an ImageIcon or
 * Image, scaled to the element's set Width and Height. Every change first clears the old picture.
 * The bytes are then converted to PNG, resized with System.Drawing and handed to a BitmapImage.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using SelraTix.Commons;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage.Streams;
using Image = Microsoft.UI.Xaml.Controls.Image;

namespace GarvoMex.UI.Helpers;

public static class ImageHelpers
{
	public static readonly DependencyProperty SourceProperty =
	DependencyProperty.RegisterAttached("Source", typeof(object), typeof(ImageHelpers), new PropertyMetadata(null, OnSourceChanged));

	public static object GetSource(DependencyObject d)
	{
		return d.GetValue(SourceProperty);
	}

	public static void SetSource(DependencyObject d, object value)
	{
		d.SetValue(SourceProperty, value);
	}

	private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var element = d as FrameworkElement;
		// Any target other than a FrameworkElement throws. Other FrameworkElement types pass but
		// never receive a picture.
		if (element == null) throw new ArgumentException("Not FrameworkElement");

		var icon = d as ImageIcon;
		if (icon != null)
		{
			icon.Source = null;
		}
		else
		{
			var image = d as Image;
			if (image != null) image.Source = null;
		}

		var source = GetSource(d);
		if (source == null) return;

		var width = element.Width;
		// These are the set Width and Height, not ActualWidth; an explicit 0 stops loading and
		// leaves the element cleared.
		if (width == 0)
			return;

		var height = element.Height;
		if (height == 0)
			return;

		byte[] imageBytes;
		if (source is string path)
		{
			// A missing file leaves the element empty without an error, while a source that is
			// neither a string nor a byte array throws.
			if (!File.Exists(path))
				return;

			imageBytes = File.ReadAllBytes(path);
		}
		else if (source is byte[] bytes)
		{
			imageBytes = bytes;
		}
		else
			throw new ArgumentException("Invalid source.");

		var imageIcon = d as ImageIcon;
		if (imageIcon != null)
		{
			imageIcon.Source = ToImageSource(imageBytes, new System.Drawing.Size((int)width, (int)height));
		}
		else
		{
			var image = d as Image;
			if (image != null)
			{
				image.Source = ToImageSource(imageBytes, new System.Drawing.Size((int)width, (int)height));
			}
		}
	}

	private static BitmapImage ToImageSource(byte[] imageBytes, System.Drawing.Size size)
	{
		using (MemoryStream ms = new MemoryStream(imageBytes.ImageToPng()))
		{
			BitmapImage bitmapImage = new BitmapImage();
			// Only a positive size takes the resize path; otherwise the converted bytes are set
			// directly.
			if (size.Height > 0 && size.Width > 0)
			{
				using (System.Drawing.Image image = System.Drawing.Image.FromStream(ms))
				using (Bitmap resized = image.Resize(size.Width, size.Height))
				using (MemoryStream memory = new MemoryStream())
				{
					resized.Save(memory, ImageFormat.Png);
					// The stream is rewound after Save so that SetSource reads the PNG from its
					// start.
					memory.Position = 0;
					using (IRandomAccessStream stream = memory.AsRandomAccessStream())
					{
						bitmapImage.SetSource(stream);
					}
				}
			}
			else
			{
				bitmapImage.SetSource(ms.AsRandomAccessStream());
			}

			return bitmapImage;
		}
	}
}

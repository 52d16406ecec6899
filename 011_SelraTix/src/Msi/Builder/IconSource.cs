using System.Drawing;
using System.IO;

namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// The product icon of a package, as the bytes of an .ico file.
    /// </summary>
    public class IconSource
    {
        private IconSource(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }

        /// <summary>
        /// The icon's .ico bytes; null for no icon.
        /// </summary>
        public static IconSource FromIcon(Icon icon)
        {
            if (icon == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                icon.Save(stream);
                return new IconSource(stream.ToArray());
            }
        }
    }
}

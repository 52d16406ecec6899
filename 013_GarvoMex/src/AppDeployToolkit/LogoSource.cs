using SelraTix.Commons;

namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// The application's logo image (PNG or ICO), kept as bytes.
/// </summary>
public class LogoSource
{
    private static readonly byte[] PngSignature = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A];

    private IReadOnlyList<byte[]> _images;

    /// <summary>
    /// The logo of an image file, or of a program: its first icon (the program itself is not kept).
    /// </summary>
    public LogoSource(string filePath) : this(ReadLogo(filePath))
    {
    }

    public LogoSource(byte[] data)
    {
        Data = data;
    }

    public byte[] Data { get; }

    /// <summary>
    /// The logo's images as PNG, the largest first: a PNG as it is, each image of an icon converted.
    /// </summary>
    public IReadOnlyList<byte[]> Images => _images ??= ReadImages(Data);

    private static byte[] ReadLogo(string filePath)
    {
        if (!Path.GetExtension(filePath).Equals(".exe", StringComparison.OrdinalIgnoreCase))
            return File.ReadAllBytes(filePath);

        using Stream icon = IconExtractor.ExtractIconAsStream(filePath, 0);
        using MemoryStream data = new();
        icon?.CopyTo(data);
        return icon == null ? null : data.ToArray();
    }

    private static List<byte[]> ReadImages(byte[] data)
    {
        if (data == null || data.Length < 6)
            return [];
        if (data.AsSpan().StartsWith(PngSignature))
            return [data];
        if (BitConverter.ToUInt16(data, 0) != 0 || BitConverter.ToUInt16(data, 2) != 1)
            return [];

        // Each directory entry of the icon as an icon of its own (header, entry with offset 22, image).
        var images = new List<(int Size, byte[] Png)>();
        for (int i = 0, entry = 6; i < BitConverter.ToUInt16(data, 4) && entry + 16 <= data.Length; i++, entry += 16)
        {
            int length = BitConverter.ToInt32(data, entry + 8), offset = BitConverter.ToInt32(data, entry + 12);
            if (offset < 0 || length <= 0 || offset + length > data.Length)
                continue;

            byte[] single = [0, 0, 1, 0, 1, 0, .. data.AsSpan(entry, 12), 22, 0, 0, 0, .. data.AsSpan(offset, length)];
            using MemoryStream png = IconExtractor.ExtractIconAsStream(new MemoryStream(single));
            if (png != null)
                images.Add(((data[entry] == 0 ? 256 : data[entry]) * (data[entry + 1] == 0 ? 256 : data[entry + 1]), png.ToArray()));
        }
        return images.OrderByDescending(image => image.Size).Select(image => image.Png).ToList();
    }
}

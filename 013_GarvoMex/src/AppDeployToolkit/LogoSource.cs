namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// The application's logo image (PNG or ICO), kept as bytes.
/// </summary>
public class LogoSource
{
    public LogoSource(string filePath) : this(File.ReadAllBytes(filePath))
    {
    }

    public LogoSource(byte[] data)
    {
        Data = data;
    }

    public byte[] Data { get; }
}

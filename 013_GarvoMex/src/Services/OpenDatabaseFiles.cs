namespace GarvoMex.Services;

/// <summary>
/// The files OpenDatabaseService opens: the MSI (or MSP) and the transform to apply to it.
/// </summary>
public class OpenDatabaseFiles
{
    public string MsiPath { get; set; }

    public string MstPath { get; set; }

    /// <summary>
    /// True when the files to open were all found (a lone transform found its MSI).
    /// </summary>
    public bool CollectionCompleted { get; set; }
}

namespace GarvoMex.Services;

/// <summary>
/// Finds the command builder registered for a file's extension (case-insensitive).
/// </summary>
public class ExecuteInstallerCommandBuilderLocator
{
    private readonly IEnumerable<IExecuteInstallerCommandBuilder> _builders;

    public ExecuteInstallerCommandBuilderLocator(IEnumerable<IExecuteInstallerCommandBuilder> builders)
    {
        _builders = builders;
    }

    /// <returns>The builder, or null when none takes the extension.</returns>
    public IExecuteInstallerCommandBuilder FindBuilder(string filePath)
    {
        string extension = Path.GetExtension(filePath);
        return _builders.FirstOrDefault(builder => string.Equals(builder.SupportedFileExtension(), extension, StringComparison.OrdinalIgnoreCase));
    }
}

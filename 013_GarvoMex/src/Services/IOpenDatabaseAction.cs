using SelraTix.Commons;

namespace GarvoMex.Services;

/// <summary>
/// One step of opening the database files; OpenDatabaseService runs the registered steps that
/// support the files, by Order.
/// </summary>
public interface IOpenDatabaseAction
{
    void Execute(OpenDatabaseFiles files, ProgressCallback progress);

    bool IsSupported(OpenDatabaseFiles files);

    int Order();
}

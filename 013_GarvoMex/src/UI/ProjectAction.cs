namespace GarvoMex.UI;

/// <summary>
/// What happens to the project, as the project manager tells its processors
/// (IProjectActionProcessor). Load, Loading, Populating, New and Create are the names the pages
/// read for a project that comes in (new from a template or opened): they are Open.
/// </summary>
[Flags]
public enum ProjectAction
{
    Open = 1,
    Load = Open,
    Loading = Open,
    Populating = Open,
    New = Open,
    Create = Open,
    Close = 2,
    Saving = 4,
    Saved = 8,
    SoftSaved = 16,
    Modified = 32,
    ReadScript = 64,
    WriteScript = 128,
}

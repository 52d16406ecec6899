using GarvoMex.AppDeployToolkit;

namespace GarvoMex.UI;

/// <summary>
/// The open project: new, open, save, close, and the script text the editor works on.
/// </summary>
internal interface IAppDeployToolkitProjectManager
{
    Task New(string template);

    /// <summary>
    /// Opens the project folder; without a path the user picks it.
    /// </summary>
    Task Open(string? path = null);

    Task Save();

    Task SaveAs();

    Task<bool> SaveAsTemplate(string location);

    Task Close();

    void OpenScript(string script);

    string SaveScript();

    AppDeployToolkitProject? GetProject();

    bool IsModified();

    /// <summary>
    /// Runs nextAction unless the user cancels the "unsaved changes" question or chooses Save and the project is not saved.
    /// </summary>
    Task CheckIfSaveNeeded(Action nextAction);
}

using GarvoMex.AppDeployToolkit;

namespace GarvoMex.UI.Startup;

/// <summary>
/// One entry of the start page's recent list.
/// </summary>
internal class RecentlyOpenedProjectViewModel
{
    public RecentlyOpenedProjectViewModel(AppDeployToolkitProject project)
    {
        FullPath = project.Path;
        Name = Path.GetFileName(project.Path.TrimEnd('\\', '/'));
        Version = project.Version.ToString();
    }

    public string Name { get; }

    public string FullPath { get; }

    public string Version { get; }
}

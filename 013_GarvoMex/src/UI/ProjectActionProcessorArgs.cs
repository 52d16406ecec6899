using GarvoMex.AppDeployToolkit;

namespace GarvoMex.UI;

/// <summary>
/// One project action for the processors; a processor sets Handled to stop the ones after it.
/// </summary>
public class ProjectActionProcessorArgs
{
    public ProjectActionProcessorArgs(ProjectAction action, AppDeployToolkitProject project)
    {
        Action = action;
        Project = project;
    }

    public ProjectAction Action { get; }

    public AppDeployToolkitProject Project { get; }

    public bool Handled { get; set; }
}

namespace GarvoMex.UI;

internal interface IProjectActionProcessor
{
    #region Public methods

    /// <summary>
    /// Handles different project events. This interface only knows how to process them.
    /// </summary>
    /// <param name="args">Project action state and related arguments</param>
    void Process(ProjectActionProcessorArgs args);

    /// <summary>
    /// Execution order of the processors. Processors are expected to have different order,
    /// because some are more specific than the other. If processors were bound to specific
    /// controls (as they were originally designed), we'd never need it.
    /// </summary>
    /// <param name="args">Project action state and related arguments</param>
    public int Order(ProjectActionProcessorArgs args) => 0;

    #endregion
}

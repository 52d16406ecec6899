namespace GarvoMex.UI;

using System.Threading.Tasks;

internal interface IAsyncProjectActionProcessor : IProjectActionProcessor
{
    #region Public methods

    /// <summary>
    /// Handles different project events. This interface only knows how to process them.
    /// </summary>
    /// <param name="args">Project action state and related arguments</param>
    /// <returns>Awaitable task</returns>
    Task ProcessAsync(ProjectActionProcessorArgs args);
    void IProjectActionProcessor.Process(ProjectActionProcessorArgs args) => throw new System.NotSupportedException();

    #endregion
}

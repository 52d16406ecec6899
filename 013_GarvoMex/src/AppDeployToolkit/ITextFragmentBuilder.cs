namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// Turns a script text into a fragment tree.
/// </summary>
public interface ITextFragmentBuilder<out T> where T : ITextFragment
{
    T Build(string text);
}

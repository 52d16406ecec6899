namespace GarvoMex.AppDeployToolkit.RegularExpressions;

/// <summary>
/// Converts the text of a matched group to a value and back.
/// </summary>
public interface IGroupTransformation<T>
{
    T Read(string groupText);

    string Write(T value);
}

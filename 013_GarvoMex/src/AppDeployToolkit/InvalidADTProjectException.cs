namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// Thrown when a folder is not a toolkit project that can be opened.
/// </summary>
public class InvalidADTProjectException : Exception
{
    public InvalidADTProjectException(string message) : base(message)
    {
    }
}

namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// A piece of script text. Concatenating the Text of a script's fragments gives the script back.
/// </summary>
public interface ITextFragment
{
    string Text { get; set; }
}

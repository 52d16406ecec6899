namespace GarvoMex.AppDeployToolkit.RegularExpressions;

/// <summary>
/// An assignment of $true or $false (" = $true"). No assignment reads as false.
/// </summary>
public class BooleanAssignmentTransformation : IGroupTransformation<bool>
{
    public virtual bool Read(string groupText)
    {
        return (groupText ?? string.Empty).TrimStart(' ', '\t', '=').Trim().Equals("$true", StringComparison.OrdinalIgnoreCase);
    }

    public virtual string Write(bool value)
    {
        return value ? " = $true" : " = $false";
    }
}

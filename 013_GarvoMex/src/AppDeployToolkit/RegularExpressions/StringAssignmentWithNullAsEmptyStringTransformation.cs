namespace GarvoMex.AppDeployToolkit.RegularExpressions;

/// <summary>
/// A string assignment that always stays: null reads and writes as the empty string ('').
/// </summary>
public class StringAssignmentWithNullAsEmptyStringTransformation : StringAssignmentTransformation
{
    public override string Read(string groupText)
    {
        return base.Read(groupText) ?? string.Empty;
    }

    public override string Write(string value)
    {
        return base.Write(value ?? string.Empty);
    }
}

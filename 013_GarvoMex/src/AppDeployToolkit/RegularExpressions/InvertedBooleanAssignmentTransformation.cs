namespace GarvoMex.AppDeployToolkit.RegularExpressions;

/// <summary>
/// A $true/$false assignment that holds the opposite of the value (e.g. $AllowRebootPassThru for SuppressRebootPassThru).
/// </summary>
public class InvertedBooleanAssignmentTransformation : BooleanAssignmentTransformation
{
    public override bool Read(string groupText)
    {
        return !base.Read(groupText);
    }

    public override string Write(bool value)
    {
        return base.Write(!value);
    }
}

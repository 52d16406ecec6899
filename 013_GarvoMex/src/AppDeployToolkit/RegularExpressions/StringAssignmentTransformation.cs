using System.Text.RegularExpressions;

namespace GarvoMex.AppDeployToolkit.RegularExpressions;

/// <summary>
/// An assignment of a quoted string: " = 'value'" (or "value" in double quotes, or after a type
/// cast such as [version]'1.0'). No assignment reads as null, and null writes no assignment.
/// </summary>
public class StringAssignmentTransformation : IGroupTransformation<string>
{
    private static readonly Regex Assignment = new(@"^\s*=?\s*(?:\[[\w.]+\]\s*)?(?<q>['""])(?<v>.*)\k<q>\s*$", RegexOptions.Singleline);

    public virtual string Read(string groupText)
    {
        Match match = Assignment.Match(groupText ?? string.Empty);
        if (!match.Success)
            return null;

        string quote = match.Groups["q"].Value;
        return ScriptUtils.UnEscapeString(match.Groups["v"].Value, quote);
    }

    public virtual string Write(string value)
    {
        return value == null ? string.Empty : " = '" + ScriptUtils.EscapeString(value, "'") + "'";
    }
}

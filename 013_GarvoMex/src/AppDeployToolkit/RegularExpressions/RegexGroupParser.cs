using System.Text.RegularExpressions;

namespace GarvoMex.AppDeployToolkit.RegularExpressions;

/// <summary>
/// Reads and writes one value in a script: the first of the given groups of the pattern holds the
/// value's text, and the transformation (a type implementing IGroupTransformation&lt;T&gt;) turns that
/// text into a value and back. Without a transformation the group text is the value. Patterns are
/// matched case-insensitively, with ^ and $ at line ends.
/// </summary>
public class RegexGroupParser<T>
{
    private readonly Regex _regex;
    private readonly int _group;
    private readonly IGroupTransformation<T> _transformation;

    public RegexGroupParser(string pattern, int[] groups, Type transformation)
    {
        _regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
        _group = groups[0];
        _transformation = transformation == null ? null : (IGroupTransformation<T>)Activator.CreateInstance(transformation);
    }

    /// <summary>
    /// The value, or its default when the pattern is not found; an absent string reads as empty.
    /// </summary>
    public T Read(string content)
    {
        T value = ReadWithNull(content);
        if (value == null && typeof(T) == typeof(string))
            return (T)(object)string.Empty;
        return value;
    }

    /// <summary>
    /// The value, or null (default) when the pattern is not found.
    /// </summary>
    public T ReadWithNull(string content)
    {
        Match match = content == null ? Match.Empty : _regex.Match(content);
        if (!match.Success)
            return default;

        Group group = match.Groups[_group];
        if (_transformation != null)
            return _transformation.Read(group.Success ? group.Value : string.Empty);
        return group.Success ? (T)(object)group.Value : default;
    }

    /// <summary>
    /// Puts the value into the group's place; the content is returned unchanged when the pattern
    /// is not found or already holds the value. An absent optional group is written after the
    /// groups before it.
    /// </summary>
    public string Write(string content, T value)
    {
        Match match = content == null ? Match.Empty : _regex.Match(content);
        if (!match.Success || Equals(ReadWithNull(content), value))
            return content;

        string text = _transformation != null ? _transformation.Write(value) : (string)(object)value ?? string.Empty;
        Group group = match.Groups[_group];
        int start, length = 0;
        if (group.Success)
        {
            start = group.Index;
            length = group.Length;
        }
        else
        {
            start = match.Index;
            for (int i = 1; i < _group; i++)
            {
                if (match.Groups[i].Success)
                    start = match.Groups[i].Index + match.Groups[i].Length;
            }
        }

        return content[..start] + text + content[(start + length)..];
    }
}

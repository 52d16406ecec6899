namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// An upgrade action kept in the script as a region ("#region RemoveMSI_ProductCode" ... "#endregion").
/// The region is written again from the action's values when they differ from the values it was
/// read with; a region that was not changed keeps its text.
/// </summary>
public abstract class BaseUpgradeAction : IUpgradeAction
{
    private static readonly Ps1FileFragmentBuilder FragmentBuilder = new();

    private readonly RegionFragment _region;
    private readonly string _regionName;
    private string _readBody;

    protected BaseUpgradeAction(string regionName, int level)
    {
        _regionName = regionName;
        _region = new RegionFragment(level);
    }

    protected BaseUpgradeAction(RegionFragment region)
    {
        _regionName = region.RegionName;
        _region = region;
    }

    public CompositeTextFragment Fragment
    {
        get
        {
            string body = BuildBody();
            if (body != _readBody)
            {
                string padding = ScriptUtils.CalculatePadding(_region.Depth);
                string nl = Environment.NewLine;
                string text = padding + RegionFragment.RegionMarker + " " + _regionName + nl
                              + string.Concat(ScriptUtils.ReadLines(body).Select(line => padding + line + nl))
                              + padding + RegionFragment.EndRegionMarker;
                _region.Children.Clear();
                _region.Children.AddRange(((CompositeTextFragment)FragmentBuilder.Build(text).Children[0]).Children);
                _readBody = body;
            }

            return _region;
        }
    }

    /// <summary>
    /// The text of the region, markers included.
    /// </summary>
    protected string RegionText => _region.Text;

    /// <summary>
    /// The lines inside the region, without indentation, built from the action's values.
    /// </summary>
    protected abstract string BuildBody();

    /// <summary>
    /// Called once the values have been read from the region, so an unchanged action keeps its text.
    /// </summary>
    protected void ValuesRead()
    {
        _readBody = BuildBody();
    }

    protected static string Quote(string value) => ScriptUtils.Quote(value);

    protected static string DoubleQuote(string value) => "\"" + ScriptUtils.EscapeString(value ?? string.Empty, "\"") + "\"";

    /// <summary>
    /// The text of a quoted argument value or variable assignment, unquoted and unescaped.
    /// </summary>
    protected static string Unquote(string value) => ShowInstallWelcomeCommand.ReadString(value?.Trim());

    /// <summary>
    /// The value of a line "$name = 'value'" in the region.
    /// </summary>
    protected string ReadVariable(string name) =>
        new RegularExpressions.RegexGroupParser<string>($@"^\s*\${name}(\s*=\s*(?:'.*'|"".*""))\s*$", [1], typeof(RegularExpressions.StringAssignmentWithNullAsEmptyStringTransformation)).Read(RegionText);

    /// <summary>
    /// The command line of the region that starts with the command name.
    /// </summary>
    protected string FindCommandLine(string command) =>
        ScriptUtils.ReadLines(RegionText).Select(line => line.Trim()).FirstOrDefault(line => line.StartsWith(command, StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
}

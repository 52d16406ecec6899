namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// One phase of the deployment script (pre-install, install, post-install...). The phase starts
/// after its marker comments (v3 "##* PRE-INSTALLATION", v4 "## MARK: Pre-Install") and ends at the
/// next marker comment or at the closing brace of the block that holds it. Its fragments are
/// gathered into one composite, so the script text stays the same.
/// </summary>
public abstract class PhaseScript
{
    protected PhaseScript(RootFragment psFile, string v3Name, string v4Name)
    {
        Fragment = FindPhase(psFile, ["##* " + v3Name, "##* MARK: " + v3Name, "## MARK: " + v4Name]);
    }

    public bool IsMatch => Fragment != null;

    internal CompositeTextFragment Fragment { get; }

    private static CompositeTextFragment FindPhase(CompositeTextFragment container, string[] markers)
    {
        for (int i = 0; i < container.Children.Count; i++)
        {
            ITextFragment child = container.Children[i];
            if (child is CommentFragment && markers.Any(marker => marker.Equals(child.Text.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                return GroupPhase(container, i);
            }

            if (child is CompositeTextFragment composite and not PhaseFragment)
            {
                var phase = FindPhase(composite, markers);
                if (phase != null)
                    return phase;
            }
        }

        return null;
    }

    private static CompositeTextFragment GroupPhase(CompositeTextFragment container, int markerIdx)
    {
        var children = container.Children;
        int start = markerIdx + 1;
        // The marker lines that follow the phase title belong to the header
        while (start + 1 < children.Count && IsBlank(children[start]) && IsMarker(children[start + 1]))
        {
            start += 2;
        }

        int end = start;
        while (end < children.Count && !IsMarker(children[end]))
        {
            end++;
        }

        // The closing brace of the function or block stays outside
        if (end == children.Count && end > start && container is not RootFragment && children[end - 1].Text.Trim() == "}")
        {
            end--;
        }

        var phase = new PhaseFragment(container.Depth);
        phase.Children.AddRange(children.GetRange(start, end - start));
        children.RemoveRange(start, end - start);
        children.Insert(start, phase);
        return phase;
    }

    private static bool IsBlank(ITextFragment fragment) => fragment is TextFragment && string.IsNullOrWhiteSpace(fragment.Text);

    private static bool IsMarker(ITextFragment fragment) => fragment is CommentFragment && ScriptUtils.IsInstallPhaseMarkerComment(fragment.Text);

    private class PhaseFragment : CompositeTextFragment
    {
        public PhaseFragment(int depth) : base(depth)
        {
        }
    }
}

/// <summary>
/// A phase whose whole content is edited as one script: install, uninstall or repair.
/// </summary>
public abstract class MainPhaseScript : PhaseScript
{
    private readonly ITextFragmentBuilder<RootFragment> _builder;

    protected MainPhaseScript(RootFragment psFile, ITextFragmentBuilder<RootFragment> builder, string v3Name, string v4Name)
        : base(psFile, v3Name, v4Name)
    {
        _builder = builder;
    }

    /// <summary>
    /// The phase's content without its indentation and the blank lines around it.
    /// </summary>
    public string Script
    {
        get
        {
            if (Fragment == null)
                return null;

            string padding = ScriptUtils.CalculatePadding(Fragment.Depth);
            var lines = ScriptUtils.ReadLines(Fragment.Text)
                .Select(line => line.StartsWith(padding) ? line[padding.Length..] : line.TrimStart())
                .SkipWhile(string.IsNullOrWhiteSpace).Reverse()
                .SkipWhile(string.IsNullOrWhiteSpace).Reverse();
            return string.Join(Environment.NewLine, lines);
        }
        set
        {
            if (Fragment == null || (value ?? string.Empty) == Script)
                return;

            string nl = Environment.NewLine;
            string padding = ScriptUtils.CalculatePadding(Fragment.Depth);
            string text = nl + nl;
            if (!string.IsNullOrWhiteSpace(value))
            {
                text += string.Join(nl, ScriptUtils.ReadLines(value.Trim('\r', '\n')).Select(line => line.Length > 0 ? padding + line : line)) + nl + nl;
            }
            text += nl;

            Fragment.Children.Clear();
            Fragment.Children.AddRange(_builder.Build(text).Children);
        }
    }
}

public class InstallScript : MainPhaseScript
{
    public InstallScript(RootFragment psFile, ITextFragmentBuilder<RootFragment> builder) : base(psFile, builder, "INSTALLATION", "Install")
    {
    }
}

public class UninstallScript : MainPhaseScript
{
    public UninstallScript(RootFragment psFile, ITextFragmentBuilder<RootFragment> builder) : base(psFile, builder, "UNINSTALLATION", "Uninstall")
    {
    }
}

public class RepairScript : MainPhaseScript
{
    public RepairScript(RootFragment psFile, ITextFragmentBuilder<RootFragment> builder) : base(psFile, builder, "REPAIR", "Repair")
    {
    }
}

public class PostInstallScript : PostPhaseScript
{
    public PostInstallScript(RootFragment psFile, AdtVersion version) : base(psFile, version, "POST-INSTALLATION", "Post-Install")
    {
    }
}

public class PostUninstallScript : PostPhaseScript
{
    public PostUninstallScript(RootFragment psFile, AdtVersion version) : base(psFile, version, "POST-UNINSTALLATION", "Post-Uninstall")
    {
    }
}

public class PostRepairScript : PostPhaseScript
{
    public PostRepairScript(RootFragment psFile, AdtVersion version) : base(psFile, version, "POST-REPAIR", "Post-Repair")
    {
    }
}

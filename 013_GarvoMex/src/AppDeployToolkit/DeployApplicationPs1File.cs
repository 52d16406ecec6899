namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// The deployment script of a project. Setting Text parses it into fragments and reads the session
/// variables and phases from them; Write() puts the edits back into Text.
/// </summary>
public abstract class DeployApplicationPs1File
{
    private static readonly ITextFragmentBuilder<RootFragment> FragmentBuilder = new Ps1FileFragmentBuilder();

    private string _text;
    private RootFragment _root;

    protected DeployApplicationPs1File(string text)
    {
        Text = text;
    }

    public string Text
    {
        get => _text;
        set
        {
            _text = value ?? string.Empty;
            _root = FragmentBuilder.Build(_text);
            InitFragments(_root, FragmentBuilder);
            ((AdtSessionVariables)SessionVariables).Read(_text);
        }
    }

    public IAdtSessionVariables SessionVariables { get; protected set; }

    public PreInstallScript PreInstall { get; protected set; }
    public InstallScript Install { get; protected set; }
    public PostInstallScript PostInstall { get; protected set; }
    public PreUninstallScript PreUninstall { get; protected set; }
    public UninstallScript Uninstall { get; protected set; }
    public PostUninstallScript PostUninstall { get; protected set; }
    public PreRepairScript PreRepair { get; protected set; }
    public RepairScript Repair { get; protected set; }
    public PostRepairScript PostRepair { get; protected set; }

    /// <summary>
    /// Writes the edits made through the phases and the session variables into Text.
    /// </summary>
    public void Write()
    {
        string text = _root.Text;
        ((AdtSessionVariables)SessionVariables).Write(ref text);
        Text = text;
    }

    protected abstract void InitFragments(RootFragment psFile, ITextFragmentBuilder<RootFragment> ps1FileFragmentBuilder);
}

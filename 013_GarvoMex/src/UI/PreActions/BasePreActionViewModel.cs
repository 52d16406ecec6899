/*
 * Edits the pre-installation settings of a deployment script through observable properties that
 * the settings page binds to. DoRead copies values out of the pre-install fragment that the
 * injected provider builds for a project, DoWrite copies them back, and DoReset clears them.
 * Messages about loaded or added installers append their executables to the process list and
 * switch the welcome on. ReactOnPropertyChange keeps dependent settings consistent, and copies
 * AppProcessesToClose to the other instances of this class.
 */
using System.ComponentModel;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using GarvoMex.AppDeployToolkit;
using SelraTix.Package;
using IAdtSessionVariables = GarvoMex.AppDeployToolkit.V41.IAdtSessionVariables;
using GarvoMex.UI.Messages;
using Microsoft.Extensions.DependencyInjection;

namespace GarvoMex.UI.PreActions;

internal partial class BasePreActionViewModel : AbstractAppDeployToolkitViewModel
{
    [ObservableProperty]
    private bool _showInstallationWelcome;

    /// <summary>
    /// Literal process list written straight into the welcome command; used when the script's
    /// session variables are not IAdtSessionVariables.
    /// </summary>
    [ObservableProperty]
    private string? _processesToClose;

    /// <summary>
    /// Process list stored in the IAdtSessionVariables session variables; the welcome command then
    /// refers to it by variable name.
    /// </summary>
    [ObservableProperty]
    private string? _appProcessesToClose;

    [ObservableProperty]
    private int _countdownTime;

    /// <summary>
    /// True once CountdownTime has been filled with a default for a non-empty process list, so
    /// later additions to the list keep the current countdown.
    /// </summary>
    [ObservableProperty]
    private bool _countdownTimeDefaulted;

    /// <summary>
    /// One three-way choice that is stored in the script as two booleans, AllowDefer and
    /// AllowDeferCloseApps.
    /// </summary>
    [ObservableProperty]
    private AllowDefer _allowDefer;

    [ObservableProperty]
    private int _deferTimes;

    [ObservableProperty]
    private bool _minimizeWindows;

    [ObservableProperty]
    private bool _blockExecution;

    [ObservableProperty]
    private bool _showCustomMessage;

    [ObservableProperty]
    private string? _customMessageText;

    [ObservableProperty]
    private bool _showInstallationProgress;

    [ObservableProperty]
    private bool _isForceCountdownTime;

    public IReadOnlyCollection<AllowDefer> AllowDeferValues { get; } =
    [
        AllowDefer.DontAllow,
        AllowDefer.Allow,
        AllowDefer.AllowOnlyIfHaveRunningApps
    ];

    /// <summary>
    /// Called afresh in DoRead, DoWrite and EvaluateIfEditable, so each of them works on the
    /// fragment for the project it is given.
    /// </summary>
    private readonly Func<AppDeployToolkitProject, IPreInstallPhaseFragment> _preInstallPhaseFragmentProvider;
    
    public BasePreActionViewModel(Func<AppDeployToolkitProject, IPreInstallPhaseFragment> preInstallPhaseFragmentProvider)
    {
        _preInstallPhaseFragmentProvider = preInstallPhaseFragmentProvider;

        Messenger.Register<MainInstallerLoadedMessage>(this, (r, m) =>
        {
            AppendProcessesToClose(m.Executables);
        });
        Messenger.Register<InstallerAddedToInstallationMessage>(this, (r, m) =>
        {
            AppendProcessesToClose(m.Executables);
        });
        Messenger.Register<InstallerAddedToUninstallationMessage>(this, (r, m) =>
        {
            AppendProcessesToClose(m.Executables);
        });

        // Subscribing to this object's own events makes the cascades in ReactOnPropertyChange run
        // for every setter call, including those made by DoRead and DoReset.
        PropertyChanged += ReactOnPropertyChange;
    }

    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        var fragment = _preInstallPhaseFragmentProvider(project);
        // ShowInstallationWelcome is assigned before the other welcome options, because switching
        // it off clears them; the values read afterwards then stand.
        ShowInstallationWelcome = fragment.ShowInstallWelcomeCommand.ShowInstallationWelcome;
        // Processes to close handling
        if(project.DeployApplicationPs1File.SessionVariables is IAdtSessionVariables adtSessionVariables)
        {
            ProcessesToClose = null;
            AppProcessesToClose = adtSessionVariables.AppProcessesToClose;
        }
        else
        {
            ProcessesToClose = fragment.ShowInstallWelcomeCommand.ProcessesToClose;
            AppProcessesToClose = null;
        }
        // The countdown is read after the process lists, because setting a non-empty list can put
        // a default countdown of 3600 or 1800.
        IsForceCountdownTime = fragment.ShowInstallWelcomeCommand.IsForceCountdownTime;
        CountdownTime = fragment.ShowInstallWelcomeCommand.CountdownTime;
        // If both flags are set in the script, Allow wins over AllowOnlyIfHaveRunningApps.
        if (fragment.ShowInstallWelcomeCommand.AllowDefer)
        {
            AllowDefer = AllowDefer.Allow;
        }
        else if (fragment.ShowInstallWelcomeCommand.AllowDeferCloseApps)
        {
            AllowDefer = AllowDefer.AllowOnlyIfHaveRunningApps;
        }
        else
        {
            AllowDefer = AllowDefer.DontAllow;
        }
        // DeferTimes is read after AllowDefer, because changing AllowDefer sets it to 0 or 3.
        DeferTimes = fragment.ShowInstallWelcomeCommand.DeferTimes;
        MinimizeWindows = fragment.ShowInstallWelcomeCommand.MinimizeWindows;
        BlockExecution = fragment.ShowInstallWelcomeCommand.BlockExecution;
        ShowCustomMessage = fragment.ShowInstallPromptCommand.ShowCustomMessage;
        CustomMessageText = fragment.ShowInstallPromptCommand.CustomMessageText;
        ShowInstallationProgress = fragment.ShowInstallProgressCommand.ShowInstallationProgress;
    }

    protected override void DoWrite(AppDeployToolkitProject project)
    {
        var fragment = _preInstallPhaseFragmentProvider(project);
        fragment.ShowInstallWelcomeCommand.ShowInstallationWelcome = ShowInstallationWelcome;
        // Processes to close handling
        if(project.DeployApplicationPs1File.SessionVariables is IAdtSessionVariables adtSessionVariables)
        {
            adtSessionVariables.AppProcessesToClose = AppProcessesToClose;
            // A list that is empty, or only an empty literal such as "@( )" or "''", leaves the
            // welcome command without a process list. Any other list makes it refer to the session
            // variable.
            if(AppProcessesToClose.IsNotEmpty() && !EmptyProcessesToCloseArrayMatcher().Match(AppProcessesToClose!).Success)
            {
                fragment.ShowInstallWelcomeCommand.ProcessesToClose = "$adtSession.AppProcessesToClose";
            }
            else
            {
                fragment.ShowInstallWelcomeCommand.ProcessesToClose = null;
            }
        }
        else
        {
            fragment.ShowInstallWelcomeCommand.ProcessesToClose = ProcessesToClose;
        }
        fragment.ShowInstallWelcomeCommand.IsForceCountdownTime = IsForceCountdownTime;
        fragment.ShowInstallWelcomeCommand.CountdownTime = CountdownTime;
        // At most one of the two flags becomes true; DontAllow writes both as false.
        fragment.ShowInstallWelcomeCommand.AllowDefer = AllowDefer == AllowDefer.Allow;
        fragment.ShowInstallWelcomeCommand.AllowDeferCloseApps = AllowDefer == AllowDefer.AllowOnlyIfHaveRunningApps;
        fragment.ShowInstallWelcomeCommand.DeferTimes = DeferTimes;
        fragment.ShowInstallWelcomeCommand.MinimizeWindows = MinimizeWindows;
        fragment.ShowInstallWelcomeCommand.BlockExecution = BlockExecution;
        fragment.ShowInstallPromptCommand.ShowCustomMessage = ShowCustomMessage;
        fragment.ShowInstallPromptCommand.CustomMessageText = CustomMessageText;
        fragment.ShowInstallProgressCommand.ShowInstallationProgress = ShowInstallationProgress;
    }

    protected override void DoReset()
    {
        // Turning the welcome off first sets MinimizeWindows to true through the cascade; the
        // later assignment puts it back to false.
        ShowInstallationWelcome = false;
        ProcessesToClose = null;
        AppProcessesToClose = null;
        CountdownTimeDefaulted = false;
        CountdownTime = 0;
        IsForceCountdownTime = false;
        AllowDefer = AllowDefer.DontAllow;
        DeferTimes = 0;
        MinimizeWindows = false;
        BlockExecution = false;
        ShowCustomMessage = false;
        CustomMessageText = null;
        ShowInstallationProgress = false;
    }

    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        // The page can edit the project only when the provider's fragment reports a match.
        return _preInstallPhaseFragmentProvider(project).IsMatch;
    }


    /// <summary>
    /// Matches a whole value that is "@()" or a pair of single or double quotes, with only
    /// whitespace between them. For example, "@( )" matches and "@('a')" does not.
    /// </summary>
    [GeneratedRegex("^@\\(\\s*\\)$|^\\'\\s*\\'$|^\\\"\\s*\\\"$", RegexOptions.Compiled)]
    private static partial Regex EmptyProcessesToCloseArrayMatcher();

    private void AppendProcessesToClose(IEnumerable<string> processes)
    {
        // An empty input changes nothing and leaves the welcome setting as it is.
        if(processes.IsNotEmpty())
        {
            // ProcessesToClose for v3 projects
            if(IsV3Project)
            {
                // v3 lists are comma-separated names, each optionally "name=description"; a name
                // already listed is skipped. Appending ["b","a"] to "a" gives "a,b".
                foreach(var process in processes)
                {
                    if (ProcessesToClose.IsEmpty())
                    {
                        ProcessesToClose = process;
                    }
                    else if (!ProcessesToClose.Split(',').Any(entry => entry.Split('=')[0].Trim() == process))
                    {
                        ProcessesToClose = ProcessesToClose + "," + process;
                    }
                }
            }
            // ProcessesToClose for v4 projects
            else
            {
                // v4 lists are PowerShell hashtable entries. v4.1 builds them in
                // AppProcessesToClose, other v4 projects in ProcessesToClose.
                string? processesToClose;
                if (IsV41Project)
                {
                    processesToClose = AppProcessesToClose;
                }
                else
                {
                    processesToClose = ProcessesToClose;
                }
                foreach (var process in processes)
                {
                    var nameEntry = $"Name = '{process}'";
                    // With an empty list and process "app", processesToClose becomes "@{ Name = 'app';
                    // Description = $null }". A second process "tool" is appended after ", ".
                    // Comparison goes through NormalizeForCompare, so an existing Name="app" also
                    // counts as present.
                    if(processesToClose.IsEmpty() || processesToClose.Equals("@()"))
                    {
                        processesToClose = $"@{{ {nameEntry}; Description = $null }}";
                    }
                    else if (!NormalizeForCompare(processesToClose).Contains(NormalizeForCompare(nameEntry)))
                    {
                        processesToClose = $"{processesToClose}, @{{ {nameEntry}; Description = $null }}";
                    }
                }
                if (IsV41Project)
                {
                    // The whole result is assigned once, so the countdown cascade runs once per
                    // message rather than once per process.
                    AppProcessesToClose = processesToClose;
                }
                else
                {
                    ProcessesToClose = processesToClose;
                }
            }
            // Update if needed
            ShowInstallationWelcome = true;
        } 
    }

    private void ReactOnPropertyChange(object? sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(ShowInstallationWelcome))
        {
            // Switching the welcome off clears its options; MinimizeWindows is set to true here,
            // not false.
            if (!ShowInstallationWelcome)
            {
                ProcessesToClose = null;
                CountdownTime = 0;
                IsForceCountdownTime = false;
                AllowDefer = AllowDefer.DontAllow;
                DeferTimes = 0;
                MinimizeWindows = true;
                BlockExecution = false;
            }
        }
        else if (args.PropertyName == nameof(ShowCustomMessage))
        {
            if (!ShowCustomMessage)
            {
                CustomMessageText = null;
            }
        }
        else if (args.PropertyName == nameof(AllowDefer))
        {
            // Picking either defer option overwrites any earlier count with 3; DontAllow sets 0.
            if (AllowDefer == AllowDefer.DontAllow)
            {
                DeferTimes = 0;
            }
            else
            {
                DeferTimes = 3;
            }
        }
        else if(args.PropertyName == nameof(ProcessesToClose))
        {
            // An empty or empty-literal list clears the countdown and the defaulted flag. The
            // first non-empty list sets 3600 seconds for v3 and 1800 otherwise. Further edits keep
            // whatever countdown is then set.
            if (ProcessesToClose.IsEmpty() ||
                EmptyProcessesToCloseArrayMatcher().Match(ProcessesToClose!).Success)
            {
                CountdownTimeDefaulted = false;
                CountdownTime = 0;
            }
            else
            {
                if (!CountdownTimeDefaulted)
                {
                    CountdownTimeDefaulted = true;
                    CountdownTime = IsV3Project ? 3600 : 1800;
                }
            }
        }
        else if(args.PropertyName == nameof(AppProcessesToClose))
        {
            if (AppProcessesToClose.IsEmpty() ||
                EmptyProcessesToCloseArrayMatcher().Match(AppProcessesToClose!).Success)
            {
                CountdownTimeDefaulted = false;
                CountdownTime = 0;
            }
            else
            {
                if (!CountdownTimeDefaulted)
                {
                    CountdownTimeDefaulted = true;
                    CountdownTime = IsV3Project ? 3600 : 1800;
                }
            }
            // Propagate value
            if(!IsProjectChanging)
            {
                // The other instances run this handler too and propagate back. The generated
                // setters raise no change for an equal value, so the copying stops after one
                // round.
                foreach (var other in Ioc.Default.GetServices<IProjectActionProcessor>().OfType<BasePreActionViewModel>().Except(this))
                {
                    other.AppProcessesToClose = AppProcessesToClose;
                }
            }

        }
    }

    internal static string NormalizeForCompare(string? processesToClose)
    {
        // Removes every space and turns double quotes into single ones, so Name = "app" becomes
        // Name='app'; null gives an empty string.
        return processesToClose?.Replace(" ", string.Empty).Replace("\"", "'") ?? string.Empty;
    }
}

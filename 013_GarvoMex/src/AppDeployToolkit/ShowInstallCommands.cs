/*
 * Exposes the welcome, prompt and progress commands of a phase as typed properties. Each getter
 * reads argument text through the PsCommand it was given, and each setter adds, updates or removes
 * the command or one of its arguments. The welcome command works out its version-dependent
 * argument names once, in its constructor. ReadString strips the quotes from v3 strings and the
 * prompt's -Message, and the welcome and prompt classes both use it.
 */
using SelraTix.Commons;

namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// The welcome dialog command of a pre-phase and its options. v3 names: -CloseApps 'a,b',
/// -CloseAppsCountdown, -ForceCloseAppsCountdown, -AllowDeferCloseApps, -MinimizeWindows $false;
/// v4 names: -CloseProcesses (a PowerShell expression), -CloseProcessesCountdown,
/// -ForceCloseProcessesCountdown, -AllowDeferCloseProcesses, -NoMinimizeWindows.
/// </summary>
public class ShowInstallWelcomeCommand
{
    private readonly PsCommand _command;
    /// <summary>
    /// When true, the v3 names and the quoted string form of -CloseApps are used. Otherwise the v4
    /// names and a raw expression are used.
    /// </summary>
    private readonly bool _v3;
    private readonly string _closeApps, _countdown, _forceCountdown, _allowDeferCloseApps;
    /// <summary>
    /// Chooses which of the two countdown arguments CountdownTime writes. The constructor sets it
    /// from the arguments already in the script, so an existing force countdown stays a force
    /// countdown.
    /// </summary>
    private bool _isForceCountdownTime;

    internal ShowInstallWelcomeCommand(PsCommand command, AdtVersion version)
    {
        _command = command;
        _v3 = version == AdtVersion.V3;
        string apps = _v3 ? "Apps" : "Processes";
        _closeApps = "-Close" + apps;
        _countdown = "-Close" + apps + "Countdown";
        _forceCountdown = "-ForceClose" + apps + "Countdown";
        _allowDeferCloseApps = "-AllowDeferClose" + apps;
        _isForceCountdownTime = _command.HasArgument(_forceCountdown);
    }

    public bool ShowInstallationWelcome
    {
        get => _command.CommandLine != null;
        set
        {
            if (value)
                _command.AddCommand();
            else
                _command.RemoveCommand();
        }
    }

    public string ProcessesToClose
    {
        get
        {
            // -CloseApps is read only when the command has that argument. Otherwise the value is
            // null.
            string value = _command.HasArgument(_closeApps) ? ScriptUtils.FindArgValueAsString(_command.CommandLine.Text, _closeApps) : null;
            // A v3 value is a quoted literal, so its quotes and escapes are stripped. A v4 value
            // is a PowerShell expression and is returned as written.
            return _v3 ? ReadString(value) : value;
        }
        set
        {
            if (value.IsEmpty())
                _command.RemoveCommandArgument(_closeApps);
            else
                _command.UpdateCommandArgument(_closeApps, _v3 ? ScriptUtils.Quote(value) : value);
        }
    }

    public bool IsForceCountdownTime
    {
        get => _isForceCountdownTime;
        set
        {
            // The countdown is read before the flag changes, then written back, so it moves to the
            // other argument. Example: with -CloseAppsCountdown 60, setting true reads 60, removes
            // -CloseAppsCountdown and writes -ForceCloseAppsCountdown 60.
            int countdownTime = CountdownTime;
            _isForceCountdownTime = value;
            CountdownTime = countdownTime;
        }
    }

    public int CountdownTime
    {
        // The force countdown is read first. A missing or non-numeric value reads as 0.
        get => ReadInt(_command.GetArgumentValue(_forceCountdown) ?? _command.GetArgumentValue(_countdown));
        set
        {
            // The argument that is not selected is removed, so at most one of the two countdowns
            // remains.
            _command.RemoveCommandArgument(_isForceCountdownTime ? _countdown : _forceCountdown);
            WriteInt(_isForceCountdownTime ? _forceCountdown : _countdown, value);
        }
    }

    public bool AllowDefer
    {
        get => _command.HasArgument("-AllowDefer");
        set => WriteSwitch("-AllowDefer", value);
    }

    public bool AllowDeferCloseApps
    {
        get => _command.HasArgument(_allowDeferCloseApps);
        set => WriteSwitch(_allowDeferCloseApps, value);
    }

    public int DeferTimes
    {
        get => ReadInt(_command.GetArgumentValue("-DeferTimes"));
        set => WriteInt("-DeferTimes", value);
    }

    public bool MinimizeWindows
    {
        // In v3 the value is true unless -MinimizeWindows is explicitly $false. In v4 it is true
        // when the -NoMinimizeWindows switch is absent.
        get => _v3 ? !"$false".Equals(_command.GetArgumentValue("-MinimizeWindows"), StringComparison.OrdinalIgnoreCase) : !_command.HasArgument("-NoMinimizeWindows");
        set
        {
            if (!_v3)
                WriteSwitch("-NoMinimizeWindows", !value);
            else if (value)
                _command.RemoveCommandArgument("-MinimizeWindows");
            else
                _command.UpdateCommandArgument("-MinimizeWindows", "$false");
        }
    }

    public bool BlockExecution
    {
        get => _command.HasArgument("-BlockExecution");
        set => WriteSwitch("-BlockExecution", value);
    }

    private void WriteSwitch(string argName, bool value)
    {
        if (value)
            _command.AddCommandArgument(argName);
        else
            _command.RemoveCommandArgument(argName);
    }

    private void WriteInt(string argName, int value)
    {
        // Zero or a negative number removes the argument, so reading it back gives 0.
        if (value > 0)
            _command.UpdateCommandArgument(argName, value.ToString());
        else
            _command.RemoveCommandArgument(argName);
    }

    private static int ReadInt(string value) => int.TryParse(value, out int result) ? result : 0;

    internal static string ReadString(string value)
    {
        if (value.IsEmpty())
            return value;
        // The leading quote character is passed on, so unescaping follows the kind of quoting
        // used. Unquoted text passes a null quote.
        string quote = value[0] is '\'' or '"' ? value[0].ToString() : null;
        return ScriptUtils.UnEscapeString(ScriptUtils.UnEncloseString(value), quote);
    }
}

/// <summary>
/// A custom message shown in a pre-phase (Show-InstallationPrompt / Show-ADTInstallationPrompt -Message '...').
/// </summary>
public class ShowInstallPromptCommand
{
    private readonly PsCommand _command;

    internal ShowInstallPromptCommand(PsCommand command)
    {
        _command = command;
    }

    public bool ShowCustomMessage
    {
        get => _command.CommandLine != null;
        set
        {
            // The command is added only when it is absent, so an existing prompt keeps its
            // arguments. A new prompt gets an 'OK' right button.
            if (value && _command.CommandLine == null)
            {
                _command.AddCommand();
                _command.AddCommandArgument("-ButtonRightText", "'OK'");
            }
            else if (!value)
            {
                _command.RemoveCommand();
            }
        }
    }

    public string CustomMessageText
    {
        // The message is unquoted and unescaped the same way as v3 welcome strings.
        get => ShowInstallWelcomeCommand.ReadString(_command.GetArgumentValue("-Message"));
        set
        {
            if (value.IsEmpty())
                _command.RemoveCommandArgument("-Message");
            else
                _command.UpdateCommandArgument("-Message", ScriptUtils.Quote(value));
        }
    }
}

/// <summary>
/// The progress dialog command of a pre-phase.
/// </summary>
public class ShowInstallProgressCommand
{
    private readonly PsCommand _command;

    internal ShowInstallProgressCommand(PsCommand command)
    {
        _command = command;
    }

    public bool ShowInstallationProgress
    {
        get => _command.CommandLine != null;
        set
        {
            if (value)
                _command.AddCommand();
            else
                _command.RemoveCommand();
        }
    }
}

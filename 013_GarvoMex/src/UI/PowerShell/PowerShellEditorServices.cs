/*
 * Runs PowerShell Editor Services (PSES), the PowerShell language server, for the script editor:
 * pwsh starts the bundled Start-EditorServices.ps1 with -Stdio in the editor's workspace, and the
 * editor's language client talks to it through SendMessage / MessageReceived (JSON-RPC bodies;
 * this class adds and strips the Content-Length framing of the stdio transport). PSES is expected
 * beside the app in PowerShellEditorServices/ (the release zip's content); it is not shipped here,
 * so Start fails and the editor runs without the language server (README).
 */
using System.Diagnostics;
using System.Text;
using SelraTix.Logging;

namespace GarvoMex.UI.PowerShell;

internal sealed class PowerShellEditorServices : IDisposable
{
    public static readonly string BundlePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PowerShellEditorServices");

    private readonly Process _process;
    private readonly Stream _input;
    private readonly object _inputLock = new();
    private volatile bool _disposing;

    /// <summary>A message body from the server.</summary>
    public event Action<string>? MessageReceived;

    /// <summary>The server ended; true when it was not stopped through Dispose.</summary>
    public event Action<bool>? Terminated;

    private PowerShellEditorServices(Process process)
    {
        _process = process;
        _input = process.StandardInput.BaseStream;
        _process.EnableRaisingEvents = true;
        _process.Exited += (_, _) => Terminated?.Invoke(!_disposing);
        _process.ErrorDataReceived += (_, e) =>
        {
            if (e.Data is not null)
            {
                Logger.Info($"PSES: {e.Data}");
            }
        };
        _process.BeginErrorReadLine();
        new Thread(ReadMessages) { IsBackground = true, Name = "PSES reader" }.Start();
    }

    public static PowerShellEditorServices Start(string workspace)
    {
        string startScript = Path.Combine(BundlePath, "PowerShellEditorServices", "Start-EditorServices.ps1");
        if (!File.Exists(startScript))
        {
            throw new FileNotFoundException("PowerShell Editor Services is not installed.", startScript);
        }

        string logDirectory = Path.Combine(MwAppSettings.UserDataDirectory, "PSES");
        Directory.CreateDirectory(logDirectory);
        string command = $"& '{startScript}' -HostName 'GarvoMex' -HostProfileId 'GarvoMex' -HostVersion '1.0.0'" +
                         $" -BundledModulesPath '{BundlePath}' -LogPath '{Path.Combine(logDirectory, "pses.log")}' -LogLevel 'Warning'" +
                         $" -SessionDetailsPath '{Path.Combine(logDirectory, "session.json")}' -FeatureFlags @() -AdditionalModules @() -Stdio";

        var startInfo = new ProcessStartInfo("pwsh")
        {
            WorkingDirectory = Directory.Exists(workspace) ? workspace : AppDomain.CurrentDomain.BaseDirectory,
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        foreach (string argument in new[] { "-NoLogo", "-NoProfile", "-NonInteractive", "-ExecutionPolicy", "Bypass", "-Command", command })
        {
            startInfo.ArgumentList.Add(argument);
        }

        return new PowerShellEditorServices(Process.Start(startInfo)!);
    }

    public void SendMessage(string message)
    {
        byte[] body = Encoding.UTF8.GetBytes(message);
        byte[] header = Encoding.ASCII.GetBytes($"Content-Length: {body.Length}\r\n\r\n");
        lock (_inputLock)
        {
            _input.Write(header);
            _input.Write(body);
            _input.Flush();
        }
    }

    private void ReadMessages()
    {
        Stream output = _process.StandardOutput.BaseStream;
        try
        {
            while (true)
            {
                int length = -1;
                string? line;
                while ((line = ReadHeaderLine(output)) is not null && line.Length > 0)
                {
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    {
                        length = int.Parse(line["Content-Length:".Length..].Trim());
                    }
                }
                if (line is null || length < 0)
                {
                    return;
                }

                byte[] body = new byte[length];
                output.ReadExactly(body);
                MessageReceived?.Invoke(Encoding.UTF8.GetString(body));
            }
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException or EndOfStreamException)
        {
            // The process ended; Terminated tells the editor.
        }
    }

    private static string? ReadHeaderLine(Stream stream)
    {
        var line = new StringBuilder();
        int b;
        while ((b = stream.ReadByte()) != -1)
        {
            if (b == '\n')
            {
                return line.ToString().TrimEnd('\r');
            }
            line.Append((char)b);
        }
        return null;
    }

    public void Dispose()
    {
        _disposing = true;
        try
        {
            if (!_process.HasExited)
            {
                _process.Kill(entireProcessTree: true);
            }
        }
        finally
        {
            _process.Dispose();
        }
    }
}

/*
 * Runs the PowerShell proxy's Main in-process with the console redirected. It checks that a
 * command's output goes to standard output and that a script's output and errors are split between
 * the two streams.
 */
using System;
using System.IO;
using SelraTix.PowerShellProxy;
using Xunit;

/// <summary>
/// Console redirection is process-wide, so the test sits in the "Console" collection, which keeps
/// it from running in parallel with other tests in that collection.
/// </summary>
[Collection("Console")]
public class PowerShellProxyTest
{
    /// <summary>
    /// Restores the original writers in finally even if Main throws, then returns everything
    /// captured.
    /// </summary>
    static (string Out, string Err) Run(params string[] args)
    {
        var (out0, err0) = (Console.Out, Console.Error);
        var (o, e) = (new StringWriter(), new StringWriter());
        Console.SetOut(o); Console.SetError(e);
        try { Program.Main(args); }
        finally { Console.SetOut(out0); Console.SetError(err0); }
        return (o.ToString(), e.ToString());
    }

    [Fact]
    public void RunsCommandAndFile()
    {
        // Get-Location should print the current directory plus a newline, and nothing on standard
        // error.
        Assert.Equal((Environment.CurrentDirectory + Environment.NewLine, ""), Run("Get-Location"));

        var script = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ps1");
        File.WriteAllText(script, "Write-Output \"sum $(1+2)\"\nWrite-Error 'bad thing'\n");
        try
        {
            // Write-Error does not stop the script. The output appears on standard output and the
            // error text on standard error.
            var (o, e) = Run("-File", script);
            Assert.Equal("sum 3" + Environment.NewLine, o);
            Assert.Contains("bad thing", e);
        }
        finally { File.Delete(script); }
    }
}

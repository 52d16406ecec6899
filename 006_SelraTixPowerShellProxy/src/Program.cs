/*
 * Runs a script file or one named command in a PowerShell instance whose runspace uses a
 * single-threaded apartment, then prints each output object to standard output and each recorded
 * error to standard error.
 */
using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading;

namespace SelraTix.PowerShellProxy
{
  public class Program
  {
    public static void Main(string[] args)
    {
      if (args == null || args.Length == 0)
      {
        throw new ArgumentNullException(nameof(args));
      }

      InitialSessionState iss = InitialSessionState.CreateDefault();
      iss.ApartmentState = ApartmentState.STA;
      using (PowerShell ps = PowerShell.Create(iss))
      {
        // Check if the first argument is "-File" to run a script file
        if ("-File".Equals(args[0], StringComparison.OrdinalIgnoreCase))
        {
          if (args.Length < 2)
          {
            throw new ArgumentException("-File needs the path of a script.", nameof(args));
          }
          // Passing the path as a parameter keeps it out of the script text, and dot-sourcing runs
          // the script in the current scope.
          ps.AddScript("param($scriptPath) . $scriptPath").AddParameter("scriptPath", args[1]);
        }
        // Otherwise, run the named command
        else
        {
          // Only args[0] is used; any later arguments are ignored.
          ps.AddCommand(args[0]);
        }

        // Invoke and print output
        foreach (var outputItem in ps.Invoke())
        {
          // A null output item prints as an empty line.
          System.Console.WriteLine(outputItem?.ToString());
        }

        // Print errors
        foreach (var err in ps.Streams.Error)
        {
          // Errors are read only after Invoke returns, so they print after all output.
          System.Console.Error.WriteLine(err?.ToString());
        }
      }
    }
  }
}

// Stand-in for Windows Installer's custom-action host (msiexec running a DTF custom action): loads a
// custom-action assembly, gives the named [CustomAction] method a Session holding the CustomActionData
// from the command line, then prints the lines it logged and its ActionResult.
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Deployment.WindowsInstaller;

namespace CustomActionHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: CustomActionHost <custom action assembly> <method name> <CustomActionData>");
                return 2;
            }

            var method = Assembly.LoadFrom(args[0]).GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .Single(m => m.Name == args[1] && m.IsDefined(typeof(CustomActionAttribute), false));
            var session = new Session(args[2]);

            ActionResult result;
            try
            {
                result = (ActionResult)method.Invoke(null, new object[] { session });
            }
            catch (TargetInvocationException e)
            {
                // Like Windows Installer, an exception that escapes the custom action fails it.
                session.Log("Exception thrown by custom action: " + e.InnerException);
                result = ActionResult.Failure;
            }

            foreach (var line in session.LogLines)
            {
                Console.WriteLine(line);
            }
            Console.WriteLine("ActionResult: " + result);
            return result == ActionResult.Success ? 0 : 1;
        }
    }
}

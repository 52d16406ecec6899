using System;
using System.IO;
using System.Reflection;

namespace SelraTix.Commons
{
    /// <summary>
    /// Prepares assembly loading at the start of a program: an assembly that is asked for in
    /// another version than the one shipped is loaded from the program's folder.
    /// </summary>
    public static class AssemblyInitializer
    {
        private static bool _initialized;

        /// <param name="loadReferencedAssemblies">Also loads the assemblies that the program references, at once.</param>
        public static void Initialize(bool loadReferencedAssemblies)
        {
            if (!_initialized)
            {
                _initialized = true;
                AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                {
                    var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, new AssemblyName(args.Name).Name + ".dll");
                    return File.Exists(path) ? Assembly.LoadFrom(path) : null;
                };
            }

            if (loadReferencedAssemblies)
            {
                foreach (var reference in (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetReferencedAssemblies())
                {
                    ActionsExtensions.SafeInvoke(() => Assembly.Load(reference));
                }
            }
        }
    }
}

using System;
using System.IO;
using System.Reflection;
using SelraTix.Licensing;

namespace SelraTix.Commons
{
    /// <summary>
    /// Prepares assembly loading at the start of a program: an assembly that is asked for in
    /// another version than the one shipped is loaded from the program's folder. Registers the
    /// services that DependencyManager can't make by itself: the LicenseManager of the program's
    /// product, checked against the certificate embedded in this library.
    /// </summary>
    public static class AssemblyInitializer
    {
        private static bool _initialized;

        /// <param name="loadReferencedAssemblies">Also loads the assemblies that the program references, at once.</param>
        public static void Initialize(bool loadReferencedAssemblies)
        {
            var program = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            if (!_initialized)
            {
                _initialized = true;
                var product = program.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? program.GetName().Name;
                DependencyManager.Register(() => new LicenseManager(product, program.GetName().Version, "SelraTix.cer"));
                AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                {
                    var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, new AssemblyName(args.Name).Name + ".dll");
                    return File.Exists(path) ? Assembly.LoadFrom(path) : null;
                };
            }

            if (loadReferencedAssemblies)
            {
                foreach (var reference in program.GetReferencedAssemblies())
                {
                    ActionsExtensions.SafeInvoke(() => Assembly.Load(reference));
                }
            }
        }
    }
}

using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace Tests.BriroVex
{
    /// <summary>
    /// What the BriroVex tests share: %AppData% in a temp folder, Windows paths (read through
    /// MONO_IOMAP=all) and, because Mono has no PresentationFramework, a run-time stand-in for the
    /// one WPF type that MrpAppSettingsConfig names (System.Windows.WindowState) and for WPF's
    /// BindingOperations, which the view models' ObservableList calls.
    /// </summary>
    public static class BriroVexEnv
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "bv-" + Guid.NewGuid().ToString("N"));

        static BriroVexEnv()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                if (!args.Name.StartsWith("PresentationFramework,"))
                {
                    return null;
                }

                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
                var windowState = assembly.DefineDynamicModule("PresentationFramework").DefineEnum("System.Windows.WindowState", TypeAttributes.Public, typeof(int));
                windowState.DefineLiteral("Normal", 0);
                windowState.DefineLiteral("Minimized", 1);
                windowState.DefineLiteral("Maximized", 2);
                windowState.CreateType();
                // ObservableList registers its lock with WPF's bindings; with no WPF there is none.
                var bindings = assembly.GetDynamicModule("PresentationFramework").DefineType("System.Windows.Data.BindingOperations", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
                bindings.DefineMethod("EnableCollectionSynchronization", MethodAttributes.Public | MethodAttributes.Static, typeof(void), new[] { typeof(System.Collections.IEnumerable), typeof(object) }).GetILGenerator().Emit(OpCodes.Ret);
                bindings.CreateType();
                return assembly;
            };
            Environment.SetEnvironmentVariable("AppData", Path.Combine(Dir, "AppData"));
            Directory.CreateDirectory(Dir);
        }

        /// <summary>
        /// A temp path in Windows form (\tmp\bv-...\a\b).
        /// </summary>
        public static string Win(params string[] parts)
        {
            return Path.Combine(Dir, Path.Combine(parts)).Replace('/', '\\');
        }
    }

    [CollectionDefinition("BriroVex", DisableParallelization = true)]
    public class BriroVexCollection
    {
    }
}

using System;
using System.Collections.Generic;

namespace SelraTix.Commons
{
    /// <summary>
    /// Application-wide service locator: one instance per type, created on first use with the
    /// type's parameterless constructor, unless the start of the program registered a factory.
    /// </summary>
    public static class DependencyManager
    {
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        private static readonly Dictionary<Type, Func<object>> Factories = new Dictionary<Type, Func<object>>();

        /// <summary>
        /// Registers how the single instance of <typeparamref name="T"/> is made, for types that
        /// have no parameterless constructor (e.g. LicenseManager).
        /// </summary>
        public static void Register<T>(Func<T> factory)
        {
            lock (Instances)
            {
                Factories[typeof(T)] = () => factory();
                Instances.Remove(typeof(T));
            }
        }

        public static T Find<T>()
        {
            return (T)Find(typeof(T));
        }

        public static object Find(Type type)
        {
            lock (Instances)
            {
                if (!Instances.TryGetValue(type, out var instance))
                {
                    instance = Factories.TryGetValue(type, out var factory) ? factory() : Activator.CreateInstance(type);
                    Instances[type] = instance;
                }

                return instance;
            }
        }
    }
}

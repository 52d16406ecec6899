using System;
using System.Threading.Tasks;

namespace SelraTix.Commons
{
    /// <summary>
    /// Runs an action and swallows its exception; the Func forms then give default.
    /// </summary>
    public static class ActionsExtensions
    {
        public static void SafeInvoke(this Action action)
        {
            try
            {
                action();
            }
            catch
            {
                // Ignored by design of the Safe* calls
            }
        }

        public static T SafeInvoke<T>(this Func<T> func)
        {
            try
            {
                return func();
            }
            catch
            {
                return default;
            }
        }

        public static async Task<T> SafeInvokeAsync<T>(this Func<Task<T>> func)
        {
            try
            {
                return await func().ConfigureAwait(false);
            }
            catch
            {
                return default;
            }
        }
    }
}

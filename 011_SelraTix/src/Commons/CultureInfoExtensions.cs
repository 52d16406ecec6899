using System.Globalization;
using System.Threading;

namespace SelraTix.Commons
{
    public static class CultureInfoExtensions
    {
        /// <summary>
        /// Makes the invariant culture the culture of the current and of every new thread, so
        /// numbers, dates and texts are formatted the same on every machine.
        /// </summary>
        public static void ConfigureAsInvariant()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }
    }
}

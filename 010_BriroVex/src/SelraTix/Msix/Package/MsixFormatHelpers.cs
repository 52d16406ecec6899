/*
 * Formats values the way an MSIX manifest takes them.
 */
using System.Linq;

namespace SelraTix.Msix.Package
{
    public static class MsixFormatHelpers
    {
        private const int MaxIdentityNameLength = 50;

        /// <summary>
        /// An Identity Name holds only letters, digits, '-' and '.', at most 50 of them: the
        /// others are left out ("My App 2" gives "MyApp2").
        /// </summary>
        public static string FormatIdentityName(string name)
        {
            var formatted = new string((name ?? string.Empty).Where(c => (c < 128 && char.IsLetterOrDigit(c)) || c == '-' || c == '.').ToArray());
            return formatted.Length > MaxIdentityNameLength ? formatted.Substring(0, MaxIdentityNameLength) : formatted;
        }
    }
}

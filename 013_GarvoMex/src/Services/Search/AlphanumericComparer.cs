/*
 * Compares two strings with a separate index for each, because digit runs of different lengths
 * advance the two indexes by different amounts.
 */
namespace GarvoMex.Services.Search;

/// <summary>
/// Orders names as people read them: runs of digits by their number ("Template 2" before
/// "Template 10"), the rest by text, ignoring case.
/// </summary>
public class AlphanumericComparer : IComparer<string>
{
    public int Compare(string x, string y)
    {
        if (x == null || y == null) return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        int i = 0, j = 0;
        while (i < x.Length && j < y.Length)
        {
            if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
            {
                int startX = i, startY = j;
                while (i < x.Length && char.IsDigit(x[i])) i++;
                while (j < y.Length && char.IsDigit(y[j])) j++;
                // Leading zeros are dropped, so the longer run is the larger number, and runs of
                // equal length compare digit by digit. For example, "007" against "10" gives "7"
                // against "10", and length 1 < 2 puts x first.
                var digitsX = x[startX..i].TrimStart('0');
                var digitsY = y[startY..j].TrimStart('0');
                var byNumber = digitsX.Length != digitsY.Length ? digitsX.Length.CompareTo(digitsY.Length) : string.CompareOrdinal(digitsX, digitsY);
                if (byNumber != 0) return byNumber;
            }
            else
            {
                var byChar = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                if (byChar != 0) return byChar;
                i++;
                j++;
            }
        }

        // When one string runs out, the one with characters left sorts later: "File" against
        // "File2" gives 0 against 1, so "File" comes first.
        return (x.Length - i).CompareTo(y.Length - j);
    }
}

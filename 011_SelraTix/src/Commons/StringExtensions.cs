using System;
using System.Globalization;
using System.IO;

namespace SelraTix.Commons
{
    public static class StringExtensions
    {
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Replaces %NAME% environment variables with their values.
        /// </summary>
        public static string ExpandEnvVars(this string value)
        {
            return value == null ? null : Environment.ExpandEnvironmentVariables(value);
        }

        /// <summary>
        /// True when both name the same file or folder (full paths, case-insensitive, without a trailing separator).
        /// </summary>
        public static bool PathEquals(this string path, string otherPath)
        {
            return string.Equals(NormalizePath(path), NormalizePath(otherPath), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Substring that clips the start and length to the string instead of throwing.
        /// </summary>
        public static string SafeSubstring(this string value, int startIndex, int length)
        {
            if (value == null || startIndex >= value.Length)
            {
                return string.Empty;
            }

            startIndex = Math.Max(0, startIndex);
            return value.Substring(startIndex, Math.Max(0, Math.Min(length, value.Length - startIndex)));
        }

        public static string RemoveFirst(this string value)
        {
            return value.IsEmpty() ? value : value.Substring(1);
        }

        public static string RemoveLast(this string value)
        {
            return value.IsEmpty() ? value : value.Substring(0, value.Length - 1);
        }

        public static bool IsInt(this string value)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>
        /// True for whole numbers only (digits with an optional sign).
        /// </summary>
        public static bool IsNumeric(this string value)
        {
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
        }

        public static int ToInt(this string value)
        {
            return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static long ToLong(this string value)
        {
            return long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static string NormalizePath(string path)
        {
            return path.IsEmpty() ? path : Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}

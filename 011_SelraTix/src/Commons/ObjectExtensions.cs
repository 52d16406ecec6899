using System;
using System.Collections;
using System.Collections.Generic;

namespace SelraTix.Commons
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// True for null, an empty string, a collection without items and the number zero.
        /// </summary>
        public static bool IsEmpty(this object value)
        {
            switch (value)
            {
                case null:
                    return true;
                case string text:
                    return text.Length == 0;
                case ICollection collection:
                    return collection.Count == 0;
                case IEnumerable enumerable:
                    return !enumerable.GetEnumerator().MoveNext();
                case int number:
                    return number == 0;
                default:
                    return false;
            }
        }

        public static bool IsNotEmpty(this object value)
        {
            return !value.IsEmpty();
        }

        /// <summary>
        /// ToString that gives null for null.
        /// </summary>
        public static string SafeToString(this object value)
        {
            return value?.ToString();
        }

        /// <summary>
        /// Rounds to the nearest whole number.
        /// </summary>
        public static int ToInt(this double value)
        {
            return (int)Math.Round(value);
        }

        public static List<T> ToSingletonList<T>(this T value)
        {
            return new List<T> { value };
        }

        /// <summary>
        /// Passes the value to the function and gives its result.
        /// </summary>
        public static TResult Apply<T, TResult>(this T value, Func<T, TResult> func)
        {
            return func(value);
        }
    }
}

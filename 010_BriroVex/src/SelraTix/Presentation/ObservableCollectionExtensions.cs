/*
 * Copies any sequence into a new ObservableList, which also registers binding synchronization on
 * its own lock.
 */
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.Presentation
{
    public static class ObservableCollectionExtensions
    {
        public static ObservableList<T> ToObservableList<T>(this IEnumerable<T> source)
        {
            return new ObservableList<T>(source);
        }
    }
}

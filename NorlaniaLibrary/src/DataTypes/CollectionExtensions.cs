using System.Collections.Generic;

namespace Norlania.Library.DataTypes
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Copies a collection of Tsub
        /// and exposes it as a collection of Tsuper,
        /// where Tsub is a subtype of Tsuper.
        /// </summary>
        public static ICollection<Tsuper> CopyTo<Tsuper, Tsub>(this ICollection<Tsub> collection)
            where Tsub : Tsuper
        {
            ICollection<Tsuper> output = new List<Tsuper>();

            foreach (Tsub thisObject in collection)
            {
                output.Add(thisObject);
            }

            return output;
        }

        /// <summary>
        /// Stops at the first match; an empty items sequence returns false.
        /// </summary>
        public static bool ContainsAny<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach(T item in items)
            {
                if (collection.Contains(item))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

using System;
using System.Collections.Generic;

namespace Norlania.Library.DataTypes
{
    public static class GuidTools
    {
        public static int CreateHash(IEnumerable<Guid> guids)
        {
            // The sum does not depend on order, and duplicates count each time. Overflow wraps in
            // the default unchecked context.
            int totalValue = 0;
            foreach (Guid g in guids)
            {
                totalValue += g.GetHashCode() % int.MaxValue;
            }
            return totalValue;
        }

        /// <summary>
        /// Determines if the object is an empty or not a guid.
        /// </summary>
        public static Boolean IsNullOrEmpty(this Object obj)
        {
            if (obj == null) { return true; }
            // A GUID held as a string counts as empty here.
            if (!(obj is Guid)) { return true; }
            return Guid.Empty.Equals(obj);
        }

        public static Guid ObjectToGuid(Object obj)
        {
            if (obj == null) { return Guid.Empty; }
            // Unparseable text gives Guid.Empty.
            if (obj is String) { return StringToGuid(obj as String); }
            if (!(obj is Guid)) { return Guid.Empty; }
            return (Guid)obj;
        }

        /// <summary>
        /// Turns any given string to a guid.
        /// </summary>
        public static Guid StringToGuid(String input)
        {
            if (String.IsNullOrWhiteSpace(input)) { return Guid.Empty; }
            if (!Guid.TryParse(input, out Guid result)) { return Guid.Empty; }
            return result;
        }

        /// <summary>
        /// Determines if the two objects represent the same guid.
        /// </summary>
        public static Boolean AreEqual(Object id1, Object id2)
        {
            // Reference equality covers two nulls and the same boxed instance.
            if (id1 == id2) { return true; }
            // Two empty or non-Guid values count as equal, so AreEqual("a", 5) is true.
            if (IsNullOrEmpty(id1) && IsNullOrEmpty(id2)) { return true; }
            if (IsNullOrEmpty(id1) || IsNullOrEmpty(id2)) { return false; }
            // Both values are non-empty boxed Guids here, so the casts succeed.
            return (Guid)id1 == (Guid)id2;
        }

        /// <summary>
        /// The first eight hexadecimal digits, as a short readable reference.
        /// </summary>
        public static string ShortId(this Guid id)
        {
            return id.ToString("N").Substring(0, 8);
        }
    }
}

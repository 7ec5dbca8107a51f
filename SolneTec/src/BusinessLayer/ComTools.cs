using System;
using System.Linq;

namespace SolneTec.BusinessLayer
{
    /// <summary>
    /// Late-bound COM objects by ProgID; the first ProgID that is registered is used.
    /// </summary>
    internal static class ComTools
    {
        public static bool Exists(params string[] progIds)
        {
            return progIds.Any(progId => Type.GetTypeFromProgID(progId) != null);
        }

        /// <summary>
        /// Creates the object of the first registered ProgID, or returns null when none is.
        /// </summary>
        public static object GetInstance(params string[] progIds)
        {
            Type type = progIds.Select(progId => Type.GetTypeFromProgID(progId)).FirstOrDefault(t => t != null);
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}

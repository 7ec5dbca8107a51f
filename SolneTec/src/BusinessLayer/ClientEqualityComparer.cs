/*
 * Treats two clients as equal when their Ids match, and two nulls as equal, so LINQ Distinct can
 * drop the same client returned by separate searches.
 */
using System.Collections.Generic;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer
{
    public class ClientEqualityComparer : IEqualityComparer<Client>
    {
        public bool Equals(Client x, Client y)
        {
            if (x == null && y == null)
                return true;

            if (x == null || y == null)
                return false;

            return x.Id == y.Id;
        }

        public int GetHashCode(Client obj)
        {
            return obj == null ? 0 : obj.Id.GetHashCode();
        }
    }
}

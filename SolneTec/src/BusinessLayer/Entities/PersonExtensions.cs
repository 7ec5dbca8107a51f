/*
 * Treats a FormalName as a lawyer's when it starts with 'mr. ' or 'mr ', or contains either with a
 * leading space; matching is case-sensitive, so 'Xmr Y' gives false.
 */
using System;

namespace SolneTec.BusinessLayer.Entities
{
    public static class PersonExtensions
    {
        public static bool IsLawyer(this IPerson person)
        {
            return person.FormalName.StartsWith("mr. ") || person.FormalName.StartsWith("mr ") || person.FormalName.Contains(" mr. ") || person.FormalName.Contains(" mr ");
        }
    }
}

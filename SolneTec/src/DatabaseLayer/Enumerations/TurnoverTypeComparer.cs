using System;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.Enumerations
{
    /// <summary>
    /// Sets the order of the fixed turnover lines on an invoice: the fees first, the legal-aid
    /// fee followed by its parts, then the court and legal-aid cost awards, the client
    /// contributions, the retainers and last any type not listed.
    /// </summary>
    public class TurnoverTypeComparer : IComparer<TurnoverType>
    {
        private static readonly TurnoverType[] Order =
        {
            TurnoverType.FixedFee,
            TurnoverType.FeeMutation,
            TurnoverType.SuccessionFee,
            TurnoverType.Insolvency,
            TurnoverType.SalaryTrialLawyer,
            TurnoverType.RvRTotaalVergoeding,
            TurnoverType.RvRBasisBedrag,
            TurnoverType.RvRReistijdvergoeding,
            TurnoverType.RvRReiskostenvergoeding,
            TurnoverType.RvRVasteKostenvergoeding,
            TurnoverType.AfVergoedingKostenRechtsbijstand,
            TurnoverType.ProceskostenveroordelingDoorRechtbank,
            TurnoverType.ClientContribution,
            TurnoverType.SubtractedClientContribution,
            TurnoverType.Retainer
        };

        public int Compare(TurnoverType x, TurnoverType y)
        {
            return Rank(x).CompareTo(Rank(y));
        }

        private static int Rank(TurnoverType type)
        {
            int index = Array.IndexOf(Order, type);
            return index < 0 ? Order.Length : index;
        }
    }
}

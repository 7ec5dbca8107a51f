using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.Enumerations
{
    /// <summary>
    /// Tells which VAT group an invoice line counts in, so that the invoice total rounds the VAT
    /// per group the way the printed layout shows it.
    /// </summary>
    internal static class InvoiceEnums
    {
        /// <summary>
        /// The table layout has one VAT sum for all lines. The column layout sums fees and taxable
        /// disbursements together, and the group layout gives taxable disbursements their own
        /// group; in both the untaxed disbursements and the retainers stand apart. Other line
        /// types go by sign as the invoice bodies sort them: a line that adds to the invoice (above
        /// zero on a debit invoice, below zero on a credit one) counts as a fee, and so do office
        /// costs seen before any retainer line (hasRetainers); the rest counts as retainer.
        /// </summary>
        public static VatGroup LineTypeToVatGroup(InvoiceLayoutEnumeration layoutStyle, bool isDebet, InvoiceLineData line, bool hasRetainers)
        {
            if (layoutStyle == InvoiceLayoutEnumeration.TableLayout)
            {
                return VatGroup.All;
            }

            switch (line.Type.Value)
            {
                case LineType.Fee:
                case LineType.ClientContribution:
                case LineType.SalaryTrialLawyer:
                case LineType.RvRTotaalVergoeding:
                    return VatGroup.Salary;
                case LineType.DisbursementsTaxable:
                    return layoutStyle == InvoiceLayoutEnumeration.GroupLayout ? VatGroup.Disbursements : VatGroup.Salary;
                case LineType.DisbursementsNoTax:
                case LineType.DisbursementsOutsideEU:
                    return VatGroup.NoVat;
            }

            decimal amount = line.Amount.Value;
            if ((amount > 0 && isDebet) || (amount < 0 && !isDebet))
            {
                return VatGroup.Salary;
            }
            if (line.Type.Value == LineType.OfficeCosts && !hasRetainers)
            {
                return VatGroup.Salary;
            }
            return VatGroup.Retainers;
        }
    }
}

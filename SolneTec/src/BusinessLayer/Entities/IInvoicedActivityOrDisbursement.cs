/*
 * Business object shape of an invoiced line: case and case id, description, amount, VAT percentage
 * and date, all read-only.
 */
using System;
using Norlania.BusinessLogic;

namespace SolneTec.BusinessLayer.Entities
{
    public interface IInvoicedActivityOrDisbursement : IBusinessObject
    {
        Case Case { get; }
        Guid CaseId { get; }
        string Description { get; }
        decimal Amount { get; }
        decimal VatPercentage { get; }
        DateTime Date { get; }
    }
}

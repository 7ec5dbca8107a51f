/*
 * Read-only view of a disbursement booked on a case: date, description, amount and VAT percentage,
 * with its own id and the case id.
 */
using System;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public interface IDisbursement
    {
        Guid Id { get; }
        DateTime Date { get; }
        Guid CaseId { get; }
        Case Case { get; }
        string Description { get; }
        decimal Amount { get; }
        decimal VatPercentage { get; }
    }
}

using System;
using System.Collections.Generic;

namespace SolneTec.Modules.BankImport;

/// <summary>
/// Pairs one imported transaction with its candidate invoices. SelectedInvoiceId stays Guid.Empty
/// until something sets it.
/// </summary>
public class TransactionInvoiceLink
{
    public BankTransaction BankTransaction { get; set; }
    public List<Guid> SuggestedInvoiceIds { get; set; }
    public Guid SelectedInvoiceId { get; set; }
}

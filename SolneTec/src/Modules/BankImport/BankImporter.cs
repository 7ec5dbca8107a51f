/*
 * Turns a CAMT.053 bank statement into one link per booked entry, each with a list of open
 * invoices the entry might pay. Camt053Reader parses the file into BankTransaction objects. The
 * not-yet-paid invoices are then loaded once and matched against every transaction on number,
 * client number, case number, amount and client name. The links come back with no invoice
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities.Lists;

namespace SolneTec.Modules.BankImport;

public static class BankImporter
{
    public static List<TransactionInvoiceLink> ReadCamt053FileAndGetSuggestedInvoices(string fileName)
    {
        var camt053Reader = new Camt053Reader();
        return AddInvoiceSuggestions(camt053Reader.ReadFile(fileName));
    }

    private static List<TransactionInvoiceLink> AddInvoiceSuggestions(List<BankTransaction> transactions)
    {
        var links = new List<TransactionInvoiceLink>();
        // Loaded once per import and shared by every transaction, so an invoice can be suggested
        // for several entries in the same file.
        var openInvoices = new FinalInvoiceList();
        openInvoices.ReadNotPaid();
        foreach (var transaction in transactions)
        {
            var link = new TransactionInvoiceLink
            {
                BankTransaction = transaction,
                SuggestedInvoiceIds = GetInvoiceSuggestions(transaction, openInvoices)
            };
            links.Add(link);
        }

        return links;
    }
    
    private static List<Guid> GetInvoiceSuggestions(BankTransaction transaction, FinalInvoiceList openInvoices)
    {
        var suggestions = new List<Guid>();

        // Transactions that are payments for another person are not included in our invoices and should not match!
        if (transaction.Paying)
        {
            return suggestions;
        }

        // Words are compared with exact, case-sensitive string equality. For example, a
        // description "Payment F1001, ref 42" gives the words "Payment", "F1001", "ref" and "42",
        // which matches an invoice numbered "F1001" but not "f1001".
        var words = GetWords(transaction.Description);
        suggestions.AddRange(openInvoices.Where(invoice => words.Contains(invoice.Number)).Select(invoice => invoice.Id));
        suggestions.AddRange(openInvoices.Where(invoice => words.Contains(invoice.Client.Number)).Select(invoice => invoice.Id));
        suggestions.AddRange(openInvoices.Where(invoice => words.ContainsAny(GetWords(invoice.CaseNumbers))).Select(invoice => invoice.Id));
        // The amounts must be exactly equal as decimals; a partial payment or a rounding
        // difference does not match.
        suggestions.AddRange(openInvoices.Where(invoice => invoice.AmountToPay == transaction.Amount).Select(invoice => invoice.Id));
        // Words of three characters or fewer are dropped before comparing with the client's name,
        // so short words such as "ref" cannot match a name on their own.
        suggestions.AddRange(openInvoices.Where(invoice => GetWords(invoice.Client.FullName!).ContainsAny(words.Where(w => w.Length > 3))).Select(invoice => invoice.Id));

        // An invoice found by several criteria appears only once.
        return suggestions.Distinct().ToList();
    }

    private static List<string> GetWords(string text)
    {
        // Splits on spaces and commas only, so "INV123." keeps its dot and will not match
        // "INV123"; consecutive separators produce no empty words.
        return text.Split(new [] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }
}

/*
 * Parses a camt.053.001.02 XML statement into BankTransaction objects, one for each Ntry element
 * found anywhere in the document. ParseXmlDocument sets up the namespace manager that every
 * private helper uses for its XPath queries, so the helpers only work once it has run. Amount is
 * read unsigned, and Paying is set from the credit/debit indicator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace SolneTec.Modules.BankImport;

/// <summary>
/// ISO 20022 CAMT053
/// https://www.iso20022.org/milestone/22048/download
///
/// https://www.betaalstandaarden.nl/fileadmin/user_upload/documenten/De_standaarden_van_Nederland/Intern_Bankgegevensverkeer_NL/Standaarden_NL/Implementatiegids_CAMT053_(v1.0.0).pdf
/// </summary>
public class Camt053Reader
{
    /// <summary>
    /// Instance state that is replaced on each ParseXmlDocument call and read by all the extract
    /// helpers.
    /// </summary>
    private XmlNamespaceManager _xnsm;

    public List<BankTransaction> ReadFile(string fileName)
    {
        var document = new XmlDocument();
        // With no resolver, external resources that the document references are not fetched while
        // loading.
        document.XmlResolver = null;
        document.Load(fileName);

        return ParseXmlDocument(document);
    }
    
    public List<BankTransaction> ParseXmlDocument(XmlDocument document)
    {
        _xnsm = new XmlNamespaceManager(document.NameTable);
        // Only this exact namespace version is recognised; a file using another camt.053 namespace
        // matches no Ntry nodes and produces an empty list.
        _xnsm.AddNamespace("c", "urn:iso:std:iso:20022:tech:xsd:camt.053.001.02");

        var transactions = new List<BankTransaction>();

        foreach (XmlNode entry in document.SelectNodes("//c:Ntry", _xnsm)!)
        {
            transactions.Add(XmlEntryToBankTransaction(entry));
        }

        return transactions;
    }

    private BankTransaction XmlEntryToBankTransaction(XmlNode entry)
    {
        return new BankTransaction
        {
            Camt053EntryRef = GetEntryReference(entry),
            Date = GetDateFromEntry(entry),
            Amount = GetAmountFromEntry(entry),
            NameCounterParty = GetNameCounterPartyFromEntry(entry),
            Description = GetDescriptionFromEntry(entry),
            Paying = GetDebitOrCreditFromEntry(entry) == "DBIT" 
        };
    }
    
    private DateTime GetDateFromEntry(XmlNode entry)
    {
        // Expects BookgDt to carry a Dt child. If the entry has no such node, null reaches the
        // parser and the call throws.
        var dateNode = entry.SelectSingleNode("./c:BookgDt/c:Dt", _xnsm);
        return GetDateFromXmlNode(dateNode);
    }

    private decimal GetAmountFromEntry(XmlNode entry)
    {
        var amountNode = entry.SelectSingleNode("./c:Amt", _xnsm);
        return GetDecimalFromXmlNode(amountNode);
    }

    private string GetNameCounterPartyFromEntry(XmlNode entry)
    {
        // For a credit the counterparty is the debtor who paid us, and for a debit it is the
        // creditor we paid. Any other indicator value gives "".
        var debitOrCredit = GetDebitOrCreditFromEntry(entry);
        
        if (debitOrCredit == "CRDT")
        {
            return entry.SelectSingleNode("./c:NtryDtls/c:TxDtls/c:RltdPties/c:Dbtr/c:Nm", _xnsm)?.InnerText ?? "";
        }
        
        if (debitOrCredit == "DBIT")
        {
            return entry.SelectSingleNode("./c:NtryDtls/c:TxDtls/c:RltdPties/c:Cdtr/c:Nm", _xnsm)?.InnerText ?? "";
        }
        
        return "";
    }

    private string GetEntryReference(XmlNode entry)
    {
        return entry.SelectSingleNode("./c:NtryRef", _xnsm)?.InnerText ?? "";
    }

    private string GetDebitOrCreditFromEntry(XmlNode entry)
    {
        // CdtDbtInd is treated as mandatory: an entry without it throws here.
        return entry.SelectSingleNode("./c:CdtDbtInd", _xnsm)!.InnerText;
    }

    private string GetDescriptionFromEntry(XmlNode entry)
    {
        // AddtlTxInf, else the unstructured remittance text; an entry with neither gets "".
        return (entry.SelectSingleNode("./c:NtryDtls/c:TxDtls/c:AddtlTxInf", _xnsm)
                ?? entry.SelectSingleNode("./c:NtryDtls/c:TxDtls/c:RmtInf/c:Ustrd", _xnsm))?.InnerText ?? "";
    }
    
    private DateTime GetDateFromXmlNode(XmlNode date)
    {
        // Only the exact form such as "2020-01-31" is accepted; any other layout throws a
        // FormatException.
        return DateTime.ParseExact(date.InnerText, "yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    private decimal GetDecimalFromXmlNode(XmlNode amount)
    {
        // AllowDecimalPoint alone permits no sign, thousands separator or surrounding whitespace.
        // "1234.56" parses, but "-5.00" or "1,234.56" throws.
        return decimal.Parse(amount.InnerText, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
    }
}

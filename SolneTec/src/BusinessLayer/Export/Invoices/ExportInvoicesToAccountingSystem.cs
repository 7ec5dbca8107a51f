using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Export.Invoices;

/// <summary>
/// Base class for Invoice exports to an accounting system
/// </summary>
/// <remarks>
/// VAT codes and journal codes are read from the configuration, using the configuration key of the matching AccountingBook.
/// When the company structure has a company per lawyer or a list of companies, "_" and the employee or company id are added to that key.
/// </remarks>
public abstract class ExportInvoicesToAccountingSystem : ExportToAccountingSystem
{
   #region Const
   /// <summary>
   /// This value matches the fallback that _defaultDebtorCode passes to the configuration.
   /// </summary>
   public const string DEFAULT_DEBTOR_CODE = "16000";
   #endregion

   #region Constructor(s)

   protected ExportInvoicesToAccountingSystem()
      : base()
   {
   }

   #endregion

   #region Properties

   public string DefaultJournalCode { get; protected set; } = string.Empty;

   public bool UsesVatCodes { get; protected set; }

   public DefaultVatCodes DefaultVatCodes { get; protected set; } = new DefaultVatCodes();

   #endregion

   #region Methods

   /// <summary>
   ///see if invoices are compliant with the current company structure
   /// </summary>
   /// <returns>
   /// True if the invoices in the list and the instance all have the right properties (e.g. no employee when employee is needed)
   /// </returns>
   public bool CheckInvoicesAgainstCompanyStructure()
   {
      // This uses the same cached list as the export, so the check and the export see the same
      // invoices.
      var invoiceList = SetupInvoiceListAndFilter().invoiceList;
      if (_structure == Configuration.CompanyStructure.CompanyPerLawyer)
      {
         // A company-per-lawyer structure needs an employee on every invoice, because the
         // configuration key is built from the employee id.
         return invoiceList.All(invoice => invoice.EmployeeId != Guid.Empty);
      }
      else if (_structure == Configuration.CompanyStructure.CompanyList)
      {
         return invoiceList.All(invoice => invoice.CompanyId != Guid.Empty);
      }

      return true;
   }

   /// <summary>
   /// Method to create a list of finalized Invoices based on the data set on this class instance
   /// </summary>
   protected IOrderedEnumerable<FinalInvoice> GetInvoiceList()
   {
      (var invoiceList, InvoiceFilter filterInvoices) = SetupInvoiceListAndFilter();

      // Get clients for all invoices
      var clients = new ClientList();
      var clientFilter = new ClientFilter()
      {
         ClientIds = invoiceList.Select(invoice => invoice.ClientId)
      };
      clients.ReadList(clientFilter);

      var invoices = new Dictionary<Guid, FinalInvoice>(invoiceList.Count);
      var lines = new Dictionary<Guid, List<InvoiceLineData>>(invoiceList.Count);
      foreach (var invoice in invoiceList)
      {
         // An invoice whose client is not found keeps the client data it already had.
         clients.FirstOrDefault(cl => cl.Id == invoice.ClientId)?.SetClientDataToInvoice(invoice);
         invoices.Add(invoice.Id, invoice);
         lines.Add(invoice.Id, new List<InvoiceLineData>());
      }

      using (var selLines = DataCommandFactory.Instance.GetSelectDataCommand())
      using (var selFiLt = DataCommandFactory.Instance.GetSelectDataCommand())
      {
         selFiLt.TableName = InvoiceCrud.Instance.TableName;
         selFiLt.AddField(InvoiceCrud.Instance.TableName + "GUID");
         selFiLt.Where.AddWhere(InvoiceCrud.Instance.TableName + "IsDeleted", false);

         // Lines are selected through a subquery with the same filter as the invoice list. Every
         // InvoiceId it returns is expected to be a key in lines; an id missing from the list
         // would throw.
         filterInvoices.SetWhereClauses(selFiLt);

         selLines.TableName = InvoiceLineCrud.Instance.TableName;
         InvoiceLineCrud.Instance.SetRecordInformationFields(selLines);
         InvoiceLineCrud.Instance.SetDataFields(selLines);
         selLines.Where.AddWhere(InvoiceLineCrud.Instance.TableName + "IsDeleted", false);
         selLines.Where.AddWhereIn(InvoiceLineCrud.Instance.TableName + "InvoiceGUID", selFiLt);

         selLines.Execute();
         while (InvoiceLineCrud.Instance.ReadFromSelectCommand(selLines, out InvoiceLineData lineData))
         {
            lines[lineData.InvoiceId.Value].Add(lineData);
         }
      }

      // Invoices are sorted by date, then by number. Because the result is lazy, the sort runs
      // again on each enumeration, while InitializeInvoiceLines is applied to the same invoice
      // objects.
      var sortedInvoices = invoices.Values.OrderBy(inv => inv.Date).ThenBy(inv => inv.Number);
      foreach (var invoice in sortedInvoices)
      {
         invoice.InitializeInvoiceLines(lines[invoice.Id]);
      }

      return sortedInvoices;
   }


   protected string GetDebtorCode(FinalInvoice invoice)
   {
      if (!string.IsNullOrEmpty(invoice.Client?.Number))
      {
         return invoice.Client.Number;
      }

      // else
      return _defaultDebtorCode;
   }


   internal string GetVatCode(FinalInvoice invoice, AccountingLine line)
   {
      var key = GetPartOfAccountingBookKey(invoice);
      var vatKey = GetVatConfigurationKey(invoice, line);

      // This has no fallback, so a missing setting gives the library's default string, and an
      // empty VATType is then left out of the Yuki line.
      return Configuration.Instance.GetSettingAsString(vatKey + key);
   }


   protected readonly string _defaultDebtorCode = Configuration.Instance.GetSettingAsString("AccountingDefaultYourReference", "16000");


   string GetVatConfigurationKey(FinalInvoice invoice, AccountingLine line)
   {
      // The no-VAT checks come before the rate checks, so a no-VAT invoice never gets a rate-based
      // code.
      if (invoice.NoVat && invoice.OutsideEU)
      {
         return AccountingBook.VatCodeOutsideEu.ConfigurationKey;
      }
      else if (invoice.NoVat && !invoice.OutsideEU)
      {
         return AccountingBook.VatCodeInsideEu.ConfigurationKey;
      }
      else if (line.VatPercentage == decimal.Zero)
      {
         return AccountingBook.VatCodeZero.ConfigurationKey;
      }
      else if (Vat.IsReducedRate(invoice.Date, line.VatPercentage))
      {
         return AccountingBook.VatCodeLow.ConfigurationKey;
      }
      else if (Vat.IsOldDefaultRate(line.VatPercentage))
      {
         return AccountingBook.VatCodeOldHigh.ConfigurationKey;
      }
      else if (Vat.IsCurrentDefaultRate(line.VatPercentage))
      {
         return AccountingBook.VatCodeHigh.ConfigurationKey;
      }
      else
      {
         return AccountingBook.VatCodeOther.ConfigurationKey;
      }
   }


   /// <summary>
   /// Getting the journal code configured for the books the invoice belongs to
   /// </summary>
   /// <param name="invoice">To the base on the invoice, different company books could be needed for the lawyer specific invoice</param>
   /// <returns>the configured journal code, or DefaultJournalCode when none is configured</returns>
   internal string GetJournalCode(FinalInvoice invoice)
   {
      var key = GetPartOfAccountingBookKey(invoice);

      return Configuration.Instance.GetSettingAsString(AccountingBook.DefaultCashCode.ConfigurationKey + key, DefaultJournalCode);
   }


   string GetPartOfAccountingBookKey(FinalInvoice invoice)
   {
      if (_structure == Configuration.CompanyStructure.OneCompany)
      {
         return string.Empty;
      }
      if (_structure == Configuration.CompanyStructure.CompanyPerLawyer)
      {
         // The resulting key is the book's configuration key followed by "_" and the employee id,
         // matching the class remarks.
         return "_" + invoice.EmployeeId.ToString();
      }
      else if (_structure == Configuration.CompanyStructure.CompanyList)
      {
         return "_" + invoice.CompanyId.ToString();
      }
      else
      {
         return string.Empty;
      }
   }


   /// <summary>
   /// Setup a matching invoice list and matching filter
   /// </summary>
   /// <returns>
   /// A tuple with the read invoice list and the filter used to create that invoice list.
   /// </returns>
   private (FinalInvoiceList invoiceList, InvoiceFilter invoiceFilter) SetupInvoiceListAndFilter()
   {
      var filterInvoices = new InvoiceFilter();
      if (_invoiceIds == null)
      {
         filterInvoices.FromDate = _startDate;
         filterInvoices.ToDate = _endDate;
         filterInvoices.EmployeeId = _employeeId;
         filterInvoices.CompanyId = _companyId;
      }
      else
      {
         filterInvoices.InvoiceIds = _invoiceIds;
      }

      filterInvoices.IsConcept = false;
      filterInvoices.HasInvoiceLines = Trivalent.True;

      // The list is read only once per instance; filter fields changed later do not affect the
      // cached list, but they are still returned and used for the line query.
      if (_readList == null)
      {
         _readList = new FinalInvoiceList();
         _readList.ReadList(filterInvoices);
      }

      return (_readList, filterInvoices);
   }

   FinalInvoiceList _readList;

   #endregion

   #region Assertion Methods

   #endregion

}

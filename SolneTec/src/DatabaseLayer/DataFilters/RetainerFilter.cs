/*
 * Builds the where conditions and optional ordering for a retainer query from the values set on
 * the filter. Reset, which the constructor calls, puts every field at a sentinel: Guid.Empty for
 * single ids, null for lists, Unknown for the settled state and false for the flags.
 * SetWhereClauses adds one condition for each field away from its sentinel, plus an exclusion
 * subquery over separately billed cases. On non-distinct select commands it also adds a sort by
 * the linked invoice's date and number, taken through correlated subqueries.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
  /// <summary>
  /// Filter for retainer listings. The single id takes precedence over the matching id list for
  /// both company and employee.
  /// </summary>
  public class RetainerFilter : DataFilter, IDataFilter
  {
    private Guid _clientId;
    private Guid _employeeId;
    private IEnumerable<Guid> _employeeIds;
    private Guid _companyId;
    private IEnumerable<Guid> _companyIds;
    private Guid _caseId;
    private Trivalent _isSettled;
    private bool _noCompany;
    private bool _noCase;
    private bool _noIsolatedCase;
    private bool _orderByInvoiceDateAndNumber;

    public Guid ClientId
    {
      get
      {
        return this._clientId;
      }
      set
      {
        this._clientId = value;
      }
    }

    public Guid CaseId
    {
      get
      {
        return this._caseId;
      }
      set
      {
        this._caseId = value;
      }
    }

    public bool NoCase
    {
      get
      {
        return this._noCase;
      }
      set
      {
        this._noCase = value;
      }
    }

    public bool NoIsolatedCase
    {
      get
      {
        return this._noIsolatedCase;
      }
      set
      {
        this._noIsolatedCase = value;
      }
    }

    public Guid CompanyId
    {
      get
      {
        return this._companyId;
      }
      set
      {
        this._companyId = value;
      }
    }

    public IEnumerable<Guid> CompanyIds
    {
      get
      {
        return this._companyIds;
      }
      set
      {
        this._companyIds = value;
      }
    }

    public bool NoCompany
    {
      get
      {
        return this._noCompany;
      }
      set
      {
        this._noCompany = value;
      }
    }

    public Guid EmployeeId
    {
      get
      {
        return this._employeeId;
      }
      set
      {
        this._employeeId = value;
      }
    }

    public IEnumerable<Guid> EmployeeIds
    {
      get
      {
        return this._employeeIds;
      }
      set
      {
        this._employeeIds = value;
      }
    }

    /// <summary>
    /// The setter stores only True or False, so once set, the filter returns to Unknown only
    /// through Reset; the getter also reads Unknown as false.
    /// </summary>
    public bool IsSettled
    {
      get
      {
        return this._isSettled == Trivalent.True;
      }
      set
      {
        this._isSettled = value ? Trivalent.True : Trivalent.False;
      }
    }

    public bool OrderByInvoiceDateAndNumber
    {
      get
      {
        return this._orderByInvoiceDateAndNumber;
      }
      set
      {
        this._orderByInvoiceDateAndNumber = value;
      }
    }

    public RetainerFilter()
    {
      this.Reset();
    }

    /// <summary>
    /// Leaves no condition and no ordering in place, so SetWhereClauses on a reset filter adds
    /// nothing to the command.
    /// </summary>
    public override void Reset()
    {
      this._clientId = Guid.Empty;
      this._companyId = Guid.Empty;
      this._companyIds = null;
      this._employeeId = Guid.Empty;
      this._employeeIds = null;
      this._caseId = Guid.Empty;
      this._isSettled = Trivalent.Unknown;
      this._noCompany = false;
      this._noCase = false;
      this._noIsolatedCase = false;
      this._orderByInvoiceDateAndNumber = false;
    }

    public override void SetWhereClauses(IDbWhereClause selectCmd)
    {
      // The data object is created only to read column names through DatabaseField, and each name
      // is prefixed with the table name to form the full column.
      RetainerData retainerData = new RetainerData();
      string tableName = RetainerCrud.Instance.TableName;
      // A Guid.Empty client id means no client filter, so retainers stored with an empty client
      // cannot be selected this way.
      if (this._clientId != Guid.Empty)
      {
        selectCmd.Where.AddWhere(tableName + retainerData.ClientId.DatabaseField, this._clientId);
      }

      // A non-empty CompanyId causes CompanyIds to be ignored entirely.
      if (this._companyId != Guid.Empty)
      {
        selectCmd.Where.AddWhere(tableName + retainerData.CompanyId.DatabaseField, this._companyId);
      }
      else
      {
        if (this._companyIds != null)
        {
          selectCmd.Where.AddWhere(tableName + retainerData.CompanyId.DatabaseField, this._companyIds);
        }
      }

      // NoCompany is added on top of any company condition above, so combining it with a CompanyId
      // returns no rows.
      if (this._noCompany)
      {
        // Rows without a company are selected by comparing the company column with Guid.Empty, the
        // same value that means no CompanyId above.
        selectCmd.Where.AddWhere(tableName + retainerData.CompanyId.DatabaseField, Guid.Empty);
      }

      if (this._employeeId != Guid.Empty)
      {
        selectCmd.Where.AddWhere(tableName + retainerData.EmployeeId.DatabaseField, this._employeeId);
      }
      else
      {
        if (this._employeeIds != null)
        {
          // Reached only when EmployeeId is empty; a non-null list adds its condition even when it
          // holds no ids.
          selectCmd.Where.AddWhere(tableName + retainerData.EmployeeId.DatabaseField, this._employeeIds);
        }
      }

      if (this._caseId != Guid.Empty)
      {
        selectCmd.Where.AddWhere(tableName + retainerData.CaseId.DatabaseField, this._caseId);
      }

      // NoCase together with a CaseId likewise returns nothing, since the case column cannot equal
      // both values.
      if (this._noCase)
      {
        selectCmd.Where.AddWhere(tableName + retainerData.CaseId.DatabaseField, Guid.Empty);
      }

      // This excludes retainers whose case is billed separately. Retainers with no case stay in,
      // provided Guid.Empty is not a case GUID.
      if (this._noIsolatedCase)
      {
        // The exclusion is built as a separate select on the cases table and added through a
        // single AddWhereNotIn call, so it is one condition however many cases are flagged.
        using (IDbSelectCommand subquery = DataCommandFactory.Instance.GetSelectDataCommand())
        {
          string casesTableName = CaseCrud.Instance.TableName;
          CaseData caseData = new CaseData();

          subquery.TableName = casesTableName;
          subquery.AddField(casesTableName + "GUID");

          subquery.Where.AddWhere(casesTableName + caseData.BillSeparately.DatabaseField, true);

          // The subquery text has to be taken into the where clause before the using block
          // disposes it.
          selectCmd.Where.AddWhereNotIn(tableName + retainerData.CaseId.DatabaseField, subquery);
        }
      }

      // Reached only when IsSettled has been set since the last Reset; the stored value becomes a
      // plain true or false condition.
      if (this._isSettled != Trivalent.Unknown)
      {
        selectCmd.Where.AddWhere(tableName + retainerData.IsSettled.DatabaseField, (this._isSettled == Trivalent.True));
      }
      
      //Ordenamos por facdate
      if (_orderByInvoiceDateAndNumber && selectCmd is IDbSelectCommand && !((IDbSelectCommand)selectCmd).Distinct)
      {
        // Sorting needs a select command that is not Distinct; for any other target the flag is
        // skipped and the rows come back without this ordering.
        string invoiceTable = InvoiceCrud.Instance.TableName;
        var inv = new InvoiceData();
        using (IDbSelectCommand getDate = DataCommandFactory.Instance.GetSelectDataCommand())
        {
          getDate.TableName = invoiceTable;
          // Date is the first sort key, so retainers are grouped by their invoice date before the
          // number is considered.
          getDate.AddField(invoiceTable + inv.Date.DatabaseField);
          // This raw equality string correlates the subquery to the outer retainer row, which is
          // needed for a per-row sort key.
          getDate.Where.AddWhere(invoiceTable + "GUID=" + tableName + retainerData.InvoiceId.DatabaseField);
          ((IDbSelectCommand)selectCmd).AddOrderByField("(" + getDate.CommandText + ")");
        }

        // The number key is added second, so it only orders retainers whose invoices share a date,
        // such as two invoices both dated 2 May with numbers 14 and 15.
        using (IDbSelectCommand getNumber = DataCommandFactory.Instance.GetSelectDataCommand())
        {
          getNumber.TableName = invoiceTable;
          getNumber.AddField(invoiceTable + inv.Number.DatabaseField);
          // Uses the same correlation as the date subquery, so both keys come from the invoice the
          // retainer row points to.
          getNumber.Where.AddWhere(invoiceTable + "GUID=" + tableName + retainerData.InvoiceId.DatabaseField);
          ((IDbSelectCommand)selectCmd).AddOrderByField("(" + getNumber.CommandText + ")");
        }
      }
    }
  }
}

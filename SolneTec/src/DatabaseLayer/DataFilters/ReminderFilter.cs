/*
 * Turns reminder search settings into conditions on the reminders table. Plain criteria test
 * reminder columns directly, and invoice, tag, employee and company criteria go through
 * IN-subqueries on the reminder–invoice relationship, tag and invoice tables. The paid state is
 * tested on PaidReminders through a join or, when the target is not a select command, through a
 * subquery. Every field has an unset value (Guid.Empty, null, DateUnknown, Undefined or Unknown)
 * that Reset restores and that SetWhereClauses skips, so only set criteria add conditions and all
 * of them combine. The constructor calls Reset before any property is set.
 */
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataTypes;
using Norlania.Library.Converters;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.ValueTypes;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
  public class ReminderFilter : DataFilter, IDataFilterWithTagId, IDataFilter
  {
    private Guid _clientId;
    private Trivalent _isConcept;
    /// <summary>
    /// Shared by ReminderId and ReminderIds; null means no id filter.
    /// </summary>
    private IEnumerable<Guid> _ids;
    private DateTime _from;
    private DateTime _to;
    private bool _sortByDate;
    private Guid _invoiceId;
    private IEnumerable<Guid> _invoiceIds;
    private ReminderType _type;
    /// <summary>
    /// Flags value; each set flag adds one stored paid code to search for.
    /// </summary>
    private NoPartialYes _isPaid;
    /// <summary>
    /// Guid.Empty means the matching criterion is unset.
    /// </summary>
    private Guid _tagId,_employeeId,_companyId;

    public ReminderFilter()
    {
      this.Reset();
    }

    public override void Reset()
    {
      this._clientId = Guid.Empty;
      this._isConcept = Trivalent.Unknown;
      this._ids = null;
      this._from = NorlaniaTypeConverter.DateUnknown;
      this._to = NorlaniaTypeConverter.DateUnknown;
      this._sortByDate = false;
      this._invoiceId = Guid.Empty;
      this._invoiceIds = null;
      this._type = ReminderType.Undefined;
      this._isPaid = NoPartialYes.Undefined;
      this._tagId = Guid.Empty;
      this._employeeId = Guid.Empty;
      this._companyId = Guid.Empty;
    }

    public override void SetWhereClauses(IDbWhereClause selectCmd)
    {
      ReminderData reminderData = new ReminderData();
      string tableName = ReminderCrud.Instance.TableName;
      string tableName2 = ReminderInvoiceRelationshipCrud.Instance.TableName;
      ReminderInvoiceRelationship invoiceRelationshipData = new ReminderInvoiceRelationship();

      if (this._clientId != Guid.Empty)
      {
        selectCmd.Where.AddWhere(tableName + reminderData.ClientId.DatabaseField, this._clientId);
      }
      // Unlike the single-id precedence in the fixed-turnover filter, InvoiceId and InvoiceIds
      // each add their own condition here when both are set, so a reminder must meet both.
      if (this._invoiceId != Guid.Empty)
      {
        // Keeps reminders whose GUID appears as the reminder id of a relationship row holding this
        // invoice id.
        selectCmd.Where.AddWhereIn(tableName + "GUID", tableName2, tableName2 + invoiceRelationshipData.ReminderId.DatabaseField, new WhereClause.Condition[] { new WhereClause.Condition { FieldName = tableName2 + invoiceRelationshipData.InvoiceId.DatabaseField, Value = this._invoiceId } });
      }
      if (this._invoiceIds != null)
      {
        selectCmd.Where.AddWhereIn(tableName + "GUID", tableName2, tableName2 + invoiceRelationshipData.ReminderId.DatabaseField, new WhereClause.Condition[] { new WhereClause.Condition { FieldName = tableName2 + invoiceRelationshipData.InvoiceId.DatabaseField, Value = this._invoiceIds } });
      }
      if (this._isConcept != Trivalent.Unknown)
      {
        // Unknown was ruled out above, so ToBool only receives True or False here.
        selectCmd.Where.AddWhere(tableName + reminderData.IsConcept.DatabaseField, TrivalentLogic.ToBool(this._isConcept));
      }
      if (this._ids != null)
      {
        selectCmd.Where.AddWhere(tableName + "GUID", this._ids);
      }
      // Applies FromDate and ToDate to the reminder date column; adds nothing when both are
      // unknown.
      this.SetDateWhereClause(selectCmd, tableName + reminderData.Date.DatabaseField);

      if (this._type != ReminderType.Undefined)
      {
        selectCmd.Where.AddWhere(tableName + reminderData.Type.DatabaseField, this._type);
      }

      if (_isPaid != NoPartialYes.Undefined)
      {
        // This cast yields null for any IDbWhereClause that is not a select command; such a
        // target gets no join and is filtered through a subquery on PaidReminders instead.
        IDbSelectCommand cmd = selectCmd as IDbSelectCommand;
        // Checking the command text keeps the join from being added twice when the same command
        // passes through here again.
        if (cmd != null && !cmd.CommandText.Contains("JOIN PaidReminders"))
          cmd.AddInnerJoin("PaidReminders", "PaidRemindersRemindersGUID", "RemindersGUID", true);
        List<Trivalent> valuesToSearch = new List<Trivalent>();
        // Each flag maps to a stored Trivalent code: YesInPeriod to Unknown (0), YesDirectly to
        // True (1) and Partial to False (2).
        if (_isPaid.HasFlag(NoPartialYes.YesInPeriod))
          valuesToSearch.Add(Trivalent.Unknown);
        if (_isPaid.HasFlag(NoPartialYes.YesDirectly))
          valuesToSearch.Add(Trivalent.True);
        if (_isPaid.HasFlag(NoPartialYes.Partial))
          valuesToSearch.Add(Trivalent.False);
        // With no matching flag nothing is searched, but a select command keeps the join added
        // above.
        if (valuesToSearch.Any())
        {
          // With the join in place, the paid column is tested on the joined rows; otherwise the
          // reminder GUID must be among the PaidReminders rows holding one of the codes.
          if (cmd != null)
            selectCmd.Where.AddWhere("ReminderIsPaid", valuesToSearch);
          else
          {
            using (IDbSelectCommand paidSubquery = DataCommandFactory.Instance.GetSelectDataCommand())
            {
              paidSubquery.TableName = "PaidReminders";
              paidSubquery.AddField("PaidRemindersRemindersGUID");
              paidSubquery.Where.AddWhere("ReminderIsPaid", valuesToSearch);
              selectCmd.Where.AddWhereIn(tableName + "GUID", paidSubquery);
            }
          }
        }
      }

      // Reads the field through the TagId property; the condition keeps reminders linked to that
      // tag in the reminder tag table.
      if (!TagId.Equals(Guid.Empty))
      {
        string reminderTagTableName = ReminderTagCrud.Instance.TableName;
        ReminderTagData reminderTagData = new ReminderTagData();
        selectCmd.Where.AddWhereIn(tableName + "GUID", reminderTagTableName, reminderTagTableName + reminderTagData.ReminderId.DatabaseField, new WhereClause.Condition[] { new WhereClause.Condition { FieldName = reminderTagTableName + reminderTagData.TagId.DatabaseField, Value = TagId } });
      }

      // One subquery serves both ids: with both set, a reminder must be linked to an invoice that
      // has this employee and this company.
      if (_employeeId != Guid.Empty || _companyId != Guid.Empty)
      {
        using (IDbSelectCommand invoiceSubquery = DataCommandFactory.Instance.GetSelectDataCommand())
        {
          string invoiceTableName = InvoiceCrud.Instance.TableName;
          InvoiceData invoiceData = new InvoiceData();
          // The join is written into TableName as text, so the subquery reads from the
          // relationship table joined to invoices on the invoice id.
          invoiceSubquery.TableName = tableName2 + " INNER JOIN " + invoiceTableName + " ON " + tableName2 + invoiceRelationshipData.InvoiceId.DatabaseField + "=" + invoiceTableName + "GUID";
          invoiceSubquery.AddField(tableName2 + invoiceRelationshipData.ReminderId.DatabaseField);

          if (_employeeId != Guid.Empty)
            invoiceSubquery.Where.AddWhere(invoiceTableName + invoiceData.EmployeeId.DatabaseField, _employeeId);
          if (_companyId != Guid.Empty)
            invoiceSubquery.Where.AddWhere(invoiceTableName + invoiceData.CompanyId.DatabaseField, _companyId);

          selectCmd.Where.AddWhereIn(tableName + "GUID", invoiceSubquery);
        }
      }

      // Ordering needs a select command; other IDbWhereClause targets get only the conditions.
      if (this._sortByDate && selectCmd is IDbSelectCommand)
      {
        ((IDbSelectCommand) selectCmd).AddOrderByField(tableName + reminderData.Date.DatabaseField);
      }
    }

    /// <summary>
    /// When from equals to, this matches that exact date. Otherwise both ends are inclusive: setting
    /// from = 1 May and to = 31 May includes rows dated exactly on either day.
    /// </summary>
    protected void SetDateWhereClause(IDbWhereClause selectCmd, string dateColumn)
    {
      // Equal known bounds give one equality test instead of the two range conditions.
      if (this._from.Equals(_to) && !NorlaniaTypeConverter.IsDateUnknown(this._from))
      {
        selectCmd.Where.AddWhere(dateColumn, this._from);
        return;
      }

      // Either bound alone gives a one-sided range, e.g. from = 1 May with to unknown adds only
      // date >= 1 May. A from later than to still adds both bounds as given, so no date satisfies
      // them.
      if (!NorlaniaTypeConverter.IsDateUnknown(this._from))
      {
        selectCmd.Where.AddWhere(dateColumn, this._from, DbFieldComparer.NotSmallerThan);
      }

      if (!NorlaniaTypeConverter.IsDateUnknown(this._to))
      {
        selectCmd.Where.AddWhere(dateColumn, this._to, DbFieldComparer.NotGreaterThan);
      }
    }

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

    public Guid InvoiceId
    {
      get
      {
        return this._invoiceId;
      }
      set
      {
        this._invoiceId = value;
      }
    }

    public DateTime FromDate
    {
      get
      {
        return this._from;
      }
      set
      {
        this._from = value;
      }
    }

    public DateTime ToDate
    {
      get
      {
        return this._to;
      }
      set
      {
        this._to = value;
      }
    }

    public bool IsConcept
    {
      get
      {
        // Returns false for both Unknown and False, so the getter cannot show whether the filter
        // is set.
        return this._isConcept == Trivalent.True;
      }
      set
      {
        // Setting either value turns the concept filter on; only Reset clears it.
        this._isConcept = TrivalentLogic.ToTrivalent(value);
      }
    }

    public Guid ReminderId
    {
      get
      {
        // Returns the first id of the list, or Guid.Empty when the list is null or empty; with
        // several ids from ReminderIds, the rest are not shown.
        if (this._ids != null)
          foreach (Guid id in this._ids)
            return id;
        return Guid.Empty;
      }
      set
      {
        // Replaces any list with a one-item list; even Guid.Empty makes the list non-null, so the
        // GUID condition is still added.
        this._ids = new List<Guid>(1)
        {
          value
        };
      }
    }

    public IEnumerable<Guid> ReminderIds
    {
      get
      {
        return this._ids;
      }
      set
      {
        this._ids = value;
      }
    }

    public IEnumerable<Guid> InvoiceIds
    {
      get
      {
        return this._invoiceIds;
      }
      set
      {
        this._invoiceIds = value;
      }
    }

    public bool SortByDate
    {
      get
      {
        return this._sortByDate;
      }
      set
      {
        this._sortByDate = value;
      }
    }

    public ReminderType Type
    {
      get
      {
        return this._type;
      }
      set
      {
        this._type = value;
      }
    }

    /// <summary>
    /// Flags combine, e.g. Partial | YesDirectly searches the False and True codes.
    /// </summary>
    public NoPartialYes IsPaid
    {
      get
      {
        return this._isPaid;
      }
      set
      {
        this._isPaid = value;
      }
    }

    public Guid TagId
    {
      get
      {
        return this._tagId;
      }
      set
      {
        this._tagId = value;
      }
    }

    /// <summary>
    /// EmployeeId and CompanyId are matched on the linked invoices, not on the reminder itself.
    /// </summary>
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
  }
}

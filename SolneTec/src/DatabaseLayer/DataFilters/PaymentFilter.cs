/*
 * Turns the filter's values into where conditions and an optional sort on the payment table, for a
 * command handed in by the caller. The constructor runs Reset, which puts every field at a
 * sentinel meaning no filter, and the properties only read and write those fields. SetWhereClauses
 * then adds one condition for each field that differs from its sentinel, takes the dates as an
 * exact day or an inclusive range, and adds ordering only when the target is a select command.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataFilters
{
  /// <summary>
  /// Filter for payment listings. Amount uses Decimal.MinValue as its "unset" sentinel.
  /// </summary>
  public class PaymentFilter : DataFilter, IDataFilter
  {
    private DateTime _from;
    private DateTime _to;
    private Guid _invoiceId;
    private IEnumerable<Guid> _ids;
    private IEnumerable<Guid> _invoiceIds;
    private bool _sortByDate;
    private Trivalent _isIsVisibleOnInvoice;
    private PaymentType _type;
    private Decimal _amount;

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

    public IEnumerable<Guid> PaymentIds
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

    /// <summary>
    /// Unlike the other flags, this property exposes the Trivalent itself, so a caller can set
    /// Unknown again to drop the visibility condition without calling Reset.
    /// </summary>
    public Trivalent IsVisibleOnInvoice
    {
      get
      {
        return _isIsVisibleOnInvoice;
      }
      set
      {
        _isIsVisibleOnInvoice = value;
      }
    }

    public PaymentType Type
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

    public Decimal Amount
    {
      get
      {
        return this._amount;
      }
      set
      {
        this._amount = value;
      }
    }

    /// <summary>
    /// Reset has to run here because a default field would filter: an unset Amount would be 0,
    /// which is not Decimal.MinValue, and would add a condition for an amount equal to zero.
    /// </summary>
    public PaymentFilter()
    {
      this.Reset();
    }

    /// <summary>
    /// Clears every filter value back to its unset state.
    /// </summary>
    public override void Reset()
    {
      this._from = NorlaniaTypeConverter.DateUnknown;
      this._to = NorlaniaTypeConverter.DateUnknown;
      this._invoiceId = Guid.Empty;
      this._ids = null;
      this._invoiceIds = null;
      this._sortByDate = false;
      this._isIsVisibleOnInvoice = Trivalent.Unknown;
      this._type = PaymentType.Undefined;
      // Decimal.MinValue stands for "no amount filter", because zero is a valid amount to search
      // for.
      this._amount = Decimal.MinValue;
    }

    public override void SetWhereClauses(IDbWhereClause selectCmd)
    {
      PaymentData paymentData = new PaymentData();
      string tableName = PaymentCrud.Instance.TableName;
      // Null skips the id condition, but a non-null list adds it even when the list is empty.
      if (this._ids != null)
        selectCmd.Where.AddWhere(tableName + "GUID", this._ids);

      // The order-by goes to the command's order list and not into the where clause, so placing it
      // before the conditions does not change them; other where-clause targets get no ordering at
      // all.
      if (this._sortByDate && selectCmd is IDbSelectCommand)
      {
        ((IDbSelectCommand) selectCmd).AddOrderByField(tableName + paymentData.Date.DatabaseField);
      }

      // This works like ReminderFilter.SetDateWhereClause, with equal known dates giving an exact
      // match and otherwise inclusive bounds that keep the end dates.
      if (this._from.Equals(this._to) && !NorlaniaTypeConverter.IsDateUnknown(this._from))
      {
        // For example, FromDate = ToDate = 3 March gives one equality test; when both are
        // DateUnknown they are equal too, but the else branch then adds no date condition.
        selectCmd.Where.AddWhere(tableName + paymentData.Date.DatabaseField, this._from);
      }
      else
      {
        if (!NorlaniaTypeConverter.IsDateUnknown(this._from))
        {
          selectCmd.Where.AddWhere(tableName + paymentData.Date.DatabaseField, this._from, DbFieldComparer.NotSmallerThan);
        }

        // With only ToDate set, just the upper bound is added, so every earlier payment matches.
        if (!NorlaniaTypeConverter.IsDateUnknown(this._to))
        {
          selectCmd.Where.AddWhere(tableName + paymentData.Date.DatabaseField, this._to, DbFieldComparer.NotGreaterThan);
        }
      }

      // InvoiceId and InvoiceIds have no precedence between them; when both are set, each adds its
      // own condition on the invoice column.
      if (!this._invoiceId.Equals(Guid.Empty))
      {
        selectCmd.Where.AddWhere(tableName + paymentData.InvoiceId.DatabaseField, this._invoiceId);
      }

      if (this._invoiceIds != null)
        selectCmd.Where.AddWhere(tableName + paymentData.InvoiceId.DatabaseField, this._invoiceIds);

      if (!this._isIsVisibleOnInvoice.Equals(Trivalent.Unknown))
      {
        selectCmd.Where.AddWhere(tableName + paymentData.IsVisibleOnInvoice.DatabaseField, TrivalentLogic.ToBool(this._isIsVisibleOnInvoice));
      }

      if (this._type != PaymentType.Undefined)
      {
        // The type is passed as its integer value, while ReminderFilter passes its enum value
        // without casting.
        selectCmd.Where.AddWhere(tableName + paymentData.Type.DatabaseField, (int) this._type);
      }

      // Any amount other than the sentinel, including zero or a negative value, is matched
      // exactly.
      if (this._amount != Decimal.MinValue)
      {
        selectCmd.Where.AddWhere(tableName + paymentData.Amount.DatabaseField, this._amount);
      }
    }
  }
}

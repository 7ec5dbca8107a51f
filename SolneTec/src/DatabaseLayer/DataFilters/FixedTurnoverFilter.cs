/*
 * Restricts fixed-turnover rows by invoice and turnover type, and by invoice date and final state
 * through the invoices those rows point to. Invoice id and type are tested on the fixed-turnover
 * table itself. Date and final-state criteria are collected into one subquery over Invoices, and
 * the row's invoice id must be among that subquery's InvoicesGUID values. Reset marks every
 * criterion unset and the constructor calls it.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataFilters
{
  public class FixedTurnoverFilter : DataFilter, IDataFilter
  {
    /// <summary>
    /// DateUnknown marks an open bound; a date equal to it is treated as not set.
    /// </summary>
    private DateTime _invoicedFromDate = NorlaniaTypeConverter.DateUnknown;
    private DateTime _invoicedToDate = NorlaniaTypeConverter.DateUnknown;

    public Guid InvoiceId { get; set; }

    public IEnumerable<Guid> InvoiceIds { get; set; }

    public bool? InvoiceIsFinal { get; set; }

    public DateTime InvoicedFromDate
    {
      get
      {
        return this._invoicedFromDate;
      }
      set
      {
        this._invoicedFromDate = value;
      }
    }

    public DateTime InvoicedToDate
    {
      get
      {
        return this._invoicedToDate;
      }
      set
      {
        this._invoicedToDate = value;
      }
    }

    public IEnumerable<TurnoverType> TurnoverType { get; set; }

    public FixedTurnoverFilter()
    {
      this.Reset();
    }

    public override void Reset()
    {
      this.InvoiceId = Guid.Empty;
      this.InvoiceIds = null;
      this._invoicedFromDate = NorlaniaTypeConverter.DateUnknown;
      this._invoicedToDate = NorlaniaTypeConverter.DateUnknown;
      // A null value puts no constraint on the invoice's final state.
      this.InvoiceIsFinal = new bool?();
      this.TurnoverType = null;
    }

    public override void SetWhereClauses(IDbWhereClause selectCmd)
    {
      FixedTurnoverData fixedTurnoverData = new FixedTurnoverData();
      string tableName = FixedTurnoverCrud.Instance.TableName;
      // A single InvoiceId wins: when it is not Guid.Empty, InvoiceIds is ignored even if set.
      if (this.InvoiceId != Guid.Empty)
      {
        selectCmd.Where.AddWhere(tableName + fixedTurnoverData.InvoiceId.DatabaseField, this.InvoiceId);
      }
      else if (this.InvoiceIds != null)
        selectCmd.Where.AddWhere(tableName + fixedTurnoverData.InvoiceId.DatabaseField, this.InvoiceIds);
      if (this.TurnoverType != null)
        selectCmd.Where.AddWhere(tableName + fixedTurnoverData.Type.DatabaseField, this.TurnoverType);
      // The Invoices subquery is built only if at least one invoice-side criterion is set.
      if (!NorlaniaTypeConverter.IsDateUnknown(this._invoicedFromDate) || !NorlaniaTypeConverter.IsDateUnknown(this._invoicedToDate) || this.InvoiceIsFinal.HasValue)
      {
        using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
        {
          dbSelectCommand.TableName = "Invoices";
          dbSelectCommand.AddField("InvoicesGUID");
          // Both bounds are inclusive, so invoices dated exactly on either end date are included.
          if (!NorlaniaTypeConverter.IsDateUnknown(this._invoicedFromDate))
            dbSelectCommand.Where.AddWhere("InvoicesDate", this._invoicedFromDate, DbFieldComparer.NotSmallerThan);
          if (!NorlaniaTypeConverter.IsDateUnknown(this._invoicedToDate))
            dbSelectCommand.Where.AddWhere("InvoicesDate", this._invoicedToDate, DbFieldComparer.NotGreaterThan);
          // Final is the inverse of concept: InvoiceIsFinal = true adds InvoicesIsConcept = false.
          if (this.InvoiceIsFinal.HasValue)
            dbSelectCommand.Where.AddWhere("InvoicesIsConcept", !this.InvoiceIsFinal.Value);
          // All invoice-side conditions sit in the one subquery, so a row passes only if its
          // invoice meets every set criterion at once.
          selectCmd.Where.AddWhereIn(tableName + fixedTurnoverData.InvoiceId.DatabaseField, dbSelectCommand);
        }
      }
    }
  }
}

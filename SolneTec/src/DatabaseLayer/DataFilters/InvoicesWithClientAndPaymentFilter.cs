/*
 * Builds the WHERE conditions for selecting invoices by payment and reminder state. Date criteria
 * use NorlaniaTypeConverter.DateUnknown as their unset value and reminder type criteria use
 * ReminderType.Undefined; Reset restores these and sets the reminded flag to Trivalent.Unknown.
 * Date conditions are written as raw SQL text so that a missing date can be included through an
 * OR. Reminder-history criteria use subqueries over the invoice-reminder link table and the
 * reminders table.
 */
using System;
using System.Text;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.DatabaseLayer.ValueTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
	public class InvoicesWithClientAndPaymentFilter: DataFilter
	{
		#region Declarations

		private DateTime _lastPaymentDateIsBefore= NorlaniaTypeConverter.DateUnknown;
		private DateTime _lastReminderDateIsBefore= NorlaniaTypeConverter.DateUnknown;
		private ReminderType _lastReminderType = ReminderType.Undefined;
		private ReminderType _hasReminderOfType = ReminderType.Undefined;
		private ReminderType _hasNoReminderOfType = ReminderType.Undefined;
		private Trivalent _invoiceIsReminded;

		#endregion //Declarations

		public override void Reset()
		{
			_lastPaymentDateIsBefore = NorlaniaTypeConverter.DateUnknown;
			_lastReminderDateIsBefore = NorlaniaTypeConverter.DateUnknown;
			_lastReminderType = ReminderType.Undefined;
			_hasReminderOfType = ReminderType.Undefined;
			_hasNoReminderOfType = ReminderType.Undefined;
			_invoiceIsReminded = Trivalent.Unknown;
		}

		public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			string tableName = InvoiceCrud.Instance.TableName;
			InvoiceData data2 = new InvoiceData();
			// An invoice matches when its last payment date is on or before the given date or it
			// has no payment date at all: with date D, an invoice last paid on D matches, as does
			// one never paid, while one paid after D does not.
			if(_lastPaymentDateIsBefore != NorlaniaTypeConverter.DateUnknown)
			{
				StringBuilder builder = new StringBuilder("(");
				builder.Append(tableName);
				builder.Append(data2.LastPaymentDate.DatabaseField);
				builder.Append("<=");
				builder.Append(DataCommandFactory.Instance.ConvertToSqlValue(_lastPaymentDateIsBefore, true));
				builder.Append(" OR ");
				builder.Append(tableName);
				builder.Append(data2.LastPaymentDate.DatabaseField);
				builder.Append(" IS NULL)");
				selectCmd.Where.AddWhere(builder.ToString());
			}
			// Same pattern for the last reminder date, so invoices never reminded also match.
			if(_lastReminderDateIsBefore != NorlaniaTypeConverter.DateUnknown)
			{
				StringBuilder builder = new StringBuilder("(");
				builder.Append(tableName);
				builder.Append(data2.LastReminderDate.DatabaseField);
				builder.Append("<=");
				builder.Append(DataCommandFactory.Instance.ConvertToSqlValue(_lastReminderDateIsBefore, true));
				builder.Append(" OR ");
				builder.Append(tableName);
				builder.Append(data2.LastReminderDate.DatabaseField);
				builder.Append(" IS NULL)");
				selectCmd.Where.AddWhere(builder.ToString());
			}
			if(_lastReminderType != ReminderType.Undefined)
			{
				selectCmd.Where.AddWhere(tableName + data2.LastReminderType.DatabaseField, _lastReminderType);
			}
			// Only reminders that are neither deleted nor concepts count, and the link row itself
			// must not be deleted, so a concept reminder of the requested type does not make an
			// invoice match.
			if(_hasReminderOfType != ReminderType.Undefined)
			{
				selectCmd.Where.AddWhere("InvoicesGUID IN (SELECT InvoiceOnReminderInvoiceGUID" + @"
                                         FROM InvoiceOnReminder, Reminders" + @"
                                        WHERE RemindersGUID=InvoiceOnReminderReminderGUID" + @"
                                          AND RemindersIsDeleted=0" + @"
                                          AND RemindersIsConcept=0" + @"
                                          AND InvoiceOnReminderIsDeleted=0" + @"
                                          AND RemindersType=" + _hasReminderOfType.GetSqlValue() + ")");
			}
			// The inverse of the previous test with the same exclusions, so an invoice whose only
			// reminder of this type is a concept or deleted still matches.
			if(_hasNoReminderOfType != ReminderType.Undefined)
			{
				selectCmd.Where.AddWhere("InvoicesGUID NOT IN (SELECT InvoiceOnReminderInvoiceGUID" + @"
                                         FROM InvoiceOnReminder, Reminders" + @"
                                        WHERE RemindersGUID=InvoiceOnReminderReminderGUID" + @"
                                          AND RemindersIsDeleted=0" + @"
                                          AND RemindersIsConcept=0" + @"
                                          AND InvoiceOnReminderIsDeleted=0" + @"
                                          AND RemindersType=" + _hasNoReminderOfType.GetSqlValue() + ")");
			}
			// Whether an invoice was reminded is read from its last reminder type, where Undefined
			// means none; Trivalent.Unknown adds no condition.
			if(_invoiceIsReminded == Trivalent.True)
			{
				selectCmd.Where.AddWhere(tableName + data2.LastReminderType.DatabaseField,
				                         ReminderType.Undefined, DbFieldComparer.NotEqualTo);
			}
			else if(_invoiceIsReminded == Trivalent.False)
			{
				selectCmd.Where.AddWhere(tableName + data2.LastReminderType.DatabaseField, ReminderType.Undefined);
			}
		}

		/// <summary>
		/// The bound is inclusive, since the condition built above compares with &lt;=.
		/// </summary>
		public DateTime LastReminderBefore
		{
			get { return _lastReminderDateIsBefore; } 
			set { _lastReminderDateIsBefore=value; }
		}

		public DateTime LastPaymentBefore
		{
			get { return _lastPaymentDateIsBefore; }
			set { _lastPaymentDateIsBefore=value; }
		}

		public ReminderType LastReminderType
		{
			get { return _lastReminderType; }
			set { _lastReminderType = value; }
		}

		public ReminderType HasReminderOfType
		{
			get { return _hasReminderOfType; }
			set { _hasReminderOfType = value; }
		}

		public ReminderType HasNoReminderOfType
		{
			get { return _hasNoReminderOfType; }
			set { _hasNoReminderOfType = value; }
		}

		public Trivalent InvoiceReminded
		{
			get { return _invoiceIsReminded; }
			set { _invoiceIsReminded = value; }
		}
	}
}

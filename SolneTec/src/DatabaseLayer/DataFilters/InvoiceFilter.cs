/*
 * Turns a set of optional invoice criteria into query conditions, and optionally sort fields, on a
 * caller's command, and also produces a readable summary of some of those criteria. The
 * constructor runs Reset, which puts every criterion into a neutral state: Guid.Empty, null,
 * Unknown or Undefined, the DateUnknown sentinel, or false. Callers set properties and then pass a
 * command to SetWhereClauses. That method checks each criterion against its neutral value and adds
 * conditions only for the ones that differ. It uses SetDateWhereClause and
 * SetPaymentDateWhereClause for the date ranges. Column names are built by putting the table name
 * in front of each field suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Internationalization;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataFilters
{
	public class InvoiceFilter : DataFilter, IDataFilterWithTagId
	{
		private Guid _clientId;
		private Guid _employeeId;
		private Guid _companyId;
		private List<Guid> _employeeIds;
		private List<Guid> _companyIds;
		private string _number;
		private Trivalent _isConcept;
		private Trivalent _isDebet;
		private NoPartialYes _isPaid;
		private DateTime _firstReminderDateBefore;
		private DateTime _secondReminderDateBefore;
		private DateTime _finalReminderDateBefore;
		private DateTime _from;
		private DateTime _to;
		/// <summary>
		/// Null means no restriction on invoice keys; InvoiceId and InvoiceIds both write this one
		/// field, so whichever is set last wins.
		/// </summary>
		private IEnumerable<Guid> _ids;
		private bool _sortByDate;
		private LineType _invoiceLineType;
		private LineType _notInvoiceLineType;
		/// <summary>
		/// When true, matches invoices whose company column equals Guid.Empty; this is separate
		/// from the CompanyId and CompanyIds conditions.
		/// </summary>
		private bool _noCompany;
		private Guid _caseId;
		private bool _sortByNumber;
		private DateTime _fromPaymentDate;
		private DateTime _toPaymentDate;
		private Guid _tagId;
		private Trivalent _doNotRemind;
		private Trivalent _needsNewClosingSentence;
		private bool _isSentToEConnect;
		/// <summary>
		/// Item1 is a number of extra days past the payment term and Item2 is the reference date it
		/// is compared against; null disables the overdue condition.
		/// </summary>
		private Tuple<int, DateTime> _daysAfterInvoiceDue;

		public InvoiceFilter()
		{
			Reset();
		}

		/// <summary>
		/// Reset gives EmployeeIds and CompanyIds new lists, so a list a caller got from those
		/// properties before Reset is no longer read by the filter.
		/// </summary>
		public override void Reset()
		{
			_clientId = Guid.Empty;
			_employeeId = Guid.Empty;
			_companyId = Guid.Empty;
			_employeeIds = new List<Guid>();
			_companyIds = new List<Guid>();
			_number = null;
			_isConcept = Trivalent.Unknown;
			_isDebet = Trivalent.Unknown;
			_isPaid = NoPartialYes.Undefined;
			_firstReminderDateBefore = NorlaniaTypeConverter.DateUnknown;
			_secondReminderDateBefore = NorlaniaTypeConverter.DateUnknown;
			_finalReminderDateBefore = NorlaniaTypeConverter.DateUnknown;
			_from = NorlaniaTypeConverter.DateUnknown;
			_to = NorlaniaTypeConverter.DateUnknown;

			_ids = null;
			_sortByDate = false;
			_invoiceLineType = LineType.Undefined;
			_notInvoiceLineType = LineType.Undefined;
			_noCompany = false;
			_caseId = Guid.Empty;
			_sortByNumber = false;
			_fromPaymentDate = NorlaniaTypeConverter.DateUnknown;
			_toPaymentDate = NorlaniaTypeConverter.DateUnknown;
			HasInvoiceLines = Trivalent.Unknown;
			_tagId = Guid.Empty;

			_doNotRemind = Trivalent.Unknown;
			_needsNewClosingSentence = Trivalent.Unknown;
			HasYourReference = Trivalent.Unknown;
			HasYukiError = Trivalent.Unknown;
			_isSentToEConnect = false;
			_daysAfterInvoiceDue = null;

			TotalNotZero = false;
			TotalZero = false;
			TotalAboveZero = false;
			TotalBelowZero = false;
		}

		/// <summary>
		/// Each `if` below adds conditions only for a criterion that is not in the neutral state
		/// that Reset sets, so a freshly reset filter adds nothing to the command.
		/// </summary>
		public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			InvoiceData data = new InvoiceData();
			string invoiceTable = InvoiceCrud.Instance.TableName;

			// A single Guid such as ClientId is ignored when it equals Guid.Empty, so Guid.Empty
			// itself cannot be searched for this way; NoCompany covers that case for the company.
			if (_clientId != Guid.Empty)
				selectCmd.Where.AddWhere(invoiceTable + data.ClientId.DatabaseField, _clientId);

			if (_employeeId != Guid.Empty)
				selectCmd.Where.AddWhere(invoiceTable + data.EmployeeId.DatabaseField, _employeeId);

			if (_companyId != Guid.Empty)
				selectCmd.Where.AddWhere(invoiceTable + data.CompanyId.DatabaseField, _companyId);

			// The list overloads of AddWhere receive the whole collection; these lists only add a
			// condition when they hold at least one id.
			if (_employeeIds.Any())
				selectCmd.Where.AddWhere(invoiceTable + data.EmployeeId.DatabaseField, _employeeIds);

			if (_companyIds.Any())
				selectCmd.Where.AddWhere(invoiceTable + data.CompanyId.DatabaseField, _companyIds);

			if (_noCompany)
				selectCmd.Where.AddWhere(invoiceTable + data.CompanyId.DatabaseField, Guid.Empty);

			if (_number != null)
				selectCmd.Where.AddWhere(invoiceTable + data.Number.DatabaseField, _number);

			if (_isConcept != Trivalent.Unknown)
				selectCmd.Where.AddWhere(invoiceTable + data.IsConcept.DatabaseField, TrivalentLogic.ToBool(_isConcept));

			if (_isDebet != Trivalent.Unknown)
				selectCmd.Where.AddWhere(invoiceTable + data.IsDebet.DatabaseField, TrivalentLogic.ToBool(_isDebet));

			// "GUID" appended to the table name gives the invoice key column; this is also used by
			// the subquery conditions further down.
			if (_ids != null)
				selectCmd.Where.AddWhere(invoiceTable + "GUID", _ids);

			if (_caseId != Guid.Empty)
				selectCmd.Where.AddWhere(invoiceTable + data.CaseId.DatabaseField, _caseId);

			// Yes checks for a column that is neither null nor an empty string, and No checks for
			// null or empty; Unknown leaves the column unchecked.
			if (HasYourReference == Trivalent.True)
				selectCmd.Where.AddWhereIsNotNullOrStringEmpty(invoiceTable + data.YourReference.DatabaseField);
			else if (HasYourReference == Trivalent.False)
				selectCmd.Where.AddWhereIsNullOrStringEmpty(invoiceTable + data.YourReference.DatabaseField);

			if (HasYukiError == Trivalent.True)
				selectCmd.Where.AddWhereIsNotNullOrStringEmpty(invoiceTable + data.LastYukiErrorMessage.DatabaseField);
			else if (HasYukiError == Trivalent.False)
				selectCmd.Where.AddWhereIsNullOrStringEmpty(invoiceTable + data.LastYukiErrorMessage.DatabaseField);

			if (_isSentToEConnect)
				selectCmd.Where.AddWhereIsNotNullOrStringEmpty(invoiceTable + data.EConnectExternalId.DatabaseField);

			// Combined flag values are matched by whole value, so No|Partial becomes "IsSettled <>
			// True" and Partial|Yes becomes "IsSettled <> False"; any combination not listed in
			// the switch adds no condition.
			if (_isPaid != NoPartialYes.Undefined)
			{
				switch (_isPaid)
				{
					case NoPartialYes.Yes: selectCmd.Where.AddWhere(invoiceTable + data.IsSettled.DatabaseField, Trivalent.True); break;
					case NoPartialYes.No: selectCmd.Where.AddWhere(invoiceTable + data.IsSettled.DatabaseField, Trivalent.False); break;
					// Partial maps to Trivalent.Unknown, so a partly paid invoice is one whose
					// IsSettled holds the undefined state rather than True or False.
					case NoPartialYes.Partial: selectCmd.Where.AddWhere(invoiceTable + data.IsSettled.DatabaseField, Trivalent.Unknown); break;
					// No|Partial keeps invoices that are unpaid or only partly paid by excluding
					// settled ones, instead of adding two separate equality tests.
					case NoPartialYes.No | NoPartialYes.Partial: selectCmd.Where.AddWhere(invoiceTable + data.IsSettled.DatabaseField, Trivalent.True, DbFieldComparer.NotEqualTo); break;
					case NoPartialYes.Partial | NoPartialYes.Yes: selectCmd.Where.AddWhere(invoiceTable + data.IsSettled.DatabaseField, Trivalent.False, DbFieldComparer.NotEqualTo); break;
				}
			}

			// The invoice date range is applied before the payment-date subquery and before the
			// overdue condition, which reuses the same date column.
			SetDateWhereClause(selectCmd, invoiceTable + data.Date.DatabaseField);
			SetPaymentDateWhereClause(selectCmd);

			if (_daysAfterInvoiceDue != null)
			{
				//_daysAfterInvoiceDue.Item1 ==> aantal dagen over
				//_daysAfterInvoiceDue.Item2 ==> vandaag
				int daysLeft = _daysAfterInvoiceDue.Item1;
				// The reference date is turned into a SQL literal here, because it is pasted into
				// raw SQL text instead of being passed as a typed value.
				string today = DataCommandFactory.Instance.ConvertToSqlValue(_daysAfterInvoiceDue.Item2, true);
				string dateColumn = invoiceTable + data.Date.DatabaseField;
				string payWithinDaysColumn = invoiceTable + data.PayWithinDays.DatabaseField;

				string dateDiffFunction;
				// Both branches compute invoice date + PayWithinDays + Item1 days. For example, an
				// invoice on day 0 with PayWithinDays 14 and Item1 7 gives day 21, so it matches
				// once the reference date is day 21 or later.
				if (DataCommandFactory.Instance.IsMySQL)
					dateDiffFunction = $"({dateColumn} + INTERVAL {payWithinDaysColumn} DAY + INTERVAL {daysLeft} DAY)";
				else
					dateDiffFunction = $"DATEADD(DAY, ({payWithinDaysColumn}+{daysLeft}), {dateColumn})";


				selectCmd.Where.AddWhere(dateDiffFunction + " <= " + today);
				// Overdue invoices are also limited to those not fully settled, so partly paid and
				// unpaid invoices both qualify.
				selectCmd.Where.AddWhere(invoiceTable + data.IsSettled.DatabaseField, Trivalent.True, DbFieldComparer.NotEqualTo);
			}

			// Ordering is added only when the command is a select command; if both flags are set,
			// the date field is added before the number field.
			if (_sortByDate && selectCmd is IDbSelectCommand)
				((IDbSelectCommand)selectCmd).AddOrderByField(invoiceTable + data.Date.DatabaseField);

			if (_sortByNumber && selectCmd is IDbSelectCommand)
				((IDbSelectCommand)selectCmd).AddOrderByField(invoiceTable + data.Number.DatabaseField);

			// True becomes "GUID IN (select invoice ids from the invoice line table)" and False
			// becomes "NOT IN", so False matches invoices that have no lines at all.
			if (HasInvoiceLines != Trivalent.Unknown)
			{
				string invoiceLineTable = InvoiceLineCrud.Instance.TableName;
				InvoiceLineData dataLine = new InvoiceLineData();

				string where = invoiceTable + "GUID ";
				if (HasInvoiceLines == Trivalent.False)
					where += "NOT ";

				where += $"IN (SELECT {invoiceLineTable}{dataLine.InvoiceId.DatabaseField} FROM {invoiceLineTable})";
				selectCmd.Where.AddWhere(where);
			}
			// The first two cases require both a fee line and a second subquery match. The
			// VastePrijs case only requires a fixed-turnover row, and every other type just
			// requires an invoice line of that type.
			if (_invoiceLineType != LineType.Undefined)
			{
				FixedTurnoverData dataTurnover = FixedTurnoverCrud.Instance.Create();
				string fixedTurnoverTable = FixedTurnoverCrud.Instance.TableName;
				switch (_invoiceLineType)
				{
					case LineType.FeeUurbasis:
						selectCmd.Where.AddWhereIn(invoiceTable + "GUID", "InvoiceLines", "InvoiceLinesInvoiceGUID", new WhereClause.Condition { FieldName = "InvoiceLinesType", Value = LineType.Fee });
						// An hourly fee is recognised by a fee line plus at least one invoiced
						// activity with a non-zero hourly rate.
						selectCmd.Where.AddWhereIn(invoiceTable + "GUID", "InvoicedActivities", "InvoicedActivitiesInvoiceGUID", new WhereClause.Condition { FieldName = "InvoicedActivitiesHourlyRate", Value = 0M, Comparison = DbFieldComparer.NotEqualTo});
						break;
					case LineType.FeeVastePrijs:
						selectCmd.Where.AddWhereIn(invoiceTable + "GUID", "InvoiceLines", "InvoiceLinesInvoiceGUID", new WhereClause.Condition { FieldName = "InvoiceLinesType", Value = LineType.Fee });
						// A fixed-price fee is recognised by a fee line plus a FixedFee turnover
						// row whose description differs from each of the three listed texts; all
						// conditions apply to the same subquery.
						selectCmd.Where.AddWhereIn(invoiceTable + "GUID", fixedTurnoverTable, fixedTurnoverTable + dataTurnover.InvoiceId.DatabaseField,
								   new WhereClause.Condition { FieldName = fixedTurnoverTable + dataTurnover.Type.DatabaseField, Value = TurnoverType.FixedFee},
								   new WhereClause.Condition { FieldName = fixedTurnoverTable + dataTurnover.Description.DatabaseField, Comparison = DbFieldComparer.NotEqualTo, Value = "Af: wegens reductie" },
								   new WhereClause.Condition { FieldName = fixedTurnoverTable + dataTurnover.Description.DatabaseField, Comparison = DbFieldComparer.NotEqualTo, Value = "Verschotten" },
								   new WhereClause.Condition { FieldName = fixedTurnoverTable + dataTurnover.Description.DatabaseField, Comparison = DbFieldComparer.NotEqualTo, Value = "Honorarium curator" }
						);
						break;
					case LineType.VastePrijs:
						selectCmd.Where.AddWhereIn(invoiceTable + "GUID", fixedTurnoverTable, fixedTurnoverTable + dataTurnover.InvoiceId.DatabaseField);
						break;
					default:
						selectCmd.Where.AddWhereIn(invoiceTable + "GUID", "InvoiceLines", "InvoiceLinesInvoiceGUID", new WhereClause.Condition { FieldName = "InvoiceLinesType", Value = _invoiceLineType});
						break;
				}
			}
			if (_notInvoiceLineType != LineType.Undefined)
			{
				string invoiceLineTable = InvoiceLineCrud.Instance.TableName;
				InvoiceLineData dataLine = new InvoiceLineData();
				// Excludes any invoice that has at least one line of the given type, even if it
				// also has lines of other types.
				selectCmd.Where.AddWhereNotIn(invoiceTable + "GUID", invoiceLineTable, invoiceLineTable + dataLine.InvoiceId.DatabaseField, 
					new WhereClause.Condition { FieldName = invoiceLineTable + dataLine.Type.DatabaseField, Value = _notInvoiceLineType });
			}

			if (!_tagId.Equals(Guid.Empty))
			{
				string invoiceTagTable = InvoiceTagCrud.Instance.TableName;
				InvoiceTagData dataTag = new InvoiceTagData();
				selectCmd.Where.AddWhereIn(invoiceTable + "GUID", invoiceTagTable, invoiceTagTable + dataTag.InvoiceId.DatabaseField, 
					new WhereClause.Condition { FieldName = invoiceTagTable + dataTag.TagId.DatabaseField, Value = _tagId });

			}

			if (_doNotRemind != Trivalent.Unknown)
				selectCmd.Where.AddWhere(invoiceTable + data.DoNotRemind.DatabaseField, TrivalentLogic.ToBool(_doNotRemind));

			// Only True adds conditions: an empty closing sentence combined with the
			// default-sentence flag. False is treated like Unknown and filters nothing.
			if (_needsNewClosingSentence == Trivalent.True)
			{
				selectCmd.Where.AddWhereIsNull(invoiceTable + data.ClosingSentence.DatabaseField);
				selectCmd.Where.AddWhere(invoiceTable + data.IsDefaultClosingSentence.DatabaseField, true);
			}

			// The four total flags combine into a single comparison of TotalOfInvoice against 0.
			// For example, only TotalBelowZero gives "< 0", and TotalZero with TotalBelowZero
			// gives "<= 0".
			if (TotalZero || TotalNotZero || TotalAboveZero || TotalBelowZero)
			{
				// Zero together with non-zero, or zero together with both signs, matches every
				// total, so no condition is added at all.
				if (!((TotalZero && TotalNotZero) || (TotalZero && TotalAboveZero && TotalBelowZero)))
				{
					DbFieldComparer comparer;
					// Mixed choices are checked before single ones, so zero plus above zero
					// becomes ">= 0" rather than "> 0", and above and below together without zero
					// become "<> 0".
					if (TotalZero && TotalAboveZero)
						comparer = DbFieldComparer.NotSmallerThan;
					else if (TotalZero && TotalBelowZero)
						comparer = DbFieldComparer.NotGreaterThan;
					else if (TotalNotZero || (TotalAboveZero && TotalBelowZero))
						comparer = DbFieldComparer.NotEqualTo;
					else if(TotalAboveZero)
						comparer = DbFieldComparer.GreaterThan;
					else if (TotalBelowZero)
						comparer = DbFieldComparer.SmallerThan;
					else if (TotalZero)
						comparer = DbFieldComparer.EqualTo;
					else
						throw new InvalidOperationException("Invalid combination of TotalZero, TotalNotZero, TotalAboveZero, TotalBelowZero.");

					selectCmd.Where.AddWhere(invoiceTable + data.TotalOfInvoice.DatabaseField, 0M, comparer);
				}
			}
		}

		/// <summary>
		/// When From and To are equal and known, a single equality test is used. Otherwise each
		/// known bound is added on its own as "&gt;= From" or "&lt;= To", so a range open at one
		/// end works.
		/// </summary>
		protected void SetDateWhereClause(IDbWhereClause selectCmd, string dateColumn)
		{
			if (_from.Equals(_to) && !_from.IsDateUnknown())
				selectCmd.Where.AddWhere(dateColumn, _from);
			else
			{
				if (!_from.IsDateUnknown())
					selectCmd.Where.AddWhere(dateColumn, _from, DbFieldComparer.NotSmallerThan);
				if (!_to.IsDateUnknown())
					selectCmd.Where.AddWhere(dateColumn, _to, DbFieldComparer.NotGreaterThan);
			}
		}


		/// <summary>
		/// The payment subquery is only added when both payment dates are known. It keeps invoices
		/// with at least one payment dated inside the inclusive range; setting only one of the two
		/// dates adds nothing.
		/// </summary>
		protected void SetPaymentDateWhereClause(IDbWhereClause selectCmd)
		{
			string invoiceTable = InvoiceCrud.Instance.TableName;
			string paymentTable = PaymentCrud.Instance.TableName;

			PaymentData dataP = new PaymentData();

			if (!_fromPaymentDate.IsDateUnknown() && !_toPaymentDate.IsDateUnknown())
				selectCmd.Where.AddWhereIn(invoiceTable + "GUID", paymentTable, paymentTable + dataP.InvoiceId.DatabaseField,
					new WhereClause.Condition { FieldName = paymentTable + dataP.Date.DatabaseField, Value = _fromPaymentDate, Comparison = DbFieldComparer.NotSmallerThan },
					new WhereClause.Condition { FieldName = paymentTable + dataP.Date.DatabaseField, Value = _toPaymentDate, Comparison = DbFieldComparer.NotGreaterThan }
				);
		}

		public Guid ClientId
		{
			get { return _clientId; }
			set { _clientId = value; }
		}

		public Guid CompanyId
		{
			get { return _companyId; }
			set { _companyId = value; }
		}

		public bool NoCompany
		{
			get { return _noCompany; }
			set { _noCompany = value; }
		}

		public Guid EmployeeId
		{
			get { return _employeeId; }
			set { _employeeId = value; }
		}

		public List<Guid> EmployeeIds
		{
			get { return _employeeIds; }
			set { _employeeIds = value; }
		}

		public List<Guid> CompanyIds
		{
			get { return _companyIds; }
			set { _companyIds = value; }
		}

		public string Number
		{
			get { return _number; }
			set { _number = value; }
		}

		/// <summary>
		/// The setter always turns the value into True or False, so once set the filter stays
		/// active until Reset. The getter reports false both for False and for not set.
		/// </summary>
		public bool IsConcept
		{
			get { return _isConcept.Equals(Trivalent.True); }
			set { _isConcept = value.ToTrivalent(); }
		}

		public Trivalent IsDebet
		{
			get { return _isDebet; }
			set { _isDebet = value; }
		}

		public NoPartialYes IsPaid
		{
			get { return _isPaid; }
			set { _isPaid = value; }
		}

		public DateTime FromDate
		{
			get { return _from; }
			set { _from = value; }
		}

		public DateTime ToDate
		{
			get { return _to; }
			set { _to = value; }
		}

		public DateTime FromPaymentDate
		{
			get { return _fromPaymentDate; }
			set { _fromPaymentDate = value; }
		}

		public DateTime ToPaymentDate
		{
			get { return _toPaymentDate; }
			set { _toPaymentDate = value; }
		}

		/// <summary>
		/// The getter returns the first id when the collection is not null, and Guid.Empty
		/// otherwise. The setter replaces any list previously given through InvoiceIds with a
		/// one-item list.
		/// </summary>
		public Guid InvoiceId
		{
			get
			{
				if (_ids != null)
					foreach (var id in _ids)
						return id;
				return Guid.Empty;
			}
			set
			{
				_ids = new List<Guid>(1);
				((List<Guid>)_ids).Add(value);
			}
		}

		public IEnumerable<Guid> InvoiceIds
		{
			get { return _ids; }
			set { _ids = value; }
		}

		public bool SortByDate
		{
			get { return _sortByDate; }
			set { _sortByDate = value; }
		}

		public bool SortByNumber
		{
			get { return _sortByNumber; }
			set { _sortByNumber = value; }
		}

		public LineType InvoiceLineType
		{
			get { return _invoiceLineType; }
			set {_invoiceLineType = value; }
		}

		public LineType NotInvoiceLineType
		{
			get { return _notInvoiceLineType; }
			set { _notInvoiceLineType = value; }
		}

		/// <summary>
		/// The four total flags are read together in SetWhereClauses and only make sense as a
		/// combination; see the comparer choice there.
		/// </summary>
		public bool TotalNotZero { get; set; }
		public bool TotalZero { get; set; }
		public bool TotalBelowZero { get; set; }
		public bool TotalAboveZero { get; set; }
		public Trivalent HasInvoiceLines { get; set; }
		public Trivalent HasYukiError { get; set; }

		public Guid CaseId
		{
			get { return _caseId; }
			set { _caseId = value; }
		}

		public Guid TagId
		{
			get { return _tagId; }
			set { _tagId = value; }
		}

		/// <summary>
		/// Like IsConcept, setting either value makes the filter active, and the getter cannot tell
		/// false apart from not set.
		/// </summary>
		public bool DoNotRemind
		{
			get => _doNotRemind.Equals(Trivalent.True);
			set => _doNotRemind = value.ToTrivalent();
		}

		public bool NeedsNewClosingSentence
		{
			get => _needsNewClosingSentence.Equals(Trivalent.True);
			set => _needsNewClosingSentence = value.ToTrivalent();
		}

		public bool IsSentToEConnect
		{
			get => _isSentToEConnect;
			set => _isSentToEConnect = value;
		}

		public Trivalent HasYourReference { get; set; }

		/// <summary>
		/// The same Tuple instance is stored and returned; a null value switches the overdue
		/// condition off.
		/// </summary>
		public Tuple<int, DateTime> DaysAfterInvoiceDue
		{
			get => _daysAfterInvoiceDue;
			set => _daysAfterInvoiceDue = value;
		}

		/// <summary>
		/// The summary is built only for display: dates, payment dates, case, client, company,
		/// employee, line types, payment state, debit/credit and tag. Other criteria do not appear
		/// in it, and each referenced entity is loaded through Get to show its name.
		/// </summary>
		public override string ToString()
		{
			List<string> filters = new List<string>();

			// This checks Ticks > 0 to decide whether a date is set, while the query methods use
			// IsDateUnknown, so both tests mean the same only if the DateUnknown sentinel has zero
			// ticks.
			if (_to.Ticks > 0 && _from.Ticks > 0)
				filters.Add(I.T("Periode: {0} t/m {1}", _from.DateToString(), _to.DateToString()));
			else if (_from.Ticks > 0)
				filters.Add(I.T("Periode: vanaf {0}", _from.DateToString()));
			else if (_to.Ticks > 0)
				filters.Add(I.T("Periode: tot en met {0}", _to.DateToString()));

			if (_toPaymentDate.Ticks > 0 && _fromPaymentDate.Ticks > 0)
				filters.Add(I.T("Betaaldata periode: {0} t/m {1}", _fromPaymentDate.DateToString(), _toPaymentDate.DateToString()));
			else if (_fromPaymentDate.Ticks > 0)
				filters.Add(I.T("Betaaldata periode: vanaf {0}", _fromPaymentDate.DateToString()));
			else if (_toPaymentDate.Ticks > 0)
				filters.Add(I.T("Betaaldata periode: tot en met {0}", _toPaymentDate.DateToString()));

			if (_caseId != Guid.Empty)
				filters.Add(I.T("Dossier: {0}", this.Get<Case>(_caseId).NameAndNumber));

			if (_clientId != Guid.Empty)
				filters.Add(I.T("Relatie: {0}", this.Get<Client>(_clientId).CompanyOrPersonFullName));

			if (_companyId != Guid.Empty)
				filters.Add(I.T("Onderneming: {0}", this.Get<Company>(_companyId).FullName));

			if (_employeeId != Guid.Empty)
				filters.Add(I.T("Medewerker: {0}", this.Get<Employee>(_employeeId).FullName));

			if (_invoiceLineType != LineType.Undefined)
				filters.Add(I.T("Soort: {0}", GetInvoiceLineTypeString(_invoiceLineType)));

			if (_notInvoiceLineType != LineType.Undefined)
				filters.Add(I.T("Niet van het soort: {0}", GetInvoiceLineTypeString(_notInvoiceLineType)));

			if (_isPaid != NoPartialYes.Undefined)
			{
				string str = I.T("Betaald:") + " ";
				switch (_isPaid)
				{
					case NoPartialYes.No: str += I.T("Niets voldaan"); break;
					case NoPartialYes.Partial: str += I.T("Deels voldaan"); break;
					case NoPartialYes.Yes: str += I.T("Volledig voldaan"); break;
					case NoPartialYes.Partial | NoPartialYes.Yes: str += I.T("Volledig of deels"); break;
					case NoPartialYes.No | NoPartialYes.Partial: str += I.T("Niets of deels"); break;
				}
				filters.Add(str);
			}

			if (_isDebet == Trivalent.True)
				filters.Add(I.T("alleen debet"));
			else if (_isDebet == Trivalent.False)
				filters.Add(I.T("alleen credit"));

			if(_tagId != Guid.Empty)
				filters.Add(I.T("Label: {0}", this.Get<Tag>(_tagId).Name));

			// Parts are joined with ", ", and a filter with none of the listed criteria gives an
			// empty string.
			return String.Join(", ", filters);
		}

		/// <summary>
		/// Returns fixed labels that are not passed through I.T; a type not listed here, including
		/// Undefined, gets the default label.
		/// </summary>
		private string GetInvoiceLineTypeString(LineType invoiceLineType)
		{
			switch(invoiceLineType)
			{
				case LineType.Fee: return "honorarium";
				case LineType.FeeUurbasis: return "honorarium uurbasis";
				case LineType.FeeVastePrijs: return "honorarium vaste prijs";
				case LineType.VastePrijs: return "vaste prijs";
				case LineType.ClientContribution: return "eigen bijdrage";
				case LineType.SalaryTrialLawyer: return "procuraat";
				case LineType.Retainer: return "voorschot";
				case LineType.RvRTotaalVergoeding: return "vergoeding RvR";
				case LineType.DeductedRetainer: return "voorschotverrekening";
				case LineType.DisbursementsNoTax: return "onbelaste verschotten";
				case LineType.DisbursementsTaxable: return "belaste verschotten";
				case LineType.OfficeCosts: return "kantoorkosten";
				case LineType.SuccessionFee: return "opvolgingsvergoeding";
				default: return "onbekend regeltype";
			}
		}
	}
}

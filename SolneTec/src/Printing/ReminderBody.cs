/*
 * Builds the body of a reminder as a table, page by page: each invoice row is followed by the
 * payments recorded against it, then the interest, administration and collection cost rows and a
 * closing total. Each Add method raises or lowers the shared running balance in _subtotal, and the
 * matching Remove method undoes both the row and the amount. When a row makes the table too tall,
 * it is removed, a subtotal row closes the page and the row is added again on the next page's
 * table. Subclasses must set the column width and call InitializeInvoiceEnumerator and
 * InitializePaymentEnumerator before CreateListPrintableObjects runs.
 */
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.BusinessLayer.VariableDefinitions;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.Printing
{
	/// <summary>
	/// This class create the body of the reminder print.
	/// </summary>
	public abstract class ReminderBody : InvoiceOrReminderBody
	{
		/// <summary>
		/// GetBody maps the "ReminderStyle" setting to a subclass through these values; TableLayout
		/// is the default.
		/// </summary>
		public enum ReminderLayoutEnumeration
		{
			TableLayout = 1,
			OneColumnLayout = 2
		}

		/// <summary>
		/// Running balance: invoice totals minus payments plus costs. It is the amount shown on
		/// every subtotal and total row.
		/// </summary>
		protected decimal _subtotal = 0;
		protected Reminder _reminder;
		//variables needed for determining the interest costs
		protected DateTime _startDate = DateTime.Today;
		/// <summary>
		/// Days added to _startDate for the date printed on the interest line. With the default of
		/// 30, an earliest invoice on day 0 gives interest shown from day 30.
		/// </summary>
		protected int _interestStartDays = Configuration.Instance.GetSettingAsInteger("ReminderLegalInterestDays", 30);
		/// <summary>
		/// Column indexes as returned by AddColumn; they are set again for each new page table and
		/// used to place cells in every row array.
		/// </summary>
		protected int _colDescription;
		protected int _colEuro;
		protected int _colAmount;
		protected IEnumerator<FinalInvoice> _invoiceEnumerator;
		/// <summary>
		/// Stays null when the reminder has no payments, so it may only be used behind a
		/// ContainsPayments check.
		/// </summary>
		protected IEnumerator<Payment> _paymentEnumerator;
		protected float _cmxDescriptionColumnWidth;

		public ReminderBody() : base()
		{
		}

		public Reminder Reminder
		{
			get
			{
				return _reminder;
			}
			set
			{
				// A null reminder is stored but registers no variable definitions.
				_reminder = value;
				if (_reminder == null)
				{
					return;
				}
				AddVariableDefinition(new LetterVariables(_reminder));
				AddVariableDefinition(new BriefVariables(_reminder));
				AddVariableDefinition(new ReminderVariables(_reminder));
				AddVariableDefinition(new HerinneringVariables(_reminder));
				AddVariableDefinition(new ClientVariables(_reminder.Client, _reminder.ContactPerson));
				AddVariableDefinition(TemplateTextVariables.GetInstance(_reminder.Language));
				// The same case owners feed both lawyer variable sets.
				IEnumerable<Employee> caseOwners = _reminder.GetCaseOwners();
				AddVariableDefinition(new AdvocaatVariables(caseOwners));
				AddVariableDefinition(new LawyerVariables(caseOwners));
				AddVariableDefinition(new UserVariables(_reminder.Language));
				AddVariableDefinition(new GebruikerVariables(_reminder.Language));
			}
		}

		public override Guid SourceId
		{
			get
			{
				if (_reminder == null)
				{
					// A body without a reminder reports an empty id.
					return Guid.Empty;
				}
				return _reminder.Id;
			}
		}

		public static ReminderBody GetBody()
		{
			switch (Configuration.Instance.GetSettingAsEnum("ReminderStyle", ReminderLayoutEnumeration.TableLayout))
			{
				case ReminderLayoutEnumeration.TableLayout:
					return new ReminderBodyTable();
				case ReminderLayoutEnumeration.OneColumnLayout:
					return new ReminderBodyColumn();
				default:
					// Reached for any setting value the enumeration does not list.
					throw new IxmemexException("No or unknown ReminderBody defined.", Internationalization.I.T("Er is geen of een onbekend factuurindeling gekozen. Controleer uw configuratieinstellingen."));
			}
		}

		protected void InitializeInvoiceEnumerator()
		{
			_invoiceEnumerator = _reminder.GetInvoices().GetEnumerator();
			_invoiceEnumerator.Reset();
		}

		protected void InitializePaymentEnumerator()
		{
			// Without payments no list is read and the payment enumerator stays unset.
			if (!_reminder.ContainsPayments)
			{
				return;
			}
			//create selection that collects all payments in ReceivedPaymentIds for invoice
			PaymentFilter dataFilter = new PaymentFilter();
			// Only the reminder's own payments are read, deleted records included, in date order,
			// so each invoice's payments print oldest first.
			dataFilter.PaymentIds = _reminder.PaymentIds;
			dataFilter.SortByDate = true;
			PaymentList paymentList = new PaymentList();
			paymentList.ReadListIncludingDeletedRecords(dataFilter);
			_paymentEnumerator = paymentList.GetEnumerator();
			_paymentEnumerator.Reset();
		}

		protected override void CreateListPrintableObjects()
		{
			_pageBodies = new List<ICollection<PrintableObject>>();
			float cmyTop = _cmyReportHeadHeight;
			Collection<PrintableObject> result = new Collection<PrintableObject>();
			PageStart(out cmyTop, result);
			PrintableTable table = new PrintableTable();
			result.Add(table);
			AddTableColumns(table, cmyTop);
			//create content until page is full or lines are exhausted
			while (_invoiceEnumerator.MoveNext())
			{
				AddInvoiceLine(table, _invoiceEnumerator.Current);
				if (CheckTableHeight(table))
				{
					RemoveInvoiceLine(table, _invoiceEnumerator.Current);
					_pageBodies.Add(result);
					// prepare the next page and clear table
					PrepareNextPage(ref cmyTop, ref result, ref table);
					AddTableColumns(table, cmyTop);
					// try to add line again to new table
					AddInvoiceLine(table, _invoiceEnumerator.Current);
				}
				if (_reminder.ContainsPayments)
				{
					while (_paymentEnumerator.MoveNext())
					{
						if (_paymentEnumerator.Current.InvoiceId == _invoiceEnumerator.Current.Id)
						{
							AddPaymentLine(table, _paymentEnumerator.Current);
							if (CheckTableHeight(table))
							{
								RemovePaymentLine(table, _paymentEnumerator.Current);
								_pageBodies.Add(result);
								// prepare the next page and clear table
								PrepareNextPage(ref cmyTop, ref result, ref table);
								AddTableColumns(table, cmyTop);
								// try to add line again to new table
								AddPaymentLine(table, _paymentEnumerator.Current);
							}
						}
					}
					// Rewinds the payments so the next invoice can scan them from the start again.
					_paymentEnumerator.Reset();
				}
			}
			// add legal interst and administration costs lines
			AddLegalInterestAndAdministrationCostsLines(table);
			// The cost rows and the final total move to the next page together, so the total is
			// never split from the amounts it sums.
			if (CheckTableHeight(table))
			{
				RemoveLegalInterestAndAdministrationCostsLines(table);
				_pageBodies.Add(result);
				PrepareNextPage(ref cmyTop, ref result, ref table);
				AddTableColumns(table, cmyTop);
				AddLegalInterestAndAdministrationCostsLines(table);
			}
			// set result for paid and open invoice
			cmyTop += table.CmyCalculateHeight(_styles, this);
			result = PrintClosingSentenceWithNewPageChecking(ref cmyTop, result);
			_pageBodies.Add(result);
			_enumeratorPageBodies = _pageBodies.GetEnumerator();
		}

		protected virtual void AddTableColumns(PrintableTable table, float cmyTop)
		{
			table.CmyTop = cmyTop;
			table.CmxLeft = _cmxLeftMargin;
			//add invoice lines
			_colDescription = table.AddColumn(_cmxDescriptionColumnWidth);
			_colEuro = table.AddColumn(_cmxEuroWidth);
			_colAmount = table.AddColumn(_cmxMoneyColumnWidth, TextAlignment.Right);
		}

		/// <summary>
		/// The description fills the translated "invoice dated" template with number and date, then
		/// collapses double spaces left by empty parts.
		/// </summary>
		protected virtual void AddInvoiceLine(PrintableTable table, FinalInvoice invoice)
		{
			String[] el = new String[table.ColCount];
			el[_colDescription] = StringTools.CleanDoubleSpaces(String.Format
				(PrintableObject.SubstituteVariables("[%t.+invoicedated%]", this), invoice.Number, DateTools.ToShortDate(invoice.Date, _reminder.Language))
				);
			el[_colEuro] = Configuration.Instance.CurrencySymbol;
			el[_colAmount] = NorlaniaToStringConverter.MoneyToPrintableString(invoice.TotalAmount, _reminder.Language);
			//update start date en subtotal
			if (invoice.Date < _startDate || _subtotal == 0)
				_startDate = invoice.Date;
			_subtotal += invoice.TotalAmount;
			table.AddRow(el);
		}

		/// <summary>
		/// Used when the invoice row overflowed: the amount is taken back and the row's place is
		/// filled by a subtotal row closing the page. The start date is not restored.
		/// </summary>
		protected virtual void RemoveInvoiceLine(PrintableTable table, FinalInvoice invoice)
		{
			_subtotal -= invoice.TotalAmount;
			table.RemoveRow();
			AddTotalLine(table);
		}

		protected virtual void AddPaymentLine(PrintableTable table, Payment payment)
		{
			String[] el = new String[table.ColCount];
			string description;
			// Credited payments show the credit invoice's number, or a generic credit label when
			// no credit invoice is linked.
			if (payment.Type == PaymentType.Credited)
			{
				if (payment.CreditInvoiceId == Guid.Empty)
				{
					description = "[%t.creditinvoice%]";
				}
				else
				{
					FinalInvoice creditInvoice = new FinalInvoice(payment.CreditInvoiceId);
					description = creditInvoice.Number;
				}
			}
			else if (payment.Type == PaymentType.ThirdPartyAccount)
			{
				description = "[%t.settledescrowfund%]";
			}
			else
			{
				description = "[%t.payment%]";
			}
			description = "- " + description;
			// The date is appended only when it is a valid date.
			if (DateTools.ValidDate(payment.Date))
			{
				description = description + " [%t.from%] " + DateTools.ToShortDate(payment.Date, _reminder.Language);
			}
			el[_colDescription] = PrintableObject.SubstituteVariables(description, this);
			el[_colEuro] = Configuration.Instance.CurrencySymbol;
			// The amount is printed positive with a minus symbol before it, while the balance is
			// lowered by it.
			el[_colAmount] = Configuration.Instance.MinusSymbol + " " + NorlaniaToStringConverter.MoneyToPrintableString(payment.Amount, _reminder.Language);
			_subtotal -= payment.Amount;
			table.AddRow(el);
		}

		protected virtual void RemovePaymentLine(PrintableTable table, Payment payment)
		{
			_subtotal += payment.Amount;
			table.RemoveRow();
			AddTotalLine(table);
		}

		/// <summary>
		/// On the first page a table of at most one row gets no total row. The row is styled as a
		/// total and drawn from the currency column to the amount column with a border above;
		/// subtotal set to false labels it as the final total.
		/// </summary>
		protected virtual void AddTotalLine(PrintableTable table, bool subtotal = true)
		{
			if (_firstPage && table.RowCount <= 1)
				return;
			String[] el = new String[table.ColCount];
			el[_colDescription] = subtotal ? "[%t.+subtotal%]" : "[%t.+total%]";
			el[_colEuro] = Configuration.Instance.CurrencySymbol;
			el[_colAmount] = NorlaniaToStringConverter.MoneyToPrintableString(_subtotal, _reminder.Language);
			table.AddRow(el, TOTAL_LINE_STYLE, PrintableTable.Border.Above, _colEuro, _colAmount);
		}

		protected virtual void AddLegalInterestLine(PrintableTable table)
		{
			//add interest line
			if (_reminder.InterestCosts > 0)
			{
				String[] el = new String[table.ColCount];
				el[_colDescription] = PrintableObject.SubstituteVariables("[%t.+legalinterestfrom%]", this) + " " + NorlaniaToStringConverter.DateToString(_startDate.AddDays(_interestStartDays)) + " " +
					PrintableObject.SubstituteVariables("[%t.untiltoday%]", this);
				el[_colEuro] = Configuration.Instance.CurrencySymbol;
				el[_colAmount] = NorlaniaToStringConverter.MoneyToPrintableString(_reminder.InterestCosts, _reminder.Language);
				_subtotal += _reminder.InterestCosts;
				table.AddRow(el);
			}
		}

		protected virtual void AddAdministrationCostsLine(PrintableTable table)
		{
			//administration costs
			if (_reminder.AdministrationCosts > 0)
			{
				String[] el = new String[table.ColCount];
				el[_colDescription] = PrintableObject.SubstituteVariables("[%t.+administrationcosts%]", this);
				el[_colEuro] = Configuration.Instance.CurrencySymbol;
				el[_colAmount] = NorlaniaToStringConverter.MoneyToPrintableString(_reminder.AdministrationCosts, _reminder.Language);
				_subtotal += _reminder.AdministrationCosts;
				table.AddRow(el);
			}
			//collection costs
			if (_reminder.CollectionCosts > 0)
			{
				String[] el = new String[table.ColCount];
				el[_colDescription] = PrintableObject.SubstituteVariables("[%t.+collectioncosts%]", this);
				el[_colEuro] = Configuration.Instance.CurrencySymbol;
				el[_colAmount] = NorlaniaToStringConverter.MoneyToPrintableString(_reminder.CollectionCosts, _reminder.Language);
				_subtotal += _reminder.CollectionCosts;
				table.AddRow(el);
			}
		}

		protected void AddLegalInterestAndAdministrationCostsLines(PrintableTable table)
		{
			// The order matters: interest, administration, collection, then total, since the
			// remove method takes rows off the end by the same conditions.
			AddLegalInterestLine(table);
			AddAdministrationCostsLine(table);
			AddTotalLine(table, false);
		}

		/// <summary>
		/// Removes as many rows as the add method put in. With interest and administration positive
		/// and no collection costs, two cost rows and the total row go, and a subtotal row is
		/// added.
		/// </summary>
		protected void RemoveLegalInterestAndAdministrationCostsLines(PrintableTable table)
		{
			bool removed = false;
			//add interest line
			if (_reminder.InterestCosts > 0)
			{
				_subtotal -= _reminder.InterestCosts;
				removed = true;
				table.RemoveRow();
			}
			//administration costs
			if (_reminder.AdministrationCosts > 0)
			{
				_subtotal -= _reminder.AdministrationCosts;
				removed = true;
				table.RemoveRow();
			}
			//collection costs
			if (_reminder.CollectionCosts > 0)
			{
				_subtotal -= _reminder.CollectionCosts;
				removed = true;
				table.RemoveRow();
			}
			// Removes the final total row as well; when cost lines were removed, a subtotal takes
			// its place on the closed page.
			table.RemoveRow();
			if (removed)
			{
				AddTotalLine(table);
			}
		}
	}
}

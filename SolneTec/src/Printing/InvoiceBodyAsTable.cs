using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolneTec.BusinessLayer;
using InvoiceLine = SolneTec.BusinessLayer.Entities.FinalInvoice.InvoiceLine;

namespace SolneTec.Printing
{
	/// <summary>
	/// This class creates the body of the invoice. This class will layout the invoice in the standard style using a table for the invoice lines. 
	/// It will make use of the different variable types of the Norlania print libraries:
	/// - constant styling, setting various styling variables such as fonts, text alignment and color
	/// - constant variables (variables that won't change for the different prints), (i.e.) addresses from the company the invoice is addressed to
	/// In addition to inheriting from InvoiceBody, this class will use the following variable types:
	/// - grouped variables
	/// - variables defined in Client, Invoice (-lines) and Adress
	/// </summary>
	public class InvoiceBodyAsTable : InvoiceBody
	{
		private const float _cmxVatColumnWidth = 1.5f;

		/// <summary>
		/// Running net amount per VAT percentage, keyed by percentage. Filled while lines are added
		/// and reduced again when a line is moved to the next page, so the totals only hold lines
		/// that were actually placed.
		/// </summary>
		private Dictionary<decimal, decimal> _vatGroupSums = new Dictionary<decimal, decimal>(3);
		private float _cmxDescriptionColumnWidth;
		private decimal _subtotal;
		private decimal _total;
		private IEnumerator<InvoiceLine> _lines;

		public InvoiceBodyAsTable()
		{
		}

		public override void BeforePrint(Dictionary<string, string> bodyProperties)
		{
			base.BeforePrint(bodyProperties);
			// Description takes what is left of the printable width after the currency, amount and
			// VAT columns. AddTableColumns adds the VAT column only inside the EU, but this width
			// always subtracts it.
			_cmxDescriptionColumnWidth = _cmxRightMargin - _cmxLeftMargin - _cmxEuroWidth - _cmxMoneyColumnWidth - _cmxVatColumnWidth;
			// The enumerator is created once per print and shared by CreateListPrintableObjects,
			// so BeforePrint has to run again before each new layout.
			_lines = Invoice.GetAllLines().GetEnumerator();
			// Subtotal, total and VAT groups are reset here because AddInvoiceLine only adds to
			// them and a second print would otherwise double the sums.
			_subtotal = 0;
			_total = 0;
			_vatGroupSums.Clear();
			_closingText = null;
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
			while(_lines.MoveNext())
			{
				AddInvoiceLine(table, _lines.Current);
				// The line must leave room for the subtotal row that RemoveInvoiceLine puts in place
				// of the next line that does not fit, so the check is made with that row below it.
				AddSubtotalLine(table);
				bool overflows = CheckTableHeight(table);
				table.RemoveRow();
				if (overflows)
				{
					// The line that, with the subtotal row, made the table overflow is removed, and
					// its amount taken off the sums, before the page is closed. It is then added
					// again on the new page, so it is counted once.
					RemoveInvoiceLine(table, _lines.Current);
					_pageBodies.Add(result);
					// prepare the next page and clear table
					PrepareNextPage(ref cmyTop, ref result, ref table);
					AddTableColumns(table, cmyTop);
					// try to add line again to new table
					AddInvoiceLine(table, _lines.Current);
				}
			}
			// Total starts at the net subtotal; AddVatGroupNonZero adds each rounded VAT amount to
			// it while the groups are laid out.
			_total = _subtotal;
			// add totals (vat groups etc.)
			if (!_invoice.OutsideEU)
			{
				// The subtotal row goes in before the overflow check and is not removed if the
				// duty-free row then spills over, so the subtotal stays at the bottom of the page
				// it closes.
				AddSubtotalLine(table);
				AddVatGroupZero(table);
				if (CheckTableHeight(table))
				{
					RemoveVatGroupZero(table);
					_pageBodies.Add(result);
					// prepare the next page
					PrepareNextPage(ref cmyTop, ref result, ref table);
					AddTableColumns(table, cmyTop);
					AddVatGroupZero(table);
				}
				foreach (KeyValuePair<decimal, decimal> vatGroup in _vatGroupSums)
				{
					AddVatGroupNonZero(table, vatGroup);
					if (CheckTableHeight(table))
					{
						RemoveVatGroupNonZero(table, vatGroup);
						_pageBodies.Add(result);
						// prepare the next page
						PrepareNextPage(ref cmyTop, ref result, ref table);
						AddTableColumns(table, cmyTop);
						AddVatGroupNonZero(table, vatGroup);
					}
				}
			}
			// add total
			String[] line = new String[table.ColCount];
			line[0] = "[%t.+total%]";
			line[1] = Configuration.Instance.CurrencySymbol;
			line[2] = NorlaniaToStringConverter.MoneyToPrintableString(_total, _invoice.Language);
			int startCol = 1;
			int endCol = 2;
			if (_invoice.OutsideEU)
			{
				startCol = 0;
				// Outside the EU there is no VAT column, so the total row gets its top border
				// across every column instead of only the currency and amount cells.
				endCol = int.MaxValue;
			}
			table.AddRow(line, TOTAL_LINE_STYLE, PrintableTable.Border.Above, startCol, endCol);
			if (CheckTableHeight(table))
			{
				table.RemoveRow();
				_pageBodies.Add(result);
				// prepare the next page
				PrepareNextPage(ref cmyTop, ref result, ref table);
				AddTableColumns(table, cmyTop);
				table.AddRow(line, TOTAL_LINE_STYLE, PrintableTable.Border.Above, startCol, endCol);
			}
			AddLineForInvoiceWithoutVAT(table);
			if (CheckTableHeight(table))
			{
				// The note's two rows (an empty row and the note) move to the next page together.
				table.RemoveRows(2);
				_pageBodies.Add(result);
				PrepareNextPage(ref cmyTop, ref result, ref table);
				AddTableColumns(table, cmyTop);
				AddLineForInvoiceWithoutVAT(table);
			}
			// add retainer still left
			SetRetainerStillLeft(table);
			if (CheckTableHeight(table))
			{
				RemoveRetainerStillLeft(table);
				_pageBodies.Add(result);
				// prepare the next page
				PrepareNextPage(ref cmyTop, ref result, ref table);
				AddTableColumns(table, cmyTop);
				SetRetainerStillLeft(table);
			}
			// add total amount, open and paid amounts
			MethodOneByRefArgument<PrintableTable> np = new MethodOneByRefArgument<PrintableTable>((ref PrintableTable t) =>
			{
				_pageBodies.Add(result);
				t = new PrintableTable();
				PrepareNextPage(ref cmyTop, ref result, ref table);
				AddTableColumns(table, cmyTop);
				t = table;
			});
			SetTotalMinusPaymentsAndOpenInvoiceLines(ref table, np);
			// set result for paid and open invoice
			cmyTop += table.CmyCalculateHeight(_styles, this);
			result = PrintClosingSentenceWithNewPageChecking(ref cmyTop, result);
			_pageBodies.Add(result);
			_enumeratorPageBodies = _pageBodies.GetEnumerator();
		}

		// Table contents

		private void AddSubtotalLine(PrintableTable table)
		{
			String[] line = new String[table.ColCount];
			line[0] = "[%t.+subtotal%]";
			line[1] = Configuration.Instance.CurrencySymbol;
			line[2] = NorlaniaToStringConverter.MoneyToPrintableString(_subtotal, _invoice.Language);
			table.AddRow(line, String.Empty, PrintableTable.Border.Above, 0, int.MaxValue);
		}

		protected virtual void AddTableColumns(PrintableTable table, float cmyTop)
		{
			table.CmyTop = cmyTop;
			table.CmxLeft = _cmxLeftMargin;
			//add invoice lines
			table.AddColumn(_cmxDescriptionColumnWidth);
			table.AddColumn(_cmxEuroWidth);
			table.AddColumn(_cmxMoneyColumnWidth, TextAlignment.Right);
			if (!Invoice.OutsideEU)
				table.AddColumn(_cmxVatColumnWidth, TextAlignment.Right);
			//add table head
			String[] tableHead = new String[table.ColCount];
			tableHead[0] = "[%t.+description%]";
			tableHead[2] = "[%t.+amount%]";
			if (!Invoice.OutsideEU)
				tableHead[3] = "[%t.+vat%]";
			table.AddRow(tableHead, TABLE_HEAD_STYLE, PrintableTable.Border.Below);
		}

		protected virtual void AddInvoiceLine(PrintableTable table, InvoiceLine line)
		{
			// Zero-amount lines are skipped and never reach the sums. RemoveInvoiceLine has the
			// same check, so no row is removed for a line that was never added.
			if (line.Amount == 0)
			{
				return;
			}
			line.Description = CheckDescriptionForOver(line.Description);
			String[] el = new String[table.ColCount];
			el[0] = line.Description;
			el[1] = Configuration.Instance.CurrencySymbol;
			el[2] = NorlaniaToStringConverter.MoneyToPrintableString(line.Amount, _invoice.Language);
			if (!Invoice.OutsideEU && line.VatPercentage > 0)
			{
				el[3] = NorlaniaToStringConverter.PercentageToPrintableString(decimal.Round(line.VatPercentage, 3), _invoice.Language);
			}
			//update total and VAT group totals
			_subtotal += line.Amount;
			DictionaryTools.AddToSum(_vatGroupSums, line.VatPercentage, line.Amount);
			table.AddRow(el);
		}

		protected virtual void RemoveInvoiceLine(PrintableTable table, InvoiceLine line)
		{
			if (line.Amount == 0)
			{
				return;
			}
			//update total and VAT group totals
			_subtotal -= line.Amount;
			if (_vatGroupSums.ContainsKey(line.VatPercentage))
			{
				_vatGroupSums[line.VatPercentage] -= line.Amount;
			}
			table.RemoveRow();
			// RemoveInvoiceLine puts a subtotal row in place of the removed line, so a page that
			// overflows ends with its running subtotal.
			AddSubtotalLine(table);
		}

		protected void AddVatGroupZero(PrintableTable table)
		{
			if (!Invoice.OutsideEU && _vatGroupSums.ContainsKey(0))
			{
				String[] el = new String[table.ColCount];
				el[0] = "[%t.+dutyfree%]: " + GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(_vatGroupSums[0], _invoice.Language);
				table.AddRow(el);
			}
		}

		protected void RemoveVatGroupZero(PrintableTable table)
		{
			if (_vatGroupSums.ContainsKey(0))
			{
				table.RemoveRow();
			}
		}

		protected void AddVatGroupNonZero(PrintableTable table, KeyValuePair<decimal, decimal> vatGroup)
		{
			if (vatGroup.Key != 0)
			{
				// The percentage key is used as a fraction. Example: key 0.21 on a net 100.005
				// gives 21.00105, which rounds to 21.00. Rounding is per group, not per line.
				decimal vatGroupTotal = Math.Round(vatGroup.Key * vatGroup.Value, 2, MidpointRounding.AwayFromZero);
				_total += vatGroupTotal;
				String[] el = new String[table.ColCount];
				el[0] = VatDescriptionLine(vatGroup);
				el[1] = Configuration.Instance.CurrencySymbol;
				el[2] = NorlaniaToStringConverter.MoneyToPrintableString(vatGroupTotal, _invoice.Language);
				table.AddRow(el);
			}
		}

		protected void RemoveVatGroupNonZero(PrintableTable table, KeyValuePair<decimal, decimal> vatGroup)
		{
			if (vatGroup.Key != 0)
			{
				_total -= Math.Round(vatGroup.Key * vatGroup.Value, 2, MidpointRounding.AwayFromZero);
				table.RemoveRow();
			}
		}
	}
}

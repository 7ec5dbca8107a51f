/*
 * Parses a browse response into rows of text cells under named columns and maps those rows to
 * transaction items. The root's first, last and total attributes become the row counts, the td
 * children of its th element become the columns, and each tr element becomes a row whose td texts
 * are its cells. Cells line up with columns by position only, and ExtractTransactionsList relies
 * on that when it reads a cell through an index from GetColumnIndex.
 */
using Internationalization;

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace SolneTec.Modules.Twinfield.Services.Browse.Data
{
	public class BrowseResult
	{
		internal static BrowseResult FromXml(XmlElement element)
		{
			// int.Parse throws FormatException when any of the three attributes is missing,
			// because GetAttribute then yields an empty string.
			return new BrowseResult
			{
				FirstRow = int.Parse(element.GetAttribute("first")),
				LastRow = int.Parse(element.GetAttribute("last")),
				TotalNumberOfRows = int.Parse(element.GetAttribute("total")),
				Columns = ColumnList.FromXml(element),
				Rows = RowList.FromXml(element),
			};
		}
		public int FirstRow { get; set; }
		public int LastRow { get; set; }
		public int TotalNumberOfRows { get; set; }
		public List<Column> Columns { get; set; }
		public List<Row> Rows { get; set; }
	}

	public class ColumnList
	{
		internal static List<Column> FromXml(XmlElement element)
		{
			var columns = new List<Column>();

			var thElement = element.SelectSingleElement("th");
			if (thElement != null)
			{
				columns.AddRange(thElement.SelectNodes("td").Cast<XmlElement>().Select(row => Column.FromXml(row)));
			}

			return columns;
		}

		public List<Column> Columns { get; set; }
	}

	public class Column
	{
		/// <summary>
		/// The column's Name is the td text, and that is what GetColumnIndex matches; Label is kept
		/// separately.
		/// </summary>
		internal static Column FromXml(XmlElement element)
		{
			return new Column
			{
				Label = element.GetAttribute("label"),
				Name = element.InnerText
			};
		}

		public string Label { get; set; }
		public string Name { get; set; }
	}

	public class RowList
	{
		internal static List<Row> FromXml(XmlElement element)
		{
			return element.SelectNodes("tr").Cast<XmlElement>().Select(row => Row.FromXml(row)).ToList();
		}
	}

	public class Row
	{
		internal static Row FromXml(XmlElement element)
		{
			return new Row
			{
				Cells = CellList.FromXml(element)
			};
		}

		public string[] Cells { get; set; }
	}

	public class CellList
	{
		internal static string[] FromXml(XmlElement element)
		{
			return element.SelectNodes("td").Cast<XmlElement>().Select(cell => cell.InnerText).ToArray();
		}
	}

	public static class BrowseResultExtensions
	{
		/// <summary>
		/// As an iterator, this runs nothing until enumeration starts, so a missing column throws
		/// at that point and not at the call. Amounts are parsed in the invariant culture:
		/// "1234.50" parses, but "1.234,50" throws.
		/// </summary>
		public static IEnumerable<TransactionItem> ExtractTransactionsList(this BrowseResult browseResult)
		{
			int colTransactionNumber = browseResult.GetColumnIndex("fin.trs.head.number"); 
			int colCustomerNumber = browseResult.GetColumnIndex("fin.trs.line.dim2"); 
			int colInvoiceTotal = browseResult.GetColumnIndex("fin.trs.line.valuesigned"); 
			int colOpenAmount = browseResult.GetColumnIndex("fin.trs.line.openbasevaluesigned");

			foreach (var row in browseResult.Rows)
			{
				yield return new TransactionItem
				{
					TransactionNumber = row.Cells[colTransactionNumber],
					DebtorCode = row.Cells[colCustomerNumber],
					InvoiceTotalAmount = decimal.Parse(row.Cells[colInvoiceTotal], CultureInfo.InvariantCulture),
					OpenAmount = decimal.Parse(row.Cells[colOpenAmount], CultureInfo.InvariantCulture)
				};
			}
		}

		public static int GetColumnIndex(this BrowseResult browseResult, string columnName)
		{
			// The match is on the exact, case-sensitive Name, and the first of any duplicates is
			// taken.
			var colTransactionNumber = browseResult.Columns.FindIndex(c => c.Name == columnName);
			if (colTransactionNumber < 0)
			{
				throw new IxmemexException($"Missing column '{columnName}' in result.", I.T("Kolom '{0}' ontbreekt in het antwoord van Twinfield.", columnName));
			}

			return colTransactionNumber;
		}
	}
}

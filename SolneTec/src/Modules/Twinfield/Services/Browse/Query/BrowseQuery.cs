/*
 * Builds and adjusts the column query sent to read browse data. A BrowseQuery serializes to a
 * columns root that carries its code and optimize flag, with one column element for each
 * QueryColumn in list order. The extensions edit the columns in place.
 * SetAskAndVisibleTrueForNecessaryColumns has to run first, because the filter setters find their
 * column only when Ask is true. ClearYearPeriodFilter must come before RemoveUnnecessaryColumns,
 * because the year-period field is not in NecessaryColumns and gets removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SolneTec.Modules.Twinfield.Services.Browse.Query
{
	public class BrowseQuery
	{
		public BrowseQuery()
		{
			Optimize = true;
		}

		public string Code { get; set; }

		public QueryColumnList QueryColumns { get; set; }

		public bool Optimize { get; set; }

		internal XmlDocument ToXml()
		{
			var document = new XmlDocument();

			var columnsElement = document.AppendNewElement("columns");

			columnsElement.SetAttribute("code", Code);
			columnsElement.SetAttribute("optimize", Optimize ? "true" : "false");

			foreach (var column in QueryColumns)
			{
				column.AppendToXml(columnsElement);
			}

			return document;
		}

	}

	public class QueryColumnList : List<QueryColumn>
	{
		public QueryColumnList(IEnumerable<QueryColumn> columns)
			: base(columns)
		{
		}

		public QueryColumn FindAskColumn(string field)
		{
			// Returns null when no column has this field with Ask set, and the extension setters
			// below then throw NullReferenceException.
			return this.FirstOrDefault(c => c.Field == field && c.Ask);
		}

		internal static QueryColumnList FromXml(XmlElement element)
		{
			return new QueryColumnList(element.SelectNodes("column").Cast<XmlElement>().Select(lineElement => QueryColumn.FromXml(lineElement)));
		}
	}

	public class QueryColumn
	{
		internal static QueryColumn FromXml(XmlElement element)
		{
			// Only the exact text "true" gives true; "True" or "1" read as false.
			return new QueryColumn
			{
				Field = element.SelectInnerText("field"),
				Label = element.SelectInnerText("label"),
				Visible = element.SelectInnerText("visible") == "true",
				Ask = element.SelectInnerText("ask") == "true",
				Operator = element.SelectInnerText("operator"),
				From = element.SelectInnerText("from"),
				To = element.SelectInnerText("to")
			};
		}

		public string Field { get; set; }
		public string Label { get; set; }
		public bool Visible { get; set; }
		public bool Ask { get; set; }
		public string Operator { get; set; }
		public string From { get; set; }
		public string To { get; set; }

		public void AppendToXml(XmlElement parent)
		{
			var element = parent.AppendNewElement("column");
			element.AppendNewElement("field").InnerText = Field;
			element.AppendNewElement("label").InnerText = Label;
			element.AppendNewElement("visible").InnerText = Visible ? "true" : "false";
			element.AppendNewElement("ask").InnerText = Ask ? "true" : "false";
			element.AppendNewElement("operator").InnerText = Operator;
			element.AppendNewElement("from").InnerText = From;
			element.AppendNewElement("to").InnerText = To;
		}
	}

	public static class BrowseQueryExtensions
	{
		public static void ClearYearPeriodFilter(this BrowseQuery browseQuery)
		{
			QueryColumn yearPeriodFilter = browseQuery.QueryColumns.FindAskColumn("fin.trs.head.yearperiod");

			yearPeriodFilter.From = string.Empty;
			yearPeriodFilter.To = string.Empty;
		}

		public static void SetLastModifiedDateFilter(this BrowseQuery browseQuery, DateTime from, DateTime to)
		{
			QueryColumn lastModifiedFilter = browseQuery.QueryColumns.FindAskColumn("fin.trs.line.modified");

			lastModifiedFilter.From = FormatDateTime(@from.Date);
			// To is moved to midnight after its day, so the whole last day is included: a to of
			// the 5th at 10:00 becomes 00:00 on the 6th.
			lastModifiedFilter.To = FormatDateTime(to.AddDays(1).Date);
		}

		public static void SetPaymentStatusFilter(this BrowseQuery browseQuery, string status)
		{
			QueryColumn unPaidFilter = browseQuery.QueryColumns.FindAskColumn("fin.trs.line.matchstatus");

			unPaidFilter.From = status;
			unPaidFilter.Operator = "equal"; // For non-tilde'd status values, use "equal". Otherwise, "like"
		}

		public static void SetAskAndVisibleTrueForNecessaryColumns(this BrowseQuery browseQuery)
		{
			// Fields that are missing from the query are not added; only columns already present
			// are switched on.
			foreach (var column in browseQuery.QueryColumns.Where(q => Data.TransactionItem.NecessaryColumns.Contains(q.Field)))
			{
				column.Visible = true;
				column.Ask = true;
			}
		}

		public static void RemoveUnnecessaryColumns(this BrowseQuery browseQuery)
		{
			browseQuery.QueryColumns.RemoveAll(q => !Data.TransactionItem.NecessaryColumns.Contains(q.Field));
		}

		/// <summary>
		/// DateTime.MinValue, which has zero ticks, formats as an empty string; any other date
		/// formats as yyyyMMddHHmmss.
		/// </summary>
		private static string FormatDateTime(DateTime date)
		{
			var result = string.Empty;

			if (date.Ticks != 0)
			{
				result = date.ToString("yyyyMMddHHmmss");
			}

			return result;
		}
	}
}

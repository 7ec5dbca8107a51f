/*
 * Builds the body of a SQL WHERE clause by collecting conditions that are joined with AND. Simple
 * column comparisons go into a list of column-value pairs built by the current command factory.
 * Prebuilt text such as LIKE patterns, IN lists, subqueries and OR groups goes into a second list
 * of strings. AppendToString writes the simple comparisons first and then each text condition in
 * parentheses. ToString caches that result against the total count, and nested clauses from
 * AddWhereOr and the subquery helpers reuse the same rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Norlania.Library;
using Norlania.Library.DataTypes;
using Norlania.DataAccess.AbstractClasses;

namespace Norlania.DataAccess.DataCommands
{
	public class WhereClause : IDisposable
	{
		/// <summary>
		/// Cached rendering and the Count it was built for; -1 forces a build on the first ToString
		/// call.
		/// </summary>
		private string _lastToStringResult;
		private int _lastToStringCount = -1;
		/// <summary>
		/// Simple comparisons, rendered without parentheses.
		/// </summary>
		private List<WhereStruct> _where;
		/// <summary>
		/// Raw condition strings, each wrapped in parentheses when rendered.
		/// </summary>
		private List<string> _complexWhereClause;

		public WhereClause()
		{
			_where = new List<WhereStruct>();
			_complexWhereClause = new List<string>();
		}

		/// <summary>
		/// Appends nothing when both lists are empty, so callers can test the produced text for
		/// emptiness, as the subquery helpers do.
		/// </summary>
		internal void AppendToString(StringBuilder sql)
		{
			if (Count == 0)
				return;
			for (var whereCounter = 0; whereCounter < _where.Count; whereCounter++)
			{
				// A null value or the text null in any case becomes IS NULL for EqualTo and IS NOT
				// NULL for every other comparer, SmallerThan included.
				if (_where[whereCounter].Value.Value == null || _where[whereCounter].Value.Value.Equals("null", StringComparison.OrdinalIgnoreCase))
				{
					sql.Append(_where[whereCounter].Value.Column);
					if (_where[whereCounter].Comparer == DbFieldComparer.EqualTo)
						sql.Append(" IS NULL ");
					else
						sql.Append(" IS NOT NULL ");
				}
				else
				{
					sql.Append(_where[whereCounter].Value.Column);
					sql.Append(SqlStringCompareFromDbFieldComparer(_where[whereCounter].Comparer));
					// The pair's value text is appended exactly as the pair holds it; no quoting
					// is added here.
					sql.Append(_where[whereCounter].Value.Value);
				}
				if (whereCounter < _where.Count - 1)
					sql.Append(" AND ");
			}
			// Joins the two groups: a comparison of column a with value text 1 plus a text
			// condition x renders as a=1 AND (x).
			if (_where.Count > 0 && _complexWhereClause.Count > 0)
				sql.Append(" AND ");
			for (var complexWhereCounter = 0; complexWhereCounter < _complexWhereClause.Count; complexWhereCounter++)
			{
				sql.Append("(").Append(_complexWhereClause[complexWhereCounter]).Append(")");
				if (complexWhereCounter < _complexWhereClause.Count - 1)
					sql.Append(" AND ");
			}
		}

		/// <summary>
		/// Returns the current where clause as a string
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Conditions are only ever added, never changed, so an unchanged Count means the
			// cached text is still current.
			if (Count == _lastToStringCount)
			{
				return _lastToStringResult;
			}
			StringBuilder sql = new StringBuilder();
			AppendToString(sql);
			_lastToStringCount = Count;
			_lastToStringResult = sql.ToString();
			return _lastToStringResult;
		}

		/// <summary>
		/// Unknown comparers fall back to equality; operators carry no spaces, so column a compared
		/// with 5 renders as a&gt;5.
		/// </summary>
		private string SqlStringCompareFromDbFieldComparer(DbFieldComparer comparer)
		{
			switch (comparer)
			{
				case DbFieldComparer.SmallerThan:
					return "<";
				case DbFieldComparer.NotSmallerThan:
					return ">=";
				case DbFieldComparer.GreaterThan:
					return ">";
				case DbFieldComparer.NotGreaterThan:
					return "<=";
				case DbFieldComparer.EqualTo:
					return "=";
				case DbFieldComparer.NotEqualTo:
					return "<>";
				default:
					return "=";
			}
		}

		/// <summary>
		/// One simple comparison: the factory-built column-value pair and the comparer applied to
		/// it.
		/// </summary>
		private struct WhereStruct
		{
			public AbstractColumnValuePair Value;
			public DbFieldComparer Comparer;
		}

		/// <summary>
		/// Add complex where clause
		/// </summary>
		public string AddWhere(string clause)
		{
			// The clause is stored verbatim with no escaping and returned unchanged to the caller.
			_complexWhereClause.Add(clause);
			return clause;
		}

		public string AddWhereContainsWord(string fieldName, string contains)
		{
			//Searches for words that are delimited by spaces
			contains = StringTools.EncodeAsSqlSafeAsciiString(contains);
			var substringContain = ReplaceLikeWildcards(contains);
			// Matches the word as a space-delimited token in the middle, at the start, at the end,
			// or as the whole value; for ab the parts are f LIKE '% ab %', f LIKE 'ab %', f LIKE
			// '% ab' and f='ab'. The equality part uses the text without wildcard escaping, since
			// = gives no meaning to LIKE wildcards.
			return AddWhereOr(fieldName + " LIKE '% " + substringContain + " %'", fieldName + " LIKE '" + substringContain + " %'", fieldName + " LIKE '% " + substringContain + "'", fieldName + "='" + contains + "'");
		}

		public string AddWhereContains(string fieldName, string contains)
		{
			// After encoding, wildcards in the input are escaped, so only the % signs added on
			// each side act as wildcards.
			contains = StringTools.EncodeAsSqlSafeAsciiString(contains);
			contains = ReplaceLikeWildcards(contains);
			return AddWhere(fieldName + " LIKE '%" + contains + "%'");
		}

		public string AddWhereStartsWith(string fieldName, string start)
		{
			start = StringTools.EncodeAsSqlSafeAsciiString(start);
			start = ReplaceLikeWildcards(start);
			return AddWhere(fieldName + " LIKE '" + start + "%'");
		}

		public string AddWhereEndsWith(string fieldName, string end)
		{
			end = StringTools.EncodeAsSqlSafeAsciiString(end);
			end = ReplaceLikeWildcards(end);
			return AddWhere(fieldName + " LIKE '%" + end + "'");
		}

		public string AddWhereWithinPeriod(string fieldName, Norlania.Library.DataTypes.Period period)
		{
			// Both period bounds are inclusive.
			return AddWhereBetween(fieldName, period.StartDate, period.EndDate);
		}

		public string AddWhereBetween(string fieldName, DateTime start, DateTime end)
		{
			// The factory converts both dates to SQL literals; the range includes both ends, so a
			// row exactly at end matches.
			var startDate = DataCommandFactory.Instance.ConvertToSqlValue(start);
			var endDate = DataCommandFactory.Instance.ConvertToSqlValue(end);
			return AddWhere("(" + fieldName + " >= " + startDate + " AND " + fieldName + " <= " + endDate + ")");
		}

		public string AddWhereContainsCode(string fieldName)
		{
			// Matches values containing the literal text [%: with ! declared as escape, ![ and !%
			// are literal and only the outer % signs are wildcards.
			return AddWhere(fieldName + " LIKE '%![!%%' ESCAPE '!'");
		}
		
		public string AddWhereIsNull(string fieldName)
		{
			return AddWhere(fieldName + " IS NULL");
		}

		public string AddWhereIsNotNull(string fieldName)
		{
			return AddWhere(fieldName + " IS NOT NULL");
		}

		public string AddWhereIsNullOrGuidEmpty(string fieldName)
		{
			// The OR is not parenthesized here, but AppendToString wraps every text condition,
			// which keeps the OR local to this field.
			return AddWhere(String.Format("{0} IS NULL OR {0}='{1}'", fieldName, Guid.Empty.ToString()));
		}

		public string AddWhereIsNullOrStringEmpty(string fieldName)
		{
			// DATALENGTH counts bytes, so only a zero-length value matches; a value of spaces only
			// has positive length and is not treated as empty.
			return AddWhere(String.Format("{0} IS NULL OR DATALENGTH({0})=0", fieldName));
		}

		public string AddWhereIsNotNullOrStringEmpty(string fieldName)
		{
			return AddWhere(String.Format("{0} IS NOT NULL AND DATALENGTH({0})>0", fieldName));
		}

		public string AddWhereIsNullOrZero(string fieldName)
		{
			return AddWhere(String.Format("{0} IS NULL OR {0}=0", fieldName));
		}

		public string AddWhereIsNullOrFalse(string fieldName)
		{
			// The text is identical to AddWhereIsNullOrZero, because false is compared as 0.
			return AddWhere(String.Format("{0} IS NULL OR {0}=0", fieldName));
		}

		public void AddWhere(string fieldName, object value, DbFieldComparer comp)
		{
			// value must not be null, since GetType is called on it first. Any enumerable except a
			// string becomes an IN list; strings are enumerable too but stay single values.
			if (value.GetType() != TypeOf.String && value is System.Collections.IEnumerable)
			{
				// Only equality and inequality map to IN and NOT IN; every other comparer throws.
				if (comp != DbFieldComparer.EqualTo && comp != DbFieldComparer.NotEqualTo)
					throw new InvalidOperationException("AddWhere called with enumerable value but with incompatible field comparer. Use EqualTo or NotEqualTo.");
				var completeFieldName = fieldName;
				var sb = new StringBuilder();
				var enumerator = (value as System.Collections.IEnumerable).GetEnumerator();
				// An empty list with EqualTo adds 1=0, which no row satisfies; with NotEqualTo
				// nothing is added, so no row is excluded.
				if (enumerator.MoveNext())
				{
					// Whether the values are Guids is judged by the first element only.
					bool isGuid = enumerator.Current is Guid;
					sb.Append(completeFieldName);
					if (comp == DbFieldComparer.NotEqualTo)
						sb.Append(" NOT ");
					sb.Append(" IN (");
					sb.Append(DataCommandFactory.Instance.ConvertToSqlValue(enumerator.Current, false));
					while (enumerator.MoveNext())
					{
						sb.Append(", ");
						sb.Append(DataCommandFactory.Instance.ConvertToSqlValue(enumerator.Current, false));
					}
					sb.Append(")");
					// A Guid list holding Guid.Empty also treats NULL as that value: {g,
					// Guid.Empty} with EqualTo gives f IN (...) OR f IS NULL, and NotEqualTo
					// appends AND f IS NOT NULL.
					if (isGuid && ((System.Collections.IEnumerable)value).Cast<object>().Any(id => id is Guid && (Guid)id == Guid.Empty))
					{
						if (comp == DbFieldComparer.EqualTo)
							sb.Append(" OR " + completeFieldName + " IS NULL");
						else
							sb.Append(" AND " + completeFieldName + " IS NOT NULL");
					}
				}
				else if (comp == DbFieldComparer.EqualTo)
				{
					// empty list, should give no match
					sb.Append("1=0");
				}
				else
					return; //Empty collection, no where condition
				// The IN text joins the text list, so rendering puts it in parentheses and any OR
				// it holds stays local.
				_complexWhereClause.Add(sb.ToString());
				return;
			}
			WhereStruct w = new WhereStruct();
			var columnName = fieldName;
			// Any other value becomes a simple comparison whose column-value pair is built by the
			// factory.
			w.Value = DataCommandFactory.Instance.GetColumnValuePair(columnName, value);
			w.Comparer = comp;
			_where.Add(w);
		}

		public void AddWhere(string fieldName, object value)
		{
			AddWhere(fieldName, value, DbFieldComparer.EqualTo);
		}

		public void AddWhereOr(params WhereClause[] clauses)
		{
			// A null or empty array adds nothing. Otherwise each clause is rendered in parentheses
			// and the parts are joined with OR, so clauses a=1 and b=2 become the single text
			// condition (a=1) OR (b=2).
			if (clauses == null || !clauses.Any())
				return;
			var sb = new StringBuilder();
			bool addJoin = false;
			foreach (var clause in clauses)
			{
				if (addJoin)
					sb.Append(" OR ");
				sb.Append("(");
				clause.AppendToString(sb);
				sb.Append(")");
				addJoin = true;
			}
			AddWhere(sb.ToString());
		}

		public string AddWhereOr(params string[] clauses)
		{
			// Each string is wrapped, so x and y give (x) OR (y), and rendering wraps the whole
			// group in parentheses again.
			var complete = "(" + StringTools.JoinSkipEmpty(clauses, ") OR (") + ")";

			return AddWhere(complete);
		}

		public void AddWhereIn(string fieldName, IDbSelectCommand selectStatement)
		{
			StringBuilder clause = new StringBuilder();
			clause.Append(fieldName);
			clause.Append(" IN (");
			// The subquery's command text is embedded verbatim.
			clause.Append(selectStatement.CommandText);
			clause.Append(")");
			_complexWhereClause.Add(clause.ToString());
		}

		public void AddWhereIn(string fieldName, string selectStatement)
		{
			StringBuilder clause = new StringBuilder();
			clause.Append(fieldName);
			clause.Append(" IN (");
			clause.Append(selectStatement);
			clause.Append(")");
			_complexWhereClause.Add(clause.ToString());
		}

		public void AddWhereNotIn(string fieldName, IDbSelectCommand selectStatement)
		{
			AddWhereNotIn(fieldName, selectStatement.CommandText);
		}

		public void AddWhereNotIn(string fieldName, string selectStatement)
		{
			StringBuilder clause = new StringBuilder();
			clause.Append(fieldName);
			clause.Append(" NOT IN (");
			clause.Append(selectStatement);
			clause.Append(")");
			_complexWhereClause.Add(clause.ToString());
		}

		public void AddWhereNotIn(string fieldName, System.Collections.IEnumerable collection)
		{
			StringBuilder clause = new StringBuilder();
			clause.Append(fieldName);
			clause.Append(" NOT IN (");
			// An empty collection returns before anything is stored, so no condition is added.
			var enumerator = collection.GetEnumerator();
			if (enumerator.MoveNext())
			{
				clause.Append(DataCommandFactory.Instance.ConvertToSqlValue(enumerator.Current, false));
				while (enumerator.MoveNext())
				{
					clause.Append(", ");
					clause.Append(DataCommandFactory.Instance.ConvertToSqlValue(enumerator.Current, false));
				}
			}
			else
				return; //Empty collection, no where condition
			clause.Append(")");
			_complexWhereClause.Add(clause.ToString());
		}

		public void AddWhereNotIn(string ownFieldName, string foreignTableName, string foreignFieldName,
			params Condition[] conditions)
		{
			StringBuilder clause = new StringBuilder();
			clause.Append(ownFieldName);
			clause.Append(" NOT IN (SELECT ").Append(foreignFieldName);
			clause.Append(" FROM ").Append(foreignTableName);
			WhereClause selectWhere = new WhereClause();
			// The subquery always filters on the column named by the table name plus IsDeleted
			// being false, so table Item is filtered on ItemIsDeleted. Each extra condition is
			// ANDed after that filter.
			selectWhere.AddWhere(foreignTableName + "IsDeleted", false);
			foreach (var condition in conditions)
			{
				selectWhere.AddWhere(condition.FieldName, condition.Value, condition.Comparison);
			}
			var whereStr = selectWhere.ToString();
			if (!string.IsNullOrEmpty(whereStr))
			{
				clause.Append(" WHERE ");
				clause.Append(whereStr);
			}

			clause.Append(")");
			_complexWhereClause.Add(clause.ToString());
		}

		/// <summary>
		/// Builds the same filtered subquery as the matching AddWhereNotIn overload, but keeps the
		/// rows found in it.
		/// </summary>
		public void AddWhereIn(string ownFieldName, string foreignTableName, string foreignFieldName,
			params Condition[] conditions)
		{
			StringBuilder clause = new StringBuilder();
			clause.Append(ownFieldName);
			clause.Append(" IN (SELECT ").Append(foreignFieldName);
			clause.Append(" FROM ").Append(foreignTableName);
			WhereClause selectWhere = new WhereClause();
			selectWhere.AddWhere(foreignTableName + "IsDeleted", false);
			foreach (var condition in conditions)
			{
				selectWhere.AddWhere(condition.FieldName, condition.Value, condition.Comparison);
			}
			var whereStr = selectWhere.ToString();
			if (!string.IsNullOrEmpty(whereStr))
			{
				clause.Append(" WHERE ");
				clause.Append(whereStr);
			}

			clause.Append(")");
			_complexWhereClause.Add(clause.ToString());
		}

		public class Condition
		{
			public string FieldName { get; set; }
			public object Value { get; set; }
			/// <summary>
			/// Comparison defaults to EqualTo, so a Condition with only FieldName and Value tests
			/// equality.
			/// </summary>
			public DbFieldComparer Comparison { get; set; } = DbFieldComparer.EqualTo;
		}

		/// <summary>
		/// Returns the number of where clause elements
		/// </summary>
		public int Count
		{
			// Counts both lists together; the ToString cache relies on this total.
			get { return (_where.Count + _complexWhereClause.Count); }
		}
		
		/// <summary>
		/// Replace the wildcards used by the like command in sql
		/// </summary>
		/// <param name="str">The base string</param>
		/// <returns>String with wildcards replaced by their escaped variants</returns>
		private string ReplaceLikeWildcards(string str)
		{
			// [ is escaped first; escaping it later would re-escape the brackets added for _ and
			// %. For example, a_b% becomes a[_]b[%].
			return str.Replace("[", "[[]")//Replace escape character first
					  .Replace("_", "[_]")
					  .Replace("%", "[%]");
		}

		/// <summary>
		/// Clears and releases the where clause elements
		/// </summary>
		public void Dispose()
		{
			// After Dispose both lists are null, so Count, ToString and adding any condition
			// throw; the instance cannot be reused.
			if (_complexWhereClause != null)
			{
				_complexWhereClause.Clear();
				_complexWhereClause = null;
			}
			if (_where != null)
			{
				_where.Clear();
				_where = null;
			}
		}
	}
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using Norlania.DataAccess.DataCommands;

namespace Norlania.DataAccess.AbstractClasses
{
	/// <summary>
	/// Let you apply multiple filters as one for use in GetDataList
	/// </summary>
	public class FilterCollection : IDataFilter
	{
		/// <summary>
		/// Filters are applied in insertion order, all against the same where clause.
		/// </summary>
		private ICollection<IDataFilter> _filters = new Collection<IDataFilter>();

		public FilterCollection()
		{
		}

		public void AddFilter(IDataFilter filter)
		{
			// Null filters are ignored, so callers can pass optional filters without checking
			// them.
			if (filter == null)
				return;
			_filters.Add(filter);
		}

		/// <summary>
		/// NOTE: Only use to help debugging for complex filters, nevre use this to "emulate" the SetWhereClauses since
		/// the actual SetWhereClauses will behave different in some cases
		/// </summary>
		/// <returns></returns>
		public string GetWhereString()
		{
			//also the string returned here will have table names since it's a select-command
			//So if GetDataList uses this string instead of the actual select statement it will possibly fail
			SelectDataCommand cmd = new SelectDataCommand();
			foreach (IDataFilter filter in _filters)
				filter.SetWhereClauses(cmd);
			return cmd.Where.ToString();
		}

		public void Reset()
		{
			foreach (IDataFilter filter in _filters)
				filter.Reset();
		}

		public void SetWhereClauses(IDbWhereClause selectCmd)
		{
			foreach (IDataFilter filter in _filters)
				filter.SetWhereClauses(selectCmd);
		}
	}
}

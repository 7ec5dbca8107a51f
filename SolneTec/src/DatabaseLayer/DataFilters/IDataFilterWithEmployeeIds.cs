/*
 * Data filter whose employee ids WhiteList.Filter narrows or replaces.
 */
using System;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.DataFilters
{
	public interface IDataFilterWithEmployeeIds
	{
		IEnumerable<Guid> EmployeeIds { get; set; }
	}
}

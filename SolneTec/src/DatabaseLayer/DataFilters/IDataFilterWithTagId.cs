using System;

namespace SolneTec.DatabaseLayer.DataFilters
{
	/// <summary>
	/// Filter object with tag id
	/// </summary>
	public interface IDataFilterWithTagId
	{
		/// <summary>
		/// Id of tag
		/// </summary>
		Guid TagId { get; set; }
	}
}

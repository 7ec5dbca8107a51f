/*
 * Grid reader contract that returns rows keyed by Guid, where each row carries its id and whether
 * it is to be added or updated, or deleted.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataGridReaders.Infrastructure
{
	public interface IDataGridReader<TReturn> where TReturn : IRowData
	{
		IDictionary<Guid, TReturn> GetData(bool updateRun, DateTime lastQueryTime, IDataFilter filter);
	}

	public interface IRowData
	{
		Guid Id { get; set; }

		RowStatus RowStatus { get; set; }
	}

	public enum RowStatus
	{
		AddOrUpdate,
		Delete
	}
}

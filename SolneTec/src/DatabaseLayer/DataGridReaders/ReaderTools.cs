/*
 * Marks rows of an in-memory set for deletion when the database, under the given filter, no longer
 * returns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataGridReaders.Infrastructure;

namespace SolneTec.DatabaseLayer.DataGridReaders
{
    internal static class ReaderTools
    {
        public static void FixVisibleStatus<TRowData>(IDataFilter filter, string tableName, IDictionary<Guid, TRowData> rows)
            where TRowData : IRowData
        {
            // Without a filter nothing is checked and no row status changes.
            if (filter == null) return;

            List<Guid> visibleRows = new List<Guid>();

            // The key column is the table name plus "GUID", so table "Case" is read through column
            // "CaseGUID".
            string guidField = tableName + "GUID";

            using (IDbSelectCommand cmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd.TableName = tableName;

                cmd.AddField(guidField);

                filter.SetWhereClauses(cmd);

                cmd.Execute();

                while (cmd.Read())
                {
                    visibleRows.Add(cmd.GetGuid(guidField));
                }
            }

            // Rows are only flagged, not removed: with rows a, b and c and a query returning a and
            // c, only b gets RowStatus.Delete.
            TRowData[] toBeDeleted = rows.Values.Where(data => !visibleRows.Contains(data.Id)).ToArray();

            foreach (TRowData rowData in toBeDeleted)
            {
                rowData.RowStatus = RowStatus.Delete;
            }
        }
    }
}

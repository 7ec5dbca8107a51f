/*
 * Reads disbursements from the DisbursementsWithConceptId query into a dictionary keyed by the
 * concept–disbursement row's GUID, not by the disbursement id. The overloads differ only in the
 * filter: none, an invoice id, or a ConceptDisbursementFilter built by the caller.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
	public static class DisbursementWithConceptIdReader
	{
		public const string QUERY_NAME = "DisbursementsWithConceptId";

		public static IDictionary<Guid, Disbursement> ReadQuery()
        {
            // The null literal binds to the filter overload, so no where clause is added and all
            // rows are read.
            return ReadQuery(null);
        }

		public static IDictionary<Guid, Disbursement> ReadQuery(Guid conceptId)
		{
			return ReadQuery(new ConceptDisbursementFilter
				{
					InvoiceId = conceptId
				});
		}

		public static IDictionary<Guid, Disbursement> ReadQuery(ConceptDisbursementFilter filter)
		{
			//Bepaal welke data ingelezen moet worden
			Dictionary<Guid, Disbursement> retValue = new Dictionary<Guid, Disbursement>();

			//Lees de Query in
			using (IDbSelectCommand cmd = DataCommandFactory.Instance.GetSelectDataCommand())
			{
				cmd.TableName = DisbursementWithConceptIdReader.QUERY_NAME;

				DisbursementCrud.Instance.SetRecordInformationFields(cmd);
				DisbursementCrud.Instance.SetDataFields(cmd);

				// The concept–disbursement fields are added so that its GUID column can be read
				// for each row.
				ConceptDisbursementCrud.Instance.SetRecordInformationFields(cmd);
				ConceptDisbursementCrud.Instance.SetDataFields(cmd);

				if (filter != null)
					filter.SetWhereClauses(cmd);

				cmd.Execute();

				DisbursementData data;
				while (DisbursementCrud.Instance.ReadFromSelectCommand(cmd, out data))
				{
					Guid guid = cmd.GetGuid(ConceptDisbursementCrud.Instance.TableName + "GUID");

					Disbursement disbursement = new Disbursement(data);

					// Dictionary.Add throws ArgumentException if the query returns the same
					// concept–disbursement GUID twice.
					retValue.Add(guid, disbursement);
				}

				return retValue;
			}
		}
	}
}

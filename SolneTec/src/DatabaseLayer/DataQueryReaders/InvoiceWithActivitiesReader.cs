/*
 * Loads invoices from the "InvoicesWithActivity" query, which yields one row per invoiced
 * activity, and folds those rows into one FinalInvoice per invoice id with the activities
 * attached. Concept and deleted invoices are excluded, and tag codes are filled in afterwards.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
	public static class InvoiceWithActivitiesReader
	{
		public const string QUERY_NAME = "InvoicesWithActivity";

		public static ICollection<FinalInvoice> ReadQuery()
		{
			return ReadQuery(null);
		}

		public static ICollection<FinalInvoice> ReadQuery(InvoiceFilter filter)
		{
			var result = new Dictionary<Guid, FinalInvoice>();

			using (IDbSelectCommand dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
			{
				dataCommand.TableName = QUERY_NAME;
				InvoiceCrud.Instance.SetRecordInformationFields(dataCommand);
				InvoiceCrud.Instance.SetDataFields(dataCommand);
				InvoicedActivityCrud.Instance.SetRecordInformationFields(dataCommand);
				InvoicedActivityCrud.Instance.SetDataFields(dataCommand);

				// A missing filter is replaced by an empty one so IsConcept can be set; a caller's
				// filter is changed in place to IsConcept = false.
				if (filter == null)
				{
					filter = new InvoiceFilter();
				}

				filter.IsConcept = false;
				filter.SetWhereClauses(dataCommand);
				dataCommand.Where.AddWhere("InvoicesIsDeleted", false);
				dataCommand.Execute();

				InvoiceData invoiceData;
				while (InvoiceCrud.Instance.ReadFromSelectCommand(dataCommand, out invoiceData))
				{
					FinalInvoice finalInvoice;
					// Rows of one invoice share InvoicesGUID: the first creates the FinalInvoice,
					// later rows reuse it. Example: rows (I1,A1), (I1,A2), (I2,empty) give I1 with
					// two activities and I2 with one null add.
					var id = dataCommand.GetGuid("InvoicesGUID");
					if (!result.ContainsKey(id))
					{
						finalInvoice = Invoice.CreateInstance(invoiceData) as FinalInvoice;
						result.Add(finalInvoice.Id, finalInvoice);
					}
					else
					{
						result.TryGetValue(id, out finalInvoice);
					}

				    if (finalInvoice != null)
				    {
				        // An empty activity GUID marks an invoice row without an activity; null is
				        // passed instead of reading activity data.
				        if (dataCommand.GetGuid("InvoicedActivitiesGUID") == Guid.Empty)
				        {
				            finalInvoice.AddInvoicedActivityFromQuery( null );
				        }
				        else
				        {
				            InvoicedActivityData activityData = InvoicedActivityCrud.Instance.GetCurrentData( dataCommand );
				            finalInvoice.AddInvoicedActivityFromQuery( activityData );
				        }
				    }
                }
				
			}
			// "FinalInvoice" selects the invoice tag crud and the InvoiceGUID id column in
			// SetTags.
			SetTagProperties.SetTags("FinalInvoice",result);

			return result.Values;
		}
	}
}

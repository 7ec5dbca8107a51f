/*
 * Gives shared access to the Retainers table and recomputes, in one static operation, how much of
 * each retainer is left and whether it is settled. ResetAmountLeft first replaces NULL link GUIDs
 * with Guid.Empty. It then builds a correlated sum over retainer-type turnover on invoices that
 * are neither deleted nor concepts, and writes the amount left in one of two ways, depending on
 * whether the retainer has its own invoice. Finally it sets the settled flag from that amount. The
 * steps rely on running in this order, and no transaction is opened here.
 */
using System;

using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;

using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class RetainerCrud : Crud<RetainerData>
    {
        private static RetainerCrud _instance;
        private RetainerCrud()
        {
        }
        public static RetainerCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RetainerCrud();
                }
                return _instance;
            }
        }
        public override string TableName
        {
            get { return "Retainers"; }
        }

        /// <summary>
        /// Sets the amount left and checks if a retainer has been settled. If a retainerId is given,
        /// the changes are restricted to this retainer. Set the parameter to Guid.Empty to update all retainers.
        /// </summary>
        public static void ResetAmountLeft(Guid retainerId)
        {
            // These three normalising updates are not narrowed by retainerId. Later conditions
            // compare GUID columns with Guid.Empty, and a NULL matches neither = nor <>. Without
            // this step, a retainer with a NULL invoice link would be skipped by both amount
            // updates.
            using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = "FixedTurnover";
                updateCommand.AddValue("FixedTurnoverRetainerGUID", Guid.Empty);
                updateCommand.Where.AddWhereIsNull("FixedTurnoverRetainerGUID");
                updateCommand.Execute();
            }
            using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = "FixedTurnover";
                updateCommand.AddValue("FixedTurnoverInvoiceGUID", Guid.Empty);
                updateCommand.Where.AddWhereIsNull("FixedTurnoverInvoiceGUID");
                updateCommand.Execute();
            }
            using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = "Retainers";
                updateCommand.AddValue("RetainersInvoiceGUID", Guid.Empty);
                updateCommand.Where.AddWhereIsNull("RetainersInvoiceGUID");
                updateCommand.Execute();
            }

            string subSelect2 = null;
            // Only the generated SQL text is kept, and the command is disposed once its
            // CommandText has been read. The condition FixedTurnoverRetainerGUID=RetainersGUID
            // refers to the outer Retainers row, so the sum is evaluated separately for each
            // retainer inside the update.
            using (IDbSelectCommand subSelect1 = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                subSelect1.TableName = "FixedTurnover";
                subSelect1.AddInnerJoin("Invoices", "FixedTurnoverInvoiceGUID", "InvoicesGUID", false);
                subSelect1.AddSum("FixedTurnoverAmount");
                subSelect1.Where.AddWhere("FixedTurnoverRetainerGUID=RetainersGUID");
                subSelect1.Where.AddWhere("FixedTurnoverRetainerGUID", Guid.Empty, DbFieldComparer.NotEqualTo);
                subSelect1.Where.AddWhere("FixedTurnoverGUID <> FixedTurnoverDebetGUID");
                subSelect1.Where.AddWhere("FixedTurnoverType", (byte)TurnoverType.Retainer);
                subSelect1.Where.AddWhere("FixedTurnoverIsDeleted", false);
                subSelect1.Where.AddWhere("InvoicesIsDeleted", false);
                subSelect1.Where.AddWhere("InvoicesIsConcept", false);
                subSelect1.AddGroupByField("FixedTurnoverRetainerGUID");
                // ISNULL turns the empty result for a retainer without matching turnover into 0.
                // The amount left then becomes 0 or RetainersAmount rather than NULL.
                subSelect2 = $"ISNULL(({subSelect1.CommandText}),0)";
            }
            using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = "Retainers";
                // A retainer linked to an invoice takes the turnover sum alone as its amount left.
                updateCommand.AddValue($"RetainersAmountLeft={subSelect2}");
                updateCommand.Where.AddWhere("RetainersInvoiceGUID", Guid.Empty, DbFieldComparer.NotEqualTo);
                if (!GuidTools.IsNullOrEmpty(retainerId))
                {
                    updateCommand.Where.AddWhere("RetainersGUID", retainerId);
                }
                updateCommand.Execute();
            }

            using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = "Retainers";
                // A retainer without an invoice adds the sum to its own amount: RetainersAmount
                // 1000 with a sum of -250 gives 750.
                updateCommand.AddValue($"RetainersAmountLeft=RetainersAmount+{subSelect2}");
                updateCommand.Where.AddWhere("RetainersInvoiceGUID", Guid.Empty);
                if (!GuidTools.IsNullOrEmpty(retainerId))
                {
                    updateCommand.Where.AddWhere("RetainersGUID", retainerId);
                }
                updateCommand.Execute();
            }
            using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = "Retainers";
                updateCommand.AddValue("RetainersIsSettled", true);
                // An amount left of at most 0.02 counts as settled, so 0.015 is settled and 0.03
                // is not. The next update handles the opposite case, and a NULL amount left
                // matches neither update.
                updateCommand.Where.AddWhere("RetainersAmountLeft", 0.02, DbFieldComparer.NotGreaterThan);
                if (retainerId != Guid.Empty)
                {
                    updateCommand.Where.AddWhere("RetainersGUID", retainerId);
                }
                updateCommand.Execute();
            }
            using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = "Retainers";
                updateCommand.AddValue("RetainersIsSettled", false);
                updateCommand.Where.AddWhere("RetainersAmountLeft", 0.02, DbFieldComparer.GreaterThan);
                if (retainerId != Guid.Empty)
                {
                    updateCommand.Where.AddWhere("RetainersGUID", retainerId);
                }
                updateCommand.Execute();
            }
        }
    }
}

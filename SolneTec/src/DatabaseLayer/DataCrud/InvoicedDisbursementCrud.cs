/*
 * Gives shared access to the InvoicedDisbursements table for InvoicedDisbursementData records.
 * Standard record handling is inherited from Crud, and the class adds one bulk update that flags
 * given rows as credited.
 */
using System;
using System.Collections.Generic;

using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class InvoicedDisbursementCrud : Crud<InvoicedDisbursementData>
    {
        private static InvoicedDisbursementCrud _instance;
        private InvoicedDisbursementCrud()
        {
        }
        public static InvoicedDisbursementCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InvoicedDisbursementCrud();
                }
                return _instance;
            }
        }
        public override string TableName
        {
            get { return "InvoicedDisbursements"; }
        }

        /// <summary>
        /// Sets the IsCredited column to true on every row whose GUID is in
        /// invoicedDisbursementIds, using a single update command. A null or empty collection
        /// returns without touching the database, so no update is ever sent with an empty id set.
        /// </summary>
        public void MarkAsCredited(ICollection<Guid> invoicedDisbursementIds)
        {
            if (invoicedDisbursementIds == null)
            {
                return;
            }
            if (invoicedDisbursementIds.Count == 0)
            {
                return;
            }

            InvoicedDisbursementData data = new InvoicedDisbursementData();
            using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = TableName;
                updateCommand.AddValue($"{TableName}{data.IsCredited.DatabaseField}", true);
                updateCommand.Where.AddWhere($"{TableName}GUID", invoicedDisbursementIds);
                updateCommand.Execute();
            }
        }
    }
}

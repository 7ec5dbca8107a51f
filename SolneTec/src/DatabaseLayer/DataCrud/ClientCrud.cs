/*
 * Gives shared access to client rows in the Clients table, plus a static routine that moves every
 * reference to one client id onto another across nine related tables. Instance creates the object
 * the first time it is read and returns that same object afterwards.
 * ReplaceClientIdInRelationships opens a transaction through DataCommandFactory and runs one
 * update command per related table. It commits only after all nine have executed, and any
 * exception rolls the transaction back and is rethrown. In each command the column name is the
 * table's name followed by the ClientId field's DatabaseField, read from a new, empty data object
 * of that table's type.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class ClientCrud : Crud<ClientData>
    {
        /// <summary>
        /// Holds the shared instance; it stays null until Instance is first read.
        /// </summary>
        private static ClientCrud _instance;

        /// <summary>
        /// Private, so Instance is the only way to get an object of this class.
        /// </summary>
        private ClientCrud()
        {
        }

        /// <summary>
        /// Creates the object on the first read and hands back that same object on every later
        /// read.
        /// </summary>
        public static ClientCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ClientCrud();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Also used by commands as the prefix of this table's column names.
        /// </summary>
        public override string TableName
        {
            get { return "Clients"; }
        }

        /// <summary>
        /// Static, so it works without Instance. Each related table gets its client column set to
        /// newClientId wherever it currently equals oldClientId, and rows for other clients are
        /// left alone. For example, two invoices and one reminder holding oldClientId end up
        /// holding newClientId. If no row holds oldClientId, every update matches nothing and the
        /// transaction still commits.
        /// </summary>
        public static void ReplaceClientIdInRelationships ( Guid oldClientId, Guid newClientId )
        {
            // A null transaction counts as failure. This check sits before the try block, so no
            // rollback is attempted when no transaction was begun.
            if ( DataCommandFactory.Instance.BeginTransaction ( ) == null )
            {
                throw new BeginTransactionFailedException ();
            }

            try
            {
                using ( IDbUpdateCommand updateCaseClientRelationshipCommand = DataCommandFactory.Instance.GetUpdateDataCommand ( ) )
                {
                    string tableName = CaseClientRelationshipCrud.Instance.TableName;
                    // The empty object is built only to read ClientId.DatabaseField, the column
                    // suffix for this table; none of its values are written.
                    CaseClientRelationship tempCaseClientRelationship = new CaseClientRelationship ( );

                    updateCaseClientRelationshipCommand.TableName = tableName;

                    // The column name is the table name with the field suffix appended and no
                    // separator. The new id is the value set, and the old id selects the rows.
                    updateCaseClientRelationshipCommand.AddValue ( tableName + tempCaseClientRelationship.ClientId.DatabaseField, newClientId );
                    updateCaseClientRelationshipCommand.Where.AddWhere ( tableName + tempCaseClientRelationship.ClientId.DatabaseField, oldClientId );

                    // The command is disposed by its using block before the next table's command
                    // is created, but all nine run in the one open transaction.
                    updateCaseClientRelationshipCommand.Execute ( );
                }

                // Contact information rows follow the same pattern with the same pair of ids.
                using ( IDbUpdateCommand updateContactInformationCommand = DataCommandFactory.Instance.GetUpdateDataCommand ( ) )
                {
                    string tableName = ContactInformationCrud.Instance.TableName;
                    ContactInformationData tempContactInformationData = new ContactInformationData ( );

                    updateContactInformationCommand.TableName = tableName;

                    updateContactInformationCommand.AddValue ( tableName + tempContactInformationData.ClientId.DatabaseField, newClientId );
                    updateContactInformationCommand.Where.AddWhere ( tableName + tempContactInformationData.ClientId.DatabaseField, oldClientId );

                    updateContactInformationCommand.Execute ( );
                }

                using ( IDbUpdateCommand updateInvoiceCommand = DataCommandFactory.Instance.GetUpdateDataCommand ( ) )
                {
                    string tableName = InvoiceCrud.Instance.TableName;
                    InvoiceData tempInvoiceData = new InvoiceData ( );

                    updateInvoiceCommand.TableName = tableName;

                    updateInvoiceCommand.AddValue ( tableName + tempInvoiceData.ClientId.DatabaseField, newClientId );
                    updateInvoiceCommand.Where.AddWhere ( tableName + tempInvoiceData.ClientId.DatabaseField, oldClientId );

                    updateInvoiceCommand.Execute ( );
                }

                using ( IDbUpdateCommand updateReminderCommand = DataCommandFactory.Instance.GetUpdateDataCommand ( ) )
                {
                    string tableName = ReminderCrud.Instance.TableName;
                    ReminderData tempReminderData = new ReminderData ( );

                    updateReminderCommand.TableName = tableName;

                    updateReminderCommand.AddValue ( tableName + tempReminderData.ClientId.DatabaseField, newClientId );
                    updateReminderCommand.Where.AddWhere ( tableName + tempReminderData.ClientId.DatabaseField, oldClientId );

                    updateReminderCommand.Execute ( );
                }

                // The activity and disbursement link tables are repointed the same way as the case
                // link table above.
                using ( IDbUpdateCommand updateActivityClientRelationshipCommand = DataCommandFactory.Instance.GetUpdateDataCommand ( ) )
                {
                    string tableName = ActivityClientRelationshipCrud.Instance.TableName;
                    ActivityClientRelationship tempActivityClientRelationship = new ActivityClientRelationship ( );

                    updateActivityClientRelationshipCommand.TableName = tableName;

                    updateActivityClientRelationshipCommand.AddValue ( tableName + tempActivityClientRelationship.ClientId.DatabaseField, newClientId );
                    updateActivityClientRelationshipCommand.Where.AddWhere ( tableName + tempActivityClientRelationship.ClientId.DatabaseField, oldClientId );

                    updateActivityClientRelationshipCommand.Execute ( );
                }

                using ( IDbUpdateCommand updateDisbursementClientRelationshipCommand = DataCommandFactory.Instance.GetUpdateDataCommand ( ) )
                {
                    string tableName = DisbursementClientRelationshipCrud.Instance.TableName;
                    DisbursementClientRelationship tempDisbursementClientRelationship = new DisbursementClientRelationship ( );

                    updateDisbursementClientRelationshipCommand.TableName = tableName;

                    updateDisbursementClientRelationshipCommand.AddValue ( tableName + tempDisbursementClientRelationship.ClientId.DatabaseField, newClientId );
                    updateDisbursementClientRelationshipCommand.Where.AddWhere ( tableName + tempDisbursementClientRelationship.ClientId.DatabaseField, oldClientId );

                    updateDisbursementClientRelationshipCommand.Execute ( );
                }

                using ( IDbUpdateCommand updateRetainerCommand = DataCommandFactory.Instance.GetUpdateDataCommand ( ) )
                {
                    string tableName = RetainerCrud.Instance.TableName;
                    RetainerData tempRetainerData = new RetainerData ( );

                    updateRetainerCommand.TableName = tableName;

                    updateRetainerCommand.AddValue ( tableName + tempRetainerData.ClientId.DatabaseField, newClientId );
                    updateRetainerCommand.Where.AddWhere ( tableName + tempRetainerData.ClientId.DatabaseField, oldClientId );

                    updateRetainerCommand.Execute ( );
                }

                using ( IDbUpdateCommand updateExtraAddressCommand = DataCommandFactory.Instance.GetUpdateDataCommand ( ) )
                {
                    string tableName = ExtraAddressCrud.Instance.TableName;
                    ExtraAddressData tempExtraAddressData = new ExtraAddressData ( );

                    updateExtraAddressCommand.TableName = tableName;

                    updateExtraAddressCommand.AddValue ( tableName + tempExtraAddressData.ClientId.DatabaseField, newClientId );
                    updateExtraAddressCommand.Where.AddWhere ( tableName + tempExtraAddressData.ClientId.DatabaseField, oldClientId );

                    updateExtraAddressCommand.Execute ( );
                }

                // This is the last of the nine tables; its command still runs before the commit.
                using ( IDbUpdateCommand updateContactPersonCommand = DataCommandFactory.Instance.GetUpdateDataCommand ( ) )
                {
                    string tableName = ContactPersonCrud.Instance.TableName;
                    ContactPersonData tempContactPersonData = new ContactPersonData ( );

                    updateContactPersonCommand.TableName = tableName;

                    updateContactPersonCommand.AddValue ( tableName + tempContactPersonData.ClientId.DatabaseField, newClientId );
                    updateContactPersonCommand.Where.AddWhere ( tableName + tempContactPersonData.ClientId.DatabaseField, oldClientId );

                    updateContactPersonCommand.Execute ( );
                }

                // Reached only after all nine updates have executed without throwing.
                DataCommandFactory.Instance.CommitTransaction ();
            }
            catch
            {
                // Any exception from an update or from the commit ends up here, so earlier updates
                // in this call are rolled back together.
                DataCommandFactory.Instance.RollbackTransaction ();
                // Rethrows the original exception unchanged so the caller still sees the failure.
                throw;
            }
        }
    }
}

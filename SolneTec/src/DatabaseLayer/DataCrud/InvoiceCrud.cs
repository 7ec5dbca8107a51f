/*
 * Recomputes the payment and reminder summaries stored on invoices from the Payments and Reminders
 * tables, either for one invoice or, when given Guid.Empty, for every invoice. Both public entry
 * points run three steps in the same order: payment total and last payment date, then the
 * credited, paid and uncollectable flags, then last reminder date and type. The single-invoice
 * path wraps the steps in a transaction and raises the invoice change event after committing. The
 * parameterless path reports start and finish through events instead. Each step sets
 * ProgressMessage before its work, so progress listeners can follow the run.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library;
using Norlania.Library.DataTypes;

using Internationalization;

using SolneTec.BusinessLayer;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.DatabaseLayer.ValueTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class InvoiceCrud : Crud<InvoiceData>, IProgressMessenger
    {
        private static InvoiceCrud _instance;
        /// <summary>
        /// The instance is created on the first read and returned on every later read. The methods
        /// below reach TableName and Exists through it.
        /// </summary>
        public static InvoiceCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InvoiceCrud();
                }
                return _instance;
            }
        }

        /// <summary>
        /// This name is also the prefix of the column names built in this class, so the GUID column
        /// becomes InvoicesGUID.
        /// </summary>
        public override string TableName
        {
            get
            {
                return "Invoices";
            }
        }

        /// <summary>
        /// Runs the three steps for all invoices without opening a transaction and without raising
        /// the invoice change event. ProcessStarted and ProcessFinished bracket the run, and if a
        /// step throws, ProcessFinished is not raised.
        /// </summary>
        public void ResetPaymentsAndReminders()
        {
            ProcessStarted?.Invoke(this, new EventArgs());

            ResetPaymentsTotalAmountAndDate(Guid.Empty);

            ResetPaymentsIsPaidAndIsCredited(Guid.Empty);

            ResetRemindersDateAndType(Guid.Empty);

            ProcessFinished?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Refreshes one invoice, or all invoices when invoiceId is Guid.Empty, inside one
        /// transaction. A nonempty id that matches no invoice returns without touching the
        /// database.
        /// </summary>
        public void ResetPaymentsAndReminders(Guid invoiceId)
        {
            if (!Guid.Empty.Equals(invoiceId))
            {
                if (!Instance.Exists(invoiceId))
                {
                    return;
                }
            }
            // A null result means no transaction was started, so no step runs and
            // BeginTransactionFailedException is thrown instead.
            if (DataCommandFactory.Instance.BeginTransaction() == null)
            {
                throw new BeginTransactionFailedException();
            }
            try
            {
                // The steps run in this order within the same transaction, so a failure in any of
                // them also rolls back the earlier ones.
                ResetPaymentsTotalAmountAndDate(invoiceId);

                ResetPaymentsIsPaidAndIsCredited(invoiceId);

                ResetRemindersDateAndType(invoiceId);

                DataCommandFactory.Instance.CommitTransaction();

                // Listeners are notified only after the commit. With Guid.Empty, the event carries
                // Guid.Empty as the id.
                DataChangedEventListener.Instance.RaiseInvoiceChangeEvent(this, invoiceId);
            }
            catch
            {
                // Any exception, including one thrown by the commit, undoes all three steps and is
                // rethrown unchanged to the caller.
                DataCommandFactory.Instance.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// For each invoice with at least one reminder that is neither deleted nor a concept,
        /// writes the highest reminder date and the highest reminder type into the invoice row.
        /// Each of the two maxima is taken per column over all of that invoice's reminders.
        /// </summary>
        private void ResetRemindersDateAndType(Guid invoiceId)
        {
            InvoiceData invoiceData = new InvoiceData();
            string invoiceTableName = Instance.TableName;

            ProgressMessage = I.T("Bezig met bijwerken van kolommen herinneringsdatum en -soort.");

            string commandText = String.Format(@"SELECT MAX(RemindersDate) AS LastReminderDate,
                                                        MAX(RemindersType) AS LastReminderType,
                                                        InvoiceOnReminderInvoiceGUID
                                                   FROM Reminders
                                             INNER JOIN InvoiceOnReminder
                                                     ON RemindersGUID=InvoiceOnReminderReminderGUID
                                                  WHERE RemindersIsDeleted=0
                                                    AND RemindersIsConcept=0 ");
            // The id is turned into SQL literal text by ConvertToSqlValue and appended to the
            // query, which narrows the grouping to that one invoice.
            if (invoiceId != Guid.Empty)
            {
                commandText += $" AND InvoiceOnReminderInvoiceGUID={DataCommandFactory.Instance.ConvertToSqlValue(invoiceId, true)}";
            }
            commandText += " GROUP BY InvoiceOnReminderInvoiceGUID";

            // Updates are only queued while reading. They run after the select command has been
            // disposed, so no write happens while rows are still being read.
            List<IDbUpdateCommand> updateCommands = new List<IDbUpdateCommand>();
            using (IDbSelectCommand cSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cSelectCommand.Execute(commandText);
                bool invoicesWithReminder = false;
                while (cSelectCommand.Read())
                {
                    invoicesWithReminder = true;
                    IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
                    updateCommand.TableName = invoiceTableName;
                    updateCommand.AddValue($"{invoiceTableName}{invoiceData.LastReminderDate.DatabaseField}", cSelectCommand.GetDateTime("LastReminderDate"));
                    updateCommand.AddValue($"{invoiceTableName}{invoiceData.LastReminderType.DatabaseField}", cSelectCommand.GetInteger("LastReminderType"));
                    updateCommand.Where.AddWhere($"{invoiceTableName}GUID", cSelectCommand.GetGuid("InvoiceOnReminderInvoiceGUID"));
                    updateCommands.Add(updateCommand);
                }
                // When no reminder row matches, the requested invoice is set to no date and
                // ReminderType.Undefined. With Guid.Empty all invoices are set so first.
                if (!invoicesWithReminder || invoiceId == Guid.Empty)
                {
                    IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
                    updateCommand.TableName = invoiceTableName;
                    updateCommand.AddValue($"{invoiceTableName}{invoiceData.LastReminderDate.DatabaseField}", DBNull.Value);
                    updateCommand.AddValue($"{invoiceTableName}{invoiceData.LastReminderType.DatabaseField}", ReminderType.Undefined);
                    if (invoiceId != Guid.Empty)
                    {
                        updateCommand.Where.AddWhere($"{invoiceTableName}GUID", invoiceId);
                    }
                    // Position 0 makes this clearing update run before the queued per-invoice
                    // updates. Placed at the end of the list, it would overwrite the reminder
                    // values those updates write.
                    updateCommands.Insert(0, updateCommand);
                }
            }

            foreach (IDbUpdateCommand updateCommand in updateCommands)
            {
                updateCommand.Execute();
                updateCommand.Dispose();
            }
        }

        /// <summary>
        /// Sets the settled amount and the last payment date on invoices from their non-deleted
        /// payments.
        /// </summary>
        private void ResetPaymentsTotalAmountAndDate(Guid invoiceId)
        {
            string invoiceTableName = Instance.TableName;
            string paymentTableName = PaymentCrud.Instance.TableName;
            InvoiceData invoiceData = new InvoiceData();
            PaymentData paymentData = new PaymentData();

            ProgressMessage = I.T("Bezig met bijwerken van kolommen betalingsdatum en bedrag.");
            // First resets the date to new DateTime(0) and the amount to zero on invoices that
            // have no non-deleted payment and whose settled amount is not already zero. This step
            // is not narrowed by invoiceId, so it covers every such invoice even on a
            // single-invoice call.
            using (IDbUpdateCommand cCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                IDbSelectCommand iSubSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand();
                cCommand.TableName = invoiceTableName;
                cCommand.AddValue($"{invoiceTableName}{invoiceData.LastPaymentDate.DatabaseField}", new DateTime(0));
                cCommand.AddValue($"{invoiceTableName}{invoiceData.AmountSettled.DatabaseField}", decimal.Zero);

                iSubSelectCommand.TableName = paymentTableName;
                iSubSelectCommand.AddField($"{paymentTableName}{paymentData.InvoiceId.DatabaseField}");
                iSubSelectCommand.Where.AddWhere($"{paymentTableName}IsDeleted", false);
                cCommand.Where.AddWhereNotIn($"{invoiceTableName}GUID", iSubSelectCommand);
                cCommand.Where.AddWhere($"{invoiceTableName}{invoiceData.AmountSettled.DatabaseField}", decimal.Zero, DbFieldComparer.NotEqualTo);
                cCommand.Execute();
            }

            // Sums and latest dates are grouped per invoice over non-deleted payments. An invoice
            // without any such payment produces no row and keeps the values set by the step above.
            string commandText = @"SELECT SUM(PaymentsAmount) AS TotalAmountPaid, 
                                          MAX(PaymentsDate) AS LastPaymentDate,
                                          PaymentsInvoiceGUID
                                     FROM Payments
                                    WHERE PaymentsIsDeleted=0 ";
            if (invoiceId != Guid.Empty)
            {
                commandText += $" AND PaymentsInvoiceGUID={DataCommandFactory.Instance.ConvertToSqlValue(invoiceId, true)}";
            }
            commandText += " GROUP BY PaymentsInvoiceGUID";

            List<IDbUpdateCommand> updateCommands = new List<IDbUpdateCommand>();
            using (IDbSelectCommand cSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cSelectCommand.Execute(commandText);
                while (cSelectCommand.Read())
                {
                    IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
                    updateCommand.TableName = invoiceTableName;
                    updateCommand.AddValue($"{invoiceTableName}{invoiceData.LastPaymentDate.DatabaseField}", cSelectCommand.GetDateTime("LastPaymentDate"));
                    // Rounds to cents with halves away from zero: a sum of 12.345 becomes 12.35,
                    // and -0.005 becomes -0.01.
                    decimal totalPayments = System.Math.Round(cSelectCommand.GetDecimal("TotalAmountPaid"), 2, MidpointRounding.AwayFromZero);
                    updateCommand.AddValue($"{invoiceTableName}{invoiceData.AmountSettled.DatabaseField}", totalPayments);
                    updateCommand.Where.AddWhere($"{invoiceTableName}GUID", cSelectCommand.GetGuid("PaymentsInvoiceGUID"));
                    updateCommands.Add(updateCommand);
                }
            }

            foreach (IDbUpdateCommand updateCommand in updateCommands)
            {
                updateCommand.Execute();
                updateCommand.Dispose();
            }
        }

        /// <summary>
        /// Recomputes the credited flag, then the three-state paid flag by comparing
        /// InvoicesAmountPaid with InvoicesTotal, then the uncollectable flag.
        /// </summary>
        private void ResetPaymentsIsPaidAndIsCredited(Guid invoiceId)
        {
            ProgressMessage = I.T("Bezig met bijwerken van status 'is gecrediteerd'.");
            UpdateUncollectableOrCreditedStatus(invoiceId, "InvoicesIsCredited", PaymentType.Credited);

            ProgressMessage = I.T("Bezig met bijwerken van status 'niet betaald'.");
            using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = TableName;
                // A NULL or non-positive amount marks the invoice unpaid. The three paid-flag
                // updates run one after another, and a later one overrides an earlier one on any
                // row both match.
                updateCommand.AddValue("InvoicesIsPaid", Trivalent.False);
                updateCommand.Where.AddWhere("(InvoicesAmountPaid<=0 OR InvoicesAmountPaid IS NULL)");
                if (!Guid.Empty.Equals(invoiceId))
                {
                    updateCommand.Where.AddWhere("InvoicesGUID", invoiceId);
                }
                updateCommand.Execute();
            }

            ProgressMessage = I.T("Bezig met bijwerken van status 'deels betaald'.");
            using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = TableName;
                // Amounts strictly between zero and the total get Trivalent.Unknown.
                updateCommand.AddValue("InvoicesIsPaid", Trivalent.Unknown);
                updateCommand.Where.AddWhere("InvoicesAmountPaid", 0, DbFieldComparer.GreaterThan);
                updateCommand.Where.AddWhere("InvoicesAmountPaid<InvoicesTotal");
                if (!Guid.Empty.Equals(invoiceId))
                {
                    updateCommand.Where.AddWhere("InvoicesGUID", invoiceId);
                }
                updateCommand.Execute();
            }

            ProgressMessage = I.T("Bezig met bijwerken van status 'volledig betaald'.");
            using (IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                updateCommand.TableName = TableName;
                updateCommand.AddValue("InvoicesIsPaid", Trivalent.True);
                // The 0.02 tolerance counts an invoice as fully paid when it is at most two cents
                // short, and this update wins wherever it overlaps the previous one. For example,
                // a total of 100.00 with 99.99 paid is first set to Unknown and then to True. A
                // zero total with a zero amount also ends up True, since 0+0.02>=0. A NULL amount
                // stays False, because NULL+0.02 compares as unknown.
                updateCommand.Where.AddWhere("InvoicesAmountPaid+0.02>=InvoicesTotal");
                if (!Guid.Empty.Equals(invoiceId))
                {
                    updateCommand.Where.AddWhere("InvoicesGUID", invoiceId);
                }
                updateCommand.Execute();
            }

            ProgressMessage = I.T("Bezig met bijwerken van status 'is oninbaar'.");
            UpdateUncollectableOrCreditedStatus(invoiceId, "InvoicesIsUncollectable", PaymentType.Uncollectable);
        }

        /// <summary>
        /// Makes two passes over Invoices. The first sets columnName to true on invoices that have
        /// a non-deleted payment of paymentType, and the second sets it to false on all other
        /// invoices. With a nonempty invoiceId, both the subquery and the update are narrowed to
        /// that invoice.
        /// </summary>
        private static void UpdateUncollectableOrCreditedStatus(Guid invoiceId, string columnName, PaymentType paymentType)
        {
            bool[] bValues = new bool[] { true, false };
            foreach (bool bVal in bValues)
            {
                using (IDbUpdateCommand cCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
                {
                    cCommand.TableName = "Invoices";
                    cCommand.AddValue(columnName, bVal);
                    IDbSelectCommand iSubSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand();
                    iSubSelectCommand.TableName = "Payments";
                    iSubSelectCommand.AddField("PaymentsInvoiceGUID");
                    iSubSelectCommand.Where.AddWhere("PaymentsIsDeleted", false);
                    iSubSelectCommand.Where.AddWhere("PaymentsType", paymentType);
                    if (!Guid.Empty.Equals(invoiceId))
                    {
                        iSubSelectCommand.Where.AddWhere("PaymentsInvoiceGUID", invoiceId);
                    }
                    if (bVal)
                    {
                        cCommand.Where.AddWhereIn("InvoicesGUID", iSubSelectCommand);
                    }
                    else
                    {
                        cCommand.Where.AddWhereNotIn("InvoicesGUID", iSubSelectCommand);
                    }
                    if (!Guid.Empty.Equals(invoiceId))
                    {
                        cCommand.Where.AddWhere("InvoicesGUID", invoiceId);
                    }
                    cCommand.Execute();
                }
            }
        }

        public event EventHandler ProcessFinished;
        public event EventHandler ProcessStarted;

        private string _progressMessage = string.Empty;
        /// <summary>
        /// Every assignment raises ProgressMessageChanged, even when the text is unchanged. The
        /// event carries plain EventArgs, so handlers read the new text back from this property.
        /// </summary>
        public string ProgressMessage
        {
            get
            {
                return _progressMessage;
            }
            set
            {
                _progressMessage = value;
                ProgressMessageChanged?.Invoke(this, new EventArgs());
            }
        }

        public event EventHandler ProgressMessageChanged;
    }
}

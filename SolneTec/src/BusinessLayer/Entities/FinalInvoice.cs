/*
 * Turns a concept invoice into a final one and writes it to the database. ReadFromConcept copies
 * the concept's data and builds the invoiced activities, disbursements and retainer deductions, or
 * negated copies of them for a credit. It then generates the printable lines in a fixed order and
 * computes the total, and Save later writes the invoice, its lines and every dependent record in
 * one transaction. Invoiced activities, disbursements and lines live in lazily created collections
 * (_invoicedActivities, _invoicedDisbursements, _lines) shared by many of the methods, so lines
 * and totals depend on those collections being filled first. A debit save creates retainers from
 * positive retainer turnovers, while a credit save settles the debit invoices it credits with
 * payments and marks the credited records. The class also builds a credit concept from a saved
 * invoice, exports its lines as accounting bookings with VAT and debtor totals, and derives
 * period, time and case figures from its activities.
 */
using System.Linq;

namespace SolneTec.BusinessLayer.Entities {
    /// <summary>
    /// Save takes the full path only while IsConcept is set on the record: IsConcept is cleared,
    /// and lines, turnovers, activities, disbursements, retainers and payments are written in one
    /// transaction. A record that is already final goes straight to the base save.
    /// </summary>
    public class FinalInvoice : Invoice, ILetterObject, IHasEmail, IHasClient, IHasMemo {
        /// <summary>
        /// Plain copy of one stored invoice line, made from InvoiceLineData so that callers such as
        /// GetAllLines and CreateAccountingLines can read and classify lines; setting its
        /// properties changes only the copy, not the record.
        /// </summary>
        public struct InvoiceLine {
            /// <summary>
            /// LineNumber receives the record's Order, the 1-based position AddLine gave the line
            /// when it was generated.
            /// </summary>
            internal InvoiceLine(SolneTec.DatabaseLayer.DataTypes.InvoiceLineData lineData) {
                // Assigning default first gives every auto-property backing field a value, which
                // the language requires of a struct constructor before it may call the property
                // setters below.
                this = default(FinalInvoice.InvoiceLine);
                Id = lineData.RecordInformation.Id;
                Description = lineData.Description.Value;
                Amount = lineData.Amount.Value;
                VatPercentage = lineData.VatPercentage.Value;
                Type = lineData.Type.Value;
                LineNumber = lineData.Order.Value;
            }

            public System.Guid Id {
                get;
                set;
            }

            public string Description {
                get;
                set;
            }

            public decimal Amount {
                get;
                set;
            }

            public decimal VatPercentage {
                get;
                set;
            }

            public SolneTec.DatabaseLayer.Enumerations.LineType Type {
                get;
                set;
            }

            public byte LineNumber {
                get;
                set;
            }

            /// <summary>
            /// True for a Fee line whose description equals one of three fixed placeholder texts
            /// exactly; a description with extra text or in a different letter case does not match,
            /// so such a line counts as activity based.
            /// </summary>
            public bool FeeLineNotBasedOnActivities() {
                return Type == SolneTec.DatabaseLayer.Enumerations.LineType.Fee && (Description == "[%t.+reduction%]" || Description == "[%t.+amount%]" || Description == "[%t.+mutation%]");
            }

            /// <summary>
            /// Any other Fee line counts as activity based, whatever produced it;
            /// CreateAccountingLines uses this split to decide which fee lines to rebook per lawyer
            /// from the invoiced activities.
            /// </summary>
            public bool FeeLineBasedOnActivities() {
                return Type == SolneTec.DatabaseLayer.Enumerations.LineType.Fee && !FeeLineNotBasedOnActivities();
            }
        }

        /// <summary>
        /// Grouping key for fee and office-cost sums. Struct equality compares every field, so two
        /// activities share a line only when all six values match. Office-cost keys set only
        /// OfficeCostsPercentage and VatPercentage and leave the rest at their defaults.
        /// </summary>
        private struct FeeGroup {
            public System.Guid CaseId;
            public System.Guid EmployeeId;
            /// <summary>
            /// Both ApplicableHourFee and ClientPercentage are -1 when lines are not specified by
            /// hour rate, so activities with different rates fall into one group.
            /// </summary>
            public decimal ApplicableHourFee;
            public decimal ClientPercentage;
            public decimal VatPercentage;
            public decimal OfficeCostsPercentage;
        }

        /// <summary>
        /// Set once TotalTime, PeriodStart and PeriodEnd hold final values, whether they were
        /// computed lazily, read from a concept or passed to SetDerivedVariables; while it is
        /// false, the getters recompute them from the invoiced activities.
        /// </summary>
        private bool _areDerivedPropertiesInitialized;
        private int _totalTime;
        /// <summary>
        /// Tick zero is the same value as DateTime.MinValue; the Read methods and
        /// InitializeDerivedVariables replace both bounds before they are used.
        /// </summary>
        private System.DateTime _periodStart = new System.DateTime(0L);
        private System.DateTime _periodEnd = new System.DateTime(0L);
        /// <summary>
        /// Ids of the invoiced activity and disbursement records being credited, kept by the credit
        /// Read methods and passed to MarkAsCredited in Save; Save reads them only on a credit
        /// invoice.
        /// </summary>
        private System.Collections.Generic.ICollection<System.Guid> _invoicedActivitiesToCredit;
        private System.Collections.Generic.ICollection<System.Guid> _invoicedDisbursementsToCredit;
        /// <summary>
        /// Filled only by CalculateTotalAmount, so TotalVatAmount reads 0 on an instance that did
        /// not go through it.
        /// </summary>
        private decimal _totalVatAmount;
        private SolneTec.BusinessLayer.Entities.OneToMany.InvoicedActivities _invoicedActivities;
        private SolneTec.BusinessLayer.Entities.OneToMany.InvoicedDisbursements _invoicedDisbursements;
        /// <summary>
        /// Generated invoice lines, null until InitializeInvoiceLines or GenerateInvoiceLines runs.
        /// AddLine and CalculateTotalAmount use it without creating it, and Save skips every step
        /// after the invoice record when it is null.
        /// </summary>
        private SolneTec.BusinessLayer.Entities.OneToMany.InvoiceLines _lines;
        /// <summary>
        /// Read from configuration each time an instance is built, with 0.19 passed as the
        /// fallback; AddActivity stamps it on each new invoiced activity as its per-km travel cost.
        /// </summary>
        private decimal _officeTravelingCostPerKm = Configuration.Instance.GetSettingAsDecimal("OfficeTravelingCost", 0.19m);

        public FinalInvoice() {
        }

        public FinalInvoice(System.Guid id) : base(id) {
        }

        internal FinalInvoice(SolneTec.DatabaseLayer.DataTypes.InvoiceData data) : base(data) {
        }

        internal FinalInvoice(Norlania.DataAccess.AbstractClasses.IData data) : base(data) {
        }

        /// <summary>
        /// Loads the invoice record for invoiceId into this instance through SetData.
        /// </summary>
        public void Open(System.Guid invoiceId) {
            SetData(SolneTec.DatabaseLayer.DataCrud.InvoiceCrud.Instance.Read(invoiceId));
        }

        /// <summary>
        /// For a concept, this turns it into a final invoice and writes every dependent record in
        /// one database transaction; any exception rolls everything back and is rethrown. The order
        /// inside the transaction matters: first the invoice record, then lines, retainers or
        /// credit settlement, turnovers, activities, disbursements and payments.
        /// </summary>
        public override void Save() {
            if (!IsConcept) {
                base.Save();
                return;
            }
            SolneTec.DatabaseLayer.DataCrud.RetainerCrud.Instance.InitializeMaxLengths();
            // Cleared before base.Save so the invoice record is written as final; the change is
            // made on the in-memory data and stays set even when the transaction below is rolled
            // back.
            Data.IsConcept.Value = false;
            if (Client != null) {
                // Assigning each property to itself runs its setter with whatever its getter
                // returns, so a value the getter produces is stored in the data before saving;
                // Address is reassigned only when a client is present.
                Address = Address;
            }
            Language = Language;
            // Totals below half a cent, which includes zero and every negative credit total, are
            // marked settled straight away; for example, both -250.00 and 0.004 set IsSettled.
            if (TotalAmount < 0.005m) {
                IsSettled = Norlania.Library.DataTypes.Trivalent.True;
            }
            // A null result means no transaction could be opened, and nothing has been written at
            // this point.
            if (Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.BeginTransaction() == null) {
                throw new BeginTransactionFailedException();
            }
            try {
                base.Save();
                // When an invoice bound to a case carries a positive FixedFee turnover, that
                // case's CasesShowForPeriodBilling flag is set to false inside the same
                // transaction.
                if (CaseId != System.Guid.Empty && Turnovers.Any((SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData turnover) => turnover.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.FixedFee && turnover.Amount.Value > 0m)) {
                    using (Norlania.DataAccess.DataCommands.IDbUpdateCommand dbUpdateCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetUpdateDataCommand()) {
                        dbUpdateCommand.TableName = "Cases";
                        dbUpdateCommand.AddValue("CasesShowForPeriodBilling", false);
                        dbUpdateCommand.Where.AddWhere("CasesGUID", CaseId);
                        dbUpdateCommand.Execute();
                    }
                }
                // Without generated lines there is nothing more to write. The invoice record and
                // the case flag above are committed, and the remaining steps, including retainers
                // and credit settlement, are skipped.
                if (_lines == null) {
                    Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.CommitTransaction();
                    return;
                }
                _lines.Save();
                // On a debit, CreateRetainers writes retainer records and stores their ids in the
                // turnovers before SaveFixedTurnovers persists them. On a credit, the debit
                // invoices are settled with payments, and the credited activities, disbursements
                // and turnovers are marked.
                if (IsDebet) {
                    CreateRetainers();
                } else {
                    SettleDebetInvoices();
                    SolneTec.DatabaseLayer.DataCrud.InvoicedActivityCrud.Instance.MarkAsCredited(_invoicedActivitiesToCredit);
                    SolneTec.DatabaseLayer.DataCrud.InvoicedDisbursementCrud.Instance.MarkAsCredited(_invoicedDisbursementsToCredit);
                    // The DebetId of each turnover holds the debit turnover record it negates, as
                    // set by CreateCreditConceptInvoice; these are the ids marked as credited.
                    System.Collections.Generic.ICollection<System.Guid> debetIds = new System.Collections.Generic.List<System.Guid>(Turnovers.Count);
                    foreach (SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData fixedTurnover in Turnovers) {
                        debetIds.Add(fixedTurnover.DebetId.Value);
                    }
                    SolneTec.DatabaseLayer.DataCrud.FixedTurnoverCrud.Instance.MarkAsCredited(debetIds);
                }
                // SaveFixedTurnovers reads the invoiced activities to distribute amounts, and
                // UpdateRetainers reads the retainer ids that CreateRetainers filled in, so these
                // steps stay after the branch above.
                SaveFixedTurnovers();
                SaveInvoicedActivities();
                SaveInvoicedDisbursements();
                SaveThirdPartyPayments();
                UpdateRetainers();
                UpdateActivitiesForRecofaRetainerRequest();
                SolneTec.DatabaseLayer.DataCrud.InvoiceCrud.Instance.ResetPaymentsAndReminders(Id);
                Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.CommitTransaction();
            } catch {
                Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// For each third-party-account payment shown on this invoice that belongs to a case,
        /// writes a ThirdPartyPayment with the opposite sign and a localized text containing the
        /// invoice number, linked back through InvoicePaymentId; a payment of 80.00 yields -80.00.
        /// </summary>
        private void SaveThirdPartyPayments() {
            SolneTec.BusinessLayer.Entities.Lists.PaymentList paymentList = new SolneTec.BusinessLayer.Entities.Lists.PaymentList();
            paymentList.ReadList(new SolneTec.DatabaseLayer.DataFilters.PaymentFilter {
                IsVisibleOnInvoice = Norlania.Library.DataTypes.Trivalent.True, 
                InvoiceId = Id, 
                Type = SolneTec.DatabaseLayer.Enumerations.PaymentType.ThirdPartyAccount
            });
            foreach (SolneTec.BusinessLayer.Entities.Payment paymentData in paymentList) {
                // Payments with an empty CaseId produce no ThirdPartyPayment.
                if (!paymentData.CaseId.Equals(System.Guid.Empty)) {
                    SolneTec.BusinessLayer.Entities.ThirdPartyPayment thirdPartyPayment = new SolneTec.BusinessLayer.Entities.ThirdPartyPayment {
                        Amount = -paymentData.Amount, 
                        InvoicePaymentId = paymentData.Id, 
                        Date = paymentData.Date, 
                        Description = Internationalization.I.T("Verrekening met declaratie {0}", Number), 
                        CaseId = paymentData.CaseId
                    };
                    thirdPartyPayment.Save();
                }
            }
        }

        /// <summary>
        /// Stamps every turnover with this invoice's Id, fills its per-employee Distribution where
        /// a rule applies, and saves the collection once. Insolvency turnovers are split by salary
        /// in a retainer request, and negative retainer deductions copy the distribution of the
        /// retainer's own invoice. FixedFee and FeeMutation turnovers are split over the invoiced
        /// activities.
        /// </summary>
        private void SaveFixedTurnovers() {
            foreach (SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData fixedTurnoverData in Turnovers) {
                fixedTurnoverData.InvoiceId.Value = Id;
                if (fixedTurnoverData.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.Insolvency) {
                    DistributeProRatoInsolvency(fixedTurnoverData);
                } else {
                    // A retainer deduction (a negative amount with a RetainerId) takes over the
                    // Distribution of the fixed turnover on the invoice that created the retainer;
                    // if no row is found, the existing Distribution stays.
                    if (fixedTurnoverData.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.Retainer && fixedTurnoverData.RetainerId.Value != System.Guid.Empty && fixedTurnoverData.Amount.Value < decimal.Zero) {
                        using (Norlania.DataAccess.DataCommands.IDbSelectCommand dbSelectCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetSelectDataCommand()) {
                            dbSelectCommand.TableName = "FixedTurnover, Retainers";
                            dbSelectCommand.AddField("FixedTurnoverDistribution");
                            // The join matches turnovers to the retainer through the invoice both
                            // records point to.
                            dbSelectCommand.Where.AddWhere("FixedTurnoverInvoiceGUID=RetainersInvoiceGUID");
                            dbSelectCommand.Where.AddWhere("RetainersGUID", fixedTurnoverData.RetainerId.Value);
                            dbSelectCommand.Where.AddWhere("FixedTurnoverType", 5);
                            dbSelectCommand.Where.AddWhere("FixedTurnoverIsDeleted", false);
                            dbSelectCommand.Execute();
                            if (dbSelectCommand.Read()) {
                                fixedTurnoverData.Distribution.Value = dbSelectCommand.GetString("FixedTurnoverDistribution");
                            }
                        }
                    } else if (InvoicedActivities.Count() > 0) {
                        // isOmzetInUitvoer holds for FixedFee, and for FeeMutation when the
                        // activity amounts sum to zero; such turnovers are split by billable time.
                        // A FeeMutation with a nonzero activity total is split by amount instead,
                        // and other types keep their Distribution.
                        bool isOmzetInUitvoer = fixedTurnoverData.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.FixedFee || (fixedTurnoverData.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.FeeMutation && InvoicedActivities.Sum((InvoicedActivity act) => act.Amount) == decimal.Zero);
                        if (fixedTurnoverData.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.FeeMutation && InvoicedActivities.Sum((InvoicedActivity act) => act.Amount) != decimal.Zero) {
                            DistributeProRatoSalary(fixedTurnoverData);
                        } else if (isOmzetInUitvoer) {
                            DistributeProRatoHours(fixedTurnoverData);
                        }
                    }
                }
                // Update registers the changed data in the Turnovers collection before the single
                // Save after the loop.
                Turnovers.Update(fixedTurnoverData);
            }
            Turnovers.Save();
        }

        /// <summary>
        /// Picks one retainer request for the invoice's case and divides the turnover amount among
        /// its employees in proportion to their salary in that request, storing the result as JSON
        /// in Distribution. Without a matching request, Distribution is left unchanged.
        /// </summary>
        private void DistributeProRatoInsolvency(SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData fixedTurnoverData) {
            using (Norlania.DataAccess.DataCommands.IDbSelectCommand outerSelectCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetSelectDataCommand())
            using (Norlania.DataAccess.DataCommands.IDbSelectCommand innerSelectCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetSelectDataCommand()) {
                innerSelectCommand.TableName = "RecofaRetainerRequests";
                innerSelectCommand.AddFieldAs("'RecofaRetainerRequests'", "TableName");
                innerSelectCommand.AddFieldAs("RecofaRetainerRequestsGUID", "RequestId");
                innerSelectCommand.AddFieldAs("RecofaRetainerRequestsDate", "RequestDate");
                innerSelectCommand.Where.AddWhere("RecofaRetainerRequestsCaseGUID", CaseId);
                innerSelectCommand.Where.AddWhere("RecofaRetainerRequestsIsDeleted", false);
                // The inner select becomes a derived table so that the outer query can filter and
                // sort on the aliased RequestDate and RequestId columns.
                outerSelectCommand.TableName = "(" + innerSelectCommand.CommandText + ") AS RetainerRequest";
                outerSelectCommand.AddField("TableName");
                outerSelectCommand.AddField("RequestId");
                // An explicitly linked request is used when one is set. Otherwise the latest
                // request dated on or before the invoice Date is used, taken through Top 1 ordered
                // by RequestDate descending.
                if (RecofaRetainerRequestId != System.Guid.Empty) {
                    outerSelectCommand.Where.AddWhere("RequestId", RecofaRetainerRequestId);
                } else {
                    outerSelectCommand.Top = 1;
                    outerSelectCommand.Where.AddWhere("RequestDate", Date, Norlania.DataAccess.DataCommands.DbFieldComparer.NotGreaterThan);
                    outerSelectCommand.AddOrderByField("RequestDate", false);
                }
                outerSelectCommand.Execute();
                if (outerSelectCommand.Read()) {
                    RecofaRetainerRequest recofaRetainerRequest = new RecofaRetainerRequest(outerSelectCommand.GetGuid("RequestId"));
                    System.Collections.Generic.Dictionary<System.Guid, decimal> employeeAmounts = new System.Collections.Generic.Dictionary<System.Guid, decimal>();
                    System.Collections.Generic.IEnumerable<System.Guid> employeeIds = recofaRetainerRequest.ListOfGroupTotals.Select(group => group.Employee.Id).Distinct();
                    decimal retainerRequestTotalSalary = recofaRetainerRequest.TotalSalary;
                    decimal fixedTurnoverTotal = fixedTurnoverData.Amount.Value;
                    foreach (System.Guid employeeId in employeeIds) {
                        // Each employee's share is their summed group salary over the request's
                        // total salary, times the turnover amount; for example, salaries of 3000
                        // and 1000 against a turnover of 800 give 600 and 200.
                        decimal distribution = recofaRetainerRequest.ListOfGroupTotals.Where(group => group.Employee.Id == employeeId).Sum(group => group.Salary) / retainerRequestTotalSalary * fixedTurnoverTotal;
                        employeeAmounts.Add(employeeId, distribution);
                    }
                    fixedTurnoverData.Distribution.Value = FixedTurnoverLogic.DistributionFromDictionaryToJson(employeeAmounts);
                }
            }
        }

        /// <summary>
        /// Splits the turnover amount over employees by their share of the invoiced activity
        /// amounts and stores the result as JSON in Distribution; with a zero activity total, it
        /// returns before touching Distribution.
        /// </summary>
        private void DistributeProRatoSalary(SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData fixedTurnoverData) {
            System.Collections.Generic.Dictionary<System.Guid, decimal> employeeAmounts = new System.Collections.Generic.Dictionary<System.Guid, decimal>();
            System.Collections.Generic.IEnumerable<System.Guid> employeeIds = InvoicedActivities.Select((InvoicedActivity act) => act.EmployeeId).Distinct();
            decimal totalAmountInvoicedActivities = InvoicedActivities.Sum((InvoicedActivity act) => act.Amount);
            decimal fixedTurnoverTotal = fixedTurnoverData.Amount.Value;
            if (totalAmountInvoicedActivities == decimal.Zero) {
                return;
            }
            foreach (System.Guid employeeId in employeeIds) {
                // For example, activity amounts of 600 for one employee and 400 for another, with
                // a -100 fee mutation, give -60 and -40.
                decimal salaryFromEmployee = InvoicedActivities.Where((InvoicedActivity act) => act.EmployeeId == employeeId).Sum((InvoicedActivity act) => act.Amount) / totalAmountInvoicedActivities * fixedTurnoverTotal;
                employeeAmounts.Add(employeeId, salaryFromEmployee);
            }
            fixedTurnoverData.Distribution.Value = FixedTurnoverLogic.DistributionFromDictionaryToJson(employeeAmounts);
        }

        /// <summary>
        /// Same split as DistributeProRatoSalary, but weighted by BillableDuration; it returns
        /// early when the total billable time is zero.
        /// </summary>
        private void DistributeProRatoHours(SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData fixedTurnoverData) {
            System.Collections.Generic.Dictionary<System.Guid, decimal> employeeAmounts = new System.Collections.Generic.Dictionary<System.Guid, decimal>();
            System.Collections.Generic.IEnumerable<System.Guid> employeeIds = InvoicedActivities.Select((InvoicedActivity act) => act.EmployeeId).Distinct();
            decimal totalBillableTimeOfInvoicedActivities = InvoicedActivities.Sum((InvoicedActivity act) => act.BillableDuration);
            decimal fixedTurnoverTotal = fixedTurnoverData.Amount.Value;
            if (totalBillableTimeOfInvoicedActivities == decimal.Zero) {
                return;
            }
            foreach (System.Guid employeeId in employeeIds) {
                // For example, 120 and 180 billable units against a fixed fee of 500 give 200 and
                // 300.
                decimal hoursFromEmployee = InvoicedActivities.Where((InvoicedActivity act) => act.EmployeeId == employeeId).Sum((InvoicedActivity act) => act.BillableDuration) / totalBillableTimeOfInvoicedActivities * fixedTurnoverTotal;
                employeeAmounts.Add(employeeId, hoursFromEmployee);
            }
            fixedTurnoverData.Distribution.Value = FixedTurnoverLogic.DistributionFromDictionaryToJson(employeeAmounts);
        }

        /// <summary>
        /// Links the invoiced disbursements to this invoice, saves them, then updates the source
        /// disbursements' client relationships and billed state; does nothing when the collection
        /// was never created.
        /// </summary>
        private void SaveInvoicedDisbursements() {
            if (_invoicedDisbursements == null) {
                return;
            }
            foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData disbursementData in _invoicedDisbursements) {
                // Every row is pointed at this invoice's Id before saving, whatever InvoiceId it
                // carried.
                disbursementData.InvoiceId.Value = Id;
            }
            // Save invoiced Disbursements
            _invoicedDisbursements.Save();
            System.Collections.Generic.ICollection<System.Guid> relevantDisbursementIds = DisbursementIds;
            // IsDebet is passed as the billed flag for the client relationships of the source
            // disbursements, the same value UpdateActivitiesForRecofaRetainerRequest writes to
            // IsBilled.
            SolneTec.DatabaseLayer.DataCrud.DisbursementClientRelationshipCrud.Instance.MarkAsBilled(ClientId, relevantDisbursementIds, IsDebet);
            SolneTec.DatabaseLayer.DataCrud.DisbursementCrud.Instance.ResetIsBilled(relevantDisbursementIds);
        }

        /// <summary>
        /// Mirrors SaveInvoicedDisbursements for activities: rows are pointed at this invoice and
        /// saved, and the source activities' client relationships get IsDebet as the billed flag.
        /// </summary>
        private void SaveInvoicedActivities() {
            if (_invoicedActivities == null) {
                return;
            }
            foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData activityData in _invoicedActivities) {
                activityData.InvoiceId.Value = Id;
            }
            // Save invoiced Activities
            _invoicedActivities.Save();
            System.Collections.Generic.ICollection<System.Guid> relevantActivities = ActivityIds;
            SolneTec.DatabaseLayer.DataCrud.ActivityClientRelationshipCrud.Instance.MarkAsBilled(ClientId, relevantActivities, IsDebet);
            SolneTec.DatabaseLayer.DataCrud.ActivityCrud.Instance.ResetIsBilled(relevantActivities);
        }

        /// <summary>
        /// Creates a retainer for each positive Retainer turnover and stores the new retainer id on
        /// the turnover, which SaveFixedTurnovers later writes; on a credit, the IsDebet check
        /// returns without doing anything.
        /// </summary>
        private void CreateRetainers() {
            if (!IsDebet) {
                return;
            }
            foreach (SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData turnover in Turnovers) {
                if (turnover.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.Retainer && turnover.Amount.Value > decimal.Zero) {
                    turnover.RetainerId.Value = SaveRetainer(turnover);
                }
            }
        }

        /// <summary>
        /// Applies retainer side effects after the turnovers are saved. On a debit, deductions with
        /// zero or negative amounts get ResetAmountLeft on their retainer. On a credit, where
        /// turnovers are negated copies, a positive one gets ResetAmountLeft and a zero or negative
        /// one has its retainer deleted.
        /// </summary>
        private void UpdateRetainers() {
            foreach (SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData fixedTurnoverData in Turnovers) {
                if (fixedTurnoverData.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.Retainer) {
                    if (IsDebet) {
                        if (fixedTurnoverData.Amount.Value <= 0m) {
                            SolneTec.DatabaseLayer.DataCrud.RetainerCrud.ResetAmountLeft(fixedTurnoverData.RetainerId.Value);
                        }
                    } else if (fixedTurnoverData.Amount.Value > 0m) {
                        SolneTec.DatabaseLayer.DataCrud.RetainerCrud.ResetAmountLeft(fixedTurnoverData.RetainerId.Value);
                    } else {
                        SolneTec.DatabaseLayer.DataCrud.RetainerCrud.Instance.Delete(fixedTurnoverData.RetainerId.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Totals, per debit invoice, the gross amount this credit takes back, and records a
        /// Credited payment on each of those invoices. Activities, disbursements and turnovers
        /// carry a DebetInvoiceId, and their amounts here are the negated copies, so the sums are
        /// negative.
        /// </summary>
        private void SettleDebetInvoices() {
            if (IsDebet) {
                return;
            }
            System.Collections.Generic.IDictionary<System.Guid, decimal> debetInvoices = new System.Collections.Generic.Dictionary<System.Guid, decimal>();
            InitializeInvoicedActivities();
            foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData activityData in _invoicedActivities) {
                decimal amountToSettle = activityData.Amount.Value;
                // Gross activity amount is the net amount times office costs, plus travel, times
                // VAT; -100 with 4% office costs, -10 travel and 21% VAT gives (-104 - 10) * 1.21
                // = -137.94.
                amountToSettle *= 1 + activityData.OfficeCostPercentage.Value;
                amountToSettle += DisbursementLogic.CalculateTravelExpenses(activityData);
                amountToSettle *= 1 + activityData.VatPercentage.Value;
                AddAmountToSettleDictionary(debetInvoices, activityData.DebetInvoiceId.Value, amountToSettle);
            }
            InitializeInvoicedDisbursements();
            foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData disbursementData in _invoicedDisbursements) {
                // Disbursements add only VAT on the invoiced amount, with no office costs or
                // travel.
                decimal amountToSettle = disbursementData.AmountInvoiced.Value;
                amountToSettle *= 1 + disbursementData.VatPercentage.Value;
                AddAmountToSettleDictionary(debetInvoices, disbursementData.DebetInvoiceId.Value, amountToSettle);
            }
            foreach (SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData turnoverData in Turnovers) {
                // Turnovers add office costs and VAT on their amount, without travel.
                decimal amountToSettle = turnoverData.Amount.Value;
                amountToSettle *= 1 + turnoverData.OfficeCostPercentage.Value;
                amountToSettle *= 1 + turnoverData.VatPercentage.Value;
                AddAmountToSettleDictionary(debetInvoices, turnoverData.DebetInvoiceId.Value, amountToSettle);
            }
            foreach (System.Collections.Generic.KeyValuePair<System.Guid, decimal> keyValuePair in debetInvoices) {
                System.Guid debetInvoiceId = keyValuePair.Key;
                decimal amountToSettleFromDebetInvoice = keyValuePair.Value;
                // Rows not linked to a debit invoice are summed under the empty Guid and skipped
                // here.
                if (debetInvoiceId == System.Guid.Empty) {
                    continue;
                }
                SolneTec.BusinessLayer.Entities.Payment payment = new SolneTec.BusinessLayer.Entities.Payment();
                payment.InvoiceId = debetInvoiceId;
                payment.CreditInvoiceId = Id;
                FinalInvoice debetInvoice = new FinalInvoice(debetInvoiceId);
                // If the open amount on the debit invoice would drop to 0.02 or less, the payment
                // clears the whole open amount. For example, 100.00 open with -99.99 pays 100.00,
                // while 100.00 open with -50.00 pays 50.00 rounded to cents.
                if (debetInvoice.AmountToPay + amountToSettleFromDebetInvoice <= 0.02m) {
                    payment.Amount = debetInvoice.AmountToPay;
                } else {
                    payment.Amount = System.Math.Round(-1 * amountToSettleFromDebetInvoice, 2, System.MidpointRounding.AwayFromZero);
                }
                payment.Date = Date;
                payment.Type = SolneTec.DatabaseLayer.Enumerations.PaymentType.Credited;
                payment.Save();
                // Run after the payment is saved, so the debit invoice's payments and reminders
                // are reset with the new payment in place.
                SolneTec.DatabaseLayer.DataCrud.InvoiceCrud.Instance.ResetPaymentsAndReminders(debetInvoiceId);
            }
        }

        /// <summary>
        /// Adds the amount to the running total under invoiceId, creating the entry on first use.
        /// </summary>
        private void AddAmountToSettleDictionary(System.Collections.Generic.IDictionary<System.Guid, decimal> dictionary, System.Guid invoiceId, decimal amountToSettle) {
            if (dictionary.ContainsKey(invoiceId)) {
                dictionary[invoiceId] += amountToSettle;
            } else {
                dictionary.Add(invoiceId, amountToSettle);
            }
        }

        /// <summary>
        /// Writes a new retainer record from a positive retainer turnover, with AmountLeft starting
        /// equal to Amount and the office cost and VAT percentages copied from the turnover, and
        /// returns the new record id.
        /// </summary>
        private System.Guid SaveRetainer(SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData turnover) {
            SolneTec.DatabaseLayer.DataTypes.RetainerData retainerData = SolneTec.DatabaseLayer.DataCrud.RetainerCrud.Instance.Create();
            retainerData.Amount.Value = turnover.Amount.Value;
            retainerData.AmountLeft.Value = turnover.Amount.Value;
            retainerData.ClientId.Value = ClientId;
            retainerData.CaseId.Value = turnover.CaseId.Value;
            // The company structure setting decides whether the retainer is tied to the invoice's
            // company, to its employee, or to neither.
            if (_companyStructure == Configuration.CompanyStructure.CompanyList) {
                retainerData.CompanyId.Value = CompanyId;
            } else if (_companyStructure == Configuration.CompanyStructure.CompanyPerLawyer) {
                retainerData.EmployeeId.Value = EmployeeId;
            }
            retainerData.InvoiceId.Value = Id;
            retainerData.IsSettled.Value = false;
            retainerData.OfficeCosts.Value = turnover.OfficeCostPercentage.Value;
            retainerData.Vat.Value = turnover.VatPercentage.Value;
            SolneTec.DatabaseLayer.DataCrud.RetainerCrud.Instance.Write(retainerData);
            return retainerData.RecordInformation.Id;
        }

        /// <summary>
        /// Builds an unsaved credit concept from this invoice: a copy of the invoice data marked as
        /// credit and concept, the ids of every invoiced activity and disbursement, and a negated
        /// copy of the fixed turnovers. The activities and disbursements themselves are negated
        /// later, when a FinalInvoice reads the concept.
        /// </summary>
        public CreditConceptInvoice CreateCreditConceptInvoice() {
            CreditConceptInvoice creditConcept = new CreditConceptInvoice(SolneTec.DatabaseLayer.DataCrud.InvoiceCrud.Instance.Copy(Data)) {
                IsDebet = false, 
                IsConcept = true, 
                ShowRetainerSettlement = false, 
                EConnectConsignmentId = string.Empty, 
                EConnectExternalId = string.Empty
            };
            InitializeInvoicedActivities();
            foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData invoicedActivityData in _invoicedActivities) {
                creditConcept.AddInvoicedActivity(invoicedActivityData.RecordInformation.Id);
            }
            InitializeInvoicedDisbursements();
            foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData invoicedDisbursementData in _invoicedDisbursements) {
                creditConcept.AddInvoicedDisbursement(invoicedDisbursementData.RecordInformation.Id);
            }
            foreach (SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData fixedTurnoverData in Turnovers) {
                SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData tempTurnoverCopy = new SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData();
                tempTurnoverCopy.CopyDataFrom(fixedTurnoverData);
                // Turnovers whose DebetInvoiceId equals their own InvoiceId are not copied into
                // the credit concept.
                if (!(tempTurnoverCopy.DebetInvoiceId.Value == tempTurnoverCopy.InvoiceId.Value)) {
                    // DebetId keeps the id of the turnover being credited; Save on the credit
                    // invoice marks those ids as credited.
                    tempTurnoverCopy.DebetId.Value = fixedTurnoverData.RecordInformation.Id;
                    // Amount and Distribution are both negated, so 500 split 200/300 becomes -500
                    // split -200/-300.
                    tempTurnoverCopy.Amount.Value = -1 * fixedTurnoverData.Amount.Value;
                    tempTurnoverCopy.DebetInvoiceId.Value = Id;
                    tempTurnoverCopy.InvoiceId.Value = creditConcept.Id;
                    tempTurnoverCopy.Distribution.Value = FixedTurnoverLogic.NegateDistribution(tempTurnoverCopy.Distribution.Value);
                    creditConcept.AddFixedTurnover(tempTurnoverCopy);
                }
            }
            return creditConcept;
        }

        /// <summary>
        /// Creates the invoiced activity collection for this invoice's Id on first use. Later calls
        /// reuse the same instance, so rows added by AddActivity or AddInvoicedActivityFromQuery
        /// stay in it.
        /// </summary>
        protected void InitializeInvoicedActivities() {
            if (_invoicedActivities != null) {
                return;
            }
            _invoicedActivities = new SolneTec.BusinessLayer.Entities.OneToMany.InvoicedActivities(Id);
        }

        /// <summary>
        /// Adds a row that another query has already read into the lazily created collection,
        /// through AddFromQuery.
        /// </summary>
        internal void AddInvoicedActivityFromQuery(SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData data) {
            InitializeInvoicedActivities();
            _invoicedActivities.AddFromQuery(data);
        }

        /// <summary>
        /// Returns a new list of InvoicedActivity objects on each read, built with one case query
        /// for the distinct case ids and with employees taken from EmployeeCache; callers may sort
        /// or change the list without affecting the stored rows.
        /// </summary>
        public virtual System.Collections.Generic.List<InvoicedActivity> InvoicedActivities {
            get {
                InitializeInvoicedActivities();
                System.Collections.Generic.IEnumerable<System.Guid> caseIds = from data in _invoicedActivities
                    select data.CaseId.Value;
                SolneTec.BusinessLayer.Entities.Lists.CaseList caseList = new SolneTec.BusinessLayer.Entities.Lists.CaseList();
                caseList.ReadList(new SolneTec.DatabaseLayer.DataFilters.CaseFilter {
                    CaseIds = caseIds.Distinct()
                });
                System.Collections.Generic.List<InvoicedActivity> output = new System.Collections.Generic.List<InvoicedActivity>();
                foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData invoicedActivityData in _invoicedActivities) {
                    Employee employee = EmployeeCache.Instance.GetById(invoicedActivityData.EmployeeId.Value);
                    // caseObject is null when no case with that id was read.
                    Case caseObject = caseList.FirstOrDefault((Case caseInList) => caseInList.Id == invoicedActivityData.CaseId.Value);
                    InvoicedActivity invoicedActivity = new InvoicedActivity(invoicedActivityData, employee, caseObject);
                    output.Add(invoicedActivity);
                }

                return output;
            }
        }

        /// <summary>
        /// Distinct employee ids of the stored rows, read straight from the data without the case
        /// query that InvoicedActivities performs.
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Guid> GetActivityEmployeeIds() {
            InitializeInvoicedActivities();
            return _invoicedActivities.Select((SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData data) => data.EmployeeId.Value).Distinct();
        }

        public System.Collections.Generic.IEnumerable<System.Guid> GetActivityCaseIds() {
            InitializeInvoicedActivities();
            return _invoicedActivities.Select((SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData data) => data.CaseId.Value).Distinct();
        }

        public System.Collections.Generic.IEnumerable<System.Guid> GetDisbursementCaseIds() {
            InitializeInvoicedDisbursements();
            return _invoicedDisbursements.Select((SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData data) => data.CaseId.Value).Distinct();
        }

        /// <summary>
        /// Turnover case ids may include Guid.Empty; GetAllCaseIds removes it.
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Guid> GetTurnoverCaseIds() {
            return Turnovers.Select((SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData t) => t.CaseId.Value).Distinct();
        }

        /// <summary>
        /// Sorts the freshly built list by CaseId, then Date, then DayOrder.
        /// </summary>
        public virtual System.Collections.Generic.List<InvoicedActivity> InvoicedActivitiesSorted {
            get {
                System.Collections.Generic.List<InvoicedActivity> activities = InvoicedActivities;
                activities.Sort(delegate (InvoicedActivity a, InvoicedActivity b) {
                    // Null entries sort before any activity.
                    if (a == null && b == null) {
                        return 0;
                    }
                    if (a == null) {
                        return -1;
                    }
                    if (b == null) {
                        return 1;
                    }
                    // Within one case the date decides, and DayOrder breaks ties on the same date;
                    // different cases are ordered by Guid comparison, not by case number or name.
                    if (a.CaseId == b.CaseId) {
                        int temp = a.Date.CompareTo(b.Date);
                        if (temp != 0) {
                            return temp;
                        }
                        return a.DayOrder.CompareTo(b.DayOrder);
                    } else {
                        return a.CaseId.CompareTo(b.CaseId);
                    }
                });
                return activities;
            }
        }

        /// <summary>
        /// Creates an invoiced activity from a source activity, adds it to the collection and
        /// returns its record id. Amount is computed only when a fee policy exists: the policy's
        /// hour rate for the employee on the activity date, times client factor, times rate factor,
        /// times duration, divided by 60.
        /// </summary>
        private System.Guid AddActivity(SolneTec.DatabaseLayer.DataTypes.ActivityData activityData, decimal clientFactor, FeePolicy feePolicy) {
            SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData invoicedActivityData = SolneTec.DatabaseLayer.DataCrud.InvoicedActivityCrud.Instance.Create();
            invoicedActivityData.ActivityId.Value = activityData.RecordInformation.Id;
            invoicedActivityData.DayOrder.Value = activityData.DayOrder.Value;
            invoicedActivityData.CaseId.Value = activityData.CaseId.Value;
            invoicedActivityData.Date.Value = activityData.Date.Value;
            invoicedActivityData.Description.Value = activityData.Description.Value;
            invoicedActivityData.Duration.Value = activityData.Duration.Value;
            invoicedActivityData.EmployeeId.Value = activityData.EmployeeId.Value;
            invoicedActivityData.InvoiceId.Value = Id;
            invoicedActivityData.RateFactor.Value = activityData.Factor.Value;
            invoicedActivityData.ClientFactor.Value = clientFactor;
            invoicedActivityData.Destination.Value = activityData.Destination.Value;
            invoicedActivityData.Distance.Value = activityData.Distance.Value;
            invoicedActivityData.TravelingCostPerKm.Value = _officeTravelingCostPerKm;
            // Without a fee policy, HourFee, Amount and OfficeCostPercentage keep whatever values
            // Create gave them.
            if (feePolicy != null) {
                invoicedActivityData.HourFee.Value = FeePolicyCache.Instance.GetHourRate(feePolicy.Id, activityData.EmployeeId.Value, activityData.Date.Value);
                decimal amount = invoicedActivityData.HourFee.Value;
                amount *= invoicedActivityData.ClientFactor.Value;
                amount *= invoicedActivityData.RateFactor.Value;
                amount *= (decimal)invoicedActivityData.Duration.Value;
                // For example, a rate of 200, client factor 0.5, rate factor 1 and a duration of
                // 90 give 200 * 0.5 * 1 * 90 / 60 = 150.
                amount /= 60m;
                invoicedActivityData.Amount.Value = amount;
                // Office costs are set only when the policy calculates them, at the policy's
                // percentage for the activity date.
                if (feePolicy.CalculateOfficeCosts) {
                    invoicedActivityData.OfficeCostPercentage.Value = feePolicy.GetOfficeCosts(activityData.Date.Value);
                }
            }
            // VAT is the default rate on the activity date, so activities on either side of a rate
            // change get different VAT and land in different fee groups.
            invoicedActivityData.VatPercentage.Value = Vat.GetDefaultRate(activityData.Date.Value);
            InitializeInvoicedActivities();
            _invoicedActivities.Add(invoicedActivityData);
            return invoicedActivityData.RecordInformation.Id;
        }

        /// <summary>
        /// Returns the source activity ids (ActivityId), not the invoiced record ids;
        /// SaveInvoicedActivities uses them to update the source activities and their client
        /// relationships.
        /// </summary>
        public override System.Collections.Generic.ICollection<System.Guid> ActivityIds {
            get {
                InitializeInvoicedActivities();
                System.Collections.Generic.List<System.Guid> activityIds = new System.Collections.Generic.List<System.Guid>(_invoicedActivities.Count);
                foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData invoicedActivityData in _invoicedActivities) {
                    activityIds.Add(invoicedActivityData.ActivityId.Value);
                }
                return activityIds;
            }
        }

        /// <summary>
        /// After a save tied to a retainer request and a case, marks every activity of that case
        /// dated between the request's BeginDate and EndDate. On a debit they are marked billed, on
        /// a credit unbilled, in both the client relationship table and the activity table. This
        /// can include activities that are not on this invoice.
        /// </summary>
        private void UpdateActivitiesForRecofaRetainerRequest() {
            if (RecofaRetainerRequestId == System.Guid.Empty) {
                return;
            }
            if (CaseId == System.Guid.Empty) {
                return;
            }
            RecofaRetainerRequest recofaRetainerRequest = new RecofaRetainerRequest(RecofaRetainerRequestId);
            string activityTable = SolneTec.DatabaseLayer.DataCrud.ActivityCrud.Instance.TableName;
            SolneTec.DatabaseLayer.DataFilters.ActivityFilter activityFilter = new SolneTec.DatabaseLayer.DataFilters.ActivityFilter();
            activityFilter.CaseId = CaseId;
            activityFilter.FromDate = recofaRetainerRequest.BeginDate;
            activityFilter.ToDate = recofaRetainerRequest.EndDate;
            // First update: client relationship rows whose activity id is in a subselect of the
            // case's activities in that period get IsBilled set to IsDebet.
            using (Norlania.DataAccess.DataCommands.IDbUpdateCommand dbUpdateCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetUpdateDataCommand()) {
                SolneTec.DatabaseLayer.DataTypes.ActivityClientRelationship activityClientReferenceTableData = new SolneTec.DatabaseLayer.DataTypes.ActivityClientRelationship();
                string activityClientReferenceTable = SolneTec.DatabaseLayer.DataCrud.ActivityClientRelationshipCrud.Instance.TableName;
                dbUpdateCommand.TableName = activityClientReferenceTable;
                dbUpdateCommand.AddValue(activityClientReferenceTable + activityClientReferenceTableData.IsBilled.DatabaseField, IsDebet);
                using (Norlania.DataAccess.DataCommands.IDbSelectCommand dbSelectCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetSelectDataCommand()) {
                    dbSelectCommand.TableName = activityTable;
                    dbSelectCommand.AddField(activityTable + "GUID");
                    activityFilter.SetWhereClauses(dbSelectCommand);
                    dbUpdateCommand.Where.AddWhereIn(activityClientReferenceTable + activityClientReferenceTableData.ActivityId.DatabaseField, dbSelectCommand);
                }
                dbUpdateCommand.Execute();
            }
            // Second update: with the same filter, a debit sets IsBilled to 1 and the billed
            // insolvency status on the activities, and a credit sets 0 and the requested status.
            using (Norlania.DataAccess.DataCommands.IDbUpdateCommand dbUpdateCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetUpdateDataCommand()) {
                SolneTec.DatabaseLayer.DataTypes.ActivityData activityData = new SolneTec.DatabaseLayer.DataTypes.ActivityData();
                dbUpdateCommand.TableName = activityTable;
                if (IsDebet) {
                    dbUpdateCommand.AddValue(activityTable + activityData.IsBilled.DatabaseField, 1.0m);
                    dbUpdateCommand.AddValue(activityTable + activityData.InsolvencyStatus.DatabaseField, SolneTec.DatabaseLayer.Enumerations.ActivityInsolvencyStatus.InsolvencyStatusBilled);
                }
                else {
                    dbUpdateCommand.AddValue(activityTable + activityData.IsBilled.DatabaseField, 0.0m);
                    dbUpdateCommand.AddValue(activityTable + activityData.InsolvencyStatus.DatabaseField, SolneTec.DatabaseLayer.Enumerations.ActivityInsolvencyStatus.InsolvencyStatusRequested);
                }
                activityFilter.SetWhereClauses(dbUpdateCommand);
                dbUpdateCommand.Execute();
            }
        }

        /// <summary>
        /// Creates the disbursement collection lazily, with the same reuse rule as
        /// InitializeInvoicedActivities.
        /// </summary>
        protected void InitializeInvoicedDisbursements() {
            if (_invoicedDisbursements != null) {
                return;
            }
            _invoicedDisbursements = new SolneTec.BusinessLayer.Entities.OneToMany.InvoicedDisbursements(Id);
        }

        /// <summary>
        /// Wraps each stored disbursement row in a new InvoicedDisbursement; the collection
        /// returned is new on every read.
        /// </summary>
        public System.Collections.Generic.ICollection<InvoicedDisbursement> InvoicedDisbursements {
            get {
                InitializeInvoicedDisbursements();
                System.Collections.Generic.ICollection<InvoicedDisbursement> output = new System.Collections.ObjectModel.Collection<InvoicedDisbursement>();
                foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData disbursementData in _invoicedDisbursements) {
                    output.Add(new InvoicedDisbursement(disbursementData));
                }
                return output;
            }
        }

        /// <summary>
        /// Same wrapping as InvoicedDisbursements, then sorted by CaseId and, within a case, by
        /// Date, with null entries first.
        /// </summary>
        public virtual System.Collections.Generic.ICollection<InvoicedDisbursement> InvoicedDisbursementsSorted {
            get {
                InitializeInvoicedDisbursements();
                System.Collections.Generic.List<InvoicedDisbursement> output = new System.Collections.Generic.List<InvoicedDisbursement>(_invoicedDisbursements.Count);
                foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData invoicedDisbursementData in _invoicedDisbursements) {
                    InvoicedDisbursement disbursementData = new InvoicedDisbursement(invoicedDisbursementData);
                    output.Add(disbursementData);
                }
                output.Sort(delegate (InvoicedDisbursement a, InvoicedDisbursement b) {
                    if (a == null && b == null) {
                        return 0;
                    }
                    if (a == null) {
                        return -1;
                    }
                    if (b == null) {
                        return 1;
                    }
                    return a.CaseId == b.CaseId ? a.Date.CompareTo(b.Date) : a.CaseId.CompareTo(b.CaseId);
                });
                return output;
            }
        }

        /// <summary>
        /// Creates an invoiced disbursement from a source disbursement, adds it to the collection
        /// and returns its record id; AmountInvoiced is the amount times this client's share of the
        /// disbursement.
        /// </summary>
        protected System.Guid AddDisbursement(Disbursement disbursement) {
            SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData invoicedDisbursementData = SolneTec.DatabaseLayer.DataCrud.InvoicedDisbursementCrud.Instance.Create();
            invoicedDisbursementData.Amount.Value = disbursement.Amount;
            invoicedDisbursementData.CaseId.Value = disbursement.CaseId;
            invoicedDisbursementData.Date.Value = disbursement.Date;
            invoicedDisbursementData.Description.Value = disbursement.Description;
            invoicedDisbursementData.DisbursementId.Value = disbursement.Id;
            invoicedDisbursementData.InvoiceId.Value = Id;
            invoicedDisbursementData.VatPercentage.Value = disbursement.VatPercentage;
            invoicedDisbursementData.ClientFactor.Value = SolneTec.BusinessLayer.Entities.ManyToMany.ClientRelatedPropertiesLookup.Instance.GetDisbursementClientFactor(ClientId, disbursement.Id);
            // For example, an amount of 200 with a client factor of 0.5 gives 100 invoiced.
            invoicedDisbursementData.AmountInvoiced.Value = invoicedDisbursementData.Amount.Value * invoicedDisbursementData.ClientFactor.Value;
            InitializeInvoicedDisbursements();
            _invoicedDisbursements.Add(invoicedDisbursementData);
            return invoicedDisbursementData.RecordInformation.Id;
        }

        /// <summary>
        /// Returns the source disbursement ids from the rows, which SaveInvoicedDisbursements uses
        /// to update the sources.
        /// </summary>
        public override System.Collections.Generic.ICollection<System.Guid> DisbursementIds {
            get {
                InitializeInvoicedDisbursements();
                System.Collections.Generic.List<System.Guid> idList = new System.Collections.Generic.List<System.Guid>(_invoicedDisbursements.Count);
                foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData invoicedDisbursementData in _invoicedDisbursements) {
                    idList.Add(invoicedDisbursementData.DisbursementId.Value);
                }
                return idList;
            }
        }

        /// <summary>
        /// Builds fee lines from the invoiced activities and, when reductions and mutations are not
        /// shown separately, from the FeeMutation turnovers. It then adds one office-cost line per
        /// office percentage and VAT rate. The bits of the InvoiceSalarySpecification setting
        /// decide how finely the fees are split.
        /// </summary>
        private void CreateFeeLines() {
            byte salarySpecificationSetting = Configuration.Instance.GetSettingAsByte("InvoiceSalarySpecification", 0);
            // Bit 4 splits by case, bit 1 by lawyer and bit 2 by hour rate; a setting of 5, for
            // example, gives one line per case and lawyer with all rates combined.
            bool specifyByCaseId = (salarySpecificationSetting & 4) > 0;
            bool specifyByLawyer = (salarySpecificationSetting & 1) > 0;
            bool specifyByHourRate = (salarySpecificationSetting & 2) > 0;
            // Any specification bit forces reductions and mutations to be shown;
            // InvoiceShowReductionMutation decides only when the setting is 0.
            bool showReductionMutation = (salarySpecificationSetting != 0) || Configuration.Instance.GetSettingAsBoolean("InvoiceShowReductionMutation", true);

            System.Collections.Generic.Dictionary<FeeGroup, decimal> lines = new System.Collections.Generic.Dictionary<FeeGroup, decimal>();
            System.Collections.Generic.Dictionary<FeeGroup, decimal> officeLines = new System.Collections.Generic.Dictionary<FeeGroup, decimal>();
            InitializeInvoicedActivities();
            foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData data in _invoicedActivities) {
                // Dimensions that are not specified are passed as Guid.Empty or -1 so they do not
                // split groups, while office cost and VAT percentages are passed for every
                // activity and do split them.
                AddToFeeGroupAndOfficeGroup(
                    lines,
                    officeLines,
                    specifyByCaseId ? data.CaseId.Value : System.Guid.Empty,
                    specifyByLawyer ? data.EmployeeId.Value : System.Guid.Empty,
                    specifyByHourRate ? data.HourFee.Value : -1.0M,
                    specifyByHourRate ? data.ClientFactor.Value : -1.0M,
                    data.OfficeCostPercentage.Value,
                    data.VatPercentage.Value,
                    data.Amount.Value);
            }
            // When mutations are not shown as their own lines, FeeMutation turnovers are folded
            // into the ungrouped fee line here and CreateFixedTurnoverLines skips them. Both
            // places compute the same condition, so each mutation appears once.
            if (!showReductionMutation) {
                foreach (SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData turnover in Turnovers) {
                    if (turnover.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.FeeMutation) {
                        AddToFeeGroupAndOfficeGroup(lines, officeLines, System.Guid.Empty, System.Guid.Empty, -1.0M, -1.0M, turnover.OfficeCostPercentage.Value, turnover.VatPercentage.Value, turnover.Amount.Value);
                    }
                }
            }
            foreach (System.Collections.Generic.KeyValuePair<FeeGroup, decimal> pair in lines) {
                // Groups whose amounts cancel out to zero get no line.
                if (pair.Value == decimal.Zero) {
                    continue;
                }
                // The default description is placeholder text, which CreateAccountingLines
                // resolves through SubstituteVariables.
                string text = "[%t.+salary%]";
                // With case specification, the text becomes the case fee policy's salary
                // description followed by the case name; this is why anonymized exports replace
                // fee line descriptions.
                if (specifyByCaseId && pair.Key.CaseId != System.Guid.Empty) {
                    System.Guid caseId = pair.Key.CaseId;
                    FeePolicy feePolicy = FeePolicyCache.Instance.GetFeePolicyByCaseId(caseId);
                    text = feePolicy.GetSalaryLineDescription(Language);
                    text = text + " " + new Case(caseId).Name;

                }
                // With lawyer specification, the employee's full name is appended.
                if (specifyByLawyer && pair.Key.EmployeeId != System.Guid.Empty) {
                    text = text + " " + EmployeeCache.Instance.GetById(pair.Key.EmployeeId).FullName;
                }
                if (specifyByHourRate) {
                    text += " ";
                    // A client percentage below 1 adds the percentage to the rate text; at 1 or
                    // above, only the rate is shown.
                    if (pair.Key.ClientPercentage < 1.0m) {
                        text += string.Format(SolneTec.BusinessLayer.VariableDefinitions.TemplateTextVariables.GetInstance(Client.Language).GetValue("t.rateperhourandclientpercentage"), GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(pair.Key.ApplicableHourFee, Client.Language), Norlania.Library.Converters.NorlaniaToStringConverter.PercentageToPrintableString(pair.Key.ClientPercentage, Client.Language));
                    } else {
                        text += string.Format(SolneTec.BusinessLayer.VariableDefinitions.TemplateTextVariables.GetInstance(Client.Language).GetValue("t.rateperhour"), GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(pair.Key.ApplicableHourFee, Client.Language));
                    }
                }
                AddLine(text, pair.Value, SolneTec.DatabaseLayer.Enumerations.LineType.Fee, pair.Key.VatPercentage);
            }
            // Office-cost lines apply the percentage to the summed fee base and round to cents
            // away from zero; a base of 1234.56 at 4% gives 49.3824, booked as 49.38, and the text
            // shows the percentage and the base.
            foreach (System.Collections.Generic.KeyValuePair<FeeGroup, decimal> officePair in officeLines) {
                decimal officeAmount = decimal.Round(officePair.Value * officePair.Key.OfficeCostsPercentage, 2, System.MidpointRounding.AwayFromZero);
                string text2 = "[%t.+officeexpenses%] " + Norlania.Library.Converters.NorlaniaToStringConverter.PercentageToPrintableString(officePair.Key.OfficeCostsPercentage, Language) + " [%t.over%] " + GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(officePair.Value, Language);
                AddLine(text2, officeAmount, SolneTec.DatabaseLayer.Enumerations.LineType.OfficeCosts, officePair.Key.VatPercentage);
            }
        }

        /// <summary>
        /// Adds the amount to its fee group and, when the office-cost percentage is nonzero, to an
        /// office group keyed only by office percentage and VAT, so office costs are summed across
        /// cases, lawyers and rates.
        /// </summary>
        private void AddToFeeGroupAndOfficeGroup(System.Collections.Generic.Dictionary<FeeGroup, decimal> groupSums, System.Collections.Generic.Dictionary<FeeGroup, decimal> officeSums, System.Guid caseId, System.Guid employeeId, decimal hourFee, decimal clientPercentage, decimal officeCost, decimal vatPercentage, decimal amount) {
            FeeGroup group = default(FeeGroup);
            group.CaseId = caseId;
            group.EmployeeId = employeeId;
            group.ApplicableHourFee = hourFee;
            group.ClientPercentage = clientPercentage;
            group.OfficeCostsPercentage = officeCost;
            // NoVat zeroes the VAT percentage in the key, so the fees of an invoice without VAT
            // share VAT groups.
            group.VatPercentage = NoVat ? decimal.Zero : vatPercentage;
            if (groupSums.ContainsKey(group)) {
                groupSums[group] += amount;
            }
            else {
                groupSums.Add(group, amount);
            }
            if (group.OfficeCostsPercentage == decimal.Zero) {
                return;
            }
            FeeGroup officeGroup = default(FeeGroup);
            officeGroup.OfficeCostsPercentage = officeCost;
            officeGroup.VatPercentage = NoVat ? decimal.Zero : vatPercentage;
            if (officeSums.ContainsKey(officeGroup)) {
                officeSums[officeGroup] += amount;
            }
            else {
                officeSums.Add(officeGroup, amount);
            }
        }

        /// <summary>
        /// Totals travel kilometres in a nested map keyed by VAT percentage, then cost per km, then
        /// client factor; for example, 30 km and 20 km at the same cost, factor 1 and 21% VAT end
        /// up as 50 under [0.21][cost][1].
        /// </summary>
        private System.Collections.Generic.IDictionary<decimal, System.Collections.Generic.Dictionary<decimal, System.Collections.Generic.Dictionary<decimal, int>>> TravelingCostForInvoicedActivities() {
            System.Collections.Generic.Dictionary<decimal, System.Collections.Generic.Dictionary<decimal, System.Collections.Generic.Dictionary<decimal, int>>> returnCollection = new System.Collections.Generic.Dictionary<decimal, System.Collections.Generic.Dictionary<decimal, System.Collections.Generic.Dictionary<decimal, int>>>();
            // Reads _invoicedActivities without creating it; GenerateInvoiceLines runs
            // CreateFeeLines first, and that method creates it.
            foreach(SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData invoicedActivity in _invoicedActivities) {
                int numberOfKilometers = invoicedActivity.Distance.Value;
                decimal travelCostPerKm = invoicedActivity.TravelingCostPerKm.Value;
                decimal clientFactor = invoicedActivity.ClientFactor.Value;
                // Activities with no distance, no per-km cost or a zero client factor add no
                // travel; the negated per-km cost on a credit copy is not zero, so those
                // activities stay in.
                if(numberOfKilometers == 0 || travelCostPerKm == decimal.Zero || clientFactor == decimal.Zero) {
                    continue;
                }
                decimal VATPercentage = NoVat ? decimal.Zero : invoicedActivity.VatPercentage.Value;
                if(!returnCollection.ContainsKey(VATPercentage)) {
                    returnCollection.Add(VATPercentage, new System.Collections.Generic.Dictionary<decimal, System.Collections.Generic.Dictionary<decimal, int>>());
                }
                if(!returnCollection[VATPercentage].ContainsKey(travelCostPerKm)) {
                    returnCollection[VATPercentage].Add(travelCostPerKm, new System.Collections.Generic.Dictionary<decimal, int>());
                }
                if(!returnCollection[VATPercentage][travelCostPerKm].ContainsKey(clientFactor)) {
                    returnCollection[VATPercentage][travelCostPerKm].Add(clientFactor, 0);
                }
                returnCollection[VATPercentage][travelCostPerKm][clientFactor] += numberOfKilometers;
            }
            return returnCollection;
        }

        /// <summary>
        /// Builds the disbursement and travel lines: with specification on, one line per
        /// disbursement and per travel group; by default, one line per VAT class.
        /// </summary>
        private void CreateDisbursementLines() {
            // Outside the EU every disbursement is typed DisbursementsOutsideEU regardless of VAT;
            // otherwise a positive VAT makes it taxable.
            SolneTec.DatabaseLayer.Enumerations.LineType GetDispursementsLineType(SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData disbursement) {
                if (OutsideEU) {
                    return SolneTec.DatabaseLayer.Enumerations.LineType.DisbursementsOutsideEU;
                }
                if (disbursement.VatPercentage.Value > decimal.Zero) {
                    return SolneTec.DatabaseLayer.Enumerations.LineType.DisbursementsTaxable;
                }
                return SolneTec.DatabaseLayer.Enumerations.LineType.DisbursementsNoTax;
            }

            bool specifyDisbursements = Configuration.Instance.GetSettingAsBoolean("InvoiceDisbursementSpecification", false);
            System.Collections.Generic.IDictionary<decimal, System.Collections.Generic.Dictionary<decimal, System.Collections.Generic.Dictionary<decimal, int>>> travelMatrix = TravelingCostForInvoicedActivities();
            InitializeInvoicedDisbursements();
            if (specifyDisbursements) {
                foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData invoicedDisbursement in _invoicedDisbursements) {
                    // NoVat and OutsideEU both book the line at 0% VAT, while the line type still
                    // follows GetDispursementsLineType.
                    decimal vatPercentage = NoVat || OutsideEU ? decimal.Zero : invoicedDisbursement.VatPercentage.Value;
                    AddLine(invoicedDisbursement.Description.Value, invoicedDisbursement.AmountInvoiced.Value, GetDispursementsLineType(invoicedDisbursement), vatPercentage);
                }
                foreach (decimal vatPercentage in travelMatrix.Keys) {
                    foreach (decimal costPerKm in travelMatrix[vatPercentage].Keys) {
                        foreach (decimal clientFactor in travelMatrix[vatPercentage][costPerKm].Keys) {
                            int numberOfKilometers = travelMatrix[vatPercentage][costPerKm][clientFactor];
                            string lineDescription = "[%t.+travelexpenses%]";
                            // Only with client factor 1 does the text spell out the kilometres and
                            // the rate per km; other factors get the bare placeholder.
                            if (clientFactor == decimal.One) {
                                lineDescription = string.Format("{0} {1} {2} {3}", lineDescription, numberOfKilometers.ToString(), "[%t.kmat%]", GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(costPerKm, Language));
                            }
                            // Travel lines are typed as taxable disbursements, even at 0% VAT.
                            AddLine(lineDescription, DisbursementLogic.CalculateTravelExpenses(numberOfKilometers, costPerKm, clientFactor), SolneTec.DatabaseLayer.Enumerations.LineType.DisbursementsTaxable, vatPercentage);
                        }
                    }
                }
            } else {
                // Sums disbursements and travel per VAT key and adds one line per key.
                System.Collections.Generic.Dictionary<decimal, decimal> VatToAmounts = new System.Collections.Generic.Dictionary<decimal, decimal>(3);
                foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData invoicedDisbursement in _invoicedDisbursements) {
                    // Zero-VAT disbursements go under key -1, which keeps them apart from taxable
                    // ones moved to 0 by NoVat; for example, 50 at 0% and 100 at 21% give -1: 50
                    // and 0.21: 100.
                    decimal VatPercentage = invoicedDisbursement.VatPercentage.Value == decimal.Zero ? -1.0m : (NoVat ? 0.0m : invoicedDisbursement.VatPercentage.Value);

                    if(!VatToAmounts.ContainsKey(VatPercentage)) {
                        VatToAmounts.Add(VatPercentage, invoicedDisbursement.AmountInvoiced.Value);
                    } else {
                        VatToAmounts[VatPercentage] += invoicedDisbursement.AmountInvoiced.Value;
                    }
                }
                // Travel totals join the entry with the same VAT key, so travel does not join the
                // -1 entry; adding 9.50 of travel at 21% turns the example's 0.21 entry into
                // 109.50.
                foreach (decimal vatPercentage in travelMatrix.Keys) {
                    decimal travelExpenses = 0.0m;
                    foreach (decimal costPerKm in travelMatrix[vatPercentage].Keys) {
                        foreach (decimal clientFactor in travelMatrix[vatPercentage][costPerKm].Keys) {
                            int numberOfKilometers = travelMatrix[vatPercentage][costPerKm][clientFactor];
                            travelExpenses += DisbursementLogic.CalculateTravelExpenses(numberOfKilometers, costPerKm, clientFactor);
                        }
                    }
                    if (VatToAmounts.ContainsKey(vatPercentage)) {
                        VatToAmounts[vatPercentage] += travelExpenses;
                    } else {
                        VatToAmounts.Add(vatPercentage, travelExpenses);
                    }
                }
                // Outside the EU, all amounts collapse into one line at 0% VAT, even when their
                // total is zero.
                if (OutsideEU) {
                    AddLine("[%t.+disbursements%]", VatToAmounts.Sum((System.Collections.Generic.KeyValuePair<decimal, decimal> g) => g.Value), SolneTec.DatabaseLayer.Enumerations.LineType.DisbursementsOutsideEU, 0.0m);
                    return;
                }
                foreach (System.Collections.Generic.KeyValuePair<decimal, decimal> vatToAmount in VatToAmounts) {
                    if (vatToAmount.Value != decimal.Zero) {
                        string text;
                        // The -1 key produces the non-taxable line, booked at 0% VAT.
                        if (vatToAmount.Key < decimal.Zero) {
                            text = "[%t.+nontaxabledisbursements%]";
                            AddLine(text, vatToAmount.Value, SolneTec.DatabaseLayer.Enumerations.LineType.DisbursementsNoTax, 0.0m);
                        } else {
                            text = "[%t.+taxabledisbursements%] ";
                            // A positive VAT adds the printed percentage to the text, and NoVat
                            // replaces the whole text; a taxable key of exactly 0 without NoVat
                            // keeps the bare placeholder.
                            if (!NoVat && vatToAmount.Key > decimal.Zero) {
                                text += Norlania.Library.Converters.NorlaniaToStringConverter.PercentageToPrintableString(vatToAmount.Key, Language);
                                text += " [%t.vat%]";
                            } else if (NoVat) {
                                text = "[%t.+disbursementsvatshifted%]";
                            }
                            AddLine(text, vatToAmount.Value, SolneTec.DatabaseLayer.Enumerations.LineType.DisbursementsTaxable, vatToAmount.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the fixed turnover lines for one of two passes, followed by office-cost lines for
        /// the turnovers added in that pass. The positive pass takes every non-retainer turnover
        /// and the retainers that count as positive; the other pass takes only the remaining
        /// retainers, typed as deducted retainers.
        /// </summary>
        private void CreateFixedTurnoverLines(bool positive) {
            System.Collections.Generic.Dictionary<FeeGroup, decimal> officeLines = new System.Collections.Generic.Dictionary<FeeGroup, decimal>();
            bool isDebet = IsDebet;
            bool showReductionMutation = (Configuration.Instance.GetSettingAsByte("InvoiceSalarySpecification", 0) != 0) || Configuration.Instance.GetSettingAsBoolean("InvoiceShowReductionMutation", true);
            // Turnovers are ordered by type through TurnoverTypeComparer, so their lines appear in
            // a fixed type order.
            foreach (SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData fixedTurnoverData in Turnovers.OrderBy((SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData turnover) => turnover.Type.Value, new SolneTec.DatabaseLayer.Enumerations.TurnoverTypeComparer())) {
                if (!showReductionMutation && fixedTurnoverData.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.FeeMutation) {
                    continue;
                }
                bool isRetainerTurnover = fixedTurnoverData.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.Retainer;
                // A retainer counts as positive when its amount is above zero on a debit or below
                // zero on a credit. A -300 deduction on a debit therefore goes to the second pass,
                // and so does its +300 credit copy.
                bool amountIsPositive = isDebet && fixedTurnoverData.Amount.Value > decimal.Zero || !isDebet && fixedTurnoverData.Amount.Value < decimal.Zero;

                if (positive && !isRetainerTurnover || isRetainerTurnover && positive == amountIsPositive) {
                    SolneTec.DatabaseLayer.Enumerations.LineType lineType = LineTypeFromTurnoverType(fixedTurnoverData.Type.Value);
                    // In the second pass, a Retainer line is retyped as DeductedRetainer.
                    if (!positive && lineType == SolneTec.DatabaseLayer.Enumerations.LineType.Retainer) {
                        lineType = SolneTec.DatabaseLayer.Enumerations.LineType.DeductedRetainer;
                    }
                    AddLine(fixedTurnoverData.Description.Value, fixedTurnoverData.Amount.Value, lineType, fixedTurnoverData.VatPercentage.Value);
                    
                    // Office costs on the turnover are added unless one of these rules turns them
                    // off. A deducted retainer gets them only with a positive percentage, and a
                    // turnover with a case follows that case's fee policy. A turnover without a
                    // case loses them at the first client case that matches the conditions below.
                    bool shouldCalculateOfficeCost = true;
                    if (lineType == SolneTec.DatabaseLayer.Enumerations.LineType.DeductedRetainer) {
                        shouldCalculateOfficeCost = fixedTurnoverData.OfficeCostPercentage.Value > decimal.Zero;
                    } else if (fixedTurnoverData.CaseId.Value != System.Guid.Empty) {
                        Case turnoverCase = new Case(fixedTurnoverData.CaseId.Value);
                        if (turnoverCase.FeePolicyId != System.Guid.Empty && turnoverCase.FeePolicy != null) {
                            shouldCalculateOfficeCost = turnoverCase.FeePolicy.CalculateOfficeCosts;
                        }
                    } else if (Client != null) {
                        foreach (SolneTec.BusinessLayer.Entities.Client.CaseRelationship relationship in Client.GetAllCaseRelationships()) {
                            // A case matches when it is not archived, not billed separately,
                            // neither insolvency nor Procuraat, and not pro deo for this client.
                            // It must also have a fee policy that is not fixed price and does not
                            // calculate office costs.
                            if (!relationship.Case.IsArchived && !relationship.Case.BillSeparately && relationship.Case.CaseType != SolneTec.DatabaseLayer.Enumerations.CaseType.Insolvency && relationship.Case.CaseType != SolneTec.DatabaseLayer.Enumerations.CaseType.Procuraat && relationship.Relationship.IsProDeo != Norlania.Library.DataTypes.Trivalent.True && (relationship.Case.FeePolicyId == System.Guid.Empty || relationship.Case.FeePolicy.Type != SolneTec.DatabaseLayer.Enumerations.FeePolicyType.FixedPrice) && relationship.Case.FeePolicyId != System.Guid.Empty && !relationship.Case.FeePolicy.CalculateOfficeCosts) {
                                shouldCalculateOfficeCost = false;
                                break;
                            }
                        }
                    }

                    // Office costs are grouped by percentage and VAT only, summing the turnover
                    // amounts; the VAT is taken as it is, without the NoVat override used for
                    // fees.
                    if (shouldCalculateOfficeCost && fixedTurnoverData.OfficeCostPercentage.Value != decimal.Zero) {
                        FeeGroup officeGroup = default(FeeGroup);
                        officeGroup.OfficeCostsPercentage = fixedTurnoverData.OfficeCostPercentage.Value;
                        officeGroup.VatPercentage = fixedTurnoverData.VatPercentage.Value;
                        if (officeLines.ContainsKey(officeGroup)) {
                            officeLines[officeGroup] += fixedTurnoverData.Amount.Value;
                            continue;
                        }
                        officeLines.Add(officeGroup, fixedTurnoverData.Amount.Value);
                    }
                }
            }
            // Same rounding and text as the fee office lines; officeLines is local to each pass,
            // so each pass adds its own office lines.
            foreach (System.Collections.Generic.KeyValuePair<FeeGroup, decimal> pair in officeLines) {
                decimal officeAmount = decimal.Round(pair.Value * pair.Key.OfficeCostsPercentage, 2, System.MidpointRounding.AwayFromZero);
                string text = "[%t.+officeexpenses%] " + Norlania.Library.Converters.NorlaniaToStringConverter.PercentageToPrintableString(pair.Key.OfficeCostsPercentage, Language) + " [%t.over%] " + GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(pair.Value, Language);
                AddLine(text, officeAmount, SolneTec.DatabaseLayer.Enumerations.LineType.OfficeCosts, pair.Key.VatPercentage);
            }
        }

        /// <summary>
        /// Appends a line at the next position and returns its record id; _lines must already
        /// exist, which GenerateInvoiceLines ensures before calling the line builders.
        /// </summary>
        private System.Guid AddLine(string description, decimal amount, SolneTec.DatabaseLayer.Enumerations.LineType type, decimal vatPercentage) {
            SolneTec.DatabaseLayer.DataTypes.InvoiceLineData data = SolneTec.DatabaseLayer.DataCrud.InvoiceLineCrud.Instance.Create();
            data.InvoiceId.Value = Id;
            // Order is the 1-based position in generation order, so the line numbers follow the
            // sequence in GenerateInvoiceLines.
            data.Order.Value = (byte)(_lines.Count + 1);
            data.Type.Value = type;
            data.Amount.Value = amount;
            data.Description.Value = description;
            data.VatPercentage.Value = vatPercentage;
            _lines.Add(data);
            return data.RecordInformation.Id;
        }

        /// <summary>
        /// Creates the line collection for this invoice's Id on first use.
        /// </summary>
        private void InitializeInvoiceLines() {
            if (_lines != null) {
                return;
            }
            _lines = new SolneTec.BusinessLayer.Entities.OneToMany.InvoiceLines(Id);
        }

        /// <summary>
        /// Replaces any existing line collection with one built from rows already read elsewhere.
        /// </summary>
        internal void InitializeInvoiceLines(System.Collections.Generic.List<SolneTec.DatabaseLayer.DataTypes.InvoiceLineData> dataList) {
            _lines = new SolneTec.BusinessLayer.Entities.OneToMany.InvoiceLines(Id, dataList);
        }

        /// <summary>
        /// Returns InvoiceLine copies ordered by their stored Order.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<InvoiceLine> GetAllLines() {
            InitializeInvoiceLines();
            return from d in _lines
                orderby d.Order.Value
                select new InvoiceLine(d);
        }

        /// <summary>
        /// Builds all lines in a fixed order: fee and office lines, then positive fixed turnovers
        /// with their office lines, then disbursements and travel, then deducted retainers with
        /// theirs. CalculateTotalAmount depends on this order.
        /// </summary>
        private void GenerateInvoiceLines() {
            InitializeInvoiceLines();
            // Lines must start empty so nothing is added twice; this is why
            // ReadRetainerSettlementFromDebetConceptInvoice clears _lines after its trial run.
            if (_lines.Count > 0) {
                throw new System.InvalidOperationException("InvoiceLines.Count should be 0 at the moment.");
            }
            CreateFeeLines();
            CreateFixedTurnoverLines(positive: true);
            CreateDisbursementLines();
            CreateFixedTurnoverLines(positive: false);
        }

        /// <summary>
        /// Maps each turnover type to the line type of the same name; FixedFee and FeeMutation both
        /// become Fee.
        /// </summary>
        private static SolneTec.DatabaseLayer.Enumerations.LineType LineTypeFromTurnoverType(SolneTec.DatabaseLayer.Enumerations.TurnoverType type) {
            switch (type) {
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.Undefined:
                return SolneTec.DatabaseLayer.Enumerations.LineType.Undefined;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.ClientContribution:
                return SolneTec.DatabaseLayer.Enumerations.LineType.ClientContribution;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.FixedFee:
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.FeeMutation:
                return SolneTec.DatabaseLayer.Enumerations.LineType.Fee;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.SalaryTrialLawyer:
                return SolneTec.DatabaseLayer.Enumerations.LineType.SalaryTrialLawyer;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.RvRTotaalVergoeding:
                return SolneTec.DatabaseLayer.Enumerations.LineType.RvRTotaalVergoeding;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.Retainer:
                return SolneTec.DatabaseLayer.Enumerations.LineType.Retainer;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.SuccessionFee:
                return SolneTec.DatabaseLayer.Enumerations.LineType.SuccessionFee;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.AfVergoedingKostenRechtsbijstand:
                return SolneTec.DatabaseLayer.Enumerations.LineType.AfVergoedingKostenRechtsbijstand;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.ProceskostenveroordelingDoorRechtbank:
                return SolneTec.DatabaseLayer.Enumerations.LineType.ProceskostenveroordelingDoorRechtbank;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.RvRBasisBedrag:
                return SolneTec.DatabaseLayer.Enumerations.LineType.RvRBasisBedrag;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.RvRReiskostenvergoeding:
                return SolneTec.DatabaseLayer.Enumerations.LineType.RvRReiskostenvergoeding;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.RvRReistijdvergoeding:
                return SolneTec.DatabaseLayer.Enumerations.LineType.RvRReistijdvergoeding;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.RvRVasteKostenvergoeding:
                return SolneTec.DatabaseLayer.Enumerations.LineType.RvRVasteKostenvergoeding;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.SubtractedClientContribution:
                return SolneTec.DatabaseLayer.Enumerations.LineType.SubtractedClientContribution;
            case SolneTec.DatabaseLayer.Enumerations.TurnoverType.Insolvency:
                return SolneTec.DatabaseLayer.Enumerations.LineType.Insolvency;
            // Any type not listed throws, so a new turnover type needs a case here before an
            // invoice with it can get lines.
            default:
                throw new System.Exception("TurnoverType- en LineType-toewijzing is niet correct.");
            }
        }

        /// <summary>
        /// Turns the invoice lines into accounting lines for export, each booked with the invoice
        /// number and its resolved description. When fees are booked per lawyer, activity-based fee
        /// lines are replaced by one booking per employee plus one difference booking. VAT bookings
        /// per rate and a leading debtors total are added when requested.
        /// </summary>
        internal System.Collections.Generic.List<SolneTec.BusinessLayer.Export.Invoices.AccountingLine> CreateAccountingLines(bool exportZeroVatLines, bool exportVatLinesAndTotalAmount, bool anonimizeData) {
            InitializeInvoiceLines();
            System.Guid companyId = System.Guid.Empty;
            System.Guid employeeId = System.Guid.Empty;
            bool salarySpecificationPerLawyer = false;
            // With a company list the company's books are used, and with a company per lawyer the
            // employee's books; AccountingFeeSalesPerLawyer can split fees per lawyer only when
            // neither applies.
            if (_companyStructure == Configuration.CompanyStructure.CompanyList) {
                companyId = CompanyId;
            } else if (_companyStructure == Configuration.CompanyStructure.CompanyPerLawyer) {
                employeeId = EmployeeId;
            } else if (Configuration.Instance.GetSettingAsBoolean("AccountingFeeSalesPerLawyer", false)) {
                salarySpecificationPerLawyer = true;
                InitializeInvoicedActivities();
            }
            System.Collections.Generic.List<SolneTec.BusinessLayer.Export.Invoices.AccountingLine> lines = new System.Collections.Generic.List<SolneTec.BusinessLayer.Export.Invoices.AccountingLine>();
            System.Collections.Generic.Dictionary<decimal, decimal> vats = new System.Collections.Generic.Dictionary<decimal, decimal>(3);
            bool hasFixedFeeInvoice = false;
            decimal difference = 0.0m;
            // The dummy body carries this invoice so that placeholders in line descriptions can be
            // resolved against it.
            SolneTec.BusinessLayer.VariableDefinitions.DummyInvoiceBody bodyObject = new SolneTec.BusinessLayer.VariableDefinitions.DummyInvoiceBody();
            bodyObject.Invoice = this;
            SolneTec.BusinessLayer.Export.Invoices.AccountingBook punishmentBook = SolneTec.BusinessLayer.Export.Invoices.AccountingBook.SalaryVatHigh;
            decimal punishmentVat = 0.0m;
            foreach (SolneTec.DatabaseLayer.DataTypes.InvoiceLineData invoiceLineData in _lines) {
                InvoiceLine line = new InvoiceLine(invoiceLineData);
                SolneTec.BusinessLayer.Export.Invoices.AccountingBook book = SolneTec.BusinessLayer.Export.Invoices.AccountingBookTools.Instance.GetAccountingBookFromInvoiceLineData(invoiceLineData, this);
                // Per-lawyer splitting applies only to activity-based fee lines, on an invoice
                // that is not a fixed-fee invoice and has activities.
                if (!IsFixedFeeInvoice && salarySpecificationPerLawyer && line.FeeLineBasedOnActivities() && _invoicedActivities.Count > 0) {
                    // Each such fee line adds its amount to difference, and the difference booking
                    // uses the book and VAT of the last such line.
                    difference += invoiceLineData.Amount.Value;
                    punishmentBook = book;
                    punishmentVat = invoiceLineData.VatPercentage.Value;
                    // On the first such line, the employee bookings are made and all activity
                    // amounts are subtracted once, so difference ends as fee lines minus
                    // activities. For example, 1000 of fee lines against activities of 600 and 450
                    // books 600 and 450 and leaves -50.
                    if (!hasFixedFeeInvoice) {
                        hasFixedFeeInvoice = true;
                        System.Collections.Generic.Dictionary<System.Guid, decimal> employeeTotals = new System.Collections.Generic.Dictionary<System.Guid, decimal>();
                        foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData acitivityData in _invoicedActivities.GetAll()) {
                            System.Guid iterableEmployeeId = acitivityData.EmployeeId.Value;
                            decimal currentAmount = acitivityData.Amount.Value;
                            difference -= currentAmount;
                            if (employeeTotals.ContainsKey(iterableEmployeeId)) {
                                employeeTotals[iterableEmployeeId] += currentAmount;
                            } else {
                                employeeTotals.Add(iterableEmployeeId, currentAmount);
                            }
                        }
                        foreach (System.Collections.Generic.KeyValuePair<System.Guid, decimal> employeeTotal in employeeTotals) {
                            SolneTec.BusinessLayer.Export.Invoices.AccountingLine punishmentLine = new SolneTec.BusinessLayer.Export.Invoices.AccountingLine();
                            // Each employee booking carries the first fee line's record id and its
                            // VAT percentage.
                            punishmentLine.Id = invoiceLineData.RecordInformation.Id;
                            punishmentLine.Description = Internationalization.I.T("{0}, honorarium {1}", Number, EmployeeCache.Instance.GetById(employeeTotal.Key).FullName);
                            punishmentLine.BookNumber = SolneTec.BusinessLayer.Export.Invoices.AccountingBookTools.Instance.GetBookNumberAsInteger(book, employeeTotal.Key, System.Guid.Empty);
                            punishmentLine.Book = book;
                            punishmentLine.Amount = employeeTotal.Value;
                            punishmentLine.VatPercentage = invoiceLineData.VatPercentage.Value;
                            lines.Add(punishmentLine);
                        }
                    }
                } else {
                    SolneTec.BusinessLayer.Export.Invoices.AccountingLine accountingLine = new SolneTec.BusinessLayer.Export.Invoices.AccountingLine();
                    accountingLine.Id = invoiceLineData.RecordInformation.Id;
                    accountingLine.Amount = invoiceLineData.Amount.Value;
                    accountingLine.VatPercentage = invoiceLineData.VatPercentage.Value;
                    accountingLine.Description = Number;
                    accountingLine.Book = book;
                    if (!string.IsNullOrEmpty(invoiceLineData.Description.Value)) {
                        // Fee lines may contain a case name added by CreateFeeLines, so an
                        // anonymized export replaces their description with the Dutch salary text.
                        if (anonimizeData && LineContainsPossibleCaseName(invoiceLineData)) {
                            accountingLine.Description += ", " + SolneTec.BusinessLayer.VariableDefinitions.TemplateTextVariables.GetInstance(Norlania.Library.DataTypes.Language.Dutch).GetValue("t.+salary");
                        } else {
                            accountingLine.Description += ", " + Norlania.Library.Printing.PrintableObject.SubstituteVariables(invoiceLineData.Description.Value, bodyObject);
                        }
                        accountingLine.Description = GlobalMethods.ReplaceNoBreakSpace(accountingLine.Description);
                    }

                    // With per-lawyer booking, books that allow it use the invoice's EmployeeId;
                    // all other books use the company or employee chosen above.
                    if (salarySpecificationPerLawyer && book.SpecifiableByEmployee) {
                        accountingLine.BookNumber = SolneTec.BusinessLayer.Export.Invoices.AccountingBookTools.Instance.GetBookNumberAsInteger(book, EmployeeId, System.Guid.Empty);
                    } else {
                        accountingLine.BookNumber = SolneTec.BusinessLayer.Export.Invoices.AccountingBookTools.Instance.GetBookNumberAsInteger(book, employeeId, companyId);
                    }
                    lines.Add(accountingLine);
                }
                // VAT bases are summed per rate over the lines, including the fee lines that were
                // split per lawyer.
                if (vats.ContainsKey(invoiceLineData.VatPercentage.Value)) {
                    vats[invoiceLineData.VatPercentage.Value] += invoiceLineData.Amount.Value;
                } else {
                    vats.Add(invoiceLineData.VatPercentage.Value, invoiceLineData.Amount.Value);
                }
            }
            // A difference under half a cent is dropped.
            if (System.Math.Abs(difference) >= 0.005m) {
                SolneTec.BusinessLayer.Export.Invoices.AccountingLine accountingLine = new SolneTec.BusinessLayer.Export.Invoices.AccountingLine();
                accountingLine.Id = System.Guid.Empty;
                accountingLine.Amount = difference;
                accountingLine.VatPercentage = punishmentVat;
                // A negative difference gets the first localized word and a positive one the
                // second.
                accountingLine.Description = Number + ", " + ((difference < decimal.Zero) ? Internationalization.I.T("reductie") : Internationalization.I.T("mutatie"));
                accountingLine.Book = punishmentBook;
                accountingLine.BookNumber = SolneTec.BusinessLayer.Export.Invoices.AccountingBookTools.Instance.GetBookNumberAsInteger(punishmentBook, employeeId, companyId);
                lines.Add(accountingLine);
            }
            if (exportVatLinesAndTotalAmount) {
                foreach (System.Collections.Generic.KeyValuePair<decimal, decimal> vat in vats) {
                    // Zero-rate VAT bookings are skipped unless exportZeroVatLines is set.
                    if (exportZeroVatLines || !(vat.Key == decimal.Zero)) {
                        SolneTec.BusinessLayer.Export.Invoices.AccountingLine vatLine = new SolneTec.BusinessLayer.Export.Invoices.AccountingLine();
                        vatLine.Id = System.Guid.Empty;
                        // The VAT amount is base times rate, without rounding; for example, 1000
                        // at 0.21 books 210, and 333.333 books 69.99993.
                        vatLine.Amount = vat.Value * vat.Key;
                        vatLine.VatBaseAmount = vat.Value;
                        vatLine.VatPercentage = vat.Key;
                        vatLine.Description = Number;
                        SolneTec.BusinessLayer.Export.Invoices.AccountingBook vatBook;
                        // The rate checks pick the payable VAT book and the description suffix; a
                        // rate that matches none of them goes to the other book, with the printed
                        // percentage.
                        if (Vat.IsCurrentDefaultRate(vat.Key)) {
                            vatBook = SolneTec.BusinessLayer.Export.Invoices.AccountingBook.VatHighPayable;
                            vatLine.Description += ", btw 21%";
                        } else if (Vat.IsOldDefaultRate(vat.Key)) {
                            vatBook = SolneTec.BusinessLayer.Export.Invoices.AccountingBook.VatOldHighPayable;
                            vatLine.Description += ", btw 19%";
                        } else if (Vat.IsReducedRate(vat.Key)) {
                            vatBook = SolneTec.BusinessLayer.Export.Invoices.AccountingBook.VatLowPayable;
                            vatLine.Description += ", btw laag";
                        } else if (vat.Key == decimal.Zero) {
                            vatBook = SolneTec.BusinessLayer.Export.Invoices.AccountingBook.VatZeroPayable;
                            vatLine.Description = vatLine.Description + ", btw 0%/vrij/verlegd";
                        } else {
                            vatBook = SolneTec.BusinessLayer.Export.Invoices.AccountingBook.VatOtherPayable;
                            vatLine.Description = vatLine.Description + ", btw " + Norlania.Library.Converters.NorlaniaToStringConverter.PercentageToPrintableString(vat.Key);
                        }
                        vatLine.BookNumber = SolneTec.BusinessLayer.Export.Invoices.AccountingBookTools.Instance.GetBookNumberAsInteger(vatBook, employeeId, companyId);
                        vatLine.Book = vatBook;
                        lines.Add(vatLine);
                    }
                }
            }
            if (exportVatLinesAndTotalAmount) {
                SolneTec.BusinessLayer.Export.Invoices.AccountingLine finalLine = new SolneTec.BusinessLayer.Export.Invoices.AccountingLine();
                finalLine.BookNumber = SolneTec.BusinessLayer.Export.Invoices.AccountingBookTools.Instance.GetBookNumberAsInteger(SolneTec.BusinessLayer.Export.Invoices.AccountingBook.Debtors, employeeId, companyId);
                finalLine.Book = SolneTec.BusinessLayer.Export.Invoices.AccountingBook.Debtors;
                // The debtors amount is the sum of every booking added so far (fee, difference and
                // VAT bookings together), and the line is inserted first.
                finalLine.Amount = lines.Sum((SolneTec.BusinessLayer.Export.Invoices.AccountingLine line) => line.Amount);
                finalLine.IsDebet = true;
                finalLine.Description = Number;
                // Case numbers are preferred; Concerning is used only when there are none and the
                // export is not anonymized.
                if (!string.IsNullOrWhiteSpace(CaseNumbers)) {
                    finalLine.Description = finalLine.Description + ", " + CaseNumbers;
                } else if (!anonimizeData && !string.IsNullOrWhiteSpace(Concerning)) {
                    finalLine.Description = finalLine.Description + ", " + Concerning;
                }
                lines.Insert(0, finalLine);
            }
            return lines;
        }

        /// <summary>
        /// Fee and FeeUurbasis lines are treated as possibly holding a case name.
        /// </summary>
        private bool LineContainsPossibleCaseName(SolneTec.DatabaseLayer.DataTypes.InvoiceLineData lineData) {
            SolneTec.DatabaseLayer.Enumerations.LineType type = lineData.Type.Value;
            return type == SolneTec.DatabaseLayer.Enumerations.LineType.Fee || type == SolneTec.DatabaseLayer.Enumerations.LineType.FeeUurbasis;
        }

        /// <summary>
        /// Fills this invoice from a concept inside a transaction. Data and links come first, then
        /// activities, disbursements and retainer deductions for a debit, or negated copies for a
        /// credit, then lines, total and case numbers. Any exception rolls back and is rethrown.
        /// </summary>
        internal void ReadFromConcept(ConceptInvoice conceptInvoice) {
            Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.BeginTransaction();
            try {
            SetData(conceptInvoice.Data);
            Turnovers = conceptInvoice.Turnovers;
            RecofaRetainerRequestId = conceptInvoice.RecofaRetainerRequestId;
            CaseId = conceptInvoice.CaseId;
            // Debit concepts have their source activities and disbursements turned into new
            // invoiced rows and their retainer deductions recomputed; credit concepts have the
            // credited rows read and negated. Any other concept type gets neither.
            if (conceptInvoice is DebetConceptInvoice debetConcept) {
                // translate activities
                ReadActivitiesFromDebetConceptInvoice(debetConcept);
                // translate disbursements
                ReadDisbursementsFromDebetConceptInvoice(debetConcept);
                // translate merged retainer settlement
                ReadRetainerSettlementFromDebetConceptInvoice(debetConcept);
            } else if (conceptInvoice is CreditConceptInvoice creditConcept) {
                // read activities
                ReadActivitiesFromCreditConceptInvoice(creditConcept);
                // read disbursements
                ReadDisbursementsFromCreditConceptInvoice(creditConcept);
            }
            // generate lines
            GenerateInvoiceLines();
            // calculate total
            CalculateTotalAmount();
            // The numbers of the billed cases, split on spaces by the reminders and the bank matching.
            CaseNumbers = string.Join(" ", GetAllCaseIds().Select(caseId => new Case(caseId).Number));

            Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.CommitTransaction();
            } catch {
                Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Replaces ClosingSentence with the default text when the invoice uses the default closing
        /// sentence.
        /// </summary>
        public void SetDefaultClosingSentenceIfApplicable() {
            if (IsDefaultClosingSentence) {
                ClosingSentence = GetDefaultClosingSentence();
            }
        }

        /// <summary>
        /// A concept that uses the default shows the current default text; in every other case the
        /// stored sentence is returned.
        /// </summary>
        public override string GetClosingSentence() {
            if (IsConcept && IsDefaultClosingSentence) {
                return GetDefaultClosingSentence();
            } else {
                return ClosingSentence;
            }
        }

        /// <summary>
        /// Recomputes the retainer deductions of a debit concept. Earlier negative Retainer
        /// turnovers are removed, and the gross total without them comes from a trial set of lines.
        /// Retainers are then consumed according to the concept's settlement mode, each adding a
        /// negative Retainer turnover. RetainerStillLeft and AmountRetainerSettled are set unless
        /// no retainers are available.
        /// </summary>
        protected void ReadRetainerSettlementFromDebetConceptInvoice(DebetConceptInvoice debetConcept) {
            // remove old turnovers
            Turnovers.RemoveAll((SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData t) => t.Amount.Value < decimal.Zero && t.Type.Value == SolneTec.DatabaseLayer.Enumerations.TurnoverType.Retainer);

            // insert new turnovers
            if (debetConcept.GetAvailableRetainers().Count == 0) {
                return;
            }
            // calculate total
            GenerateInvoiceLines();
            // The total comes from lines generated without retainer deductions, since those were
            // just removed.
            CalculateTotalAmount();
            decimal amountToBeSettled = TotalAmount;
            // The trial lines are dropped so that the GenerateInvoiceLines call in ReadFromConcept
            // starts empty and includes the new deductions.
            _lines = null;
            decimal amountLeftOfRetainers = decimal.Zero;
            decimal amountRetainersSettled = decimal.Zero;
            foreach (Retainer retainer in debetConcept.GetAvailableRetainers()) {
                amountLeftOfRetainers += retainer.TotalAmountLeft;
            }
            // With NoSettlement nothing is deducted, and only the available remainder is reported.
            if (debetConcept.RetainerSettlement == SolneTec.DatabaseLayer.Enumerations.RetainerSettlement.NoSettlement) {
                RetainerStillLeft = amountLeftOfRetainers;
                AmountRetainerSettled = amountRetainersSettled;
                return;
            }
            foreach (Retainer retainer in debetConcept.SettleableRetainers) {
                decimal amountToSettle;
                // The whole AmountLeft is used on complete settlement or when the open gross
                // amount covers the retainer's TotalAmountLeft; otherwise the open gross amount is
                // converted back to net.
                if (debetConcept.RetainerSettlement == SolneTec.DatabaseLayer.Enumerations.RetainerSettlement.CompleteSettlement || amountToBeSettled >= retainer.TotalAmountLeft) {
                    amountToSettle = retainer.AmountLeft;
                } else {
                    // For example, 121.00 open with 0% office costs and 21% VAT gives 121 / 1.21 =
                    // 100 net to settle.
                    decimal totalOfficeCostPlusVAT = (decimal.One + retainer.OfficeCostPercentage) * (decimal.One + retainer.VatPercentage);
                    amountToSettle = amountToBeSettled / totalOfficeCostPlusVAT;
                }
                SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData fixedTurnoverData = CreateRetainerTurnoverData(retainer);
                // The turnover stores the unrounded net amount as a negative value; the running
                // totals below use the rounded net, office costs and VAT.
                fixedTurnoverData.Amount.Value = -1 * amountToSettle;
                Turnovers.Add(fixedTurnoverData);

                // Continuing the example: 100.00 net, 0.00 office costs and 21.00 VAT make 121.00,
                // leaving 0 open and 121 taken from the retainers.
                amountToSettle = System.Math.Round(amountToSettle, 2, System.MidpointRounding.AwayFromZero);
                decimal officeCosts = System.Math.Round(amountToSettle * retainer.OfficeCostPercentage, 2, System.MidpointRounding.AwayFromZero);
                decimal amountVat = System.Math.Round((amountToSettle + officeCosts) * retainer.VatPercentage, 2, System.MidpointRounding.AwayFromZero);
                decimal totalAmountToSettle = amountToSettle + officeCosts + amountVat;
                amountToBeSettled -= totalAmountToSettle;
                amountLeftOfRetainers -= totalAmountToSettle;
                amountRetainersSettled += totalAmountToSettle;
                // SettleToZero stops once 0.02 or less is still open; complete settlement runs
                // through every settleable retainer.
                if (debetConcept.RetainerSettlement == SolneTec.DatabaseLayer.Enumerations.RetainerSettlement.SettleToZero && amountToBeSettled <= 0.02m) {
                    break;
                }
            }
            RetainerStillLeft = amountLeftOfRetainers;
            AmountRetainerSettled = amountRetainersSettled;
        }

        /// <summary>
        /// Builds an unsaved Retainer turnover that copies the retainer's id, case, office cost and
        /// VAT percentages. Its description is the deduction placeholder plus the number of the
        /// retainer's invoice, or that invoice's date when it has no number.
        /// </summary>
        private static SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData CreateRetainerTurnoverData(Retainer retainer) {
            SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData fixedTurnoverData = new SolneTec.DatabaseLayer.DataTypes.FixedTurnoverData();
            fixedTurnoverData.Type.Value = SolneTec.DatabaseLayer.Enumerations.TurnoverType.Retainer;
            fixedTurnoverData.RetainerId.Value = retainer.Id;
            fixedTurnoverData.CaseId.Value = retainer.CaseId;
            fixedTurnoverData.OfficeCostPercentage.Value = retainer.OfficeCostPercentage;
            fixedTurnoverData.VatPercentage.Value = retainer.VatPercentage;
            // A retainer without an invoice gets the placeholder alone.
            if (!(retainer.InvoiceId == System.Guid.Empty)) {
                FinalInvoice invoiceByRetainerInvoiceId = new FinalInvoice(retainer.InvoiceId);
                fixedTurnoverData.Description.Value = "[%t.+deductretainer%]";
                if (invoiceByRetainerInvoiceId.Number.Length > 0) {
                    Norlania.DataAccess.AbstractClasses.DataStringField value = fixedTurnoverData.Description;
                    value.Value = value.Value + " " + invoiceByRetainerInvoiceId.Number;
                } else {
                    Norlania.DataAccess.AbstractClasses.DataStringField value2 = fixedTurnoverData.Description;
                    value2.Value = value2.Value + " " + Norlania.Library.Converters.NorlaniaToStringConverter.DateToString(invoiceByRetainerInvoiceId.Date);
                }
            } else {
                fixedTurnoverData.Description.Value = "[%t.+deductretainer%]";
            }
            return fixedTurnoverData;
        }

        /// <summary>
        /// Rebuilds the invoiced activities of a debit concept from its source activity ids. First
        /// the client percentages are read and summed per activity. Then every source activity is
        /// read in full and added through AddActivity with its case fee policy, while the period
        /// bounds and the total duration are collected.
        /// </summary>
        protected void ReadActivitiesFromDebetConceptInvoice(DebetConceptInvoice debetConcept) {
            _totalTime = 0;
            _periodStart = System.DateTime.MaxValue;
            _periodEnd = System.DateTime.MinValue;
            System.Collections.Generic.Dictionary<System.Guid, decimal> clientFactors = new System.Collections.Generic.Dictionary<System.Guid, decimal>();
            FeePolicyCache feePolicyLookup = FeePolicyCache.Instance;
            using (Norlania.DataAccess.DataCommands.IDbSelectCommand dbSelectCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetSelectDataCommand()) {
                string referenceTable = SolneTec.DatabaseLayer.DataCrud.ActivityClientRelationshipCrud.Instance.TableName;
                SolneTec.DatabaseLayer.DataTypes.ActivityClientRelationship clientReferenceData = new SolneTec.DatabaseLayer.DataTypes.ActivityClientRelationship();
                dbSelectCommand.TableName = referenceTable;
                dbSelectCommand.AddField(referenceTable + clientReferenceData.ActivityId.DatabaseField);
                dbSelectCommand.AddField(referenceTable + clientReferenceData.Percentage.DatabaseField);
                dbSelectCommand.Where.AddWhere(referenceTable + "IsDeleted", false);
                dbSelectCommand.Where.AddWhere(referenceTable + clientReferenceData.ClientId.DatabaseField, ClientId);
                dbSelectCommand.Where.AddWhere(referenceTable + clientReferenceData.ActivityId.DatabaseField, debetConcept.ActivityIds);
                dbSelectCommand.Execute();
                while (dbSelectCommand.Read()) {
                    System.Guid activityId = dbSelectCommand.GetGuid(referenceTable + clientReferenceData.ActivityId.DatabaseField);
                    decimal clientFactor = dbSelectCommand.GetDecimal(referenceTable + clientReferenceData.Percentage.DatabaseField);
                    // An activity with several relationship rows for this client gets the sum of
                    // their percentages; for example, 0.5 and 0.25 make 0.75.
                    if (clientFactors.ContainsKey(activityId)) {
                        clientFactors[activityId] += clientFactor;
                    } else {
                        clientFactors.Add(activityId, clientFactor);
                    }
                }
            }
            using (Norlania.DataAccess.DataCommands.IDbSelectCommand activitySelectCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetSelectDataCommand()) {
                string activityTable = SolneTec.DatabaseLayer.DataCrud.ActivityCrud.Instance.TableName;
                SolneTec.DatabaseLayer.DataCrud.ActivityCrud.Instance.SetRecordInformationFields(activitySelectCommand);
                SolneTec.DatabaseLayer.DataCrud.ActivityCrud.Instance.SetDataFields(activitySelectCommand);
                activitySelectCommand.TableName = activityTable;
                activitySelectCommand.Where.AddWhere(activityTable + "GUID", debetConcept.ActivityIds);
                activitySelectCommand.Execute();
                while (activitySelectCommand.Read()) {
                    SolneTec.DatabaseLayer.DataTypes.ActivityData activityData = new SolneTec.DatabaseLayer.DataTypes.ActivityData();
                    SolneTec.DatabaseLayer.DataCrud.ActivityCrud.Instance.ReadRecordInformation(activityData.RecordInformation, activitySelectCommand);
                    SolneTec.DatabaseLayer.DataCrud.ActivityCrud.Instance.ReadDataFields(activityData, activitySelectCommand);
                    if (activityData.Date.Value < _periodStart) {
                        _periodStart = activityData.Date.Value;
                    }
                    if (activityData.Date.Value > _periodEnd) {
                        _periodEnd = activityData.Date.Value;
                    }
                    _totalTime += activityData.Duration.Value;
                    FeePolicy feePolicy = feePolicyLookup.GetFeePolicyByCaseId(activityData.CaseId.Value);
                    decimal clientFactor;
                    // An activity with no relationship row for this client gets factor 0, so its
                    // computed amount is 0.
                    if (!clientFactors.TryGetValue(activityData.RecordInformation.Id, out clientFactor)) {
                        clientFactor = decimal.Zero;
                    }
                    AddActivity(activityData, clientFactor, feePolicy);
                }
            }
            // The derived values are now final, so lazy recomputation is skipped; with no
            // activities, the start stays at MaxValue and the end at MinValue.
            _areDerivedPropertiesInitialized = true;
        }

        /// <summary>
        /// Adds one invoiced disbursement per source disbursement id, each loaded as a Disbursement
        /// and priced by AddDisbursement.
        /// </summary>
        protected void ReadDisbursementsFromDebetConceptInvoice(DebetConceptInvoice debetConcept) {
            foreach (System.Guid id in debetConcept.DisbursementIds) {
                AddDisbursement(new Disbursement(id));
            }
        }

        /// <summary>
        /// Copies each invoiced activity being credited and negates its amount, hour fee and per-km
        /// cost. The copy is linked to the original invoice through DebetInvoiceId and to this
        /// invoice through InvoiceId, and period and time are collected as for a debit.
        /// </summary>
        protected void ReadActivitiesFromCreditConceptInvoice(CreditConceptInvoice creditConcept) {
            InitializeInvoicedActivities();
            _totalTime = 0;
            _periodStart = System.DateTime.MaxValue;
            _periodEnd = System.DateTime.MinValue;
            _invoicedActivitiesToCredit = creditConcept.InvoicedActivityIds;
            foreach (System.Guid id in _invoicedActivitiesToCredit) {
                SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData originalData = SolneTec.DatabaseLayer.DataCrud.InvoicedActivityCrud.Instance.Read(id);
                SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData activityToCredit = SolneTec.DatabaseLayer.DataCrud.InvoicedActivityCrud.Instance.Copy(originalData);
                // Duration and Distance keep their sign, so TotalTime and kilometre totals stay
                // positive while the money fields turn negative.
                activityToCredit.Amount.Value *= decimal.MinusOne;
                activityToCredit.HourFee.Value *= decimal.MinusOne;
                activityToCredit.TravelingCostPerKm.Value *= decimal.MinusOne;
                // DebetInvoiceId records the invoice the original row was on; SettleDebetInvoices
                // uses it to find the debit invoice to settle.
                activityToCredit.DebetInvoiceId.Value = activityToCredit.InvoiceId.Value;
                activityToCredit.InvoiceId.Value = Id;
                _invoicedActivities.Add(activityToCredit);
                if (activityToCredit.Date.Value < _periodStart) {
                    _periodStart = activityToCredit.Date.Value;
                }
                if (activityToCredit.Date.Value > _periodEnd) {
                    _periodEnd = activityToCredit.Date.Value;
                }
                _totalTime += activityToCredit.Duration.Value;
            }
            _areDerivedPropertiesInitialized = true;
        }

        /// <summary>
        /// Copies disbursements the same way: Amount and AmountInvoiced are negated, DebetInvoiceId
        /// is set to the original invoice and InvoiceId to this one.
        /// </summary>
        protected void ReadDisbursementsFromCreditConceptInvoice(CreditConceptInvoice creditConcept) {
            InitializeInvoicedDisbursements();
            _invoicedDisbursementsToCredit = creditConcept.InvoicedDisbursementIds;
            foreach (System.Guid id in _invoicedDisbursementsToCredit) {
                SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData originalData = SolneTec.DatabaseLayer.DataCrud.InvoicedDisbursementCrud.Instance.Read(id);
                SolneTec.DatabaseLayer.DataTypes.InvoicedDisbursementData disbursementToCredit = SolneTec.DatabaseLayer.DataCrud.InvoicedDisbursementCrud.Instance.Copy(originalData);
                disbursementToCredit.Amount.Value *= decimal.MinusOne;
                disbursementToCredit.AmountInvoiced.Value *= decimal.MinusOne;
                disbursementToCredit.DebetInvoiceId.Value = disbursementToCredit.InvoiceId.Value;
                disbursementToCredit.InvoiceId.Value = Id;
                _invoicedDisbursements.Add(disbursementToCredit);
            }
        }

        // derived properties
        public virtual decimal AmountToPay {
            // Negative when more has been paid than the total, and for an unpaid credit invoice.
            get {
                return TotalAmount - AmountPaid;
            }
        }

        /// <summary>
        /// TotalTime, PeriodStart and PeriodEnd are computed from the invoiced activities on first
        /// read, unless a Read method or SetDerivedVariables already set them.
        /// </summary>
        public int TotalTime {
            get {
                InitializeDerivedVariables();
                return _totalTime;
            }
        }

        public System.DateTime PeriodStart {
            get {
                InitializeDerivedVariables();
                return _periodStart;
            }
        }

        public System.DateTime PeriodEnd {
            get {
                InitializeDerivedVariables();
                return _periodEnd;
            }
        }

        public decimal TotalVatAmount {
            get {
                return _totalVatAmount;
            }
        }

        /// <summary>
        /// A fixed-fee invoice has at least one Fee line and either no invoiced activities or only
        /// activities with a zero hour fee; an invoice without Fee lines is never a fixed-fee
        /// invoice.
        /// </summary>
        public bool IsFixedFeeInvoice {
            get {
                InitializeInvoiceLines();
                if (!_lines.Any((SolneTec.DatabaseLayer.DataTypes.InvoiceLineData line) => line.Type.Value == SolneTec.DatabaseLayer.Enumerations.LineType.Fee)) {
                    return false;
                }
                InitializeInvoicedActivities();
                if (_invoicedActivities.Count == 0) {
                    return true;
                }
                if (_invoicedActivities.All((SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData act) => act.HourFee.Value == decimal.Zero)) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Lets a caller supply precomputed values, which stops InitializeDerivedVariables from
        /// recomputing them.
        /// </summary>
        protected void SetDerivedVariables(int totalTime, System.DateTime start, System.DateTime end) {
            _totalTime = totalTime;
            _periodEnd = end;
            _periodStart = start;
            _areDerivedPropertiesInitialized = true;
        }

        /// <summary>
        /// Sums Duration and finds the earliest and latest activity dates in one pass; with no
        /// activities, the start stays at MaxValue and the end at MinValue.
        /// </summary>
        private void InitializeDerivedVariables() {
            if (_areDerivedPropertiesInitialized) {
                return;
            }
            _totalTime = 0;
            _periodEnd = System.DateTime.MinValue;
            _periodStart = System.DateTime.MaxValue;
            InitializeInvoicedActivities();
            foreach (SolneTec.DatabaseLayer.DataTypes.InvoicedActivityData activityData in _invoicedActivities) {
                _totalTime += activityData.Duration.Value;
                if (activityData.Date.Value > _periodEnd) {
                    _periodEnd = activityData.Date.Value;
                }
                if (activityData.Date.Value < _periodStart) {
                    _periodStart = activityData.Date.Value;
                }
            }
            _areDerivedPropertiesInitialized = true;
        }

        /// <summary>
        /// False when the invoice has no CaseId or no case object is loaded; otherwise true only
        /// for the Insolvency case type.
        /// </summary>
        public bool IsInsolvency {
            get {
                if (CaseId == System.Guid.Empty || _case == null) {
                    return false;
                }
                return _case.CaseType == SolneTec.DatabaseLayer.Enumerations.CaseType.Insolvency;
            }
        }

        /// <summary>
        /// Combines the invoice's CaseId with the case ids of its activities, disbursements and
        /// turnovers, drops Guid.Empty and removes duplicates; an invoice with no case anywhere
        /// yields an empty sequence.
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Guid> GetAllCaseIds() {
            System.Collections.Generic.List<System.Guid> allCaseIds = new System.Collections.Generic.List<System.Guid>() {
                CaseId
            };
            allCaseIds.AddRange(GetActivityCaseIds());
            allCaseIds.AddRange(GetDisbursementCaseIds());
            allCaseIds.AddRange(GetTurnoverCaseIds());
            allCaseIds.RemoveAll(id => id == System.Guid.Empty);
            return allCaseIds.Distinct();
        }

        /// <summary>
        /// Computes the invoice total from the lines. Amounts are summed per VAT percentage and VAT
        /// group, each cell's net amount and its VAT are rounded to cents separately, and
        /// everything is added. The result goes to TotalOfInvoice, and the VAT part to
        /// _totalVatAmount.
        /// </summary>
        private void CalculateTotalAmount() {
            decimal total = decimal.Zero;
            _totalVatAmount = decimal.Zero;
            bool hasRetainers = false;
            Norlania.Library.DataStructure.MatrixDictionary<decimal, SolneTec.DatabaseLayer.Enumerations.VatGroup, decimal> grossAmounts = new Norlania.Library.DataStructure.MatrixDictionary<decimal, SolneTec.DatabaseLayer.Enumerations.VatGroup, decimal>();
            SolneTec.DatabaseLayer.Enumerations.InvoiceLayoutEnumeration layoutStyle = Configuration.Instance.GetSettingAsEnum("InvoiceStyle", SolneTec.DatabaseLayer.Enumerations.InvoiceLayoutEnumeration.OneColumnLayout);
            foreach (SolneTec.DatabaseLayer.DataTypes.InvoiceLineData line in _lines) {
                decimal amount = line.Amount.Value;
                decimal sumPerGroup = decimal.Zero;
                // The VAT group depends on the layout setting, the debit flag, the line, and
                // whether a line in the Retainers group came earlier, so line order affects the
                // grouping.
                SolneTec.DatabaseLayer.Enumerations.VatGroup group = SolneTec.DatabaseLayer.Enumerations.InvoiceEnums.LineTypeToVatGroup(layoutStyle, IsDebet, line, hasRetainers);
                sumPerGroup = grossAmounts.Get(line.VatPercentage.Value, group);
                sumPerGroup += amount;
                grossAmounts.Put(line.VatPercentage.Value, group, sumPerGroup);
                if (group == SolneTec.DatabaseLayer.Enumerations.VatGroup.Retainers) {
                    hasRetainers = true;
                }
            }
            foreach (SolneTec.DatabaseLayer.Enumerations.VatGroup group2 in grossAmounts.Keys2) {
                foreach (decimal vatPercentage in grossAmounts.Keys1) {
                    decimal groupTotal = grossAmounts.Get(vatPercentage, group2);
                    // For example, a cell of 333.333 at 21% adds 333.33 and a VAT of 70.00
                    // (rounded from 69.99993); rounding happens per cell, not per line.
                    total += System.Math.Round(groupTotal, 2, System.MidpointRounding.AwayFromZero);
                    decimal vat = System.Math.Round(vatPercentage * (groupTotal), 2, System.MidpointRounding.AwayFromZero);
                    total += vat;
                    _totalVatAmount += vat;
                }
            }
            Data.TotalOfInvoice.Value = total;
        }

        /// <summary>
        /// Generates the lines and saves only the lines, without recalculating the total; it throws
        /// if lines already exist.
        /// </summary>
        internal void GenerateAndSaveInvoiceLines() {
            GenerateInvoiceLines();
            _lines.Save();
        }

        /// <summary>
        /// Reads the invoices with the given ids and adds up their TotalAmount; no matches give 0.
        /// </summary>
        public static decimal GetInvoicesTotal(System.Collections.Generic.ICollection<System.Guid> invoiceIds) {
            decimal output = decimal.Zero;
            SolneTec.DatabaseLayer.DataFilters.InvoiceFilter invoiceFilter = new SolneTec.DatabaseLayer.DataFilters.InvoiceFilter();
            invoiceFilter.InvoiceIds = invoiceIds;
            SolneTec.BusinessLayer.Entities.Lists.FinalInvoiceList invoiceList = new SolneTec.BusinessLayer.Entities.Lists.FinalInvoiceList();
            invoiceList.ReadList(invoiceFilter);
            System.Collections.Generic.IEnumerator<FinalInvoice> enumerator = invoiceList.GetEnumerator();
            while (enumerator.MoveNext()) {
                output += enumerator.Current.TotalAmount;
            }
            return output;
        }

        /// <summary>
        /// Lists the distinct names of the responsible lawyers for every case touched by the
        /// activities, disbursements and turnovers, with non-breaking spaces inside each name,
        /// joined by the enumeration placeholder; cases without a responsible employee are skipped.
        /// </summary>
        public string CreateResponsibleLawyersText() {
            Norlania.Library.DataStructure.Set<System.Guid> caseIds = new Norlania.Library.DataStructure.Set<System.Guid>();
            Norlania.Library.DataStructure.Set<string> responsibleLawyerNames = new Norlania.Library.DataStructure.Set<string>();
            System.Collections.Generic.List<InvoicedActivity> activities = InvoicedActivities;
            System.Collections.Generic.ICollection<InvoicedDisbursement> disbursements = InvoicedDisbursements;
            System.Collections.Generic.ICollection<FixedTurnover> turnovers = GetAllFixedTurnovers();
            foreach (InvoicedActivity activity in activities) {
                caseIds.Add(activity.CaseId);
            }
            foreach (InvoicedDisbursement disbursement in disbursements) {
                caseIds.Add(disbursement.CaseId);
            }
            foreach (FixedTurnover turnover in turnovers) {
                caseIds.Add(turnover.CaseId);
            }
            foreach (System.Guid caseId in caseIds) {
                Employee employee = EmployeeCache.Instance.GetByCaseId(caseId);
                if (employee != null) {
                    responsibleLawyerNames.Add(Norlania.Library.DataTypes.StringTools.MakeNoBreakString(employee.FullName));
                }
            }
            return Norlania.Library.DataTypes.StringTools.CreateEnumerationText(responsibleLawyerNames, "[%t.and%]");
        }

        /// <summary>
        /// Looks for a PDF of this invoice in the configured output folder, whose pattern codes are
        /// filled from this invoice; returns null when the folder is missing or no file matches.
        /// </summary>
        public SolneTec.Modules.Documents.Document GetPdfFileIfExists() {
            string outputFolder = FolderPatternCodes.ReplacePatternCodes(Configuration.Instance.GetSettingAsFolder("PdfOutputFolder", System.IO.Path.GetTempPath()), this);
            if (!SolneTec.Modules.Documents.FolderManagement.FolderExists(outputFolder)) {
                return null;
            }
            // Dots are removed from the invoice number and invalid file name characters replaced,
            // and the first PDF whose name starts with the result is returned; number 12.34, for
            // example, looks for names starting with 1234.
            string invoiceNumberWithoutDots = Norlania.Library.PathTools.ReplaceInvalidFileNameChars(Number.Replace(".", ""));
            return SolneTec.Modules.Documents.FolderManagement.GetDocuments(outputFolder, false).Where((SolneTec.Modules.Documents.Document file) => (file.Type == "PDF") && file.Name.StartsWith(invoiceNumberWithoutDots)).FirstOrDefault();
        }
    }
}

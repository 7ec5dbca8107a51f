/*
 * Builds the WHERE conditions for selecting third-party payment rows from a set of optional
 * criteria held in fields. Callers set properties, then SetWhereClauses reads the fields and adds
 * a condition for each criterion that is set. Guid.Empty, null and
 * NorlaniaTypeConverter.DateUnknown mean "not set". Employee and company criteria are matched
 * through the case table by a subquery on the payment's case id, and the tag criterion through the
 * escrow account tag table by payment id. The constructor calls Reset, which clears every
 * criterion, so a new filter adds no conditions.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Condition = Norlania.DataAccess.DataCommands.WhereClause.Condition;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class ThirdPartyPaymentFilter : DataFilter, IDataFilterWithTagId
    {
        private Guid _caseId;
        private DateTime _from;
        private DateTime _to;
        private Guid _thirdPartyPaymentId;
        private Guid _invoicePaymentId;
        /// <summary>
        /// Used as a set of values for the GUID column only when non-null and _thirdPartyPaymentId
        /// is empty; an empty but non-null sequence still adds that condition.
        /// </summary>
        private IEnumerable<Guid> _thirdPartyPaymentIds;
        private IEnumerable<Guid> _invoicePaymentIds;
        private Guid _employeeId;
        private Guid _companyId;
        private Guid _tagId;

        public ThirdPartyPaymentFilter()
        {
            Reset();
        }

        /// <summary>
        /// These are the sentinel values SetWhereClauses tests for; a newly added criterion field
        /// must be reset here to its sentinel, or a reused filter keeps the old value.
        /// </summary>
        public override void Reset()
        {
            _caseId = Guid.Empty;
            _from = NorlaniaTypeConverter.DateUnknown;
            _to = NorlaniaTypeConverter.DateUnknown;
            _thirdPartyPaymentId = Guid.Empty;
            _invoicePaymentId = Guid.Empty;
            _thirdPartyPaymentIds = null;
            _invoicePaymentIds = null;
            _employeeId = Guid.Empty;
            _companyId = Guid.Empty;
            _tagId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            string thirdPartyPaymentsTable = ThirdPartyPaymentCrud.Instance.TableName;
            // Created only to read its field metadata (the DatabaseField names).
            ThirdPartyPaymentData tpp = new ThirdPartyPaymentData();

            if (_caseId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(thirdPartyPaymentsTable + tpp.CaseId.DatabaseField, _caseId);
            }
            SetDateWhereClause(selectCmd, thirdPartyPaymentsTable + tpp.Date.DatabaseField);
            // A single payment id takes precedence: if both it and ThirdPartyPaymentIds are set,
            // the collection is ignored.
            if (_thirdPartyPaymentId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(thirdPartyPaymentsTable + "GUID", _thirdPartyPaymentId);
            }
            else if (_thirdPartyPaymentIds != null)
            {
                selectCmd.Where.AddWhere(thirdPartyPaymentsTable + "GUID", _thirdPartyPaymentIds);
            }
            // Same precedence rule as above: the single InvoicePaymentId wins over
            // InvoicePaymentIds.
            if (_invoicePaymentId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(thirdPartyPaymentsTable + tpp.InvoicePaymentId.DatabaseField, _invoicePaymentId);
            }
            else if (_invoicePaymentIds != null)
            {
                selectCmd.Where.AddWhere(thirdPartyPaymentsTable + tpp.InvoicePaymentId.DatabaseField, _invoicePaymentIds);
            }
            // Both criteria go through the case table; if both are set, two separate subquery
            // conditions on CaseId are added, one per criterion.
            if (_employeeId != Guid.Empty || _companyId != Guid.Empty)
            {
                string casesTable = CaseCrud.Instance.TableName;
                CaseData c = new CaseData();

                if (_employeeId != Guid.Empty)
                {
                    // Keeps payments whose CaseId is among the GUIDs of case rows with the given
                    // EmployeeId.
                    selectCmd.Where.AddWhereIn(
                        thirdPartyPaymentsTable + tpp.CaseId.DatabaseField,
                        casesTable,
                        casesTable + "GUID",
                        new []
                        {
                            new Condition
                            {
                                FieldName = casesTable + c.EmployeeId.DatabaseField,
                                Value = _employeeId,
                            }
                        });
                }
                if (_companyId != Guid.Empty)
                {
                    selectCmd.Where.AddWhereIn(
                        thirdPartyPaymentsTable + tpp.CaseId.DatabaseField,
                        casesTable,
                        casesTable + "GUID",
                        new[]
                        {
                            new Condition
                            {
                                FieldName = casesTable + c.CompanyId.DatabaseField,
                                Value = _companyId,
                            }
                        });
                }
            }
            // Keeps payments whose GUID appears as PaymentId in an escrow account tag row with
            // this TagId.
            if (!_tagId.Equals(Guid.Empty))
            {
                string escrowAccountTagsTable = EscrowAccountTagCrud.Instance.TableName;
                EscrowAccountTagData eat = new EscrowAccountTagData();

                selectCmd.Where.AddWhereIn(
                    thirdPartyPaymentsTable + "GUID",
                    escrowAccountTagsTable,
                    escrowAccountTagsTable + eat.PaymentId.DatabaseField,
                    new[]
                    {
                        new Condition
                        {
                            FieldName = escrowAccountTagsTable + eat.TagId.DatabaseField,
                            Value = _tagId
                        }
                    });
            }
        }

        /// <summary>
        /// Equal, known From and To give an exact match; otherwise each known bound adds an
        /// inclusive comparison. For example, a known From with To unknown yields only column &gt;=
        /// From, and both unknown adds nothing, because the equality branch also needs a known
        /// date.
        /// </summary>
        protected void SetDateWhereClause(IDbWhereClause selectCmd, string dateColumn)
        {
            if (_from.Equals(_to) && !NorlaniaTypeConverter.IsDateUnknown(_from))
            {
                selectCmd.Where.AddWhere(dateColumn, _from);
                return;
            }
            if (!NorlaniaTypeConverter.IsDateUnknown(_from))
            {
                selectCmd.Where.AddWhere(dateColumn, _from, DbFieldComparer.NotSmallerThan);
            }
            if (!NorlaniaTypeConverter.IsDateUnknown(_to))
            {
                selectCmd.Where.AddWhere(dateColumn, _to, DbFieldComparer.NotGreaterThan);
            }
        }

        public Guid CaseId
        {
            get { return _caseId; }
            set { _caseId = value; }
        }
        public DateTime FromDate
        {
            get { return _from; }
            set { _from = value; }
        }
        public DateTime ToDate
        {
            get { return _to; }
            set { _to = value; }
        }
        public Guid ThirdPartyPaymentId
        {
            get { return _thirdPartyPaymentId; }
            set { _thirdPartyPaymentId = value; }
        }
        public Guid InvoicePaymentId
        {
            get { return _invoicePaymentId; }
            set { _invoicePaymentId = value; }
        }
        /// <summary>
        /// Ignored while ThirdPartyPaymentId is non-empty.
        /// </summary>
        public IEnumerable<Guid> ThirdPartyPaymentIds
        {
            get { return _thirdPartyPaymentIds; }
            set { _thirdPartyPaymentIds = value; }
        }
        public IEnumerable<Guid> InvoicePaymentIds
        {
            get { return _invoicePaymentIds; }
            set { _invoicePaymentIds = value; }
        }
        public Guid EmployeeId
        {
            get { return _employeeId; }
            set { _employeeId = value; }
        }
        public Guid CompanyId
        {
            get { return _companyId; }
            set { _companyId = value; }
        }
        public Guid TagId
        {
            get { return _tagId; }
            set { _tagId = value; }
        }
    }
}

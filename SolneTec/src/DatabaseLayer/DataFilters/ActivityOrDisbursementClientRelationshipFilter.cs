/*
 * Holds the criteria shared by filters over activities or disbursements: client, case, company,
 * employee, billed state, concept invoice and end date. SetWhereClauses stays abstract, so derived
 * classes turn these criteria into conditions. The fields are protected, so those classes can read
 * them directly. Reset puts every criterion back to Guid.Empty, Trivalent.Unknown or the library's
 * unknown-date marker.
 */
using System;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public abstract class ActivityOrDisbursementClientRelationshipFilter : DataFilter
    {
        protected Guid _clientId;
        protected Trivalent _isBilled;
        protected Guid _conceptInvoiceId;
        protected Guid _caseId;
        protected Guid _companyId;
        protected Guid _employeeId;
        protected DateTime _endDate;

        public Guid ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }

        public Guid CaseId
        {
            get { return _caseId; }
            set { _caseId = value; }
        }

        public Guid CompanyId
        {
            get { return _companyId; }
            set { _companyId = value; }
        }

        public Guid EmployeeId
        {
            get { return _employeeId; }
            set { _employeeId = value; }
        }

        /// <summary>
        /// Only a bool is exposed, so the Unknown state that Reset sets can be seen only through
        /// the protected _isBilled field.
        /// </summary>
        public bool IsBilled
        {
            get { return TrivalentLogic.ToBool(_isBilled); }
            set { _isBilled = TrivalentLogic.ToTrivalent(value); }
        }

        public Guid ConceptInvoiceId
        {
            get { return _conceptInvoiceId; }
            set { _conceptInvoiceId = value; }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        public override void Reset()
        {
            _clientId = Guid.Empty;
            _isBilled = Trivalent.Unknown;
            _conceptInvoiceId = Guid.Empty;
            _caseId = Guid.Empty;
            _companyId = Guid.Empty;
            _employeeId = Guid.Empty;
            // Dates use the library's unknown-date marker instead of a nullable, so derived code
            // must test for that marker rather than null.
            _endDate = NorlaniaTypeConverter.DateUnknown;
        }

    }
}

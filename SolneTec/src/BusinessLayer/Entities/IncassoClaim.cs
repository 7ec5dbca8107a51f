/*
 * Wraps one collection claim record (IncassoClaimData) and reads and writes it through
 * IncassoClaimCrud. The record comes from a new empty data object, from Read by id, or from data
 * passed in. The properties map one to one onto the record's fields. The linked Case is loaded
 * lazily and cached in _case. Every path that can change the case link clears that cache: Open,
 * SetData and the CaseId setter.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataTypes;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public class IncassoClaim : IBusinessObject, IDeletableBusinessObject
    {
        private IncassoClaimData _data;
        /// <summary>
        /// Cached linked case. It is null until the Case property is first read.
        /// </summary>
        private Case _case;

        public IncassoClaim()
        {
            _data = new IncassoClaimData();
        }

        public IncassoClaim(Guid id)
        {
            _data = IncassoClaimCrud.Instance.Read(id);
        }

        internal IncassoClaim(IncassoClaimData data)
        {
            _data = data;
        }

        public Guid Id
        {
            get { return _data.RecordInformation.Id; }
        }

        public void Delete()
        {
            IncassoClaimCrud.Instance.Delete(Id);
        }

        public static void Delete(Guid id)
        {
            // Deletes by id without loading the claim.
            IncassoClaimCrud.Instance.Delete(id);
        }

        public void Save()
        {
            IncassoClaimCrud.Instance.Write(_data);
        }

        public void Open(Guid id)
        {
            _data = IncassoClaimCrud.Instance.Read(id);
            // The cache is dropped so the next read of Case reflects the newly loaded CaseId.
            _case = null;
        }

        public void SetData(IData data)
        {
            _data = (IncassoClaimData)data;
            _case = null;
        }

        public DataValidation Validate()
        {
            DataValidation result = new DataValidation();
            // Only field lengths are checked, against the limits known to IncassoClaimCrud.
            result.ValidateMaxLength(IncassoClaimCrud.Instance, _data);

            return result;
        }

        public DataValidation DeleteValidation()
        {
            DataValidation result = new DataValidation();
            // The result starts empty. When it reports DataOK, the confirmation question is added
            // as a warning, not as an error.
            if (result.Validation == DataValidationEnumeration.DataOK)
            {
                result.AddMessage(I.T("Weet je zeker dat je de vordering wilt verwijderen?"), DataValidationEnumeration.DataWarning);
            }

            return result;
        }

        public DateTime InvoiceDate
        {
            get { return _data.IncassoClaimsInvoiceDate.Value; }
            set { _data.IncassoClaimsInvoiceDate.Value = value; }
        }

        public DateTime DueDate
        {
            get { return _data.IncassoClaimsDueDate.Value; }
            set { _data.IncassoClaimsDueDate.Value = value; }
        }

        public string InvoiceNumber
        {
            get { return _data.IncassoClaimsInvoiceNumber.Value; }
            set { _data.IncassoClaimsInvoiceNumber.Value = value; }
        }

        public Guid CaseId
        {
            get { return _data.IncassoClaimsCaseId.Value; }
            // Clearing _case here makes the next read of Case load the new case.
            set { _data.IncassoClaimsCaseId.Value = value; _case = null; }
        }

        public Guid ClientId
        {
            get { return _data.IncassoClaimsClientId.Value; }
            set { _data.IncassoClaimsClientId.Value = value; }
        }

        public string Description
        {
            get { return _data.IncassoClaimsDescription.Value; }
            set { _data.IncassoClaimsDescription.Value = value; }
        }

        public string Memo
        {
            get { return _data.IncassoClaimsMemo.Value; }
            set { _data.IncassoClaimsMemo.Value = value; }
        }

        public Trivalent IsPaid
        {
            get { return _data.IncassoClaimsIsPaid.Value; }
            set { _data.IncassoClaimsIsPaid.Value = value; }
        }

        public decimal Amount
        {
            get { return _data.IncassoClaimsAmount.Value; }
            set { _data.IncassoClaimsAmount.Value = value; }
        }


        /// <summary>
        /// Null when no case is linked. The case is loaded once and cached until CaseId changes
        /// or another claim is loaded.
        /// </summary>
        public Case Case
        {
            get
            {
                // No case is linked, so null is returned without creating or caching a Case.
                if (CaseId == Guid.Empty)
                {
                    return null;
                }
                if (_case == null)
                {
                    _case = new Case(CaseId);
                }
                return _case;
            }
        }

    }
}

/*
 * Describes one row linking a client to a case. It holds the two keys, a contact person key, a
 * decimal percentage, a three-valued ProDeo flag, integer role and alimony role codes, and three
 * strings for a reference and invoice addressees. Each value is a field object named after its
 * column: InitializeFields creates all ten, InitializeFieldList gathers them into _dataFields, and
 * CloneFields replaces every one with a clone taken from another record. The constructor sets the
 * table name from the crud singleton.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// The data type of a record in the table of <see cref="CaseClientRelationshipCrud"/>.
    /// </summary>
    public class CaseClientRelationship : RecordAbstract
    {
        private DataField<Guid> _clientId;
        private DataField<Guid> _caseId;
        private DataField<Guid> _contactPerson;
        private DataField<decimal> _percentage;
        private DataField<Trivalent> _proDeo;
        /// <summary>
        /// Role and AlimonyRole are stored as plain integers; nothing in this class gives the
        /// numbers a meaning or limits their range.
        /// </summary>
        private DataField<int> _role;
        private DataStringField _yourReference;
        private DataStringField _sendInvoiceTo;
        private DataStringField _sendInvoiceCc;
        private DataField<int> _alimonyRole;

        /// <remarks>
        /// Default constructor for a data record.
        /// </remarks>
        public CaseClientRelationship()
            : base()
        {
            RecordInformation.TableName = CaseClientRelationshipCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            _clientId = new DataField<Guid>("ClientGUID");
            _caseId = new DataField<Guid>("CaseGUID");
            _percentage = new DataField<decimal>("Percentage");
            _proDeo = new DataField<Trivalent>("ProDeo");
            _role = new DataField<int>("Role");
            _yourReference = new DataStringField("YourReference");
            _sendInvoiceTo = new DataStringField("SendInvoiceTo");
            _sendInvoiceCc = new DataStringField("SendInvoiceCc");
            // The contact person field is created last here although it is declared third; each
            // field is built on its own, so creation order has no effect.
            _contactPerson = new DataField<Guid>("ContactPersonGUID");
            _alimonyRole = new DataField<int>("AlimonyRole");
        }

        protected override void InitializeFieldList()
        {
            // The list puts _contactPerson ninth, after the invoice fields, so anything that walks
            // _dataFields meets the fields in this order rather than in declaration order.
            _dataFields = new List<IDataField>(3)
            {
                _clientId, _caseId, _percentage, _proDeo, _role,
                _yourReference, _sendInvoiceTo, _sendInvoiceCc,
                _contactPerson, _alimonyRole
            };
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException when the other record is not a
            // CaseClientRelationship.
            CloneFields((CaseClientRelationship)that);
        }

        protected void CloneFields(CaseClientRelationship that)
        {
            _clientId = that._clientId.Clone();
            _caseId = that._caseId.Clone();
            _percentage = that._percentage.Clone();
            _proDeo = that._proDeo.Clone();
            _role = that._role.Clone();
            _yourReference = that._yourReference.Clone();
            _sendInvoiceTo = that._sendInvoiceTo.Clone();
            _sendInvoiceCc = that._sendInvoiceCc.Clone();
            _contactPerson = that._contactPerson.Clone();
            _alimonyRole = that._alimonyRole.Clone();
        }

        public DataField<Guid> ClientId
        {
            get { return _clientId; }
        }
        public DataField<Guid> CaseId
        {
            get { return _caseId; }
        }
        public DataField<decimal> Percentage
        {
            get { return _percentage; }
        }
        public DataField<Trivalent> ProDeo
        {
            get { return _proDeo; }
        }
        public DataField<int> Role
        {
            get { return _role; }
        }
        public DataStringField YourReference
        {
            get { return _yourReference; }
        }
        public DataStringField SendInvoiceTo
        {
            get { return _sendInvoiceTo; }
        }
        public DataStringField SendInvoiceCc
        {
            get { return _sendInvoiceCc; }
        }
        /// <summary>
        /// ContactPersonId returns the _contactPerson field, whose column is ContactPersonGUID.
        /// </summary>
        public DataField<Guid> ContactPersonId
        {
            get { return _contactPerson; }
        }
        public DataField<int> AlimonyRole
        {
            get { return _alimonyRole; }
        }
    }
}

/*
 * Describes one tag with a Code, a Name, an int Color and nine bool AvailableFor flags, covering
 * relations, cases, activities, disbursements, invoices, concept invoices, reminders, deadlines
 * and escrow accounts. The constructor binds it to the table named by TagCrud.Instance.
 * InitializeFieldList registers the twelve fields in declaration order, and CloneFields replaces
 * each one with a clone from another TagData. The escrow flag is the only one whose column name
 * does not begin with AvailableFor.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.DataTypes
{
    class TagData : RecordAbstract
    {
        public TagData()
        {
            this.RecordInformation.TableName = TagCrud.Instance.TableName;
        }

        private DataStringField _code = new DataStringField("Code");
        private DataStringField _name = new DataStringField("Name");
        /// <summary>
        /// Color is held as an int column; this class does no conversion to or from a color type.
        /// </summary>
        private DataField<int> _color = new DataField<int>("Color");
        /// <summary>
        /// Each AvailableFor flag is its own bool column, and this class ties no flag to any other.
        /// </summary>
        private DataField<bool> _availableForRelations = new DataField<bool>("AvailableForRelations");
        private DataField<bool> _availableForCases = new DataField<bool>("AvailableForCases");
        private DataField<bool> _availableForActivities = new DataField<bool>("AvailableForActivities");
        private DataField<bool> _availableForDisbursements = new DataField<bool>("AvailableForDisbursements");
        private DataField<bool> _availableForInvoices = new DataField<bool>("AvailableForInvoices");
        private DataField<bool> _availableForConceptInvoices = new DataField<bool>("AvailableForConceptInvoices");
        private DataField<bool> _availableForReminders = new DataField<bool>("AvailableForReminders");
        private DataField<bool> _availableForDeadlines = new DataField<bool>("AvailableForDeadlines");
        /// <summary>
        /// The member and the property are named AvailableForEscrowAccount, but the column name
        /// given to the field is ForEscrowAccount.
        /// </summary>
        private DataField<bool> _availableForEscrowAccount = new DataField<bool>("ForEscrowAccount");

        protected override void InitializeFields()
        {
        }
        /// <summary>
        /// Adds the twelve fields in declaration order: code, name and color first, then the nine
        /// flags.
        /// </summary>
        protected override void InitializeFieldList()
        {
            _dataFields = new List<Norlania.DataAccess.AbstractClasses.IDataField>();
            _dataFields.Add(_code);
            _dataFields.Add(_name);
            _dataFields.Add(_color);
            _dataFields.Add(_availableForRelations);
            _dataFields.Add(_availableForCases);
            _dataFields.Add(_availableForActivities);
            _dataFields.Add(_availableForDisbursements);
            _dataFields.Add(_availableForInvoices);
            _dataFields.Add(_availableForConceptInvoices);
            _dataFields.Add(_availableForReminders);
            _dataFields.Add(_availableForDeadlines);
            _dataFields.Add(_availableForEscrowAccount);
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((TagData)that);
        }

        /// <summary>
        /// Each of the twelve fields is replaced by a clone of the field on that. A new flag has to
        /// be added to the declarations, to InitializeFieldList, to this method and as a property,
        /// or it will be left out of one of these steps.
        /// </summary>
        protected void CloneFields(TagData that)
        {
            _code = that._code.Clone();
            _name = that._name.Clone();
            _color = that._color.Clone();
            _availableForRelations = that._availableForRelations.Clone();
            _availableForCases = that._availableForCases.Clone();
            _availableForActivities = that._availableForActivities.Clone();
            _availableForDisbursements = that._availableForDisbursements.Clone();
            _availableForInvoices = that._availableForInvoices.Clone();
            _availableForConceptInvoices = that._availableForConceptInvoices.Clone();
            _availableForReminders = that._availableForReminders.Clone();
            _availableForDeadlines = that._availableForDeadlines.Clone();
            _availableForEscrowAccount = that._availableForEscrowAccount.Clone();
        }

        public DataStringField Code => _code;
        public DataStringField Name => _name;
        public DataField<int> Color => _color;
        public DataField<bool> AvailableForRelations => _availableForRelations;
        public DataField<bool> AvailableForCases => _availableForCases;
        public DataField<bool> AvailableForActivities => _availableForActivities;
        public DataField<bool> AvailableForDisbursements => _availableForDisbursements;
        public DataField<bool> AvailableForInvoices => _availableForInvoices;
        public DataField<bool> AvailableForConceptInvoices => _availableForConceptInvoices;
        public DataField<bool> AvailableForReminders => _availableForReminders;
        public DataField<bool> AvailableForDeadlines => _availableForDeadlines;
        public DataField<bool> AvailableForEscrowAccount => _availableForEscrowAccount;
    }
}

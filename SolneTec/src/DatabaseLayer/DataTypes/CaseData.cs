/*
 * Holds the column values of one case record as typed field objects, with the record's table name
 * set to "Cases". Each field object carries its column name; in the data layer's SQL the full
 * column name is the table name followed by it, as CasesDefaultLawyerGUID in the fixed-turnover
 * query. All 32 declared fields appear both in the list built by InitializeFieldList and in
 * CloneFields, so a new column needs a field, an entry in both methods and usually a property.
 * Properties hand out the field objects themselves, and values are read and set through their
 * Value.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class CaseData : RecordAbstract
    {
        private DataStringField _number = new DataStringField("Number");
        private DataStringField _archiveNumber = new DataStringField("ArchiveNumber");
        private DataStringField _name = new DataStringField("Name");
        /// <summary>
        /// Stored in the "DefaultLawyerGUID" column but exposed as EmployeeId; the fixed-turnover
        /// query falls back to this column when the invoice names no employee.
        /// </summary>
        private DataField<Guid> _employeeId = new DataField<Guid>("DefaultLawyerGUID");
        private DataField<Guid> _companyId = new DataField<Guid>("CompanyGUID");
        private DataField<Guid> _feePolicyId = new DataField<Guid>("FeePolicyGUID");
        /// <summary>
        /// Column "Type" holds a CaseType enumeration value.
        /// </summary>
        private DataField<CaseType> _caseType = new DataField<CaseType>("Type");
        private DataField<int> _phase = new DataField<int>("Phase");
        /// <summary>
        /// Column and property are named IsWidPlichtig, while the field is _identificationRequired.
        /// </summary>
        private DataField<bool> _identificationRequired = new DataField<bool>("IsWidPlichtig");
        private DataStringField _caseFolder = new DataStringField("Folder");
        /// <summary>
        /// The column string is "Fixedfee"; the property is FixedFee.
        /// </summary>
        private DataField<decimal> _caseFixedFee = new DataField<decimal>("Fixedfee");
        private DataStringField _rechterCommissaris = new DataStringField("RechterCommissaris");
        /// <summary>
        /// Column "VerdictDate", exposed as DateOfVerdict.
        /// </summary>
        private DataField<DateTime> _verdictDate = new DataField<DateTime>("VerdictDate");
        private DataStringField _insolvencyNumber = new DataStringField("InsolvencyNumber");
        private DataStringField _court = new DataStringField("Court");
        private DataField<decimal> _boedelFactor = new DataField<decimal>("BoedelFactor");
        private DataField<Trivalent> _isProDeo = new DataField<Trivalent>("IsProDeo");
        private DataField<bool> _billSeparately = new DataField<bool>("BillSeparately");
        private DataField<bool> _showForPeriodBilling = new DataField<bool>("ShowForPeriodBilling");
        private DataStringField _yourReference = new DataStringField("YourReference");
        private DataStringField _documentsFolder = new DataStringField("DocumentsFolder");
        /// <summary>
        /// The column string is "CategaryGUID" while the property is CategoryId, so anything
        /// matching by column name needs that spelling.
        /// </summary>
        private DataField<Guid> _categoryId = new DataField<Guid>("CategaryGUID");
        private DataField<decimal> _boedelActief = new DataField<decimal>("BoedelActief");
        private DataField<decimal> _beschikbaarBoedelActief = new DataField<decimal>("BeschikbaarBoedelactief");
        private DataField<bool> _wwft = new DataField<bool>("Wwft");
        private DataStringField _memo = new DataStringField("Memo");
        private DataStringField _prosecutionNumber = new DataStringField("ProsecutionNumber");
        private DataStringField _procedureNumber = new DataStringField("ProcedureNumber");
        /// <summary>
        /// A long rather than a Guid, unlike the other id fields here.
        /// </summary>
        private DataField<long> _tiqTimeId = new DataField<long>("TiqTimeId");
        private DataField<DateTime> _startDate = new DataField<DateTime>("StartDate");
        private DataField<DateTime> _archiveDate = new DataField<DateTime>("ArchiveDate");
        private DataField<DateTime> _startDateSubscription = new DataField<DateTime>("StartDateSubscription");

        /// <summary>
        /// "Cases" is the prefix seen in full column names such as CasesGUID in the fixed-turnover
        /// join.
        /// </summary>
        public CaseData()
        {
            RecordInformation.TableName = "Cases";
        }

        /// <summary>
        /// ShowForPeriodBilling is the only field given a starting value here (true); every other
        /// field keeps the default of its field type.
        /// </summary>
        protected override void InitializeFields()
        {
            _showForPeriodBilling.Value = true;
        }

        /// <summary>
        /// Builds a new list with all 32 fields. The order differs slightly from the declarations,
        /// as BeschikbaarBoedelactief comes after ProcedureNumber here, so a new field must be
        /// added explicitly; declaring it is not enough.
        /// </summary>
        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>();
            _dataFields.Add(_number);
            _dataFields.Add(_archiveNumber);
            _dataFields.Add(_name);
            _dataFields.Add(_employeeId);
            _dataFields.Add(_companyId);
            _dataFields.Add(_feePolicyId);
            _dataFields.Add(_caseType);
            _dataFields.Add(_phase);
            _dataFields.Add(_identificationRequired);
            _dataFields.Add(_caseFolder);
            _dataFields.Add(_caseFixedFee);
            _dataFields.Add(_rechterCommissaris);
            _dataFields.Add(_verdictDate);
            _dataFields.Add(_insolvencyNumber);
            _dataFields.Add(_court);
            _dataFields.Add(_boedelFactor);
            _dataFields.Add(_isProDeo);
            _dataFields.Add(_billSeparately);
            _dataFields.Add(_showForPeriodBilling);
            _dataFields.Add(_yourReference);
            _dataFields.Add(_documentsFolder);
            _dataFields.Add(_categoryId);
            _dataFields.Add(_boedelActief);
            _dataFields.Add(_wwft);
            _dataFields.Add(_memo);
            _dataFields.Add(_prosecutionNumber);
            _dataFields.Add(_procedureNumber);
            _dataFields.Add(_beschikbaarBoedelActief);
            _dataFields.Add(_tiqTimeId);
            _dataFields.Add(_startDate);
            _dataFields.Add(_archiveDate);
            _dataFields.Add(_startDateSubscription);
        }

        /// <summary>
        /// The cast throws InvalidCastException when the source is not a CaseData.
        /// </summary>
        protected override void CloneFields(IData that)
        {
            CloneFields((CaseData)that);
        }

        /// <summary>
        /// Replaces each of the 32 field references with the Clone() of the source's matching field
        /// rather than taking the source's field objects; a field left out here keeps its own value
        /// after a clone.
        /// </summary>
        protected void CloneFields(CaseData that)
        {
            _number = that._number.Clone();
            _archiveNumber = that._archiveNumber.Clone();
            _name = that._name.Clone();
            _employeeId = that._employeeId.Clone();
            _companyId = that._companyId.Clone();
            _feePolicyId = that._feePolicyId.Clone();
            _caseType = that._caseType.Clone();
            _phase = that._phase.Clone();
            _identificationRequired = that._identificationRequired.Clone();
            _caseFolder = that._caseFolder.Clone();
            _caseFixedFee = that._caseFixedFee.Clone();
            _rechterCommissaris = that._rechterCommissaris.Clone();
            _verdictDate = that._verdictDate.Clone();
            _boedelFactor = that._boedelFactor.Clone();
            _insolvencyNumber = that._insolvencyNumber.Clone();
            _court = that._court.Clone();
            _isProDeo = that._isProDeo.Clone();
            _billSeparately = that._billSeparately.Clone();
            _showForPeriodBilling = that._showForPeriodBilling.Clone();
            _yourReference = that._yourReference.Clone();
            _documentsFolder = that._documentsFolder.Clone();
            _categoryId = that._categoryId.Clone();
            _boedelActief = that._boedelActief.Clone();
            _wwft = that._wwft.Clone();
            _memo = that._memo.Clone();
            _prosecutionNumber = that._prosecutionNumber.Clone();
            _procedureNumber = that._procedureNumber.Clone();
            _beschikbaarBoedelActief = that._beschikbaarBoedelActief.Clone();
            _tiqTimeId = that._tiqTimeId.Clone();
            _startDate = that._startDate.Clone();
            _archiveDate = that._archiveDate.Clone();
            _startDateSubscription = that._startDateSubscription.Clone();
        }

        /// <summary>
        /// Returns the field object, not its value, so a caller setting Value changes this record.
        /// </summary>
        public DataStringField Number
        {
            get { return _number; }
        }

        public DataStringField ArchiveNumber
        {
            get { return _archiveNumber; }
        }

        public DataStringField Name
        {
            get { return _name; }
        }

        public DataField<Guid> EmployeeId
        {
            get { return _employeeId; }
        }

        public DataField<Guid> CompanyId
        {
            get { return _companyId; }
        }

        public DataField<Guid> FeePolicyId
        {
            get { return _feePolicyId; }
        }

        public DataField<CaseType> Type
        {
            get { return _caseType; }
        }

        public DataField<int> Phase
        {
            get { return _phase; }
        }

        /// <summary>
        /// Backed by _identificationRequired.
        /// </summary>
        public DataField<bool> IsWidPlichtig
        {
            get { return _identificationRequired; }
        }

        public DataStringField CaseFolder
        {
            get { return _caseFolder; }
        }

        /// <summary>
        /// Backed by the "Fixedfee" column.
        /// </summary>
        public DataField<decimal> FixedFee
        {
            get { return _caseFixedFee; }
        }

        public DataField<DateTime> StartDateSubscription
        {
            get { return _startDateSubscription; }
        }

        public DataStringField RechterCommissaris
        {
            get { return _rechterCommissaris; }
        }

        public DataStringField Court
        {
            get { return _court; }
        }

        /// <summary>
        /// Backed by the "VerdictDate" column.
        /// </summary>
        public DataField<DateTime> DateOfVerdict
        {
            get { return _verdictDate; }
        }

        public DataField<decimal> BoedelFactor
        {
            get { return _boedelFactor; }
        }

        public DataStringField InsolvencyNumber
        {
            get { return _insolvencyNumber; }
        }

        public DataField<Trivalent> IsProDeo
        {
            get { return _isProDeo; }
        }

        public DataField<bool> BillSeparately
        {
            get { return _billSeparately; }
        }

        /// <summary>
        /// Starts as true on a new record, set in InitializeFields.
        /// </summary>
        public DataField<bool> ShowForPeriodBilling
        {
            get { return _showForPeriodBilling; }
        }

        public DataStringField YourReference
        {
            get { return _yourReference; }
        }

        public DataStringField DocumentsFolder
        {
            get { return _documentsFolder; }
        }

        public DataField<Guid> CategoryId
        {
            get { return _categoryId; }
        }

        public DataField<decimal> BoedelActief
        {
            get { return _boedelActief; }
        }

        /// <summary>
        /// Property and column are both spelled BeschikbaarBoedelactief, while the field is
        /// _beschikbaarBoedelActief.
        /// </summary>
        public DataField<decimal> BeschikbaarBoedelactief
        {
            get { return _beschikbaarBoedelActief; }
        }

        public DataField<bool> Wwft
        {
            get { return _wwft; }
        }

        public DataStringField Memo
        {
            get { return _memo; }
        }

        public DataStringField ProsecutionNumber
        {
            get { return _prosecutionNumber; }
        }

        public DataStringField ProcedureNumber
        {
            get { return _procedureNumber; }
        }

        /// <summary>
        /// Holds a long value.
        /// </summary>
        public DataField<long> TiqTimeId
        {
            get { return _tiqTimeId; }
        }
    }
}

/*
 * Represents one salary request record for a case and implements IRecofaRequestData. It holds the
 * request date, the GerealiseerdActief, BeschikbaarActief and Boedelfactor figures, a begin and
 * end date, total salary, total amount, extra hours and a Retainers string. All eleven fields are
 * created by their initializers, so InitializeFields has nothing to do. InitializeFieldList
 * registers the fields in declaration order into a list presized to eleven, and CloneFields
 * assigns each field from another instance.
 */
using SolneTec.DatabaseLayer.DataCrud;
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class RecofaSalaryRequestData : RecordAbstract, IRecofaRequestData
    {
        /// <summary>
        /// Initializers run before any constructor code, including the base constructor, so these
        /// fields exist whenever the virtual initializers are called.
        /// </summary>
        DataField<Guid> _caseId = new DataField<Guid>( "CaseGUID");
        DataField<DateTime> _date = new DataField<DateTime>( "Date");
        DataField<decimal> _gerealiseerdActief = new DataField<decimal> ( "GerealiseerdActief");
        DataField<decimal> _beschikbaarActief = new DataField<decimal> ( "BeschikbaarActief");
        DataField<decimal> _boedelfactor = new DataField<decimal> ( "Boedelfactor");
        DataField<DateTime> _beginDate = new DataField<DateTime> ( "BeginDate");
        DataField<DateTime> _endDate = new DataField<DateTime> ( "EndDate");
        DataField<decimal> _totalSalary = new DataField<decimal> ( "TotalSalary");
        DataField<decimal> _totalAmount = new DataField<decimal> ( "TotalAmount");
        /// <summary>
        /// Extra hours are a decimal, so fractional hours can be stored.
        /// </summary>
        DataField<decimal> _extraHours = new DataField<decimal> ( "ExtraHours" );
        DataStringField _retainers = new DataStringField ( "Retainers");

        public RecofaSalaryRequestData()
        {
            RecordInformation.TableName = RecofaSalaryRequestCrud.Instance.TableName;
        }
        
        protected override void InitializeFields()
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException for any other IData type.
        /// </summary>
        protected override void CloneFields(IData that)
        {
            CloneFields( (RecofaSalaryRequestData)that );
        }

        protected void CloneFields ( RecofaSalaryRequestData that )
        {
            _caseId = that._caseId;
            _date = that._date;
            _gerealiseerdActief = that._gerealiseerdActief;
            _beschikbaarActief = that._beschikbaarActief;
            _boedelfactor = that._boedelfactor;
            _beginDate = that._beginDate;
            _endDate = that._endDate;
            _totalSalary = that._totalSalary;
            _totalAmount = that._totalAmount;
            _extraHours = that._extraHours;
            _retainers = that._retainers;
        }

        protected override void InitializeFieldList()
        {
            // A capacity of 11 matches the number of Add calls below, and adding another field
            // without raising it only makes the list grow.
            _dataFields = new List<IDataField>(11);
            _dataFields.Add( _caseId );
            _dataFields.Add( _date );
            _dataFields.Add( _gerealiseerdActief );
            _dataFields.Add( _beschikbaarActief );
            _dataFields.Add( _boedelfactor );
            _dataFields.Add( _beginDate );
            _dataFields.Add( _endDate );
            _dataFields.Add( _totalSalary );
            _dataFields.Add( _totalAmount );
            _dataFields.Add( _extraHours );
            _dataFields.Add( _retainers );
        }

        /// <summary>
        /// The properties return the field objects, so callers set values on this record through
        /// them.
        /// </summary>
        public DataField<DateTime> Date
        {
            get { return _date; }
        }
        
        public DataField<Guid> CaseId
        {
            get { return _caseId; }
        }
        
        public DataField<decimal> GerealiseerdActief
        {
            get { return _gerealiseerdActief; }
        }
        
        public DataField<decimal> BeschikbaarActief
        {
            get { return _beschikbaarActief; }
        }
        
        public DataField<decimal> Boedelfactor
        {
            get { return _boedelfactor; }
        }
    
        public DataField<DateTime> BeginDate
        {
            get { return _beginDate; }
        }
        
        public DataField<DateTime> EndDate
        {
            get { return _endDate; }
        }
            
        public DataField<decimal> TotalSalary
        {
            get { return _totalSalary; }
        }
        
        public DataField<decimal> TotalAmount
        {
            get { return _totalAmount; }
        }
        
        public DataField<decimal> ExtraHours
        {
            get { return _extraHours; }
        }
        
        public DataStringField Retainers
        {
            get { return _retainers; }
        }
    }
}

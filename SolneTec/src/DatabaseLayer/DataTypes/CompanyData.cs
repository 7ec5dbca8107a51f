/*
 * Holds one company record as ten string columns: name, code, two bank accounts, two BIC values,
 * two IBAN values, a VAT number and a trade register number. The constructor binds the record to
 * the table named by CompanyCrud.Instance. InitializeFieldList hands the ten fields to the
 * inherited _dataFields list, and CloneFields replaces them with clones taken from another
 * CompanyData. Each public property returns the field held in the matching private member.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.DataTypes
{
    class CompanyData : RecordAbstract
    {
        /// <summary>
        /// The fields are created in their initializers, which C# runs before any constructor body,
        /// so they already exist when the constructor runs and InitializeFields has nothing left to
        /// do.
        /// </summary>
        private DataStringField _name = new DataStringField("CompanyName");
        private DataStringField _code = new DataStringField("CompanyCode");
        private DataStringField _bankAccount1 = new DataStringField("BankAccount1");
        private DataStringField _bankAccount2 = new DataStringField("BankAccount2");
        private DataStringField _bic1 = new DataStringField("Bic1");
        private DataStringField _bic2 = new DataStringField("Bic2");
        private DataStringField _iban1 = new DataStringField("Iban1");
        private DataStringField _iban2 = new DataStringField("Iban2");
        private DataStringField _vatNumber = new DataStringField("VatNumber");
        private DataStringField _tradeRegisterNumber = new DataStringField("TradeRegisterNumber");

        public CompanyData()
        {
            // The table name is read from the CRUD singleton, so the record and its CRUD class use
            // one shared table name.
            this.RecordInformation.TableName = CompanyCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
        }

        /// <summary>
        /// The list order is the order in which the columns are registered: CompanyName first and
        /// TradeRegisterNumber last.
        /// </summary>
        protected override void InitializeFieldList()
        {
            _dataFields = new List<Norlania.DataAccess.AbstractClasses.IDataField>();
            _dataFields.Add(_name);
            _dataFields.Add(_code);
            _dataFields.Add(_bankAccount1);
            _dataFields.Add(_bankAccount2);
            _dataFields.Add(_bic1);
            _dataFields.Add(_bic2);
            _dataFields.Add(_iban1);
            _dataFields.Add(_iban2);
            _dataFields.Add(_vatNumber);
            _dataFields.Add(_tradeRegisterNumber);
        }

        /// <summary>
        /// The IData is cast to CompanyData, so a record of any other type throws
        /// InvalidCastException before any field is replaced.
        /// </summary>
        protected override void CloneFields(IData that)
        {
            CloneFields((CompanyData)that);
        }

        /// <summary>
        /// Each of the ten members is replaced with the Clone() result of the matching field on
        /// that. _dataFields keeps the field objects it was given unless InitializeFieldList runs
        /// again.
        /// </summary>
        protected void CloneFields(CompanyData that)
        {
            _name = that._name.Clone();
            _code = that._code.Clone();
            _bankAccount1 = that._bankAccount1.Clone();
            _bankAccount2 = that._bankAccount2.Clone();
            _bic1 = that._bic1.Clone();
            _bic2 = that._bic2.Clone();
            _iban1 = that._iban1.Clone();
            _iban2 = that._iban2.Clone();
            _vatNumber = that._vatNumber.Clone();
            _tradeRegisterNumber = that._tradeRegisterNumber.Clone();
        }

        public DataStringField Name => _name;
        public DataStringField Code => _code;
        public DataStringField BankAccount1 => _bankAccount1;
        public DataStringField BankAccount2 => _bankAccount2;
        public DataStringField Bic1 => _bic1;
        public DataStringField Bic2 => _bic2;
        public DataStringField Iban1 => _iban1;
        public DataStringField Iban2 => _iban2;
        public DataStringField VatNumber => _vatNumber;
        public DataStringField TradeRegisterNumber => _tradeRegisterNumber;
    }
}

/*
 * Business object for the company record (CompanyData). It holds name, code, VAT and trade
 * register numbers, and two bank accounts each with BIC and IBAN. Reads, writes and deletes go
 * through the CompanyCrud singleton. As a letter sender it gives its full name as the sender name.
 * Phone number and email are held only in this object, not in the record, so Save does not store
 * them and they start empty on every new instance.
 */
using System;
using Norlania.Library.DataTypes;
using Norlania.DataAccess;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.GUI;
using Norlania.BusinessLogic;
using Internationalization;
using static Internationalization.I;

namespace SolneTec.BusinessLayer.Entities
{
    public class Company : IBusinessObject, ILetterSender
    {
        private CompanyData _data;
        private string _phoneNumber = string.Empty;
        private string _email = string.Empty;

        /// <summary>
        /// Creates new object
        /// </summary>
        public Company()
        {
            // Starts from an empty record. Nothing is stored until Save.
            _data = new CompanyData();
        }

        /// <summary>
        /// Retrieves an object
        /// </summary>
        /// <param name="id"></param>
        public Company(Guid id)
        {
            _data = CompanyCrud.Instance.Read(id);
        }

        /// <summary>
        /// Internal use only
        /// </summary>
        /// <param name="data"></param>
        internal Company(CompanyData data)
        {
            _data = data;
        }


        #region IBusinessObjects implementation

        public Guid Id
        {
            get { return _data.RecordInformation.Id; }
        }

        public void Delete()
        {
            // Removes the stored company by Id right away.
            CompanyCrud.Instance.Delete(Id);
        }

        public void Save()
        {
            CompanyCrud.Instance.Write(_data);
        }

        /// <summary>
        /// Opens an existing company
        /// </summary>
        /// <param name="id"></param>
        public void Open(Guid id)
        {
            _data = CompanyCrud.Instance.Read(id);
        }

        /// <summary>
        /// Checks whether the provided data is consistent
        /// </summary>
        /// <returns></returns>
        public DataValidation Validate()
        {
            DataValidation valSum = new DataValidation();
            // Null or empty fails. A name of only spaces passes, because only Length is checked.
            if (_data.Name.Value == null || _data.Name.Value.Length == 0)
            {
                valSum.AddMessage(T("U heeft geen naam ingevuld."), DataValidationEnumeration.DataInvalid);
            }
            if (_data.Code.Value == null || _data.Code.Value.Length == 0)
            {
                valSum.AddMessage(T("U heeft geen afkorting / code ingevuld."), DataValidationEnumeration.DataInvalid);
            }

            // Field lengths are checked against CompanyCrud's limits.
            valSum.ValidateMaxLength(SolneTec.DatabaseLayer.DataCrud.CompanyCrud.Instance, this._data);
            return valSum;
        }
        #endregion

        public void SetData(IData data)
        {
            _data = (CompanyData)data;
        }

        public string FullName
        {
            get { return _data.Name.Value; }
            set { _data.Name.Value = value; }
        }

        public string VatNumber
        {
            get { return _data.VatNumber.Value; }
            set { _data.VatNumber.Value = value; }
        }

        public string BankAccount1
        {
            get { return _data.BankAccount1.Value; }
            set { _data.BankAccount1.Value = value; }
        }

        public string BankAccount2
        {
            get { return _data.BankAccount2.Value; }
            set { _data.BankAccount2.Value = value; }
        }


        public string Bic1
        {
            get { return _data.Bic1.Value; }
            set { _data.Bic1.Value = value; }
        }


        public string Bic2
        {
            get { return _data.Bic2.Value; }
            set { _data.Bic2.Value = value; }
        }
        public string Iban1
        {
            get { return _data.Iban1.Value; }
            set { _data.Iban1.Value = value; }
        }


        public string Iban2
        {
            get { return _data.Iban2.Value; }
            set { _data.Iban2.Value = value; }
        }

        public string ShortName
        {
            // ShortName is the record's Code field, which Validate requires.
            get { return _data.Code.Value; }
            set { _data.Code.Value = value; }
        }

        public string PhoneNumber
        {
            // Kept only in this object, outside _data, so Save does not persist it and Open leaves
            // it unchanged. Email works the same way.
            get { return this._phoneNumber; }
            set { this._phoneNumber = value; }
        }

        public string Email
        {
            get { return this._email; }
            set { this._email = value; }
        }


        public string TradeRegisterNumber
        {
            get{return _data.TradeRegisterNumber.Value;}
            set{_data.TradeRegisterNumber.Value=value;}
        }


        public string SenderName
        {
            // The letter sender name is always the company's full name.
            get { return FullName; }
        }

        public override string ToString()
        {
            // Used wherever the company is shown as text: the code and the full name, joined by "
            // - ".
            return StringTools.JoinSkipEmpty(" - ", new string[] { ShortName, FullName });
        }
    }
}

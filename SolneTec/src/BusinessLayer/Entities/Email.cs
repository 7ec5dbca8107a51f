/*
 * Wraps one EmailData record and exposes its To, CC and BCC fields read-only. The class has no
 * setters, so other values can only arrive through SetData or Open. Deleting, saving and length
 * validation are passed to the EmailCrud singleton.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// A stored e-mail of an invoice or reminder (table Emails); its addresses are read when the
    /// invoice or reminder is sent again.
    /// </summary>
    public class Email : IBusinessObject
    {
        private EmailData _data;

        public Email()
        {
            // Starts from a fresh record from Create; its address values are whatever Create
            // gives, since no setter exists.
            _data = EmailCrud.Instance.Create();
        }

        public Guid Id
        {
            get { return _data.RecordInformation.Id; }
        }

        public void Delete()
        {
            // Deletes by this record's Id; the record in memory is kept.
            EmailCrud.Instance.Delete(this.Id);
        }

        public void Save()
        {
            EmailCrud.Instance.Write(_data);
        }

        public void Open(Guid id)
        {
            _data = EmailCrud.Instance.Read(id);
        }

        public void SetData(IData data)
        {
            _data = (EmailData)data;
        }

        public DataValidation Validate()
        {
            var validation = new DataValidation();
            validation.ValidateMaxLength(EmailCrud.Instance, _data);
            return validation;
        }

        public string To
        {
            get { return _data.To.Value; }
        }

        public string CC
        {
            get { return _data.CC.Value; }
        }

        public string BCC
        {
            get { return _data.BCC.Value; }
        }
    }
}

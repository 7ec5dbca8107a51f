/*
 * Wraps one ThirdPartyPaymentData record, a dated amount with a description, a case id and an
 * invoice payment id, persisted through the ThirdPartyPaymentCrud singleton. Tags are not part of
 * that record: AddTag, RemoveTag and GetAllTags read and write separate link rows through
 * EscrowAccountTagCrud, filtered by tag id and this payment's Id. Those link writes happen
 * immediately rather than on Save. The related Case and the tag list are loaded lazily and then
 * kept in fields.
 */
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public class ThirdPartyPayment : IBusinessObject, ITaggable
    {
        private DatabaseLayer.DataTypes.ThirdPartyPaymentData _data;
        List<Tag> _tagsList;
        private string _tags;
        /// <summary>
        /// _case holds the Case loaded from CaseId, _tagsList the tags read on the first
        /// GetAllTags, and _tags a free text value exposed through Tags with no link to the tag
        /// rows.
        /// </summary>
        private Case _case;

        public ThirdPartyPayment()
        {
            _data = ThirdPartyPaymentCrud.Instance.Create();
        }

        public ThirdPartyPayment(Guid id)
        {
            _data = DatabaseLayer.DataCrud.ThirdPartyPaymentCrud.Instance.Read(id);
        }

        internal ThirdPartyPayment(ThirdPartyPaymentData data)
        {
            // Goes through SetData, so data must be a ThirdPartyPaymentData or the cast throws.
            SetData(data);
        }

        public DateTime Date
        {
            get { return _data.Date.Value; }
            set { _data.Date.Value = value; }
        }

        public Guid CaseId
        {
            get { return _data.CaseId.Value; }
            set { _data.CaseId.Value = value; }
        }

        public Case Case
        {
            get
            {
                // The first read builds the Case from CaseId and keeps it for later reads. Setting
                // Case stores the object and copies its Id into CaseId, and a null value throws
                // NullReferenceException.
                if (_case == null)
                {
                    _case = new Case(this.CaseId);
                }
                return _case;
            }
            set
            {
                _case = value;
                this.CaseId = _case.Id;
            }
        }

        public decimal Amount
        {
            get { return _data.Amount.Value; }
            set { _data.Amount.Value = value; }
        }

        public string Description
        {
            get { return _data.Description.Value; }
            set { _data.Description.Value = value; }
        }

        public Guid InvoicePaymentId
        {
            get { return _data.InvoicePaymentId.Value; }
            set { _data.InvoicePaymentId.Value = value; }
        }

        public void AddTag(Tag tag)
        {
            // The existence check means a second AddTag for the same tag finds the link row and
            // writes nothing. Otherwise a new link row is created by the CRUD object, given the
            // tag and payment ids, and written at once.
            if (EscrowAccountTagCrud.Instance.ReadList(new ThirdPartyPaymentTagFilter { TagId = tag.Id, PaymentId = this.Id }).Count == 0)
            {
                var data = DatabaseLayer.DataCrud.EscrowAccountTagCrud.Instance.Create();
                data.TagId.Value = tag.Id;
                data.PaymentId.Value = this.Id;
                DatabaseLayer.DataCrud.EscrowAccountTagCrud.Instance.Write(data);
            }
        }

        public void RemoveTag(Tag tag)
        {
            // Deletes every link row matching this tag and payment, so duplicates go too; with no
            // matching row nothing happens.
            var list = DatabaseLayer.DataCrud.EscrowAccountTagCrud.Instance.ReadList(new ThirdPartyPaymentTagFilter {TagId = tag.Id, PaymentId = this.Id });
            foreach (var data in list)
            {
                DatabaseLayer.DataCrud.EscrowAccountTagCrud.Instance.Delete(data.RecordInformation.Id);
            }
        }

        public ICollection<Tag> GetAllTags()
        {
            // The list is filled once from all link rows for this payment, each turned into a Tag
            // read by its TagId, and the same list is returned on every later call.
            if (_tagsList == null)
            {
                _tagsList = new List<Tag>();
                var list = DatabaseLayer.DataCrud.EscrowAccountTagCrud.Instance.ReadList(new ThirdPartyPaymentTagFilter { PaymentId = this.Id });
                foreach (EscrowAccountTagData data in list)
                {
                    _tagsList.Add(new Tag(data.TagId.Value));
                }
            }
            return _tagsList;
        }

        public bool ContainsTag(Tag tag)
        {
            // Matches by Id against the list from GetAllTags, so the first call may read from the
            // database.
            var tags = this.GetAllTags();
            foreach (var t in tags)
            {
                if (t.Id == tag.Id)
                {
                    return true;
                }
            }
            return false;
        }

        public string Tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

        public static void Delete(Guid id)
        {
            DatabaseLayer.DataCrud.ThirdPartyPaymentCrud.Instance.Delete(id);
        }

        public void Delete()
        {
            // A payment without a record returns quietly here instead of throwing when Id is read.
            if (_data == null)
            {
                return;
            }
            DatabaseLayer.DataCrud.ThirdPartyPaymentCrud.Instance.Delete(this.Id);
        }

        public Guid Id
        {
            get { return _data.RecordInformation.Id; }
        }

        public void Open(Guid id)
        {
            _data = DatabaseLayer.DataCrud.ThirdPartyPaymentCrud.Instance.Read(id);
        }

        public void Save()
        {
            // Writes only the payment record; tag links are written separately by AddTag and
            // RemoveTag.
            DatabaseLayer.DataCrud.ThirdPartyPaymentCrud.Instance.Write(_data);
        }

        public void SetData(IData data)
        {
            _data = (DatabaseLayer.DataTypes.ThirdPartyPaymentData)data;
        }

        public DataValidation Validate()
        {
            var validation = new DataValidation();
            validation.ValidateMaxLength(DatabaseLayer.DataCrud.ThirdPartyPaymentCrud.Instance, _data);
            return validation;
        }
    }
}

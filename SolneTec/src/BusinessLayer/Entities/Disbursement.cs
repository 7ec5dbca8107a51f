using System;
using System.Collections.Generic;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataFilters;
using Norlania.BusinessLogic;
using Internationalization;
using SolneTec.DatabaseLayer.DataQueryReaders;

namespace SolneTec.BusinessLayer.Entities
{

    /// <summary>
    /// Expense booked on a case, with a VAT percentage and tags, and exposed through the shared
    /// activity/disbursement base with client relationships.
    /// </summary>
    public class Disbursement : ActivityOrDisbursement<DisbursementClient>, IDeletableBusinessObject, IDisbursement, ITaggable
    {
        private DisbursementData _data;
        /// <summary>
        /// Use this property to access the db data.
        /// </summary>
        protected override IActivityOrDisbursementData Data { get => (IActivityOrDisbursementData)_data; set => _data = (DisbursementData)value; }
        /// <summary>
        /// Constructs a new empty <see cref="Disbursement">Disbursement</see>.
        /// </summary>
        public Disbursement()
        {
            _data = DisbursementCrud.Instance.Create();
            _crud = DisbursementCrud.Instance;
        }
        /// <summary>
        /// Constructs a new <see cref="Disbursement">Disbursement</see> based on the Disbursement with given Id.
        /// </summary>
        /// <param name="id">The Id of the <see cref="Disbursement">Disbursement</see>.</param>
        public Disbursement(Guid id)
        {
            _data = DisbursementCrud.Instance.Read(id);
            _crud = DisbursementCrud.Instance;
        }

        internal Disbursement(DisbursementData data)
        {
            _data = data;
            _crud = DisbursementCrud.Instance;
        }
        internal Disbursement(Norlania.DataAccess.AbstractClasses.IData data)
        {
            _data = (DisbursementData)data;
            _crud = DisbursementCrud.Instance;
        }

        /// <summary>
        /// Gets or sets the amount of this <see cref="Disbursement">Disbursement</see>.
        /// </summary>
        public decimal Amount { get => _data.Amount.Value; set => _data.Amount.Value = value; }
        /// <summary>
        /// Gets or sets the vat percentage of this <see cref="Disbursement">Disbursement</see>.
        /// </summary>
        public decimal VatPercentage { get => _data.VatPercentage.Value; set => _data.VatPercentage.Value = value; }

        /// <summary>
        /// Get the total amount of this <see cref="Disbursement">Disbursement</see>.
        /// </summary>
        public decimal TotalAmount => Decimal.Round(_data.Amount.Value * (1 + _data.VatPercentage.Value), 2, MidpointRounding.AwayFromZero);
        /// <summary>
        /// Validates deleting.
        /// </summary>
        /// <returns>A <see cref="DataValidation">DataValidation</see> instance.</returns>
        public DataValidation DeleteValidation()
        {
            DataValidation validation = new DataValidation();

            // The 0.005 margin keeps rounding residue in PercentageIsBilled from blocking
            // deletion; any real partial billing above it is an error.
            if (PercentageIsBilled > 0.005M)
            {
                validation.AddMessage(I.T("Dit verschot '{0}' is reeds voor een deel gedeclareerd. U kunt deze dus niet verwijderen.", this.Description),
                    DataValidationEnumeration.DataInvalid);
            }

            // The confirmation question is only added when no error was raised, so a blocked
            // delete never asks the user to confirm.
            if (validation.Validation == DataValidationEnumeration.DataOK)
            {
                validation.AddMessage(I.T("Weet u zeker dat u dit verschot '{0}' wilt verwijderen?", this.Description),
                    DataValidationEnumeration.DataWarning);
            }
            return validation;
        }
        /// <summary>
        /// Deletes a <see cref="Disbursement">Disbursement</see>
        /// </summary>
        /// <param name="disbursementId">Id of the disbursement to delete.</param>
        public static void Delete(Guid disbursementId)
        {
            DisbursementCrud.Instance.Delete(disbursementId);
        }

        /// <summary>
        /// Called in constructor to insert client relationships.
        /// </summary>
        protected override void InitRelationships()
        {
            // Relationships are loaded once; later calls keep the existing set instead of
            // rereading the clients.
            if (_relationships != null) { return; }
            InitRelationships(DisbursementClientAndRelationshipReader.Instance.GetClientsByDisbursementId(this.Id));
        }

        /// <summary>
        /// Cached on first GetAllTags and never refreshed, so AddTag and RemoveTag on the same
        /// instance leave it stale.
        /// </summary>
        private List<Tag> _tagsList;
        /// <summary>
        /// Plain string holder, not derived from the tag records and not written by AddTag or
        /// RemoveTag.
        /// </summary>
        private string _tags;

        /// <summary>
        /// Adds a tag.
        /// </summary>
        public void AddTag(Tag tag)
        {
            DisbursementTagCrud crud = DisbursementTagCrud.Instance;
            DisbursementTagFilter filter = new DisbursementTagFilter()
            {
                TagId = tag.Id,
                DisbursementId = this.Id,
            };
            var tags = crud.ReadList(filter);
            // Writes only when no link for this tag and disbursement exists, so adding a tag twice
            // stores one record.
            if (tags.Count == 0)
            {
                DisbursementTagData data = DisbursementTagCrud.Instance.Create();
                data.TagId.Value = tag.Id;
                data.DisbursementId.Value = this.Id;
                DisbursementTagCrud.Instance.Write(data);
            }
        }
        /// <summary>
        /// Removes a tag.
        /// </summary>
        public void RemoveTag(Tag tag)
        {
            DisbursementTagCrud crud = DisbursementTagCrud.Instance;
            DisbursementTagFilter filter = new DisbursementTagFilter()
            {
                TagId = tag.Id,
                DisbursementId = this.Id,
            };
            // Removes every matching link, so duplicates stored earlier are all cleared; no match
            // means nothing happens.
            foreach (DisbursementTagData data in crud.ReadList(filter))
            {
                DisbursementTagCrud.Instance.Delete(data.RecordInformation.Id);
            }
        }
        /// <summary>
        /// Gets all tags.
        /// </summary>
        public ICollection<Tag> GetAllTags()
        {
            // return all tags
            if (_tagsList == null)
            {
                _tagsList = new List<Tag>();
                DisbursementTagCrud crud = DisbursementTagCrud.Instance;
                DisbursementTagFilter filter = new DisbursementTagFilter()
                {
                    DisbursementId = this.Id,
                };
                foreach (DisbursementTagData data in crud.ReadList(filter))
                {
                    // Builds one Tag per link record by id, each constructed separately.
                    _tagsList.Add(new Tag(data.TagId.Value));
                }
            }
            return _tagsList;

        }


        /// <summary>
        /// Returns true when this object contains the indicated tag.
        /// </summary>
        public bool ContainsTag(Tag tag)
        {
            // Compares by Id, since Tag instances built here differ from the caller's.
            foreach (Tag foreachTag in GetAllTags())
            {
                if (foreachTag.Id == tag.Id)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets or sets the tags as a string.
        /// </summary>
        public string Tags { get => _tags; set => _tags = value; }
    }
}

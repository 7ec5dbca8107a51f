/*
 * Wraps one TagData record, a label with a code, a name, a colour value and a set of flags for
 * where the label may be used, and persists it through the TagCrud singleton. Setters change only
 * the in-memory record until Save writes it, while Open and SetData swap in another record.
 * CodeAndName builds the display text, and DeleteValidation supplies a confirmation warning before
 * Delete. Equality and hashing follow the record Id, so two Tag objects loaded separately for the
 * same row compare equal.
 */
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Internationalization;
using System;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities
{
    public class Tag : IBusinessObject, IAbbreviation, IDeletableBusinessObject
    {
        private DatabaseLayer.DataTypes.TagData _data;

        public Tag()
        {
            _data = new DatabaseLayer.DataTypes.TagData();
        }

        public Tag(Guid id)
        {
            _data = DatabaseLayer.DataCrud.TagCrud.Instance.Read(id);
        }

        internal Tag(DatabaseLayer.DataTypes.TagData data)
        {
            _data = data;
        }

        public Guid Id
        {
            get { return _data.RecordInformation.Id; }
        }

        public void Delete()
        {
            DatabaseLayer.DataCrud.TagCrud.Instance.Delete(this.Id);
        }

        public void Save()
        {
            DatabaseLayer.DataCrud.TagCrud.Instance.Write(_data);
        }

        public void Open(Guid id)
        {
            _data = DatabaseLayer.DataCrud.TagCrud.Instance.Read(id);
        }

        public DataValidation Validate()
        {
            var validation = new DataValidation();
            validation.ValidateMaxLength(DatabaseLayer.DataCrud.TagCrud.Instance, _data);
            return validation;
        }

        public void SetData(IData data)
        {
            _data = (DatabaseLayer.DataTypes.TagData)data;
        }

        public string Code
        {
            get { return _data.Code.Value; }
            set { _data.Code.Value = value; }
        }

        public string Name
        {
            get { return _data.Name.Value; }
            set { _data.Name.Value = value; }
        }

        /// <summary>
        /// Colour is kept as a plain int; this class applies no range or format to it.
        /// </summary>
        public int Color
        {
            get { return _data.Color.Value; }
            set { _data.Color.Value = value; }
        }

        public string CodeAndName
        {
            // Worked cases: Code empty or whitespace gives Name; Code 'VIP' with Name 'VIP' gives
            // 'VIP'; Code 'A' with Name 'Archive' gives 'A - Archive'. The equality test is
            // ordinal and case-sensitive, so Code 'vip' with Name 'VIP' gives 'vip - VIP'.
            get
            {
                if (string.IsNullOrWhiteSpace(this.Code))
                {
                    return this.Name;
                }
                if (this.Code.Equals(this.Name))
                {
                    return this.Name;
                }
                return this.Code + " - " + this.Name;
            }
        }

        /// <summary>
        /// Each AvailableFor flag maps one stored bool and is read and written independently of the
        /// others.
        /// </summary>
        public bool AvailableForRelations
        {
            get { return _data.AvailableForRelations.Value; }
            set { _data.AvailableForRelations.Value = value; }
        }

        public bool AvailableForCases
        {
            get { return _data.AvailableForCases.Value; }
            set { _data.AvailableForCases.Value = value; }
        }

        public bool AvailableForActivities
        {
            get { return _data.AvailableForActivities.Value; }
            set { _data.AvailableForActivities.Value = value; }
        }

        public bool AvailableForDisbursements
        {
            get { return _data.AvailableForDisbursements.Value; }
            set { _data.AvailableForDisbursements.Value = value; }
        }

        public bool AvailableForInvoices
        {
            get { return _data.AvailableForInvoices.Value; }
            set { _data.AvailableForInvoices.Value = value; }
        }

        public bool AvailableForConceptInvoices
        {
            get { return _data.AvailableForConceptInvoices.Value; }
            set { _data.AvailableForConceptInvoices.Value = value; }
        }

        public bool AvailableForReminders
        {
            get { return _data.AvailableForReminders.Value; }
            set { _data.AvailableForReminders.Value = value; }
        }

        public bool AvailableForDeadlines
        {
            get { return _data.AvailableForDeadlines.Value; }
            set { _data.AvailableForDeadlines.Value = value; }
        }

        public bool AvailableForEscrowAccount
        {
            get { return _data.AvailableForEscrowAccount.Value; }
            set { _data.AvailableForEscrowAccount.Value = value; }
        }

        public static void Delete(Guid id)
        {
            DatabaseLayer.DataCrud.TagCrud.Instance.Delete(id);
        }

        public override string ToString()
        {
            return this.Name;
        }

        public DataValidation DeleteValidation()
        {
            // A fresh DataValidation that reports DataOK gets a translated question naming the
            // tag, added at DataWarning level rather than as an error.
            var validation = new DataValidation();
            if (validation.Validation == DataValidationEnumeration.DataOK)
            {
                validation.AddMessage(I.T("Weet u zeker dat u label '{0}' wilt verwijderen?", this.Name), DataValidationEnumeration.DataWarning);
            }
            return validation;
        }

        public override bool Equals(object obj)
        {
            // Any non-Tag object, including null, is unequal; tags match when their record Ids are
            // equal, whatever their code, name or flags.
            var tag = obj as Tag;
            if (tag == null)
            {
                return false;
            }
            return this.Id == tag.Id;
        }

        public override int  GetHashCode()
        {
            // Hashes the same Id that Equals compares, so equal tags share a hash; because Id is
            // read from the current record, calling Open or SetData on a tag held in a HashSet or
            // as a dictionary key changes its hash.
            return this.Id.GetHashCode();
        }
    }
}

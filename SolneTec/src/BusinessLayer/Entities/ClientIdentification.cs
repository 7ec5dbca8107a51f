/*
 * Wraps one client identification record and turns its stored columns into typed properties: the
 * kind of record is kept as an integer, and the fields specific to that kind are kept as JSON
 * text. GetFields turns the JSON into one of the four field classes, and SetFields writes one
 * back. Every property reads and writes the single _data record, and nothing reaches the database
 * until Save passes that record to the crud singleton. Open and SetData swap in a different
 * record, and any unsaved changes are lost.
 */
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using Newtonsoft.Json;
using System;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// One identity or due-diligence record for a client. The fields specific to its type are
    /// stored as JSON.
    /// </summary>
    public class ClientIdentification : IBusinessObject, IDeletableBusinessObject
    {
        /// <summary>
        /// The Type property stores these members as their ordinal integers (Unknown is 0,
        /// BeneficialOwner is 4), so reordering or inserting members changes the meaning of stored
        /// rows.
        /// </summary>
        public enum IdentificationType
        {
            Unknown,
            PersonDocument,
            CompanyDocument,
            DueDiligence,
            BeneficialOwner
        };
        /// <summary>
        /// Newtonsoft writes enums as numbers by default, so these ordinals are part of the stored
        /// JSON, and reordering them changes how saved records read back.
        /// </summary>
        public enum DueDiligenceType
        {
            Regular,
            Simple,
            Extensive
        }
        /// <summary>
        /// A flags enum, so factors combine bitwise. For example, 1|4 = 5 means a politically
        /// exposed person in a high-risk country.
        /// </summary>
        [Flags]
        public enum HighRiskFactors
        {
            PoliticalExposedPerson = 1,
            FamilyOfPoliticalExposedPerson = 2,
            HighRiskCountry = 4,
            OtherHighRiskFactor = 8
        }
        /// <summary>
        /// This marker interface is the constraint that GetFields and SetFields use to accept only
        /// the four field classes.
        /// </summary>
        public interface IIdentityFields { };

        public class DocumentFields
        {
            public string DocumentType;
            public DateTime DocumentDate;
            public string LinkToFile;
        }

        /// <summary>
        /// Because it inherits DocumentFields, the serialised JSON holds DocumentType, DocumentDate
        /// and LinkToFile next to the members declared here.
        /// </summary>
        public class IdentifiyVerificationFields : DocumentFields, IIdentityFields
        {
            public string DocumentNumber;
            public string TownOfIssue;
            public DateTime ExpirationDate;
        }
        public class CompanyVerificationFields : DocumentFields, IIdentityFields
        {
            public string TradeName;
        }

        public class DueDiligenceFields : IIdentityFields
        {
            /// <summary>
            /// These are the Dutch labels for the due-diligence kind. An undefined value gives an
            /// empty string.
            /// </summary>
            public string DueDiligenceTypeString
            {
                get
                {
                    switch (DueDiligenceType)
                    {
                        case DueDiligenceType.Regular:
                            return "regulier onderzoek";

                        case DueDiligenceType.Simple:
                            return "vereenvoudigd onderzoek";

                        case DueDiligenceType.Extensive:
                            return "verscherpt onderzoek";
                    }
                    return "";
                }
            }
            public DueDiligenceType DueDiligenceType;
            public HighRiskFactors HighRiskFactors;
            public string Memo;
        }

        public class BeneficialOwnerFields : IIdentityFields
        {
            public string FamilyName;
            public string FirstNames;
            public decimal Percentage;
            public bool PseudoUbo;
            public bool MatchesUboRegister;
            public string Memo;
        }

        /// <summary>
        /// This is the only state the object has. Open and SetData replace it, and Save writes it.
        /// </summary>
        private ClientIdentificationData _data;

        public ClientIdentification()
        {
            // The new record is created through the crud singleton and is written only when Save
            // is called.
            _data = ClientIdentificationCrud.Instance.Create();
        }

        public ClientIdentification(Guid id)
        {
            _data = ClientIdentificationCrud.Instance.Read(id);
        }

        /// <summary>
        /// Wraps a record that is already loaded, without reading it again.
        /// </summary>
        internal ClientIdentification(ClientIdentificationData data)
        {
            _data = data;
        }

        // common fields
        public Guid ClientId
        {
            get
            {
                return _data.ClientId.Value;
            }
            set
            {
                _data.ClientId.Value = value;
            }
        }

        public Guid UserId
        {
            get
            {
                return _data.UserId.Value;
            }
            set
            {
                _data.UserId.Value = value;
            }
        }
        public DateTime Date
        {
            get
            {
                return _data.Date.Value;
            }
            set
            {
                _data.Date.Value = value;
            }
        }

        public IdentificationType Type
        {
            get
            {
                // The stored integer is cast without a check, so a value outside the enum gives an
                // undefined member, which GetFieldsType rejects with an exception.
                return (IdentificationType)_data.Type.Value;
            }
            set
            {
                _data.Type.Value = (int)value;
            }
        }

        private string JsonFields
        {
            get
            {
                // This can be null for a record whose fields were never set. GetFields treats null
                // as a default instance.
                return _data.JsonFields.Value;
            }
            set
            {
                _data.JsonFields.Value = value;
            }
        }

        /// <summary>
        /// Maps Type to its fields class. Unknown and undefined values throw an exception.
        /// </summary>
        private Type GetFieldsType()
        {
            switch (Type)
            {
                case IdentificationType.PersonDocument:
                    return typeof(IdentifiyVerificationFields);
                case IdentificationType.CompanyDocument:
                    return typeof(CompanyVerificationFields);
                case IdentificationType.DueDiligence:
                    return typeof(DueDiligenceFields);
                case IdentificationType.BeneficialOwner:
                    return typeof(BeneficialOwnerFields);
                default:
                    throw new InvalidOperationException("ClientIdentification.GetFieldsType: Type has unexpected value.");
            }
        }

        /// <summary>
        /// The caller picks TFields, and it is not checked against Type. Null JSON, or JSON that
        /// deserialises to null, gives a new default instance.
        /// </summary>
        public TFields GetFields<TFields>() where TFields : class, IIdentityFields, new()
        {
            // For example, with Type DueDiligence and JSON
            // {"DueDiligenceType":2,"HighRiskFactors":5}, the result is Extensive with
            // PoliticalExposedPerson|HighRiskCountry and a null Memo. Members missing from the
            // JSON keep their default values, and by default extra members are ignored.
            TFields fields = JsonFields == null ? null : JsonConvert.DeserializeObject<TFields>(JsonFields);
            if (fields == null)
            {
                fields = new TFields();
            }
            return fields;
        }

        /// <summary>
        /// Replaces the stored JSON completely. It is persisted only by Save.
        /// </summary>
        public void SetFields(IIdentityFields fields)
        {
            // No type information is written, only the public fields of the runtime object.
            // Reading the JSON back with a different TFields fills only the names that match.
            JsonFields = JsonConvert.SerializeObject(fields);
        }

        #region IDeletableBusinessObject Members

        /// <inheritdoc />
        public DataValidation DeleteValidation()
        {
            // Returns a DataValidation to which nothing has been added here.
            return new DataValidation();
        }

        /// <inheritdoc />
        public void Delete()
        {
            // Deletes the row by its record id, but this object keeps its _data afterwards, so a
            // later Save passes that record to Write again.
            ClientIdentificationCrud.Instance.Delete(_data.RecordInformation.Id);
        }

        /// <summary>
        /// Deletes an item from the database
        /// </summary>
        /// <param name="id"></param>
        public static void Delete(Guid id)
        {
            // Deletes by id without loading the record first.
            ClientIdentificationCrud.Instance.Delete(id);
        }
        #endregion

        #region IBusinessObject Members

        /// <inheritdoc />
        public Guid Id
        {
            get
            {
                return _data.RecordInformation.Id;
            }
        }

        /// <inheritdoc />
        public void Open(Guid id)
        {
            // Replaces _data with a fresh read, so any changes not yet saved are lost.
            _data = ClientIdentificationCrud.Instance.Read(id);
        }

        /// <inheritdoc />
        public void Save()
        {
            // Writes the whole record, including the JSON fields, in one call.
            ClientIdentificationCrud.Instance.Write(_data);
        }

        /// <inheritdoc />
        public void SetData(IData data)
        {
            // The cast throws InvalidCastException when the data is not a
            // ClientIdentificationData.
            _data = (ClientIdentificationData)data;
        }

        /// <inheritdoc />
        public DataValidation Validate()
        {
            // Returns a DataValidation to which nothing has been added here.
            return new DataValidation();
        }

        #endregion
    }
}

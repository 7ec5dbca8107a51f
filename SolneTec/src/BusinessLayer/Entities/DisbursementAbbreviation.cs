/*
 * Wraps one disbursement abbreviation record from DisbursementAbbreviationCrud, exposing its
 * abbreviation as Code and its description as Name. Each constructor, as well as Open and SetData,
 * replaces the wrapped record. Save writes that record back and Delete removes it by id. Validate
 * and DeleteValidation only build DataValidation results and change no data.
 */
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataFilters;
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Internationalization;

namespace SolneTec.BusinessLayer.Entities
{
    public class DisbursementAbbreviation : IDeletableBusinessObject, IAbbreviation
    {
        private DisbursementAbbreviationData _data;

        public DisbursementAbbreviation()
        {
            _data = DisbursementAbbreviationCrud.Instance.Create();
        }

        public DisbursementAbbreviation(Guid id)
        {
            _data = DisbursementAbbreviationCrud.Instance.Read(id);
        }

        internal DisbursementAbbreviation(DisbursementAbbreviationData data)
        {
            _data = data;
        }

        public string Code
        {
            get { return _data.Abbreviation.Value; }
            set { _data.Abbreviation.Value = value; }
        }

        public string Name
        {
            get { return _data.Description.Value; }
            set { _data.Description.Value = value;}
        }

        public DataValidation DeleteValidation()
        {
            var result = new DataValidation();
            // Nothing has been added to the result yet, so whether the confirmation question is
            // added depends only on what a fresh DataValidation reports.
            if (result.Validation == DataValidationEnumeration.DataOK)
            {
                result.AddMessage(I.T("Weet u zeker dat u afkorting '{0}' wilt verwijderen?", Code), DataValidationEnumeration.DataWarning);
            }
            return result;
        }

        public void Delete()
        {
            // Deletes by the id of the record currently wrapped. That id changes if Open or
            // SetData has been called since construction.
            DisbursementAbbreviationCrud.Instance.Delete(_data.RecordInformation.Id);
        }

        public static void Delete(Guid id)
        {
            DisbursementAbbreviationCrud.Instance.Delete(id);
        }

        public Guid Id
        {
            get { return _data.RecordInformation.Id; }
        }

        public void Open(Guid id)
        {
            _data = DisbursementAbbreviationCrud.Instance.Read(id);
        }

        public void Save()
        {
            DisbursementAbbreviationCrud.Instance.Write(_data);
        }

        public void SetData(IData data)
        {
            // This is a direct cast: a record of any other type throws InvalidCastException.
            _data = (DisbursementAbbreviationData)data;
        }

        public DataValidation Validate()
        {
            var result = new DataValidation();
            // An empty abbreviation or an empty description makes the result invalid, while an
            // abbreviation containing a space only adds a warning. ValidateMaxLength then checks
            // the field lengths against the CRUD definition.
            if (_data.Abbreviation.Value.Length == 0)
            {
                result.AddMessage(I.T("U heeft geen afkorting ingevuld."), DataValidationEnumeration.DataInvalid);    
            }

            if (_data.Abbreviation.Value.Contains(" "))
            {
                result.AddMessage(I.T("De afkorting mag geen spatie bevatten."), DataValidationEnumeration.DataWarning);
            }

            if (_data.Description.Value.Length == 0)
            {
                result.AddMessage(I.T("U heeft geen omschrijving ingevuld."), DataValidationEnumeration.DataInvalid);
            }

            result.ValidateMaxLength(DisbursementAbbreviationCrud.Instance, _data);

            return result;
        }

        public override string ToString()
        {
            // Shows the description, not the abbreviation code.
            return _data.Description.Value;
        }
    }
}

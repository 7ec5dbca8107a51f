/*
 * Business object for one dated factor of an employee (a RecofaEmployeeFactorsData record): the
 * factor, its start date and the employee id. Create, read, write and delete go through
 * RecofaEmployeeFactorsCrud. Validate refuses negative factors and warns on zero or on values
 * above 1.6. DeleteValidation warns when the start date lies before today. A static Delete removes
 * a record by id without loading it.
 */
using Norlania.BusinessLogic;
using Norlania.DataAccess;
using Norlania.DataAccess.AbstractClasses;
using Norlania.GUI;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Internationalization;
using System;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using static Internationalization.I;
namespace SolneTec.BusinessLayer.Entities
{
    public class RecofaFactor : Norlania.BusinessLogic.IBusinessObject, Norlania.BusinessLogic.IDeletableBusinessObject
    {
        private RecofaEmployeeFactorsData _data;
        #region Constructors
        public RecofaFactor()
        {
            // Starts from a record made by the crud. Nothing is stored until Save.
            _data = RecofaEmployeeFactorsCrud.Instance.Create();
        }

        public RecofaFactor(Guid id)
        {
            _data = RecofaEmployeeFactorsCrud.Instance.Read(id);
        }

        internal RecofaFactor(RecofaEmployeeFactorsData data)
        {
            _data = data;
        }

        internal RecofaFactor(IData data)
        {
            // The cast throws InvalidCastException if the data is not a RecofaEmployeeFactorsData.
            _data = (RecofaEmployeeFactorsData)data;
        }
        #endregion
        public decimal Factor
        {
            get { return this._data.Factor.Value; }
            set { this._data.Factor.Value = value; }
        }

        public DateTime StartDate
        {
            get { return this._data.StartDate.Value; }
            set { this._data.StartDate.Value = value; }
        }

        public Guid EmployeeId
        {
            get { return this._data.EmployeeId.Value; }
            set { this._data.EmployeeId.Value = value; }
        }


        public void Delete()
        {
            // Removes the stored record right away. The caller decides whether to run
            // DeleteValidation first.
            RecofaEmployeeFactorsCrud.Instance.Delete(this.Id);
        }

        public Guid Id
        {
            get { return this._data.RecordInformation.Id; }
        }

        public void Open(Guid id)
        {
            this._data = RecofaEmployeeFactorsCrud.Instance.Read(id);
        }

        public void Save()
        {
            RecofaEmployeeFactorsCrud.Instance.Write(this._data);
        }

        public void SetData(IData data)
        {
            this._data = (RecofaEmployeeFactorsData)data;
        }

        public DataValidation Validate()
        {
            DataValidation valSum = new DataValidation();

            // The branches exclude each other. For example, -0.1 is an error, 0 gives a warning,
            // 1.6 passes, 1.61 gives a warning, and 0.1 passes with no message even though the
            // text mentions 0.4.
            if (this._data.Factor.Value < 0)
            {
                valSum.AddMessage(T("U kunt geen negatieve ervaringsfactor in voeren?"), DataValidationEnumeration.DataInvalid);
            }
            else if (this._data.Factor.Value == 0)
            {
                valSum.AddMessage(T("Weet u heel zeker dat u de ervaringsfactor 0 (nul) bedoeldt?"), DataValidationEnumeration.DataWarning);
            }
            else if (this._data.Factor.Value > 1.6m)
            {
                valSum.AddMessage(T("Weet u heel zeker dat u een ervaringsfactor boven de 1.6 wenst? Gebruikelijke factoren liggen tussen 0.4 en 1.6."), DataValidationEnumeration.DataWarning);
            }
            // The length check runs whatever the factor branch found.
            valSum.ValidateMaxLength(RecofaEmployeeFactorsCrud.Instance, _data);
            return valSum;
        }

        public DataValidation DeleteValidation()
        {
            DataValidation valSum = new DataValidation();

            // This only warns and never blocks. A start date of yesterday warns, while today or
            // later gives no message.
            if (this._data.StartDate.Value < DateTime.Today)
            {
                valSum.AddMessage(T("Deze ervaringsfactor is in het verleden reeds gebruikt. Weet u zeker dat u het oude ervaringsfactor wenst te verwijderen? De reeds gemaakte salarisverzoeken zullen worden aangepast."), DataValidationEnumeration.DataWarning);
            }
            return valSum;
        }

        public static void Delete(Guid id)
        {
            // Deletes by id without reading the record, so no DeleteValidation runs.
            RecofaEmployeeFactorsCrud.Instance.Delete(id);
        }
    }
}

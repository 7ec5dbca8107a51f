/*
 * Wraps one PhaseData record, a numbered and named phase, and persists it through the PhaseCrud
 * singleton. Setters change only the in-memory record until Save writes it, and Open and SetData
 * replace the record. Before deletion, DeleteValidation yields a warning-level confirmation
 * message naming the phase, and Delete or the static Delete then removes the row by Id. LastNumber
 * queries the phase table directly rather than this record.
 */
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Internationalization;
using System;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public class Phase : IBusinessObject, IDeletableBusinessObject
    {
        private DatabaseLayer.DataTypes.PhaseData _data;

        public Phase()
        {
            _data = new DatabaseLayer.DataTypes.PhaseData();
        }

        public Phase(Guid id)
        {
            _data = DatabaseLayer.DataCrud.PhaseCrud.Instance.Read(id);
        }

        internal Phase(DatabaseLayer.DataTypes.PhaseData data)
        {
            _data = data;
        }

        public Guid Id
        {
            get { return _data.RecordInformation.Id; }
        }

        public DataValidation DeleteValidation()
        {
            // The result starts as a fresh DataValidation; when it reports DataOK, a translated
            // confirmation question with the phase name is added at DataWarning level.
            var validation = new DataValidation();
            if (validation.Validation == DataValidationEnumeration.DataOK)
            {
                validation.AddMessage(I.T("Weet u zeker dat u fase '{0}' wilt verwijderen?", this.Name), DataValidationEnumeration.DataWarning);
            }
            return validation;
        }

        public void Delete()
        {
            DatabaseLayer.DataCrud.PhaseCrud.Instance.Delete(this.Id);
        }

        public void Save()
        {
            DatabaseLayer.DataCrud.PhaseCrud.Instance.Write(_data);
        }

        public void Open(Guid id)
        {
            _data = DatabaseLayer.DataCrud.PhaseCrud.Instance.Read(id);
        }

        public DataValidation Validate()
        {
            var validation = new DataValidation();
            validation.ValidateMaxLength(DatabaseLayer.DataCrud.PhaseCrud.Instance, _data);
            return validation;
        }

        public void SetData(IData data)
        {
            _data = (DatabaseLayer.DataTypes.PhaseData)data;
        }

        public static void Delete(Guid id)
        {
            DatabaseLayer.DataCrud.PhaseCrud.Instance.Delete(id);
        }

        public int Number
        {
            get { return _data.Number.Value; }
            set { _data.Number.Value = value; }
        }

        public string Name
        {
            get { return _data.Name.Value; }
            set { _data.Name.Value = value; }
        }

        public int LastNumber
        {
            get 
            { 
                // Runs a one-row select over the whole phase table, so the result is the same
                // whichever Phase instance asks; the using block disposes the command afterwards.
                using (var command = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    var tableName = PhaseCrud.Instance.TableName;
                    // A blank PhaseData is built only to supply the Number column name, which is
                    // appended directly to the table name to form the field reference.
                    var data = new PhaseData();
                    command.TableName = tableName;
                    command.AddField(tableName + data.Number.DatabaseField);
                    // Ordering on Number with the false flag and Top = 1 yields one boundary value
                    // of the column, read back as an integer.
                    command.AddOrderByField(tableName + data.Number.DatabaseField, false);
                    command.Top = 1;
                    return command.ReadScalarAsInteger();
                }
            }
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}

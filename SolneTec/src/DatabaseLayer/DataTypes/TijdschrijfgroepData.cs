/*
 * Maps one Tijdschrijfgroep row to a name, an abbreviation and an integer number. It uses the same
 * steps as the other records: table name from its crud's shared instance, field creation, field
 * list and cloning field by field.
 */
using Norlania.DataAccess.AbstractClasses;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes {
    internal class TijdschrijfgroepData : RecordAbstract {
        public TijdschrijfgroepData() {
            RecordInformation.TableName = TijdschrijfgroepCrud.Instance.TableName;
        }

        protected override void InitializeFields() {
            _name = new DataStringField( "Name" );
            _abbreviation = new DataStringField( "Abbreviation" );
            // Number is an int column here, unlike the string-typed Number field on ReminderData.
            _number = new DataField<int>( "Number" );
        }

        protected override void InitializeFieldList() {
            // The list holds the three objects that InitializeFields created, so it must run after
            // InitializeFields; the capacity of 3 matches the entries.
            _dataFields = new List<IDataField>( 3 ) {
                _name,
                _abbreviation,
                _number
            };
        }

        protected override void CloneFields( IData that ) {
            // The cast throws InvalidCastException for any other record type; the typed overload
            // then copies all three fields.
            CloneFields( ( TijdschrijfgroepData )that );
        }

        protected void CloneFields( TijdschrijfgroepData that ) {
            _name = that._name.Clone();
            _abbreviation = that._abbreviation.Clone();
            _number = that._number.Clone();
        }

        public DataStringField Name {
            get {
                return _name;
            }
        }

        public DataStringField Abbreviation {
            get {
                return _abbreviation;
            }
        }

        public DataField<int> Number {
            get {
                return _number;
            }
        }

        private DataStringField _name;
        private DataStringField _abbreviation;
        private DataField<int> _number;
    }
}

/*
 * Describes one row of an abbreviation table: an abbreviation string, a description string and a
 * decimal factor, each held as a field object named after its column. The constructor sets the
 * table name taken from the crud singleton. InitializeFields creates the three field objects, and
 * InitializeFieldList gathers them into _dataFields. CloneFields replaces each field with a clone
 * of the matching field of another record of this type.
 */
using Norlania.DataAccess.AbstractClasses;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// The data type of a record in the table of <see cref="ActivityAbbreviationCrud"/>.
    /// </summary>
    class ActivityAbbreviationData
        : RecordAbstract
    {
        private DataStringField _abbreviation;
        private DataStringField _description;
        private DataField<decimal> _factor;

        /// <remarks>
        /// Default constructor for a data record.
        /// </remarks>
        public ActivityAbbreviationData()
            : base()
        {
            // The table name is read from the crud singleton on every construction, so the record
            // and its crud take the table name from one place.
            RecordInformation.TableName = ActivityAbbreviationCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            _abbreviation = new DataStringField("Abbreviation");
            _description = new DataStringField("Description");
            _factor = new DataField<decimal>("Factor");
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(3)
            {
                _abbreviation, _description, _factor
            };
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException if a record of another type is passed, so
            // cloning only works between two ActivityAbbreviationData instances.
            CloneFields((ActivityAbbreviationData)that);
        }

        protected void CloneFields(ActivityAbbreviationData that)
        {
            _abbreviation = that._abbreviation.Clone();
            _description = that._description.Clone();
            _factor = that._factor.Clone();
        }

        public DataStringField Abbreviation
        {
            get { return _abbreviation; }
        }
        public DataStringField Description
        {
            get { return _description; }
        }
        public DataField<decimal> Factor
        {
            get { return _factor; }
        }
    }
}

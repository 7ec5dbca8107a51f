/*
 * Orders selected rows by the Number column of TijdschrijfgroepCrud's table while SortByNumber is
 * on, which is the default and is restored by Reset. It adds no filtering conditions.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    internal class TijdschrijfgroepFilter : DataFilter, IDataFilter
    {
        private bool _sortByNumber = true;

        public TijdschrijfgroepFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            _sortByNumber = true;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            TijdschrijfgroepData tg = new TijdschrijfgroepData();
            string table = TijdschrijfgroepCrud.Instance.TableName;

            // Commands that are not an IDbSelectCommand get no ordering and raise no error.
            if (_sortByNumber && selectCmd is IDbSelectCommand command)
            {
                command.AddOrderByField(table + tg.Number.DatabaseField);
            }
        }

        public bool SortByNumber
        {
            get { return _sortByNumber; }
            set { _sortByNumber = value; }
        }
    }
}

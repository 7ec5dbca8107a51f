/*
 * Query filter for mobile-device records. Each property left at its reset value adds no condition.
 * Each property that is set adds one equality condition on its column through SetWhereClauses.
 * Column names are built from the MobileDeviceCrud table name followed by the field's
 * DatabaseField, with no separator added here. LatestLogin is compared for exact equality, not as
 * a range.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class MobileDeviceFilter : DataFilter, IDataFilter
    {
        public MobileDeviceFilter()
        {
            Reset();
        }
        /// <summary>
        /// Sets every criterion back to its "not set" sentinel: an empty string, Guid.Empty,
        /// Undefined or DateTime.MinValue.
        /// </summary>
        public override void Reset()
        {
            _model = string.Empty;
            _oS = string.Empty;
            _lawyerId = Guid.Empty;
            _state = MobileDeviceState.Undefined;
            _latestLogin = DateTime.MinValue;
        }
        /// <summary>
        /// Example: setting only LawyerId and State adds two where-clauses, and a filter with
        /// nothing set adds none.
        /// </summary>
        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            var table = new MobileDeviceData();
            string tableName = MobileDeviceCrud.Instance.TableName;
            // A Model set to null differs from string.Empty, so it still adds a clause, with a
            // null value.
            if (_model != string.Empty)
            {
                selectCmd.Where.AddWhere(tableName + table.Model.DatabaseField, _model);
            }
            if (_oS != string.Empty)
            {
                selectCmd.Where.AddWhere(tableName + table.OS.DatabaseField, _oS);
            }
            if (_lawyerId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + table.LawyerId.DatabaseField, _lawyerId);
            }
            if (_state != MobileDeviceState.Undefined)
            {
                selectCmd.Where.AddWhere(tableName + table.State.DatabaseField, _state);
            }
            // An exact timestamp is needed to match, because the value is passed as a single
            // equality criterion.
            if (_latestLogin != DateTime.MinValue)
            {
                selectCmd.Where.AddWhere(tableName + table.LatestLogin.DatabaseField, _latestLogin);
            }
        }
        public string Model { get => _model; set => _model = value; }
        public string OS { get => _oS; set => _oS = value; }
        public Guid LawyerId { get => _lawyerId; set => _lawyerId = value; }
        public MobileDeviceState State { get => _state; set => _state = value; }
        public DateTime LatestLogin { get => _latestLogin; set => _latestLogin = value; }

        private string _model;
        private string _oS;
        private Guid _lawyerId;
        private MobileDeviceState _state;
        private DateTime _latestLogin;
    }
}

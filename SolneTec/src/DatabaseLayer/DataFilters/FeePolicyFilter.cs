/*
 * Builds WHERE conditions for fee policy rows and, when given a select command, an ordering by
 * name. Unlike the other filters here, it has no constructor. Its starting state comes from field
 * initializers and the default values of the remaining fields, not from Reset. Each criterion adds
 * a condition only when set, and the case list reaches policies through the Cases table.
 */
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class FeePolicyFilter : DataFilter, IDataFilter
    {
        private FeePolicyType _type = FeePolicyType.Undefined;
        /// <summary>
        /// Sorting defaults to on, and Reset leaves this flag unchanged.
        /// </summary>
        private bool _sortByName = true;
        private string _name = string.Empty;

        public FeePolicyType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public Trivalent OfficeCosts
        {
            get { return _officeCosts; }
            set { _officeCosts = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool SortByName
        {
            get { return _sortByName; }
            set { _sortByName = value; }
        }

        private Trivalent _officeCosts;
        private IEnumerable<Guid> _caseIds;

        public IEnumerable<Guid> CaseIds
        {
            get { return _caseIds; }
            set{ _caseIds=value; }
        }

        /// <summary>
        /// Restores every criterion except _sortByName, so an explicit sort setting survives a
        /// reset.
        /// </summary>
        public override void Reset()
        {
            _type = FeePolicyType.Undefined;
            _officeCosts = Trivalent.Unknown;
            _name = string.Empty;
            _caseIds = null;
            _hasReduction = Trivalent.Unknown;
        }

        private Trivalent _hasReduction;

        public Trivalent HasReduction
        {
            get { return _hasReduction; }
            set { _hasReduction = value; }
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            string tableName = FeePolicyCrud.Instance.TableName;
            var data = new FeePolicyData();
            if (_type != FeePolicyType.Undefined)
            {
                selectCmd.Where.AddWhere(tableName + data.Type.DatabaseField, _type);
            }
            if (_officeCosts != Trivalent.Unknown)
            {
                selectCmd.Where.AddWhere(tableName + data.CalculateOfficeCosts.DatabaseField, TrivalentLogic.ToBool(_officeCosts));
            }
            if (_hasReduction != Trivalent.Unknown)
            {
                // True requires ReductionRate != 0 and False requires ReductionRate = 0, both
                // compared against the integer 0.
                DbFieldComparer comp = TrivalentLogic.ToBool(_hasReduction) ? DbFieldComparer.NotEqualTo : DbFieldComparer.EqualTo;
                selectCmd.Where.AddWhere(tableName + data.ReductionRate.DatabaseField, 0, comp);
            }
            // A null or empty name adds no name condition.
            if (!string.IsNullOrEmpty(_name))
            {
                selectCmd.Where.AddWhere(tableName + data.Name.DatabaseField, _name);
            }
            // The parameter is only an IDbWhereClause. Ordering is added only when it is also a
            // select command; other command types skip it.
            if (_sortByName && selectCmd is IDbSelectCommand)
            {
                ((IDbSelectCommand)selectCmd).AddOrderByField(tableName + data.Name.DatabaseField);
            }
            if (_caseIds != null)
            {
                // Uses literal table and column names. The policy GUID must be the
                // CasesFeePolicyGUID of a case whose CasesGUID is in _caseIds. A non-null empty
                // list still adds the subquery.
                selectCmd.Where.AddWhereIn("FeePoliciesGUID", "Cases", "CasesFeePolicyGUID",
                                           new Norlania.DataAccess.DataCommands.WhereClause.Condition
                                               {
                                                   FieldName="CasesGUID",
                                                   Value=_caseIds
                                               }
                    );
            }
        }
    }
}

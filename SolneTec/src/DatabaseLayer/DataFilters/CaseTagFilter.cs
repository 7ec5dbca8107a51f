/*
 * Narrows a query on the case-tag table by tag id, case id or both, with one equality condition
 * for each criterion that is not Guid.Empty. The constructor calls Reset, so an untouched filter
 * adds nothing.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class CaseTagFilter : DataFilter, IDataFilter
    {
        private Guid _tagId;
        private Guid _caseId;

        public CaseTagFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            _tagId = Guid.Empty;
            _caseId = Guid.Empty;
        }

        /// <summary>
        /// Column names join the table name from CaseTagCrud with the field's DatabaseField. The
        /// CaseTagData object serves only to supply those names, and no row is loaded.
        /// </summary>
        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            CaseTagData caseTag = new CaseTagData();
            string tableName = CaseTagCrud.Instance.TableName;

            if (_tagId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + caseTag.TagId.DatabaseField, _tagId);
            }

            if (_caseId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + caseTag.CaseId.DatabaseField, _caseId);
            }
        }

        public Guid TagId
        {
            get { return _tagId; }
            set { _tagId = value; }
        }

        public Guid CaseId
        {
            get { return _caseId; }
            set { _caseId = value; }
        }

    }
}

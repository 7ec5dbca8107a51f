/*
 * Narrows a contact person query by client and by case. The client is a direct equality on the
 * contact person table. The case goes through the case-client relationship table as a subquery.
 * When both are set, both conditions are added.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class ContactPersonFilter : DataFilter, IDataFilter
    {
        private Guid _clientId;
        private Guid _caseId;

        public ContactPersonFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            _clientId = Guid.Empty;
            _caseId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            ContactPersonData contactPerson = new ContactPersonData();
            CaseClientRelationship caseContactPerson = new CaseClientRelationship();
            string contactPersonTableName = ContactPersonCrud.Instance.TableName;
            string caseContactPersonTableName = CaseClientRelationshipCrud.Instance.TableName;

            // A contact person matches a case when its GUID is among the contact person ids that
            // the relationship table holds for that case. The result is a condition of the form
            // "contact person GUID IN (select the relationship's contact person column where its
            // case column equals _caseId)".
            if (_caseId != Guid.Empty)
            {
                IDbSelectCommand select = DataCommandFactory.Instance.GetSelectDataCommand();
                select.TableName = caseContactPersonTableName;
                select.AddField(caseContactPersonTableName + caseContactPerson.ContactPersonId.DatabaseField);

                if (_caseId != Guid.Empty)
                {
                    select.Where.AddWhere(caseContactPersonTableName + caseContactPerson.CaseId.DatabaseField, _caseId);
                }

                // The key column is named as the contact person table name plus the literal "GUID"
                // suffix, not through a field object.
                selectCmd.Where.AddWhereIn(contactPersonTableName + "GUID", select);
            }

            if (_clientId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(contactPersonTableName + contactPerson.ClientId.DatabaseField, _clientId);
            }
        }

        public Guid ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }

        public Guid CaseId
        {
            get { return _caseId; }
            set { _caseId = value; }
        }

    }
}

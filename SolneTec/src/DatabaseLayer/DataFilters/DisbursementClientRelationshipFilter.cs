/*
 * Adds WHERE conditions for rows of the disbursement-client relationship table. Apart from the
 * disbursement id, every criterion is an inherited field of
 * ActivityOrDisbursementClientRelationshipFilter. Client, disbursement, billed state and concept
 * invoice use the data layer's AddWhere and AddWhereIn. Case, company and employee are written as
 * raw SQL IN subqueries against the Disbursements and Cases tables. These subqueries count only
 * disbursements with DisbursementsIsDeleted=0.
 */
using System;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    class DisbursementClientRelationshipFilter : ActivityOrDisbursementClientRelationshipFilter, IDataFilter
    {
        private Guid _disbursementId;

        public DisbursementClientRelationshipFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            // base.Reset runs first so the inherited criteria are cleared before this class's own
            // field.
            base.Reset();
            _disbursementId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            DisbursementClientRelationship data = new DisbursementClientRelationship();
            string tableName = DisbursementClientRelationshipCrud.Instance.TableName;

            if (_clientId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + data.ClientId.DatabaseField, _clientId);
            }
            if (_disbursementId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + data.DisbursementId.DatabaseField, _disbursementId);
            }

            // Setting the billed state also requires Percentage to be non-zero. Rows with a zero
            // percentage are therefore dropped whether billed is True or False.
            if (_isBilled != Trivalent.Unknown)
            {
                selectCmd.Where.AddWhere(tableName + data.IsBilled.DatabaseField, TrivalentLogic.ToBool(_isBilled));
                selectCmd.Where.AddWhere(tableName + data.Percentage.DatabaseField, decimal.Zero, DbFieldComparer.NotEqualTo);
            }

            // The disbursement id must appear among concept-disbursement rows whose InvoiceId
            // equals _conceptInvoiceId.
            if (_conceptInvoiceId != Guid.Empty)
            {

                ConceptDisbursementRelationship conceptData = new ConceptDisbursementRelationship();
                string conceptTableName = ConceptDisbursementCrud.Instance.TableName;
                selectCmd.Where.AddWhereIn(tableName + data.DisbursementId.DatabaseField, conceptTableName,
                                           conceptTableName + conceptData.DisbursementId.DatabaseField,
                                           new Norlania.DataAccess.DataCommands.WhereClause.Condition
                                               {
                                                   FieldName =
                                                       conceptTableName + conceptData.InvoiceId.DatabaseField,
                                                   Value = _conceptInvoiceId
                                               }
                    );
            }
            if (_caseId != Guid.Empty)
            {
                // The GUID is turned into SQL text by ConvertToSqlValue and joined into the
                // subquery string. Only non-deleted disbursements of that case qualify.
                selectCmd.Where.AddWhere(tableName + data.DisbursementId.DatabaseField+" IN (SELECT DisbursementsGUID\r\n"+
                    "                         FROM Disbursements\r\n"+
                    "                        WHERE DisbursementsIsDeleted=0\r\n" +
                    "                          AND DisbursementsCaseGUID="+
                  DataCommandFactory.Instance.ConvertToSqlValue(_caseId, true)+")");
            }
            // The company reaches the disbursement through its case: the case GUID must belong to
            // a Cases row with that CasesCompanyGUID.
            if(_companyId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + data.DisbursementId.DatabaseField + " IN (SELECT DisbursementsGUID\r\n" +
                    "                         FROM Disbursements\r\n" +
                    "                        WHERE DisbursementsIsDeleted=0\r\n" +
                    "                          AND DisbursementsCaseGUID\r\n" +
                    "                              IN (SELECT CasesGUID FROM Cases\r\n" +
                    "                                   WHERE CasesCompanyGUID="+
                  DataCommandFactory.Instance.ConvertToSqlValue(_companyId, true) + @"))");
            }
            // The employee is matched against the case's CasesDefaultLawyerGUID, not against
            // anything stored on the disbursement.
            if (_employeeId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + data.DisbursementId.DatabaseField + " IN (SELECT DisbursementsGUID\r\n" +
                    "                         FROM Disbursements\r\n" +
                    "                        WHERE DisbursementsIsDeleted=0\r\n" +
                    "                          AND DisbursementsCaseGUID\r\n" +
                    "                              IN (SELECT CasesGUID FROM Cases\r\n" +
                    "                                   WHERE CasesDefaultLawyerGUID=" +
                  DataCommandFactory.Instance.ConvertToSqlValue(_employeeId, true) + @"))");
            }
        }

        /// <summary>
        /// When left at Guid.Empty, no disbursement id condition is added.
        /// </summary>
        public Guid DisbursementId
        {
            get { return _disbursementId; }
            set { _disbursementId = value; }
        }
    }
}

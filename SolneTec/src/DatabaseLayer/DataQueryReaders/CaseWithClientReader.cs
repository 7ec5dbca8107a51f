/*
 * Loads all cases not marked deleted that match an optional filter, then fills each Case with its
 * fee policy, employee, category, extra field values, client relationships, legal aid summary and
 * tags. Fee policies, employees and categories are read whole first, so each case row can be
 * joined to them in memory by id. A second command, readClientWithCaseCommand, is built with the
 * same where clauses as the case read but is not executed here. It is passed to AddWhereIn as the
 * set of case GUIDs for the extra field, client, relationship and legal aid reads. All of these
 * reads run inside one transaction. A separate static employee cache is filled by
 * ReadEmployeeQuery and emptied by CleanCache.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;
using Norlania.Library.DataStructure;
using SolneTec.BusinessLayer.Entities.Lists;

namespace SolneTec.DatabaseLayer.DataQueryReaders
{
    public static class CaseWithClientReader
    {
        /// <summary>
        /// Shared by all callers; null means not loaded yet.
        /// </summary>
        private static Dictionary<Guid, Employee> _cachedEmployees;
        /// <summary>
        /// The first call reads every employee through an empty EmployeeFilter; later calls return
        /// the same dictionary instance until CleanCache sets the field back to null. A repeated
        /// employee Id makes Add throw and leaves the cache partly filled.
        /// </summary>
        public static Dictionary<Guid, Employee> ReadEmployeeQuery()
        {
            if (_cachedEmployees != null) return _cachedEmployees;
            _cachedEmployees = new Dictionary<Guid, Employee>();
            EmployeeList employeeList = new EmployeeList();
            employeeList.ReadList(new EmployeeFilter());
            foreach (Employee employee in employeeList)
            {
                _cachedEmployees.Add(employee.Id, employee);
            }
            return _cachedEmployees;
        }
        public static ICollection<Case> ReadQuery()
        {
            // A null filter leaves only the not-deleted condition, so every non-deleted case is
            // read.
            return ReadQuery(null);
        }

        public static ICollection<Case> ReadQuery(IDataFilter filter)
        {
            // This command is not disposed by a using block; the Dispose call at the end of the
            // method releases it.
            IDbSelectCommand readClientWithCaseCommand = DataCommandFactory.Instance.GetSelectDataCommand();
            Dictionary<Guid, Case> cases = new Dictionary<Guid, Case>();
            Dictionary<Guid, ClientData> clientDatas = new Dictionary<Guid, ClientData>();

            Dictionary<Guid, FeePolicyData> feePolicyDatas = new Dictionary<Guid, FeePolicyData>();
            Dictionary<Guid, EmployeeData> employeeDatas = new Dictionary<Guid, EmployeeData>();
            Dictionary<Guid, CaseCategoryData> categoryDatas = new Dictionary<Guid, CaseCategoryData>();
            Dictionary<Guid, Tag> tags = new Dictionary<Guid, Tag>();

            // The transaction is committed in the finally block, whether or not a read throws.
            DataCommandFactory.Instance.BeginTransaction();
            try
            {

            // Every fee policy is read with no where clause and keyed by record id, so the case
            // loop can look each one up.
            using (IDbSelectCommand cmd_select_debtor_secundary = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd_select_debtor_secundary.TableName = FeePolicyCrud.Instance.TableName;
                FeePolicyCrud.Instance.SetRecordInformationFields(cmd_select_debtor_secundary);
                FeePolicyCrud.Instance.SetDataFields(cmd_select_debtor_secundary);
                cmd_select_debtor_secundary.Execute();
                while (FeePolicyCrud.Instance.ReadFromSelectCommand(cmd_select_debtor_secundary, out var data))
                {
                    feePolicyDatas.Add(data.RecordInformation.Id, data);
                }
            }

            using (IDbSelectCommand cmd_select_debtor_secundary = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd_select_debtor_secundary.TableName = EmployeeCrud.Instance.TableName;
                EmployeeCrud.Instance.SetRecordInformationFields(cmd_select_debtor_secundary);
                EmployeeCrud.Instance.SetDataFields(cmd_select_debtor_secundary);
                cmd_select_debtor_secundary.Execute();
                while (EmployeeCrud.Instance.ReadFromSelectCommand(cmd_select_debtor_secundary, out var data))
                {
                    employeeDatas.Add(data.RecordInformation.Id, data);
                }
            }

            using (IDbSelectCommand cmd_select_debtor_secundary = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                cmd_select_debtor_secundary.TableName = CaseCategoryCrud.Instance.TableName;
                CaseCategoryCrud.Instance.SetRecordInformationFields(cmd_select_debtor_secundary);
                CaseCategoryCrud.Instance.SetDataFields(cmd_select_debtor_secundary);
                cmd_select_debtor_secundary.Execute();
                while (CaseCategoryCrud.Instance.ReadFromSelectCommand(cmd_select_debtor_secundary, out var data))
                {
                    categoryDatas.Add(data.RecordInformation.Id, data);
                }
            }

            using (IDbSelectCommand readCaseCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                readCaseCommand.TableName = CaseCrud.Instance.TableName;
                // The case read and readClientWithCaseCommand get the same not-deleted condition
                // and the same filter. The later subqueries therefore select exactly the cases
                // held in the dictionary, and a change to one where list must be made to the other
                // as well.
                readCaseCommand.Where.AddWhere("CasesIsDeleted", false);
                if (filter != null) filter.SetWhereClauses(readCaseCommand);

                readClientWithCaseCommand.TableName = CaseCrud.Instance.TableName;
                readClientWithCaseCommand.Where.AddWhere("CasesIsDeleted", false);
                if (filter != null) filter.SetWhereClauses(readClientWithCaseCommand);
                // Only the case GUID column is selected, which lets this command serve as the
                // value list of AddWhereIn.
                readClientWithCaseCommand.AddField("CasesGUID");

                CaseCrud.Instance.SetRecordInformationFields(readCaseCommand);
                CaseCrud.Instance.SetDataFields(readCaseCommand);
                readCaseCommand.Execute();

                Case lastCase = null;
                while (CaseCrud.Instance.ReadFromSelectCommand(readCaseCommand, out var caseFromDB))
                {
                    // Both legal aid strings start empty, so a case with no legal aid rows ends
                    // with empty text.
                    lastCase = new Case(caseFromDB)
                    {
                        LegalAidNumber = string.Empty,
                        LegalAidDecisionText = string.Empty
                    };
                    cases.Add(lastCase.Id, lastCase);

                    // Guid.Empty means no link. An id that is not found among the preloaded rows
                    // leaves that part of the case unset rather than throwing.
                    if (lastCase.FeePolicyId != Guid.Empty && feePolicyDatas.TryGetValue(lastCase.FeePolicyId, out var feePolicy))
                    {
                        lastCase.SetFeePolicyData(feePolicy);
                    }
                    if (lastCase.EmployeeId != Guid.Empty && employeeDatas.TryGetValue(lastCase.EmployeeId, out var employee))
                    {
                        lastCase.SetEmployeeData(employee);
                    }
                    if (lastCase.CategoryId != Guid.Empty && categoryDatas.TryGetValue(lastCase.CategoryId, out var category))
                    {
                        lastCase.SetCategoryData(category);
                    }
                }
            }

            // Values are stored by entity id and then extra field id.
            MatrixDictionary<Guid, Guid, string> matrixExtraFieldValues = new MatrixDictionary<Guid, Guid, string>();

            using (IDbSelectCommand readCustomFieldValuesCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                string entityTableName = ExtraFieldValueCrud.Instance.TableName;

                readCustomFieldValuesCommand.TableName = entityTableName;
                readCustomFieldValuesCommand.AddField(entityTableName + "EntityGUID");
                readCustomFieldValuesCommand.AddField(entityTableName + "FieldGUID");
                readCustomFieldValuesCommand.AddField(entityTableName + "Value");
                readCustomFieldValuesCommand.Where.AddWhere(entityTableName + "IsDeleted", false);
                // Limits the values to those whose entity is one of the selected cases.
                readCustomFieldValuesCommand.Where.AddWhereIn(entityTableName + "EntityGUID", readClientWithCaseCommand);
                readCustomFieldValuesCommand.Execute();

                while (readCustomFieldValuesCommand.Read())
                {
                    Guid entityId = readCustomFieldValuesCommand.GetGuid(entityTableName + "EntityGUID");
                    Guid extraFieldId = readCustomFieldValuesCommand.GetGuid(entityTableName + "FieldGUID");
                    string value = readCustomFieldValuesCommand.GetString(entityTableName + "Value");

                    matrixExtraFieldValues.Put(entityId, extraFieldId, value);
                }
            }

            // Put into Case
            foreach (Case caseClient in cases.Values)
            {
                // Each case gets an entry for every field in CaseLogic.ExtraFields, with an empty
                // string where no value was stored. Values for fields not in that list are
                // dropped.
                Dictionary<ExtraField, string> extraFieldValues = new Dictionary<ExtraField, string>();
                foreach (ExtraField extraField in CaseLogic.ExtraFields)
                {
                    string value = matrixExtraFieldValues.Get(caseClient.Id, extraField.Id);

                    if (value == null)
                        value = String.Empty;

                    extraFieldValues.Add(extraField, value);
                }

                caseClient.ExtraFieldValues = extraFieldValues;
            }

            using (IDbSelectCommand readClientCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            using (IDbSelectCommand readCaseForClientCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                readClientCommand.TableName = ClientCrud.Instance.TableName;
                ClientCrud.Instance.SetRecordInformationFields(readClientCommand);
                ClientCrud.Instance.SetDataFields(readClientCommand);
                // Deleted clients are left out, so their relationship rows are skipped later.
                readClientCommand.Where.AddWhere("ClientsIsDeleted", false);

                readCaseForClientCommand.TableName = CaseClientRelationshipCrud.Instance.TableName;
                readCaseForClientCommand.AddField("CaseForClientClientGUID");
                readCaseForClientCommand.Where.AddWhereIn("CaseForClientCaseGUID", readClientWithCaseCommand);
                readCaseForClientCommand.Where.AddWhere("CaseForClientIsDeleted", false);
                // This nests two subqueries: clients whose GUID appears in a non-deleted
                // CaseForClient row whose case GUID is among the selected cases.
                readClientCommand.Where.AddWhereIn("ClientsGUID", readCaseForClientCommand);

                readClientCommand.Execute();

                while (ClientCrud.Instance.ReadFromSelectCommand(readClientCommand, out var data))
                {
                    clientDatas.Add(data.RecordInformation.Id, data);
                }
            }

            using (IDbSelectCommand readCaseForClientCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                readCaseForClientCommand.TableName = CaseClientRelationshipCrud.Instance.TableName;
                CaseClientRelationshipCrud.Instance.SetRecordInformationFields(readCaseForClientCommand);
                CaseClientRelationshipCrud.Instance.SetDataFields(readCaseForClientCommand);
                readCaseForClientCommand.Where.AddWhere("CaseForClientIsDeleted", false);
                readCaseForClientCommand.Where.AddWhereIn("CaseForClientCaseGUID", readClientWithCaseCommand);

                readCaseForClientCommand.Execute();

                while (CaseClientRelationshipCrud.Instance.ReadFromSelectCommand(readCaseForClientCommand, out var clientToCaseRelationshipData))
                {
                    // A relationship is attached only when both its case and its client were
                    // loaded. For example, a row that points to a deleted client finds no
                    // clientData and is skipped.
                    if (cases.TryGetValue(clientToCaseRelationshipData.CaseId.Value, out var caseWithRelationship) &&
                        clientDatas.TryGetValue(clientToCaseRelationshipData.ClientId.Value, out var clientData))
                    {
                        caseWithRelationship.AddClientRelationshipFromQuery(clientToCaseRelationshipData, clientData);
                    }
                }
            }

            using (IDbSelectCommand readLegalAidCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                readLegalAidCommand.TableName = "LegalAid";
                readLegalAidCommand.AddField("LegalAidNumber");
                readLegalAidCommand.AddField("LegalAidDecision");
                readLegalAidCommand.AddField("LegalAidApplicationDate");
                readLegalAidCommand.AddField("LegalAidCaseGUID");

                readLegalAidCommand.Where.AddWhereIn("LegalAidCaseGUID", readClientWithCaseCommand);
                readLegalAidCommand.Where.AddWhere("LegalAidIsDeleted", 0);

                // Sorting by case GUID and then application date keeps each case's rows together,
                // with later applications after earlier ones. The grouping loop below relies on
                // this order.
                readLegalAidCommand.AddOrderByField("LegalAidCaseGUID");
                readLegalAidCommand.AddOrderByField("LegalAidApplicationDate");

                readLegalAidCommand.Execute();

                // These hold one case's group across rows: its id, its numbers so far and its
                // latest decision.
                Guid lastCaseId = Guid.Empty;
                Set<String> legalAidNumberSet = new Set<String>();
                LegalAidDecision lastLegalAidDecision = LegalAidDecision.Undefined;

                Case aCase = null;
                while (readLegalAidCommand.Read())
                {
                    Guid currentCaseId = readLegalAidCommand.GetGuid("LegalAidCaseGUID");

                    // A row with a new case id closes the previous group. For rows A(n1), A(n2),
                    // B(n3), the B row writes n1 and n2, joined by ", ", to case A before B's
                    // group starts.
                    if ((lastCaseId != currentCaseId) && (lastCaseId != Guid.Empty))
                    {
                        if (cases.TryGetValue(lastCaseId, out aCase))
                        {
                            aCase.LegalAidNumber = legalAidNumberSet.ToString(", ");

                            aCase.LegalAidDecisionText = lastLegalAidDecision.Name;
                        }
                    }

                    if (lastCaseId != currentCaseId)
                    {
                        // A fresh set and an Undefined decision keep one case's numbers and
                        // decision out of the next case.
                        legalAidNumberSet = new Set<String>();
                        lastLegalAidDecision = LegalAidDecision.Undefined;
                        aCase = null;
                    }

                    legalAidNumberSet.Add(readLegalAidCommand.GetString("LegalAidNumber"));

                    // Rows whose application date falls in or before the year 1900 add their
                    // number but leave the decision unchanged. The decision kept is therefore the
                    // one from the latest row dated after 1900, or Undefined if there is none.
                    if (readLegalAidCommand.GetDateTime("LegalAidApplicationDate").Year > 1900)
                        lastLegalAidDecision = LegalAidDecision.GetByDbValue(readLegalAidCommand.GetInteger("LegalAidDecision"));

                    lastCaseId = currentCaseId;
                }

                // Rows only close a group when a later row has a different id, so the last group
                // is written here. Guid.Empty means no rows were read.
                if (lastCaseId != Guid.Empty)
                {
                    if (cases.TryGetValue(lastCaseId, out aCase))
                    {
                        aCase.LegalAidNumber = legalAidNumberSet.ToString(", ");

                        aCase.LegalAidDecisionText = lastLegalAidDecision.Name;
                    }
                }
            }

            // Get Tags of all Cases
            SetTagProperties.SetTags("Case", cases);
            }
            finally
            {
            // Only reads happen here, so the transaction is ended the same way whether or not a read failed.
            DataCommandFactory.Instance.CommitTransaction();
            }

            // Disposed only after the transaction ends, because every subquery above refers to it.
            readClientWithCaseCommand.Dispose();
            return cases.Values;
        }

        /// <summary>
        /// Only the employee cache is reset. ReadQuery reads employees fresh on every call and does
        /// not use this cache.
        /// </summary>
        public static void CleanCache()
        {
            _cachedEmployees = null;
        }
    }

}

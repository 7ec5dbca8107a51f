/*
 * Turns a set of optional case criteria into where conditions on a case select command, and into a
 * short Dutch summary for display. Reset puts each criterion in its unset state (Guid.Empty, null,
 * false or Trivalent.Unknown). SetWhereClauses then adds a condition for each criterion that
 * differs from that state, naming columns as the case table name followed by the field name.
 * Client, pro deo, fee type and tag criteria become IN subqueries over the case-client, fee policy
 * and case tag tables. The phase setter and SetWhereClauses both write the not-archived and
 * not-closed flags, so the order of those writes matters.
 */
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using Internationalization;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class CaseFilter : DataFilter, IDataFilterWithTagId
    {
        /// <summary>
        /// Matched as a substring of the case number; null or empty adds no condition.
        /// </summary>
        private string _number;

        public CaseFilter()
        {
            // Starts from the unset state that Reset defines, so a fresh filter adds no
            // conditions.
            Reset();
        }

        /// <summary>
        /// Returns every criterion to its unset value, so the same filter object can be reused for
        /// a new query.
        /// </summary>
        public override void Reset()
        {
            _number = null;
            _casePhase = CasePhase.Undefined;
            _notArchived = false;
            _notClosed = false;
            _caseType = CaseType.Undefined;
            ClientId = Guid.Empty;
            ClientIds = null;
            EmployeeId = Guid.Empty;
            CompanyId = Guid.Empty;
            FeePolicyId = Guid.Empty;
            CaseId = Guid.Empty;
            CaseIds = null;
            CompanyIds = null;
            CategoryIds = null;
            EmployeeIds = null;
            _archiveNumber = null;
            _isProDeo = Trivalent.Unknown;
            _billSeparately = Trivalent.Unknown;
            _fixedFeeOnly = false;
            _hourFeeOnly = false;
            _subscriptionsOnly = false;
            _noCompany = false;
            _proDeoExactValue = null;
            CategoryId = Guid.Empty;
            _hasDocumentsFolder = Trivalent.Unknown;
            _tagId = Guid.Empty;
            _noInternal = false;
            _isWwft = Trivalent.Unknown;
            _hasTiqTimeId = Trivalent.Unknown;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            // Each column name below is this table name joined directly to a field name; for
            // example, the key column is the table name followed by GUID.
            var tableName = CaseCrud.Instance.TableName;

            // An empty CaseData is created only to read each field's DatabaseField name.
            var data = new CaseData();

            // A single CaseId takes precedence; CaseIds is used only when CaseId is Guid.Empty.
            if (CaseId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + "GUID", CaseId);
            }
            else if (CaseIds != null)
            {
                selectCmd.Where.AddWhere(tableName + "GUID", CaseIds);
            }
            if (_number != null && _number.Length > 0)
            {
                selectCmd.Where.AddWhereContains(tableName + data.Number.DatabaseField, _number);
            }
            // A phase value of zero or more is matched exactly. A negative value adds no equality
            // test. The two special values below instead switch on the not-archived and not-closed
            // flags, and those flags stay set on the filter after this call.
            if ((int)_casePhase > -1)
            {
                selectCmd.Where.AddWhere(tableName + data.Phase.DatabaseField, (int)_casePhase);
            }
            else if (_casePhase == CasePhase.NotArchived)
            {
                _notArchived = true;
            }
            else if (_casePhase == CasePhase.NotClosedOrArchived)
            {
                _notClosed = true;
                _notArchived = true;
            }

            // Applies whether the flag came from the NotArchived property or from the phase branch
            // above; both flags together exclude archived and closed cases.
            if (_notArchived)
            {
                selectCmd.Where.AddWhere(tableName + data.Phase.DatabaseField, (int)CasePhase.PhaseArchive, DbFieldComparer.NotEqualTo);
            }

            if (_notClosed)
            {
                selectCmd.Where.AddWhere(tableName + data.Phase.DatabaseField, (int)CasePhase.PhaseClosed, DbFieldComparer.NotEqualTo);
            }

            // Unknown leaves the column unfiltered; True or False is converted with ToBool and
            // matched exactly.
            if (_billSeparately != Trivalent.Unknown)
            {
                var booleanValue = _billSeparately.ToBool();
                selectCmd.Where.AddWhere(tableName + data.BillSeparately.DatabaseField, booleanValue);
            }

            if (_isWwft != Trivalent.Unknown)
            {
                var value = _isWwft.ToBool();
                selectCmd.Where.AddWhere(tableName + data.Wwft.DatabaseField, value);
            }

            // Undefined means no type filter; any other type is compared by its integer value.
            if (_caseType != CaseType.Undefined)
            {
                selectCmd.Where.AddWhere(tableName + data.Type.DatabaseField, (int)_caseType);
            }

            // True requires a TiqTimeId greater than 0; False accepts null or 0; Unknown adds
            // nothing.
            if (_hasTiqTimeId == Trivalent.True)
            {
                selectCmd.Where.AddWhere(tableName + data.TiqTimeId.DatabaseField, 0, DbFieldComparer.GreaterThan);
            }
            else if (_hasTiqTimeId == Trivalent.False)
            {
                selectCmd.Where.AddWhereIsNullOrZero(tableName + data.TiqTimeId.DatabaseField);
            }

            if (!FeePolicyId.Equals(Guid.Empty))
            {
                selectCmd.Where.AddWhere(tableName + data.FeePolicyId.DatabaseField, FeePolicyId);
            }

            var caseClientRelationship = new CaseClientRelationship();

            // A single ClientId wins over ClientIds. The chosen value is cast to object so either
            // type fits the condition, which keeps only cases whose GUID appears as CaseId in
            // relationship rows with a matching ClientId.
            if (!ClientId.IsNullOrEmpty() || ClientIds != null)
            {
                var clientIds = !ClientId.IsNullOrEmpty() ? (object)ClientId : ClientIds;
                selectCmd.Where.AddWhereIn(tableName + "GUID", CaseClientRelationshipCrud.Instance.TableName,
                                           CaseClientRelationshipCrud.Instance.TableName + caseClientRelationship.CaseId.DatabaseField,
                                           new WhereClause.Condition()
                                           {
                                               FieldName = CaseClientRelationshipCrud.Instance.TableName + caseClientRelationship.ClientId.DatabaseField,
                                               Value = clientIds
                                           });
            }

            // When IsProDeo is set, the case column is tested as not equal to _isProDeo.Not().
            // ProDeoExactValue is consulted only while IsProDeo is Unknown.
            if (_isProDeo != Trivalent.Unknown)
            {
                selectCmd.Where.AddWhere(tableName + data.IsProDeo.DatabaseField, _isProDeo.Not(), DbFieldComparer.NotEqualTo);
            }
            else if (_proDeoExactValue != null)
            {
                // Subquery of case ids from the case-client table where ProDeo equals the exact
                // value, Percentage is above 0.005 and the row is not marked deleted.
                using (IDbSelectCommand nested = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    var tableNameNested =CaseClientRelationshipCrud.Instance.TableName;
                    nested.TableName = tableNameNested;
                    nested.AddField(tableNameNested + caseClientRelationship.CaseId.DatabaseField);
                    nested.Where.AddWhere(tableNameNested + caseClientRelationship.ProDeo.DatabaseField, _proDeoExactValue.Value);
                    nested.Where.AddWhere(tableNameNested + caseClientRelationship.Percentage.DatabaseField, 0.005m, DbFieldComparer.GreaterThan);
                    nested.Where.AddWhere(tableNameNested + "IsDeleted", false);
                    selectCmd.Where.AddWhereIn(tableName + "GUID", nested);
                }
            }

            // The setters of the three fee-type flags clear each other, so at most one branch
            // below adds a Type condition; the case's FeePolicyId must then be one of the GUIDs of
            // fee policies of that type.
            if (_hourFeeOnly || _fixedFeeOnly || _subscriptionsOnly)
            {
                using (var nested = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    var feePolicyData = new FeePolicyData();
                    var nestedTableName = FeePolicyCrud.Instance.TableName;
                    nested.TableName = nestedTableName;
                    nested.AddField(nestedTableName + "GUID");
                    if (_hourFeeOnly)
                    {
                        // The hourly case covers both OneHourFee and CompletePolicy policies.
                        nested.Where.AddWhere(nestedTableName + feePolicyData.Type.DatabaseField,
                                              new[] { FeePolicyType.OneHourFee, FeePolicyType.CompletePolicy });
                    }
                    if (_fixedFeeOnly)
                    {
                        nested.Where.AddWhere(nestedTableName + feePolicyData.Type.DatabaseField, FeePolicyType.FixedPrice);
                    }
                    if (_subscriptionsOnly)
                    {
                        // Any of the three subscription periods qualifies.
                        nested.Where.AddWhere(nestedTableName + feePolicyData.Type.DatabaseField,
                                              new[] { FeePolicyType.MonthlySubscription,
                                              FeePolicyType.QuarterlySubscription,
                                              FeePolicyType.YearlySubscription });
                    }
                    selectCmd.Where.AddWhereIn(tableName + data.FeePolicyId.DatabaseField, nested);
                }
            }

            // As with the case ids, a single EmployeeId is preferred over EmployeeIds; CompanyId
            // and CategoryId below follow the same rule.
            if (!EmployeeId.Equals(Guid.Empty))
            {
                selectCmd.Where.AddWhere(CaseCrud.Instance.TableName + data.EmployeeId.DatabaseField, EmployeeId);
            }
            else if (EmployeeIds != null)
            {
                selectCmd.Where.AddWhere(CaseCrud.Instance.TableName + data.EmployeeId.DatabaseField, EmployeeIds);
            }

            if (!CompanyId.Equals(Guid.Empty))
            {
                selectCmd.Where.AddWhere(CaseCrud.Instance.TableName + data.CompanyId.DatabaseField, CompanyId);
            }
            else if (CompanyIds != null)
            {
                selectCmd.Where.AddWhere(CaseCrud.Instance.TableName + data.CompanyId.DatabaseField, CompanyIds);
            }

            // Independent of CompanyId and CompanyIds: if both are set, both conditions are added,
            // which together can match no case.
            if (_noCompany)
            {
                selectCmd.Where.AddWhereIsNullOrGuidEmpty(CaseCrud.Instance.TableName + data.CompanyId.DatabaseField);
            }

            // Excludes the Internal case type by its integer value, regardless of the CaseType
            // criterion above.
            if (_noInternal)
            {
                selectCmd.Where.AddWhere(CaseCrud.Instance.TableName + data.Type.DatabaseField, (int)CaseType.Internal, DbFieldComparer.NotEqualTo);
            }

            // Unlike Number, ArchiveNumber is matched exactly, and an empty string still adds a
            // condition because only null is skipped.
            if (_archiveNumber != null)
            {
                selectCmd.Where.AddWhere(CaseCrud.Instance.TableName + data.ArchiveNumber.DatabaseField, _archiveNumber);
            }

            if (!CategoryId.Equals(Guid.Empty))
            {
                selectCmd.Where.AddWhere(CaseCrud.Instance.TableName + data.CategoryId.DatabaseField, CategoryId);
            }
            else if (CategoryIds != null)
            {
                selectCmd.Where.AddWhere(CaseCrud.Instance.TableName + data.CategoryId.DatabaseField, CategoryIds);
            }

            var fullDocumentFolderName = CaseCrud.Instance.TableName + data.DocumentsFolder.DatabaseField;

            // False keeps cases whose folder is null or empty; True keeps the rest; Unknown adds
            // nothing.
            if (_hasDocumentsFolder == Trivalent.False)
            {
                selectCmd.Where.AddWhereIsNullOrStringEmpty(fullDocumentFolderName);
            }
            else if (_hasDocumentsFolder == Trivalent.True)
            {
                selectCmd.Where.AddWhereIsNotNullOrStringEmpty(fullDocumentFolderName);
            }

            // Keeps cases whose GUID appears as CaseId in case tag rows carrying this TagId.
            if (!_tagId.Equals(Guid.Empty))
            {
                var caseTagCrud = CaseTagCrud.Instance;
                var caseTagTable = caseTagCrud.TableName;
                var caseTagData = new CaseTagData();
                var fullTagIdFieldName = caseTagTable + caseTagData.TagId.DatabaseField;
                selectCmd.Where.AddWhereIn(tableName + "GUID",
                    caseTagTable, caseTagTable + caseTagData.CaseId.DatabaseField,
                    new WhereClause.Condition() { FieldName = fullTagIdFieldName,
                        Value = _tagId });
            }
        }

        public string Number
        {
            get { return _number; }
            set { _number = value;  }
        }

        private CasePhase _casePhase;

        public CasePhase CasePhase
        {
            get { return _casePhase; }
            // Setting the phase clears NotClosed and NotArchived, so set those flags after the
            // phase or they are lost.
            set
            {
                _casePhase = value;
                _notClosed = false;
                _notArchived = false;
            }
        }

        /// <summary>
        /// Set directly, through NotArchivedOrClosed, or by SetWhereClauses when the phase is
        /// NotArchived or NotClosedOrArchived.
        /// </summary>
        private bool _notArchived;

        public bool NotArchived
        {
            get { return _notArchived; }
            set { _notArchived = value; }
        }

        private bool _notClosed;

        public bool NotClosed
        {
            get { return _notClosed; }
            set { _notClosed = value; }
        }
        
        /// <summary>
        /// Reads true only when both flags are set; writing sets both flags to the given value.
        /// </summary>
        public bool NotArchivedOrClosed
        {
            get { return _notArchived && _notClosed; }
            set { _notArchived = value;
                _notClosed = value;
            }
        }

        private CaseType _caseType;

        public CaseType CaseType
        {
            get { return _caseType; }
            set { _caseType = value; }
        }
        
        /// <summary>
        /// Takes precedence over ClientIds in SetWhereClauses; Guid.Empty means unset.
        /// </summary>
        public Guid ClientId { get; set; }

        public IEnumerable<Guid> ClientIds { get; set; }

        private Trivalent _isProDeo;

        public Trivalent IsProDeo
        {
            get { return _isProDeo; }
            set { _isProDeo = value; }
        }

        /// <summary>
        /// Nullable so that null, not Unknown, marks the exact pro deo criterion as unused;
        /// Trivalent.Unknown here is a value that is actually compared.
        /// </summary>
        private Trivalent? _proDeoExactValue;

        public Trivalent? ProDeoExactValue
        {
            get { return _proDeoExactValue; }
            set { _proDeoExactValue = value; }
        }

        private Trivalent _billSeparately;

        public Trivalent BillSeparately
        {
            get { return _billSeparately; }
            set { _billSeparately = value; }
        }

        private Trivalent _isWwft;

        public Trivalent IsWwft
        {
            get { return _isWwft; }
            set { _isWwft = value; }
        }

        private Trivalent _hasTiqTimeId;

        public Trivalent HasTiqTimeId
        {
            get { return _hasTiqTimeId; }
            set { _hasTiqTimeId = value; }
        }

        public Guid CaseId { get; set; }

        public IEnumerable<Guid> CaseIds { get; set; }
        
        public Guid EmployeeId { get; set; }

        public IEnumerable<Guid> CompanyIds { get; set; }

        public Guid CompanyId { get; set; }

        public IEnumerable<Guid> EmployeeIds { get; set; }

        public Guid CategoryId { get; set; }

        public IEnumerable<Guid> CategoryIds { get; set; }

        private bool _noCompany;

        public bool NoCompany
        {
            get { return _noCompany; }
            set { _noCompany = value; }
        }

        private bool _noInternal;

        public bool NoInternal
        {
            get { return _noInternal; }
            set { _noInternal = value; }
        }

        public Guid FeePolicyId { get; set; }

        private string _archiveNumber;

        public string ArchiveNumber
        {
            get { return _archiveNumber; }
            set { _archiveNumber = value; }
        }

        private bool _hourFeeOnly;

        public bool HourFeeOnly
        {
            get { return _hourFeeOnly; }
            // Setting true clears the other two fee-type flags; setting false leaves them
            // unchanged.
            set
            {
                _hourFeeOnly = value;
                if (value)
                {
                    _fixedFeeOnly = false;
                    _subscriptionsOnly = false;
                }
            }
        }
 

        private bool _fixedFeeOnly;
        
        public bool FixedFeeOnly
        {
            get { return _fixedFeeOnly; }
            set { _fixedFeeOnly = value;
                if (value)
                {
                    _hourFeeOnly = false;
                    _subscriptionsOnly = false;
                }
            }
        }
       

        private bool _subscriptionsOnly;

        public bool SubscriptionsOnly
        {
            get { return _subscriptionsOnly; }
            set { _subscriptionsOnly = value;
                if (value)
                {
                    _hourFeeOnly = false;
                    _fixedFeeOnly = false;
                }
            }
        }

        private Trivalent _hasDocumentsFolder;
        
        public Trivalent HasDocumentsFolder
        {
            get { return _hasDocumentsFolder; }
            set { _hasDocumentsFolder = value; }
        }

        private Guid _tagId;

        public Guid TagId
        {
            get { return _tagId; }
            set { _tagId = value; }
        }

        /// <summary>
        /// Builds a comma-separated Dutch summary through I.T and I.P, resolving each single id
        /// through Get&lt;T&gt; to show a name. Number, ArchiveNumber, ProDeoExactValue,
        /// HasTiqTimeId, HasDocumentsFolder, NoCompany, NoInternal, the fee-type flags and the id
        /// lists other than CaseIds add no term.
        /// </summary>
        public override string ToString()
        {
            var terms = new List<string>();

            if (CaseId != Guid.Empty)
            {
                terms.Add(I.T("Dossier: {0}", Get<Case>(CaseId).NameAndNumber));
            }
            else if (CaseIds != null)
            {
                // Counts by enumerating CaseIds; I.P picks the singular or plural form from that
                // count.
                terms.Add(I.P("{0} dossier", "{0} dossiers", CaseIds.Count()));
            }

            // Any phase other than Undefined is named, including the special ones. After
            // SetWhereClauses, a NotArchived phase therefore also produces the not-archived term
            // below.
            if (_casePhase != CasePhase.Undefined)
            {
                terms.Add(CaseEnums.CasePhaseToString(_casePhase));
            }

            if (_notArchived)
            {
                terms.Add(I.T("niet gearchiveerd"));
            }

            if (_notClosed)
            {
                terms.Add(I.T("niet gesloten"));
            }

            if (_billSeparately == Trivalent.True)
            {
                terms.Add(I.T("separaat declareren"));
            }
            if (_billSeparately == Trivalent.False)
            {
                terms.Add(I.T("niet separaat declareren"));
            }

            if (_isWwft == Trivalent.False)
            {
                terms.Add(I.T("niet wwft")); 
            }
            if (_isWwft == Trivalent.True)
            {
                terms.Add(I.T("al wwft"));
            }

            if (_caseType != CaseType.Undefined)
            {
                terms.Add(I.T("Soort: {0}", CaseEnums.CaseTypeToString(_caseType)));
            }

            if (!FeePolicyId.Equals(Guid.Empty))
            {
                terms.Add(I.T("Tariefbeleid: {0}", Get<FeePolicy>(FeePolicyId).Name));
            }

            if (!ClientId.Equals(Guid.Empty))
            {
                terms.Add(Get<Client>(ClientId).CompanyOrPersonFullName);
            }

            if (_isProDeo == Trivalent.True)
            {
                terms.Add(I.T("alleen toevoegingen"));
            }
            if (_isProDeo == Trivalent.False)
            {
                terms.Add(I.T("alleen betalende dossiers"));
            }

            if (!EmployeeId.Equals(Guid.Empty))
            {
                terms.Add(I.T("Medewerker: {0}", Get<Employee>(EmployeeId).FullName));
            }

            if (!CompanyId.Equals(Guid.Empty))
            {
                terms.Add(I.T("Onderneming: {0}", Get<Company>(CompanyId).FullName));
            }

            if (!CategoryId.Equals(Guid.Empty))
            {
                terms.Add(I.T("Dossiercategorie: {0}", Get<CaseCategory>(CategoryId).Name));
            }

            if (!_tagId.Equals(Guid.Empty))
            {
                terms.Add(I.T("Label: {0}", Get<Tag>(_tagId).Name));
            }

            return string.Join(", ", terms);
        }
    }
}

/*
 * Holds the criteria for selecting activity or disbursement rows and turns them into SQL WHERE
 * conditions. Callers set the properties, which mostly just store values in protected fields.
 * Reset puts every criterion back to a neutral value that adds no condition. Subclasses then call
 * the protected Set…WhereClause helpers with their own column names, and each helper appends
 * conditions to the given command only for the criteria that are set. ToString renders the date,
 * case, employee, phase and billing criteria as a translated, comma-separated summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.DataAccess.DataCommands;
using Condition = Norlania.DataAccess.DataCommands.WhereClause.Condition;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Internationalization;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataFilters
{
    /// <summary>
    /// Base class for filters which are used for fetching either Activity items or Disbursement items
    /// </summary>
    public abstract class ActivityOrDisbursementFilter
        : DataFilter,
            IDataFilterWithTagId
    {
        /// <summary>
        /// Null value means "all" for this filter
        /// </summary>
        protected NoPartialYes _isBilled;

        /// <summary>
        /// Reset sets this to NoPartialYes.All, and SetIsBilledWhereClause adds no condition for
        /// All or Undefined.
        /// </summary>
        public NoPartialYes IsBilled
        {
            get { return _isBilled; }
            set { _isBilled = value; }
        }

        /// <summary>
        ///     Null value means "all" for this filter
        /// </summary>
        protected Trivalent _isCanceled;

        /// <summary>
        /// Trivalent.Unknown is the neutral value here: SetIsCanceledWhereClause returns without
        /// adding a condition for it.
        /// </summary>
        public Trivalent IsCanceled
        {
            get { return _isCanceled; }
            set { _isCanceled = value; }
        }

        /// <summary>
        /// Compared against AllTijdschrijfgroepenFilterId rather than Guid.Empty, so an empty id
        /// would add a real equality condition on the group column.
        /// </summary>
        protected Guid _tijdschrijfgroepId;

        public Guid TijdschrijfgroepId
        {
            get { return _tijdschrijfgroepId; }
            set { _tijdschrijfgroepId = value; }
        }

        /// <summary>
        /// Only SetCaseTypeWhereClause reads this; SetCaseWhereClause ignores it.
        /// </summary>
        protected CaseType _caseType = CaseType.Undefined;

        /// <summary>
        ///     Must either be CaseType.Undefined or a single exact value, used for both _caseId and _caseIds
        /// </summary>
        public CaseType CaseType
        {
            get { return _caseType; }
            set { _caseType = value; }
        }

        /// <summary>
        ///     Must have the same value of _from when filtering for a single date
        /// </summary>
        public DateTime FromDate
        {
            get { return _from; }
            set { _from = value; }
        }

        /// <summary>
        ///     Must have the same value of _from when filtering for a single date
        /// </summary>
        public DateTime ToDate
        {
            get { return _to; }
            set { _to = value; }
        }

        /// <summary>
        /// Both bounds start as NorlaniaTypeConverter.DateUnknown after Reset. Each bound is
        /// skipped in SQL when it is unknown, so setting only one gives an open-ended range.
        /// </summary>
        protected DateTime _from;
        protected DateTime _to;

        public Guid CaseId
        {
            get { return _caseId; }
            set { _caseId = value; }
        }

        /// <summary>
        ///     Warning: this filter is slower than other filters because it uses subselect in the WHERE clause
        /// </summary>
        public CasePhase CasePhase
        {
            get { return _casePhase; }
            set { _casePhase = value; }
        }

        public Guid CaseCategoryId
        {
            get { return _caseCategoryId; }
            set { _caseCategoryId = value; }
        }

        protected Guid _caseId;
        protected CasePhase _casePhase;

        /// <summary>
        /// Setting a non-empty id clears Ids, so only one of the two id criteria is active. Setting
        /// Guid.Empty leaves any existing Ids list in place.
        /// </summary>
        public Guid Id
        {
            get { return _itemId; }
            set
            {
                _itemId = value;

                if (_itemId != Guid.Empty)
                    _ids = null;
            }
        }

        /// <summary>
        /// Assigning a non-null list clears the single Id. SetIdWhereClause still prefers _itemId
        /// when both are somehow set.
        /// </summary>
        public IEnumerable<Guid> Ids
        {
            get { return _ids; }
            set
            {
                _ids = value;

                if (_ids != null)
                    _itemId = Guid.Empty;
            }
        }

        /// <summary>
        /// Used only when CaseId is empty; a non-empty CaseId takes precedence in both case
        /// helpers.
        /// </summary>
        public IEnumerable<Guid> CaseIds
        {
            get { return _caseIds; }
            set { _caseIds = value; }
        }

        protected IEnumerable<Guid> _caseIds;
        protected Guid _itemId;
        protected IEnumerable<Guid> _ids;

        /// <summary>
        ///     Warning: this filter is slower than other filters because it uses subselect in the WHERE clause
        /// </summary>
        public Guid ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }

        public Trivalent IsBilledForClient
        {
            get { return _isBilledForClient; }
            set { _isBilledForClient = value; }
        }

        /// <summary>
        /// Write-only shortcut: a non-empty id becomes a one-element EmployeeIds list, and
        /// Guid.Empty clears the list to null.
        /// </summary>
        public Guid EmployeeId
        {
            set
            {
                if (value == Guid.Empty)
                    EmployeeIds = null;
                else
                    EmployeeIds = new List<Guid>
                    {
                        value
                    };
            }
        }

        /// <summary>
        /// Null means no employee criterion. ToString looks up each id's full name when the list is
        /// set.
        /// </summary>
        public IEnumerable<Guid> EmployeeIds { get; set; }

        /// <summary>
        /// Id van de eigenaar van het dossier waaraan dit uurtje kaartje is verbonden
        /// </summary>
        public Guid CaseEmployeeId
        {
            get { return _caseEmployeeId; }
            set { _caseEmployeeId = value; }
        }

        public Guid FeePolicyId
        {
            get { return _policyId; }
            set { _policyId = value; }
        }

        /// <summary>
        /// Null adds no condition. Any other value is matched exactly against the ProDeo column of
        /// client relationships in SetCaseTypeWhereClause.
        /// </summary>
        public Trivalent? ProDeoExactValue
        {
            get { return _proDeoExactValue; }
            set { _proDeoExactValue = value; }
        }

        public Guid CompanyId
        {
            get { return _companyId; }
            set { _companyId = value; }
        }

        public Guid TagId
        {
            get { return _tagId; }
            set { _tagId = value; }
        }

        /// <summary>
        /// RateType.Undefined adds no condition. Other values select cases by the type of their fee
        /// policy.
        /// </summary>
        public RateType RateType
        {
            get { return _rateType; }
            set { _rateType = value; }
        }

        /// <summary>
        /// Read once per filter instance. It prefixes every case column name used in the subselects
        /// below.
        /// </summary>
        protected readonly string _casesTableName = CaseCrud.Instance.TableName;
        protected Guid _caseCategoryId;
        protected Guid _clientId;

        protected Trivalent _isBilledForClient;
        protected Guid _caseEmployeeId;
        private Guid _policyId;
        private Trivalent? _proDeoExactValue;

        /// <summary>
        /// When true, both case helpers write the case id comparison as raw SQL with a leading "+"
        /// on the column, instead of the plain AddWhere form.
        /// </summary>
        protected bool _ignoreCaseIndex;
        protected Guid _companyId;

        /// <summary>
        ///     Value AllFilterId means "all" for this filter
        /// </summary>
        public static readonly Guid AllTijdschrijfgroepenFilterId = new Guid("00000000-0000-0000-0000-000000000001");

        protected Guid _tagId;
        private RateType _rateType;

        /// <summary>
        /// Restores every criterion to the value that each helper treats as "no restriction". The
        /// exception is the tijdschrijfgroep, which goes to the AllTijdschrijfgroepenFilterId
        /// sentinel rather than Guid.Empty.
        /// </summary>
        public override void Reset()
        {
            _isBilled = NoPartialYes.All;
            _from = NorlaniaTypeConverter.DateUnknown;
            _to = NorlaniaTypeConverter.DateUnknown;
            _caseId = Guid.Empty;
            _caseIds = null;
            _clientId = Guid.Empty;
            _isBilledForClient = Trivalent.Unknown;
            _itemId = Guid.Empty;
            EmployeeIds = null;
            _caseEmployeeId = Guid.Empty;
            _casePhase = CasePhase.Undefined;
            _ignoreCaseIndex = false;

            _isCanceled = Trivalent.Unknown;
            _caseType = CaseType.Undefined;
            // Using Guid.Empty here would make SetTijdschrijfgroepWhereClause filter on an empty
            // group id.
            _tijdschrijfgroepId = AllTijdschrijfgroepenFilterId;
            _policyId = Guid.Empty;
            _proDeoExactValue = null;
            _companyId = Guid.Empty;
            _tagId = Guid.Empty;
            _caseCategoryId = Guid.Empty;
            _rateType = RateType.Undefined;
        }

        /// <summary>
        /// Maps the billing criterion onto numeric ranges of the given column. For example, Partial
        /// keeps a row whose column is 0.5, since 0.5 &gt; 0.005 and 0.5 &lt; 0.995, while Yes
        /// needs more than 0.995.
        /// </summary>
        protected void SetIsBilledWhereClauses(IDbWhereClause selectCmd, string isBilledColumn)
        {
            if (_isBilled == NoPartialYes.All)
                return;

            if (_isBilled == NoPartialYes.Undefined)
                return;

            // A value outside the handled cases leaves clause null, and nothing is added.
            string clause = null;
            switch (_isBilled)
            {
                case NoPartialYes.No:
                    // NULL counts as not billed, so rows without a billed value still match No and
                    // PartialAndNo.
                    clause = isBilledColumn + " IS NULL OR " + isBilledColumn + "<0.005";
                    break;
                case NoPartialYes.Partial:
                    clause = isBilledColumn + ">0.005 AND " + isBilledColumn + "<0.995";
                    break;
                case NoPartialYes.Yes:
                    clause = isBilledColumn + ">0.995";
                    break;
                case NoPartialYes.PartialAndNo:
                    clause = isBilledColumn + " IS NULL OR " + isBilledColumn + "<0.995";
                    break;
                case NoPartialYes.PartialAndYes:
                    clause = isBilledColumn + ">0.005";
                    break;
            }

            // The parentheses keep the OR inside this condition from combining with the other
            // conditions, since SQL binds AND tighter than OR.
            if (clause != null)
                selectCmd.Where.AddWhere("(" + clause + ")");
        }

        /// <summary>
        /// When both dates are known and equal, one equality condition is added. Otherwise each
        /// known bound becomes an inclusive comparison on its own.
        /// </summary>
        protected void SetDateWhereClause(IDbWhereClause selectCmd, string dateColumn)
        {
            // Equal but unknown dates fall through to the else branch, where both bounds are
            // skipped and no date condition is added.
            if (_from.Equals(_to) && !NorlaniaTypeConverter.IsDateUnknown(_from))
            {
                selectCmd.Where.AddWhere(dateColumn, _from);
            }
            else
            {
                if (!NorlaniaTypeConverter.IsDateUnknown(_from))
                    selectCmd.Where.AddWhere(dateColumn, _from, DbFieldComparer.NotSmallerThan);

                if (!NorlaniaTypeConverter.IsDateUnknown(_to))
                    selectCmd.Where.AddWhere(dateColumn, _to, DbFieldComparer.NotGreaterThan);
            }
        }

        /// <summary>
        /// The id column name is the given table name with "GUID" appended. A single id wins over
        /// the list, and with neither set nothing is added.
        /// </summary>
        protected void SetIdWhereClause(IDbWhereClause selectCmd, string tableName)
        {
            if (_itemId != Guid.Empty)
                selectCmd.Where.AddWhere(tableName + "GUID", _itemId);
            else if (_ids != null)
                selectCmd.Where.AddWhere(tableName + "GUID", _ids);
        }

        /// <summary>
        /// Adds the direct case id condition, then one independent IN-subselect per case attribute
        /// that is set. Each of those restricts the case column to the GUIDs of cases matching that
        /// attribute.
        /// </summary>
        protected void SetCaseWhereClause(IDbWhereClause selectCmd, string caseIdColumn)
        {
            if (_caseId != Guid.Empty)
            {
                if (_ignoreCaseIndex)
                {
                    // The id is converted to an SQL literal and concatenated into the text,
                    // because the "+" prefix cannot go through the column-and-value overload.
                    selectCmd.Where.AddWhere(
                        "+" + caseIdColumn + "=" + DataCommandFactory.Instance.ConvertToSqlValue(_caseId, true));
                }
                else
                {
                    selectCmd.Where.AddWhere(caseIdColumn, _caseId);
                }
            }
            else if (_caseIds != null)
            {
                selectCmd.Where.AddWhere(caseIdColumn, _caseIds);
            }

            // Becomes caseIdColumn IN (cases GUIDs whose phase equals _casePhase). The phase, fee
            // policy, category, case owner and company blocks below build the same shape with a
            // different cases column.
            if (_casePhase != CasePhase.Undefined)
            {
                CaseData caseData = new CaseData();

                selectCmd.Where.AddWhereIn(caseIdColumn,
                    _casesTableName,
                    _casesTableName + "GUID",
                    new Condition
                    {
                        FieldName = _casesTableName + caseData.Phase.DatabaseField,
                        Value = _casePhase
                    });
            }

            if (_policyId != Guid.Empty)
            {
                CaseData caseData = new CaseData();
                selectCmd.Where.AddWhereIn(caseIdColumn,
                    _casesTableName,
                    _casesTableName + "GUID",
                    new Condition
                    {
                        FieldName = _casesTableName + caseData.FeePolicyId.DatabaseField,
                        Value = _policyId
                    });
            }

            if (_caseCategoryId != Guid.Empty)
            {
                CaseData caseData = new CaseData();
                selectCmd.Where.AddWhereIn(caseIdColumn,
                    _casesTableName,
                    _casesTableName + "GUID",
                    new Condition
                    {
                        FieldName = _casesTableName + caseData.CategoryId.DatabaseField,
                        Value = _caseCategoryId
                    });
            }

            if (_caseEmployeeId != Guid.Empty)
            {
                CaseData caseData = new CaseData();
                selectCmd.Where.AddWhereIn(caseIdColumn,
                    _casesTableName,
                    _casesTableName + "GUID",
                    new Condition
                    {
                        FieldName = _casesTableName + caseData.EmployeeId.DatabaseField,
                        Value = _caseEmployeeId
                    });
            }

            if (!_companyId.Equals(Guid.Empty))
            {
                CaseData caseData = new CaseData();
                selectCmd.Where.AddWhereIn(caseIdColumn,
                    _casesTableName,
                    _casesTableName + "GUID",
                    new Condition
                    {
                        FieldName = _casesTableName + caseData.CompanyId.DatabaseField,
                        Value = _companyId
                    });
            }

            // Builds a separate subselect joining Cases to FeePolicies. It keeps case GUIDs whose
            // non-deleted fee policy has one of the fee types that belong to the chosen rate type.
            if (_rateType != RateType.Undefined)
            {
                using (IDbSelectCommand cmd = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    // The join condition is written as a raw WHERE text because two tables are
                    // listed in TableName.
                    cmd.TableName = "Cases,FeePolicies";

                    cmd.AddField("CasesGUID");
                    cmd.Where.AddWhere("FeePoliciesGUID=CasesFeePolicyGUID");
                    cmd.Where.AddWhere("FeePoliciesIsDeleted", false);
                    // HourlyRate covers both one-hour fees and complete policies. A rate type
                    // other than the three handled here still adds the subselect, limited only by
                    // the join and the deletion flag.
                    if (_rateType == RateType.HourlyRate)
                    {
                        cmd.Where.AddWhere("FeePoliciesType",
                            new List<FeePolicyType>() {FeePolicyType.OneHourFee, FeePolicyType.CompletePolicy}
                                .Select(type => type.GetBaseValue()));
                    }
                    else if (_rateType == RateType.FixedPrice)
                    {
                        cmd.Where.AddWhere("FeePoliciesType",
                            new List<FeePolicyType>() {FeePolicyType.FixedPrice}.Select(type => type.GetBaseValue()));
                    }
                    else if (_rateType == RateType.Subscription)
                    {
                        cmd.Where.AddWhere("FeePoliciesType", new List<FeePolicyType>()
                            {
                                FeePolicyType.MonthlySubscription,
                                FeePolicyType.QuarterlySubscription,
                                FeePolicyType.YearlySubscription
                            }
                            .Select(type => type.GetBaseValue()));
                    }

                    // The subselect is passed to the outer command inside the using block; the
                    // command is disposed when the block ends.
                    selectCmd.Where.AddWhereIn(caseIdColumn, cmd);
                }
            }
        }

        public bool IgnoreCaseIndex
        {
            get { return _ignoreCaseIndex; }
            set { _ignoreCaseIndex = value; }
        }

        /// <summary>
        /// Does nothing unless ClientId is set. Otherwise it restricts idColumn to the key values
        /// in the relationship table for that client. Column names are the table name followed by
        /// the column suffix, for example table T and key K select column TK.
        /// </summary>
        protected void SetClientRelationshipWhereClause(IDbWhereClause selectCmd, string idColumn,
            string relationshipTable, string keyColumn)
        {
            if (_clientId == Guid.Empty)
                return;

            IDbSelectCommand clientRelSelectCmd = DataCommandFactory.Instance.GetSelectDataCommand();

            clientRelSelectCmd.TableName = relationshipTable;

            clientRelSelectCmd.AddField(relationshipTable + keyColumn);
            clientRelSelectCmd.Where.AddWhere(relationshipTable + "ClientGUID", _clientId);
            clientRelSelectCmd.Where.AddWhere(relationshipTable + "IsDeleted", false);

            // Unknown skips the billed-for-client condition, so both billed and unbilled
            // relationships count.
            if (_isBilledForClient != Trivalent.Unknown)
                clientRelSelectCmd.Where.AddWhere(relationshipTable + "IsBilled", _isBilledForClient.ToBool());

            // Only relationships with a positive percentage count, so a client with a 0 share does
            // not match.
            clientRelSelectCmd.Where.AddWhere(relationshipTable + "Percentage", 0,
                DbFieldComparer.GreaterThan);

            selectCmd.Where.AddWhereIn(idColumn, clientRelSelectCmd);
        }

        /// <summary>
        /// True matches only the value 1. False also accepts NULL, so rows that never had the flag
        /// set count as not canceled.
        /// </summary>
        protected void SetIsCanceledWhereClause(IDbWhereClause selectCmd, string isCanceledColumn)
        {
            if (_isCanceled == Trivalent.Unknown)
                return;

            string clause = null;
            switch (_isCanceled)
            {
                case Trivalent.True:
                    clause = isCanceledColumn + "=1";
                    break;
                case Trivalent.False:
                    clause = isCanceledColumn + " IS NULL OR " + isCanceledColumn + "=0";
                    break;
            }

            // Parenthesised for the same reason as in SetIsBilledWhereClause: the OR must not leak
            // into the surrounding conditions.
            if (clause != null)
                selectCmd.Where.AddWhere("(" + clause + ")");
        }

        /// <summary>
        /// Repeats the direct case id logic of SetCaseWhereClause, then adds the case type
        /// subselect and the pro deo subselect on case-client relationships.
        /// </summary>
        protected void SetCaseTypeWhereClause(IDbWhereClause selectCmd, string caseIdColumn)
        {
            CaseData caseData = new CaseData();

            if (_caseId != Guid.Empty)
            {
                if (_ignoreCaseIndex)
                {
                    selectCmd.Where.AddWhere(
                        "+" + caseIdColumn + "=" + DataCommandFactory.Instance.ConvertToSqlValue(_caseId, true));
                }
                else
                {
                    selectCmd.Where.AddWhere(caseIdColumn, _caseId);
                }
            }
            else if (_caseIds != null)
            {
                selectCmd.Where.AddWhere(caseIdColumn, _caseIds);
            }

            // Matches case GUIDs whose type column equals _caseType, which per CaseType must be a
            // single exact value.
            if (_caseType != CaseType.Undefined)
            {
                selectCmd.Where.AddWhereIn(caseIdColumn,
                    _casesTableName,
                    _casesTableName + "GUID",
                    new Condition
                    {
                        FieldName = _casesTableName + caseData.Type.DatabaseField,
                        Value = _caseType
                    });
            }

            CaseClientRelationship data = new CaseClientRelationship();
            // Selects case ids from case-client relationships with the exact ProDeo value, the
            // client role and no deletion, and restricts caseIdColumn to them.
            if (_proDeoExactValue.HasValue)
            {
                using (IDbSelectCommand rltClientCaseCmd = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    string table = CaseClientRelationshipCrud.Instance.TableName;

                    rltClientCaseCmd.TableName = table;

                    rltClientCaseCmd.AddField(table + data.CaseId.DatabaseField);
                    rltClientCaseCmd.Where.AddWhere(table + data.ProDeo.DatabaseField, _proDeoExactValue.Value);
                    rltClientCaseCmd.Where.AddWhere(table + data.Role.DatabaseField, Role.RoleNumberClient);
                    // Only for Unknown is a positive percentage also required, so zero-share
                    // client links do not qualify.
                    if (_proDeoExactValue.Value == Trivalent.Unknown)
                        rltClientCaseCmd.Where.AddWhere(table + data.Percentage.DatabaseField, decimal.Zero,
                            DbFieldComparer.GreaterThan);
                    rltClientCaseCmd.Where.AddWhere(table + "IsDeleted", false);

                    selectCmd.Where.AddWhereIn(caseIdColumn, rltClientCaseCmd);
                }
            }
        }

        /// <summary>
        /// Adds an equality on the group column for every value except the
        /// AllTijdschrijfgroepenFilterId sentinel.
        /// </summary>
        protected void SetTijdschrijfgroepWhereClause(IDbWhereClause selectCmd, string tijdschrijfgroepIdColumn)
        {
            if (_tijdschrijfgroepId != AllTijdschrijfgroepenFilterId)
                selectCmd.Where.AddWhere(tijdschrijfgroepIdColumn, _tijdschrijfgroepId);
        }

        /// <summary>
        /// Builds a list of translated labels for the set criteria and joins them with ", ". It
        /// returns an empty string when none of the shown criteria are set.
        /// </summary>
        public override string ToString()
        {
            List<string> venster = new List<string>();

            // A date counts as set here when its Ticks are positive. This test differs from the
            // IsDateUnknown check used for SQL.
            if (_to.Ticks > 0 && _from.Ticks > 0)
            {
                venster.Add(I.T("Periode: {0} t/m {1}", NorlaniaToStringConverter.DateToString(_from),
                    NorlaniaToStringConverter.DateToString(_to)));
            }
            else if (_from.Ticks > 0)
            {
                venster.Add(I.T("Periode: vanaf {0}", NorlaniaToStringConverter.DateToString(_from)));
            }
            else if (_to.Ticks > 0)
            {
                venster.Add(I.T("Periode: tot en met {0}", NorlaniaToStringConverter.DateToString(_to)));
            }

            if (_caseId != Guid.Empty)
            {
                // Loads the case to show its name and number, so each call does a lookup for the
                // case.
                venster.Add(I.T("Dossier: {0}", Get<Case>(_caseId).NameAndNumber));
            }

            if (EmployeeIds != null)
            {
                // Looks up every employee id for its full name; empty names are dropped by
                // JoinSkipEmpty.
                string employeeNames =
                    StringTools.JoinSkipEmpty(EmployeeIds.Select(id => Get<Employee>(id).FullName), ", ");
                venster.Add(I.T("Medewerker: {0}", employeeNames));
            }

            if (_caseEmployeeId != Guid.Empty)
            {
                venster.Add(I.T("Dossiereigenaar: {0}", Get<Employee>(_caseEmployeeId).FullName));
            }

            if (_casePhase != CasePhase.Undefined)
            {
                venster.Add(I.T("Fase: {0}", CaseEnums.CasePhaseToString(_casePhase)));
            }

            // Only All is treated as "no restriction" here, so an Undefined value is still shown.
            if (_isBilled != NoPartialYes.All)
                venster.Add(I.T("Gedeclareerd: {0}", NorlaniaToStringConverter.NoPartialYesToString(_isBilled)));

            return string.Join(", ", venster);
        }
    }
}

/*
 * Static invoicing helpers that find what a client can still be billed for, price it, and make a
 * few direct changes to invoice rows. Lookup methods turn filters into id lists, and
 * GetBillableActivities and GetBillableDisbursements build SQL text per client and case.
 * CalculateAmountsToBill gathers priced items from the activity, travel-cost, fixed-fee,
 * disbursement and retainer calculators into ListAmountToBill lists keyed by case and client. It
 * then sums them per key and applies the retainer settlement mode. The per-activity price methods
 * read their inputs by column name from an open select command, so every query feeding them must
 * select those columns, and they share the static fee policy cache. Other methods report
 * configuration gaps such as missing hour rates, release claimed invoice numbers, and read a
 * payment term from an invoice closing sentence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Norlania.DataAccess.DataCommands;
using Norlania.Library;
using Norlania.Library.Converters;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using Norlania.BusinessLogic;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.BusinessLayer.VariableDefinitions;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataQueryReaders;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.Printing;

namespace SolneTec.BusinessLayer;

public static class InvoiceLogic
{
    /// <summary>
    /// Holds the FeePolicyCache singleton, taken when the class is first initialised; the
    /// travel-cost and activity price methods read fee policy types, hour rates and reduction rates
    /// through it instead of querying per row.
    /// </summary>
    private static FeePolicyCache _feePolicyCache = FeePolicyCache.Instance;

    /// <summary>
    /// Puts the given invoice on the body returned by InvoiceBody.GetBody before substituting,
    /// because PrintableObject.SubstituteVariables resolves the placeholders in source against that
    /// body object.
    /// </summary>
    public static string SubstituteVariables(FinalInvoice invoice, string source)
    {
        var invoiceBody = InvoiceBody.GetBody();
        invoiceBody.Invoice = invoice;
        return PrintableObject.SubstituteVariables(source, invoiceBody);
    }

    /// <summary>
    /// Returns the record ids of the client's invoiced activities that are on debit invoices and
    /// not credited; these are invoiced-activity ids, not activity ids.
    /// </summary>
    public static ICollection<Guid> GetNonCreditedInvoicedActivityIdsForClient(Guid clientId)
    {
        var filter =
            new InvoicedActivityFilter {ClientId = clientId, IsDebet = Trivalent.True, IsCredited = Trivalent.False};
        return GetInvoicedActivityIdsFromInvoicedActivity(filter);
    }

    /// <summary>
    /// Returns activity ids from the client's unbilled activity-client links; it reads the link
    /// table only and applies none of the case, date or fee-policy rules used by
    /// GetBillableActivities.
    /// </summary>
    public static ICollection<Guid> GetNonBilledActivityIdsForClient(Guid clientId)
    {
        var filter = new ActivityClientRelationshipFilter {ClientId = clientId, IsBilled = false};
        return GetActivityIdsFromActivityClientRelationship(filter);
    }

    /// <summary>
    /// Projects each matching link row to its ActivityId in row order, sizing the list up front
    /// from the row count.
    /// </summary>
    private static ICollection<Guid> GetActivityIdsFromActivityClientRelationship(
        ActivityClientRelationshipFilter filter)
    {
        var list = ActivityClientRelationshipCrud.Instance.ReadList(filter);
        var ids = new List<Guid>(list.Count);
        foreach (var relationship in list) ids.Add(relationship.ActivityId.Value);
        return ids;
    }

    /// <summary>
    /// Returns the underlying activity ids of invoiced activities, unlike
    /// GetInvoicedActivityIdsFromInvoicedActivity, which returns the invoiced records' own ids.
    /// </summary>
    private static ICollection<Guid> GetActivityIdsFromInvoicedActivity(InvoicedActivityFilter filter)
    {
        var list = InvoicedActivityCrud.Instance.ReadList(filter);
        var ids = new List<Guid>(list.Count);
        foreach (var invoicedActivity in list) ids.Add(invoicedActivity.ActivityId.Value);
        return ids;
    }

    /// <summary>
    /// Returns each invoiced activity's own record id (RecordInformation.Id); every public
    /// non-credited activity lookup in this class goes through here, so their results identify
    /// invoice lines rather than activities.
    /// </summary>
    private static ICollection<Guid> GetInvoicedActivityIdsFromInvoicedActivity(InvoicedActivityFilter filter)
    {
        var list = InvoicedActivityCrud.Instance.ReadList(filter);
        var ids = new List<Guid>(list.Count);
        foreach (var invoicedActivity in list) ids.Add(invoicedActivity.RecordInformation.Id);
        return ids;
    }

    /// <summary>
    /// Same debit, not-credited lookup narrowed to one employee; the employeeId argument goes into
    /// the filter's EmployeeId.
    /// </summary>
    public static ICollection<Guid> GetNonCreditedInvoicedActivityIdsForClientAndLawyer(Guid clientId,
        Guid employeeId)
    {
        var filter = new InvoicedActivityFilter
            {ClientId = clientId, EmployeeId = employeeId, IsDebet = Trivalent.True, IsCredited = Trivalent.False};
        return GetInvoicedActivityIdsFromInvoicedActivity(filter);
    }

    /// <summary>
    /// Same debit, not-credited lookup narrowed to one company through the filter's CompanyId.
    /// </summary>
    public static ICollection<Guid> GetNonCreditedInvoicedActivityIdsForClientAndCompany(Guid clientId,
        Guid companyId)
    {
        var filter = new InvoicedActivityFilter
            {ClientId = clientId, CompanyId = companyId, IsDebet = Trivalent.True, IsCredited = Trivalent.False};
        return GetInvoicedActivityIdsFromInvoicedActivity(filter);
    }

    /// <summary>
    /// Unbilled activity-client links for the client, narrowed to one employee through the filter's
    /// EmployeeId.
    /// </summary>
    public static ICollection<Guid> GetNonBilledActivityIdsForClientAndLawyer(Guid clientId, Guid employeeId)
    {
        var filter = new ActivityClientRelationshipFilter {ClientId = clientId, EmployeeId = employeeId, IsBilled = false};
        return GetActivityIdsFromActivityClientRelationship(filter);
    }

    /// <summary>
    /// Unbilled activity-client links for the client, narrowed to one company through the filter's
    /// CompanyId.
    /// </summary>
    public static ICollection<Guid> GetNonBilledActivityIdsForClientAndCompany(Guid clientId, Guid companyId)
    {
        var filter = new ActivityClientRelationshipFilter {ClientId = clientId, CompanyId = companyId, IsBilled = false};
        return GetActivityIdsFromActivityClientRelationship(filter);
    }

    /// <summary>
    /// Returns ids of the client's unbilled activities that may be invoiced, and through caseIds
    /// the cases they belong to. With a selected case, caseIds holds only that case and the query
    /// is limited to it. Without one, only cases not billed separately are searched and each row's
    /// case id is added. The date range is inclusive at both ends.
    /// </summary>
    public static ICollection<Guid> GetBillableActivities(Client client, Case selectedCase, Guid companyId,
        Guid lawyerId, DateTime startDate, DateTime endDate, out Set<Guid> caseIds)
    {
        var activityIds = new Collection<Guid>();
        caseIds = new Set<Guid>();
        if (selectedCase != null) caseIds.Add(selectedCase.Id);

        //When the fee policy of the case doesn't bill activities, then don't bill activities
        if (!selectedCase?.FeePolicy?.BillActivities ?? false)
            return activityIds;

        // The query is built as text, with each value passed through ConvertToSqlValue. It
        // requires a live activity, a live activity-client link and case-client link, and a
        // non-archived default-type case with CaseForClientProDeo equal to Trivalent.False. The
        // link must also be unbilled with a positive share. The client id is checked on both link
        // tables so the activity share and the case link belong to the same client.
        using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            var sql = @"SELECT ActivityForClientActivityGUID, ActivitiesCaseGUID
                        FROM ActivityForClient, Activities, CaseForClient, Cases, FeePolicies
                       WHERE ActivityForClientActivityGUID=ActivitiesGUID
                         AND ActivitiesIsDeleted=0
                         AND ActivitiesIsCanceled=0
                         AND ActivityForClientIsDeleted=0
                         AND CaseForClientIsDeleted=0
                         AND ActivitiesCaseGUID=CaseForClientCaseGUID
                         AND ActivitiesCaseGUID=CasesGUID
                         AND CasesFeePolicyGUID=FeePoliciesGUID
                         AND CasesType=" + DataCommandFactory.Instance.ConvertToSqlValue(CaseType.Default) + @"
                         AND CasesPhase<>" + DataCommandFactory.Instance.ConvertToSqlValue(CasePhase.PhaseArchive) +
                     @"
                         AND CaseForClientProDeo=" + DataCommandFactory.Instance.ConvertToSqlValue(Trivalent.False) +
                     @"
                         AND ActivityForClientIsBilled=0 
                         AND ActivityForClientPercentage>0 
                         AND ActivitiesDate<=" + DataCommandFactory.Instance.ConvertToSqlValue(endDate) + @"
                         AND ActivitiesDate>=" + DataCommandFactory.Instance.ConvertToSqlValue(startDate) + @"
                         AND CaseForClientClientGUID=" + DataCommandFactory.Instance.ConvertToSqlValue(client.Id) +
                     @"
                         AND ActivityForClientClientGUID=" + DataCommandFactory.Instance.ConvertToSqlValue(client.Id);
            // Without a selected case, cases marked to be billed separately are left out; they are
            // only reached by passing that case as selectedCase.
            if (selectedCase == null)
                sql += " AND CasesBillSeparately=0";
            else
                sql += " AND CasesGUID=" + DataCommandFactory.Instance.ConvertToSqlValue(selectedCase.Id);

            // Narrows by the configured company structure: with a company list, by the case's
            // company; with one company per lawyer, by the case's default lawyer. An empty id, or
            // any other structure, adds no restriction.
            var strucuure = Configuration.Instance.GetCompanyStructure();
            if (strucuure == Configuration.CompanyStructure.CompanyList && companyId != Guid.Empty)
                sql += " AND CasesCompanyGUID=" + DataCommandFactory.Instance.ConvertToSqlValue(companyId);
            else if (strucuure == Configuration.CompanyStructure.CompanyPerLawyer && lawyerId != Guid.Empty)
                sql += " AND CasesDefaultLawyerGUID=" + DataCommandFactory.Instance.ConvertToSqlValue(lawyerId);

            selectCmd.Execute(sql);
            // Each result row adds its activity id. Case ids are read per row only when no case
            // was selected, because otherwise caseIds already holds the one case.
            while (selectCmd.Read())
            {
                var activityId = selectCmd.GetGuid("ActivityForClientActivityGUID");
                activityIds.Add(activityId);
                if (selectedCase == null)
                {
                    var caseId = selectCmd.GetGuid("ActivitiesCaseGUID");
                    caseIds.Add(caseId);
                }
            }
        }

        return activityIds;
    }

    /// <summary>
    /// Disbursement counterpart of the invoiced-activity lookups: debit and not credited for one
    /// client, returning invoiced-disbursement record ids.
    /// </summary>
    public static ICollection<Guid> GetNonCreditedInvoicedDisbursementIdsForClient(Guid clientId)
    {
        var filter = new InvoicedDisbursementFilter
            {ClientId = clientId, IsDebet = Trivalent.True, IsCredited = Trivalent.False};
        return GetInvoicedDisbursementIdsFromInvoicedDisbursements(filter);
    }

    /// <summary>
    /// Same debit, not-credited disbursement lookup narrowed to one company.
    /// </summary>
    public static ICollection<Guid> GetNonCreditedInvoicedDisbursementIdsForClientAndCompany(Guid clientId,
        Guid companyId)
    {
        var filter = new InvoicedDisbursementFilter
        {
            ClientId = clientId, CompanyId = companyId, IsDebet = Trivalent.True, IsCredited = Trivalent.False
        };
        return GetInvoicedDisbursementIdsFromInvoicedDisbursements(filter);
    }

    /// <summary>
    /// Same debit, not-credited disbursement lookup narrowed to one employee; lawyerId goes into
    /// the filter's EmployeeId.
    /// </summary>
    public static ICollection<Guid> GetNonCreditedInvoicedDisbursementIdsForClientAndLawyer(Guid clientId,
        Guid lawyerId)
    {
        var filter = new InvoicedDisbursementFilter
        {
            ClientId = clientId, EmployeeId = lawyerId, IsDebet = Trivalent.True, IsCredited = Trivalent.False
        };
        return GetInvoicedDisbursementIdsFromInvoicedDisbursements(filter);
    }

    /// <summary>
    /// Public so callers can pass their own filter; returns each matching invoiced disbursement's
    /// own record id, not the disbursement id.
    /// </summary>
    public static ICollection<Guid> GetInvoicedDisbursementIdsFromInvoicedDisbursements(InvoicedDisbursementFilter filter)
    {
        var list = InvoicedDisbursementCrud.Instance.ReadList(filter);
        var ids = new List<Guid>(list.Count);
        foreach (var invoicedActivity in list) ids.Add(invoicedActivity.RecordInformation.Id);
        return ids;
    }

    /// <summary>
    /// Overload with no date window: passes wide fixed bounds to the full version and discards the
    /// case ids.
    /// </summary>
    public static ICollection<Guid> GetBillableDisbursements(Client client, Case selectedCase, Guid companyId,
        Guid lawyerId)
    {
        return GetBillableDisbursements(client, selectedCase, companyId, lawyerId, new DateTime(1900, 1, 1),
            new DateTime(2100, 1, 1), out var _);
    }

    /// <summary>
    /// Overload for a date window when the case ids are not needed; the out value is discarded.
    /// </summary>
    public static ICollection<Guid> GetBillableDisbursements(Client client, Case selectedCase, Guid companyId,
        Guid lawyerId, DateTime startDate, DateTime endDate)
    {
        return GetBillableDisbursements(client, selectedCase, companyId, lawyerId, startDate, endDate, out var _);
    }

    /// <summary>
    /// Disbursement counterpart of GetBillableActivities. Unlike the activity query it does not
    /// check the case's fee policy. The default-case-type condition is added only when no case is
    /// selected, so a selected case of another type still yields its disbursements.
    /// </summary>
    public static ICollection<Guid> GetBillableDisbursements(Client client, Case selectedCase, Guid companyId,
        Guid lawyerId, DateTime startDate, DateTime endDate, out Set<Guid> caseIds)
    {
        var disbursementIds = new Collection<Guid>();
        caseIds = new Set<Guid>();
        if (selectedCase != null) caseIds.Add(selectedCase.Id);
        // Dates that DateTools.ValidDate rejects are replaced by the same wide bounds used by the
        // short overload, leaving that side of the range effectively open.
        if (!DateTools.ValidDate(startDate)) startDate = new DateTime(1900, 1, 1);
        if (!DateTools.ValidDate(endDate)) endDate = new DateTime(2100, 1, 1);
        using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            var sql = @"SELECT DisbursementForClientDisbursementGUID, DisbursementsCaseGUID
                        FROM DisbursementForClient, Disbursements, CaseForClient, Cases
                       WHERE DisbursementForClientDisbursementGUID=DisbursementsGUID
                         AND DisbursementsIsDeleted=0
                         AND DisbursementsIsCanceled=0
                         AND DisbursementForClientIsDeleted=0
                         AND CaseForClientIsDeleted=0
                         AND DisbursementsCaseGUID=CaseForClientCaseGUID
                         AND DisbursementsCaseGUID=CasesGUID AND CasesPhase<>" +
                     DataCommandFactory.Instance.ConvertToSqlValue(CasePhase.PhaseArchive) + @"
                         AND DisbursementForClientIsBilled=0 
                         AND DisbursementForClientPercentage>0 
                         AND DisbursementsDate<=" + DataCommandFactory.Instance.ConvertToSqlValue(endDate) + @"
                         AND DisbursementsDate>=" + DataCommandFactory.Instance.ConvertToSqlValue(startDate) + @"
                         AND DisbursementForClientClientGUID=" +
                     DataCommandFactory.Instance.ConvertToSqlValue(client.Id);
            // Without a selected case, separately billed cases and cases of a type other than
            // CaseType.Default are excluded; a selected case is matched by id alone.
            if (selectedCase == null)
            {
                sql += " AND CasesBillSeparately=0";
                sql += " AND CasesType=" + DataCommandFactory.Instance.ConvertToSqlValue(CaseType.Default);
            }
            else
            {
                sql += " AND CasesGUID=" + DataCommandFactory.Instance.ConvertToSqlValue(selectedCase.Id);
            }

            // Same company-structure narrowing as the activity query: company for a company list,
            // default lawyer for one company per lawyer, nothing for an empty id.
            var strucuure = Configuration.Instance.GetCompanyStructure();
            if (strucuure == Configuration.CompanyStructure.CompanyList && companyId != Guid.Empty)
                sql += " AND CasesCompanyGUID=" + DataCommandFactory.Instance.ConvertToSqlValue(companyId);
            else if (strucuure == Configuration.CompanyStructure.CompanyPerLawyer && lawyerId != Guid.Empty)
                sql += " AND CasesDefaultLawyerGUID=" + DataCommandFactory.Instance.ConvertToSqlValue(lawyerId);

            selectCmd.Execute(sql);
            while (selectCmd.Read())
            {
                var disbursementId = selectCmd.GetGuid("DisbursementForClientDisbursementGUID");
                // Rows are deduplicated by disbursement id with a linear Contains on the
                // collection, and a case id is only recorded on a disbursement's first row.
                if (!disbursementIds.Contains(disbursementId))
                {
                    disbursementIds.Add(disbursementId);
                    if (selectedCase == null)
                    {
                        var caseId = selectCmd.GetGuid("DisbursementsCaseGUID");
                        caseIds.Add(caseId);
                    }
                }
            }
        }

        return disbursementIds;
    }

    /// <summary>
    /// Sets the company on every invoice in invoiceIds with one UPDATE. The column name is the CRUD
    /// table name plus the field name from a fresh InvoiceData, the same table-prefixed convention
    /// used for the GUID key.
    /// </summary>
    public static void SetCompanyId(Guid companyId, IEnumerable<Guid> invoiceIds)
    {
        var tableName = InvoiceCrud.Instance.TableName;
        var data = new InvoiceData();
        using (var command = DataCommandFactory.Instance.GetUpdateDataCommand())
        {
            command.TableName = tableName;
            command.AddValue(tableName + data.CompanyId.DatabaseField, companyId);
            command.Where.AddWhere(tableName + "GUID", invoiceIds);
            command.Execute();
        }
    }

    /// <summary>
    /// Computes, per client and, for separately billed cases, per case, the gross amount still to
    /// bill between startDate and endDate, optionally with disbursements and less open retainers.
    /// Every source list keys its items by client, and by case id only when the case is billed
    /// separately. Other items use Guid.Empty, so all of a client's ordinary work sums under one
    /// key. An empty lawyerId, companyId or clientId means no filter on that field.
    /// </summary>
    public static IDictionary<ClientBillingInformation, decimal> CalculateAmountsToBill(DateTime startDate,
        DateTime endDate, Guid lawyerId, Guid companyId, bool disbursements, RetainerSettlement retainers,
        Guid clientId)
    {
        ListAmountToBill amountActivities = null;
        ListAmountToBill amountTravelCosts = null;
        ListAmountToBill amountDisbursements = null;
        ListAmountToBill amountRetainers = null;
        ListAmountToBill amountFixedFee = null;

        ClientFilter clientFilter = null;
        if (clientId != Guid.Empty)
            clientFilter = new ClientFilter {ClientId = clientId};
        // With an empty clientId the filter stays null and all clients are read; the list is only
        // used below to turn ids back into Client objects.
        var clients = ClientWithContactInformationReader.ReadQuery(clientFilter);

        var caseIds = new Set<CaseAndClientId>();

        amountActivities = CalculateAmountsActivitiesToBill(startDate, endDate, lawyerId, companyId, clientId);
        // Only the activity, fixed-fee, disbursement and retainer lists add keys. Travel costs are
        // summed for existing keys only, so a key that has nothing but travel costs does not
        // appear in the result.
        caseIds.AddRange(amountActivities.GetCaseAndClientIds());

        amountTravelCosts = CalculateTravelCostsToBill(startDate, endDate, lawyerId, companyId, clientId);

        // Fixed fees are not limited to the period; endDate is passed as the date for their
        // office-cost and VAT rates.
        amountFixedFee = CalculateFixedFeesAmountToBill(lawyerId, companyId, clientId, endDate);
        caseIds.AddRange(amountFixedFee.GetCaseAndClientIds());

        if (disbursements)
        {
            amountDisbursements = CalculateAmountsDisbursementsToBill(startDate, endDate, lawyerId, companyId, clientId);
            caseIds.AddRange(amountDisbursements.GetCaseAndClientIds());
        }

        // Any non-zero settlement value loads the open retainers; otherwise amountRetainers stays
        // null.
        if (retainers != 0)
        {
            amountRetainers = CalculateAmountsRetainersToDeduct(lawyerId, companyId, clientId);
            caseIds.AddRange(amountRetainers.GetCaseAndClientIds());
        }

        // Nothing to bill: returns an empty dictionary before any case lookup.
        if (caseIds.Count == 0)
            return new Dictionary<ClientBillingInformation, decimal>(0);

        // Reads all needed cases in one query. Distinct is needed because the same case id,
        // including Guid.Empty, can pair with several clients.
        var caseFilter = new CaseFilter();
        caseFilter.CaseIds = caseIds.Select(item => item.CaseId).Distinct();
        var cases = CaseCrud.Instance.ReadDictionary(caseFilter);

        var result = new Dictionary<ClientBillingInformation, decimal>(caseIds.Count);
        foreach (var clientCaseIndex in caseIds)
        {
            // Falls back to a Client built from the id alone when the reader did not return that
            // client.
            var client = clients.FirstOrDefault(c => c.Id == clientCaseIndex.ClientId) ??
                         new Client(clientCaseIndex.ClientId);
            Case billCase = null;
            // Guid.Empty keys stand for a client's combined ordinary work, so they get no case; a
            // case id missing from the read dictionary also leaves billCase null.
            if (clientCaseIndex.CaseId != Guid.Empty && cases.TryGetValue(clientCaseIndex.CaseId, out var data))
                billCase = new Case(data);

            // Sums this key's items from each list; GetSumByCaseAndClientId gives zero for keys a
            // list does not hold.
            var amount = new decimal();
            amount += amountActivities.GetSumByCaseAndClientId(clientCaseIndex);
            amount += amountTravelCosts.GetSumByCaseAndClientId(clientCaseIndex);
            amount += amountFixedFee.GetSumByCaseAndClientId(clientCaseIndex);
            if (disbursements)
                amount += amountDisbursements.GetSumByCaseAndClientId(clientCaseIndex);
            // Keys with nothing billable are dropped before retainers are applied, so a client
            // with only an open retainer produces no entry.
            if (amount == 0)
                continue;

            // CompleteSettlement subtracts the full retainer value and can go negative;
            // SettleToZero stops at zero. Example: 500 to bill against 800 of retainer gives -300
            // under CompleteSettlement and 0 under SettleToZero; against 200, both give 300.
            if (retainers == RetainerSettlement.CompleteSettlement)
                amount -= amountRetainers.GetSumByCaseAndClientId(clientCaseIndex);
            else if (retainers == RetainerSettlement.SettleToZero)
            {
                var amountToDeduceFromRetainer = amountRetainers.GetSumByCaseAndClientId(clientCaseIndex);
                if (amountToDeduceFromRetainer > amount)
                    amount = 0;
                else
                    amount -= amountToDeduceFromRetainer;
            }

            result.Add(new ClientBillingInformation(client, billCase, lawyerId, companyId), amount);
        }

        return result;
    }

    /// <summary>
    /// Lists fixed-price cases shown for period billing with a positive client share, one item per
    /// case-client row, using the fee policy id as item id. The amount is the case's own fixed fee,
    /// or the policy default when that is zero, times the client share, then raised by office costs
    /// and VAT when they apply. Example: fee 0, default 1000, share 0.5 gives 500; with 5% office
    /// costs 525; with 21% VAT 635.25.
    /// </summary>
    private static ListAmountToBill CalculateFixedFeesAmountToBill(Guid lawyerId, Guid companyId,
        Guid selectedClientId, DateTime invoiceDate)
    {
        var result = new ListAmountToBill();
        using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            selectCmd.TableName = "CasesWithClients";
            selectCmd.AddField("ClientsGUID");
            selectCmd.AddField("CasesGUID");
            selectCmd.AddField("FeePoliciesGUID");
            selectCmd.AddField("CasesFixedfee");
            selectCmd.AddField("CasesBillSeparately");
            selectCmd.AddField("FeePoliciesDefaultAmount");
            selectCmd.AddField("FeePoliciesOfficeCosts");
            selectCmd.AddField("ClientsNoVat");
            selectCmd.AddField("CaseForClientPercentage");
            selectCmd.Where.AddWhere("CasesPhase", 2, DbFieldComparer.NotEqualTo);
            selectCmd.Where.AddWhere("CasesIsDeleted", false);
            selectCmd.Where.AddWhere("ClientsIsDeleted", false);
            selectCmd.Where.AddWhere("CasesShowForPeriodBilling", true);
            selectCmd.Where.AddWhere("CaseForClientProDeo", Trivalent.False);
            selectCmd.Where.AddWhere("CaseForClientIsDeleted", false);
            selectCmd.Where.AddWhere("CaseForClientPercentage", 0, DbFieldComparer.GreaterThan);
            selectCmd.Where.AddWhere("FeePoliciesType", FeePolicyType.FixedPrice);
            // Each filter here applies to its own column whatever the company structure setting
            // is, unlike GetBillableActivities.
            if (lawyerId != Guid.Empty) selectCmd.Where.AddWhere("LawyersGUID", lawyerId);
            if (companyId != Guid.Empty) selectCmd.Where.AddWhere("CasesCompanyGUID", companyId);
            if (selectedClientId != Guid.Empty) selectCmd.Where.AddWhere("ClientsGUID", selectedClientId);
            selectCmd.Execute();
            while (selectCmd.Read())
            {
                // Keyed like the other lists: by case only when the case is billed separately.
                var caseId = selectCmd.GetBoolean("CasesBillSeparately") ? selectCmd.GetGuid("CasesGUID") : Guid.Empty;
                var clientId = selectCmd.GetGuid("ClientsGUID");
                var feePolicyGuid = selectCmd.GetGuid("FeePoliciesGUID");
                var officeCosts = selectCmd.GetBoolean("FeePoliciesOfficeCosts");
                var vat = !selectCmd.GetBoolean("ClientsNoVat");

                var amount = selectCmd.GetDecimal("CasesFixedfee");
                if (amount == 0) amount = selectCmd.GetDecimal("FeePoliciesDefaultAmount");
                amount *= selectCmd.GetDecimal("CaseForClientPercentage"); //verdeling over meerdere cliënten
                if (officeCosts) amount *= 1 + OfficeCosts.Instance.GetPercentage(invoiceDate, feePolicyGuid);
                if (vat) amount *= 1 + Vat.GetDefaultRate(invoiceDate);

                result.Add(caseId, clientId, feePolicyGuid, amount);
            }
        }

        return result;
    }

    /// <summary>
    /// Turns the optional employee, company and client ids into a WHERE fragment; with all three
    /// empty the fragment is empty and every open retainer is considered.
    /// </summary>
    private static ListAmountToBill CalculateAmountsRetainersToDeduct(Guid lawyerId, Guid companyId, Guid clientId)
    {
        var whereClause = new WhereClause();
        if (lawyerId != Guid.Empty) whereClause.AddWhere("RetainersEmployeeGUID", lawyerId);
        if (companyId != Guid.Empty) whereClause.AddWhere("RetainersCompanyGUID", companyId);
        if (clientId != Guid.Empty) whereClause.AddWhere("RetainersClientGUID", clientId);
        return CalculateAmountsRetainersToDeduct(whereClause.ToString());
    }

    /// <summary>
    /// Values each unsettled retainer at what is left of it, raised by its own office-cost and VAT
    /// rates. Example: 1000 left at 0.05 and 0.21 gives 1000 × 1.05 × 1.21 = 1270.50.
    /// </summary>
    private static ListAmountToBill CalculateAmountsRetainersToDeduct(string whereClause)
    {
        var result = new ListAmountToBill();
        using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            var sql = @"SELECT RetainersGUID, RetainersClientGUID, RetainersAmountLeft,
                              RetainersOfficeCosts, RetainersVat,
                              RetainersCaseGUID, CasesBillSeparately
                         FROM Retainers LEFT JOIN Cases ON RetainersCaseGUID=CasesGUID
                        WHERE RetainersIsSettled=0
                          AND RetainersIsDeleted=0
                          AND RetainersClientGUID<>'00000000-0000-0000-0000-000000000000'";

            // The caller's fragment is joined with AND because this query already has its own
            // WHERE.
            if (!string.IsNullOrEmpty(whereClause))
                sql += " AND " + whereClause;

            selectCmd.Execute(sql);

            while (selectCmd.Read())
            {
                var clientId = selectCmd.GetGuid("RetainersClientGUID");
                var caseId = Guid.Empty;
                // The IsNull check must come first: retainers without a matching case come back
                // from the LEFT JOIN with a null CasesBillSeparately and fall under the client's
                // Guid.Empty key.
                if (!selectCmd.IsNull("CasesBillSeparately") && selectCmd.GetBoolean("CasesBillSeparately"))
                    caseId = selectCmd.GetGuid("RetainersCaseGUID");

                var amount = new decimal();
                var retainerId = selectCmd.GetGuid("RetainersGUID");
                // A decimal overflow in the product values that retainer at zero instead of
                // stopping the whole calculation; the item is still added, so its key exists.
                try
                {
                    var amountLeft = selectCmd.GetDecimal("RetainersAmountLeft");
                    var vat = selectCmd.GetDecimal("RetainersVat");
                    var officeCosts = selectCmd.GetDecimal("RetainersOfficeCosts");
                    amount = amountLeft * (1 + officeCosts) * (1 + vat);
                }
                catch (OverflowException)
                {
                    amount = new decimal();
                }

                result.Add(caseId, clientId, retainerId, amount);
            }
        }

        return result;
    }

    private static ListAmountToBill CalculateBundleHoursToDeduct(Guid lawyerId, Guid companyId, Guid clientId)
    {
        return new ListAmountToBill();
    }

    private static ListAmountToBill CalculateBundleHoursToDeduct(string @where)
    {
        return new ListAmountToBill();
    }

    /// <summary>
    /// Builds the disbursement WHERE fragment: the date range, inclusive at both ends, plus
    /// optional default lawyer, company and client filters, applied whatever the company structure
    /// setting is.
    /// </summary>
    private static ListAmountToBill CalculateAmountsDisbursementsToBill(DateTime startDate, DateTime endDate,
        Guid lawyerId, Guid companyId, Guid clientId)
    {
        var whereClause = new WhereClause();
        whereClause.AddWhere("DisbursementsDate", endDate, DbFieldComparer.NotGreaterThan);
        whereClause.AddWhere("DisbursementsDate", startDate, DbFieldComparer.NotSmallerThan);
        if (lawyerId != Guid.Empty)
            whereClause.AddWhere("CasesDefaultLawyerGUID", lawyerId);
        if (companyId != Guid.Empty)
            whereClause.AddWhere("CasesCompanyGUID", companyId);
        if (clientId != Guid.Empty)
            whereClause.AddWhere("DisbursementForClientClientGUID", clientId);

        return CalculateAmountsDisbursementsToBill(whereClause.ToString());
    }

    /// <summary>
    /// Reads the BillableDisbursements view; each row is one disbursement's share for one client,
    /// valued as amount × (1 + VAT rate) × share. Example: 200 at 0.21 VAT with share 0.5 gives
    /// 121; for a client marked no-VAT the rate stays zero and it gives 100.
    /// </summary>
    private static ListAmountToBill CalculateAmountsDisbursementsToBill(string whereClause)
    {
        var result = new ListAmountToBill();
        using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            var sql = @"SELECT DisbursementsGUID, DisbursementsAmount, DisbursementsVatPercentage, 
                             DisbursementForClientClientGUID, DisbursementForClientPercentage, 
                             CasesGUID, CasesBillSeparately, ClientsNoVat
                        FROM BillableDisbursements";

            // An empty fragment means no WHERE clause, so every row of the view is priced.
            if (!string.IsNullOrEmpty(whereClause))
                sql += " WHERE " + whereClause;

            selectCmd.Execute(sql);

            while (selectCmd.Read())
            {
                var clientId = selectCmd.GetGuid("DisbursementForClientClientGUID");
                var caseId = Guid.Empty;
                if (selectCmd.GetBoolean("CasesBillSeparately"))
                    caseId = selectCmd.GetGuid("CasesGUID");
                var disbursementId = selectCmd.GetGuid("DisbursementsGUID");
                var disbursementAmount = selectCmd.GetDecimal("DisbursementsAmount");

                var vatRate = new decimal();
                if (!selectCmd.GetBoolean("ClientsNoVat"))
                    vatRate = selectCmd.GetDecimal("DisbursementsVatPercentage");

                var percentage = selectCmd.GetDecimal("DisbursementForClientPercentage");
                var amount = disbursementAmount * (1 + vatRate) * percentage;
                result.Add(caseId, clientId, disbursementId, amount);
            }
        }

        return result;
    }

    /// <summary>
    /// Bills travel distance of billable activities at the OfficeTravelingCost setting per distance
    /// unit; with the setting missing or zero nothing is read. Example: rate 0.19 and distance 100
    /// give 19, or 22.99 with 21% VAT at the activity date.
    /// </summary>
    private static ListAmountToBill CalculateTravelCostsToBill(DateTime startDate, DateTime endDate,
        Guid filterLawyerId, Guid filterCompanyId, Guid filterClientId)
    {
        var rate = Configuration.Instance.GetSettingAsDecimal("OfficeTravelingCost", 0.0m);
        var result = new ListAmountToBill();
        if (rate == 0.0m) return result;

        using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            // Joins Activities for the distance and Cases for CasesShowForPeriodBilling. All
            // selected columns get aliases, so the reads below use the short names.
            selectCmd.TableName = "BillableActivities";
            selectCmd.AddInnerJoin("Activities", "BillableActivities.ActivitiesGUID", "Activities.ActivitiesGUID",
                false);
            selectCmd.AddInnerJoin("Cases", "BillableActivities.CasesGUID", "Cases.CasesGUID", false);
            selectCmd.Where.AddWhere("Activities.ActivitiesDistance", 0, DbFieldComparer.GreaterThan);
            selectCmd.Where.AddWhere("BillableActivities.ActivitiesDate", endDate, DbFieldComparer.NotGreaterThan);
            selectCmd.Where.AddWhere("BillableActivities.ActivitiesDate", startDate, DbFieldComparer.NotSmallerThan);
            if (filterLawyerId != Guid.Empty)
                selectCmd.Where.AddWhere("BillableActivities.CasesDefaultLawyerGUID", filterLawyerId);
            if (filterCompanyId != Guid.Empty)
                selectCmd.Where.AddWhere("BillableActivities.CasesCompanyGUID", filterCompanyId);
            if (filterClientId != Guid.Empty)
                selectCmd.Where.AddWhere("BillableActivities.ActivityForClientClientGUID", filterClientId);

            selectCmd.AddFieldAs("Activities.ActivitiesGUID", "ActivityGUID");
            selectCmd.AddFieldAs("Activities.ActivitiesDate", "ActivityDate");
            selectCmd.AddFieldAs("Activities.ActivitiesDistance", "Distance");
            selectCmd.AddFieldAs("BillableActivities.CasesBillSeparately", "BillPerCase");
            selectCmd.AddFieldAs("BillableActivities.CasesGUID", "CaseGUID");
            selectCmd.AddFieldAs("BillableActivities.ActivityForClientClientGUID", "ClientGUID");
            selectCmd.AddFieldAs("BillableActivities.ClientsNoVat", "ClientsNoVat");
            selectCmd.AddFieldAs("BillableActivities.FeePoliciesGUID", "FeePolicyGUID");
            selectCmd.AddFieldAs("Cases.CasesShowForPeriodBilling", "ShowForPeriodBilling");
            selectCmd.Execute();
            while (selectCmd.Read())
            {
                // Keyed by case only when the case is billed separately, matching the other lists
                // so sums line up per key.
                var caseId = selectCmd.GetBoolean("BillPerCase")
                    ? selectCmd.GetGuid("CaseGUID")
                    : Guid.Empty;
                var clientId = selectCmd.GetGuid("ClientGUID");
                var activityId = selectCmd.GetGuid("ActivityGUID");
                var feePolicyId = selectCmd.GetGuid("FeePolicyGUID");
                var activityDate = selectCmd.GetDateTime("ActivityDate");
                var distance = selectCmd.GetInteger("Distance");
                var vat = !selectCmd.GetBoolean("ClientsNoVat");
                var showForPeriodBilling = selectCmd.GetBoolean("ShowForPeriodBilling");

                // An hour-fee-based policy always qualifies. A subscription or fixed-fee policy
                // qualifies only when it bills activities and its case is shown for period
                // billing; every other row is skipped.
                FeePolicyType type = _feePolicyCache.GetFeePolicyById(feePolicyId).Type;
                bool billActivities = _feePolicyCache.GetFeePolicyById(feePolicyId).BillActivities;

                if (!type.IsHourFeeBased && !(type.IsSubscriptionOrFixedFee && billActivities && showForPeriodBilling))
                    continue;

                var amount = rate * distance;
                if (vat)
                {
                    var vatRate = Vat.GetDefaultRate(activityDate);
                    amount *= 1 + vatRate;
                }

                result.Add(caseId, clientId, activityId, amount);
            }
        }

        return result;
    }

    /// <summary>
    /// Builds the activity WHERE fragment (inclusive date range plus optional default lawyer,
    /// company and client) and prices the rows gross, keyed per case only for separately billed
    /// cases.
    /// </summary>
    private static ListAmountToBill CalculateAmountsActivitiesToBill(DateTime startDate, DateTime endDate,
        Guid lawyerId, Guid companyId, Guid clientId)
    {
        var whereClause = new WhereClause();
        whereClause.AddWhere("ActivitiesDate", endDate, DbFieldComparer.NotGreaterThan);
        whereClause.AddWhere("ActivitiesDate", startDate, DbFieldComparer.NotSmallerThan);
        if (lawyerId != Guid.Empty)
            whereClause.AddWhere("CasesDefaultLawyerGUID", lawyerId);
        if (companyId != Guid.Empty)
            whereClause.AddWhere("CasesCompanyGUID", companyId);
        if (clientId != Guid.Empty)
            whereClause.AddWhere("ActivityForClientClientGUID", clientId);
        return CalculateAmountsActivitiesToBill(whereClause.ToString());
    }

    /// <param name="gross"> when true the vat and office cost will be added of false the nett amount will be calulated</param>
    public static ListAmountToBill CalculateAmountsActivitiesToBill(string whereClause, bool gross = true,
        bool separateCases = false)
    {
        // Prices each row of the BillableActivities view, using the caller's fragment as the WHERE
        // clause; an empty fragment prices every billable activity. With separateCases every item
        // is keyed by its case, otherwise only separately billed cases are. The gross flag picks
        // between the full and the bare price.
        var activitiesListAmountToBill = new ListAmountToBill();
        // Bij sommige cliënten staat de percentage alleen in cache met dag nauwkeurigheid.
        // Maar als invoersoort Tijdsbesteding of afsluitingen van Tijdsbesteding, dan is er een DeclaredPercentage.
        // Bij een grote hoeveelheid records is het erg traag haar elke keer wel de actuele waarde te berekenen.
        // Dus daarom, om zowel nauwkeurig (Tariefstructuur) als snel (DeclaredPercentage) te zijn, wordt de
        // Cache vooraf gevuld, zodat bij het berekenen de snelheid gebruik gemaakt kan worden.
        OfficeCosts.Instance.FillCache();

        var vatPercentage = Vat.GetDefaultRate(DateTime.Today);

        // Start getting all the billable activities.
        using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            // The select list must hold every column that CalculateActivityGrossAmount and
            // CalculateActivityNettAmount read by name, including FeePoliciesGUID under the alias
            // FeePolicyGUID.
            var sql =
                @"SELECT ActivitiesGUID, ActivitiesDate, ActivitiesDuration, ActivitiesRateFactor, ActivitiesSubscriptionFactor,
                             ActivityForClientClientGUID, ActivityForClientPercentage, ActivitiesLawyerGUID,
                             CasesGUID, CasesBillSeparately, 
                             FeePoliciesGUID as FeePolicyGUID, FeePoliciesOfficeCosts, ClientsNoVat
                        FROM BillableActivities ";

            if (!string.IsNullOrEmpty(whereClause))
                sql += " WHERE " + whereClause;

            selectCmd.Execute(sql);
            while (selectCmd.Read())
            {
                var clientId = selectCmd.GetGuid("ActivityForClientClientGUID");
                var activityId = selectCmd.GetGuid("ActivitiesGUID");
                var caseId = Guid.Empty;
                if (separateCases || selectCmd.GetBoolean("CasesBillSeparately"))
                    caseId = selectCmd.GetGuid("CasesGUID");

                decimal amount;
                if (gross)
                    amount = CalculateActivityGrossAmount(selectCmd);
                else
                    amount = CalculateActivityNettAmount(selectCmd);

                activitiesListAmountToBill.Add(caseId, clientId, activityId, amount);
            }
        }


        return activitiesListAmountToBill;
    }


    /// <summary>
    /// Gross price of the current row: cached hour rate for policy, lawyer and date, times hours,
    /// times the rate factor (the subscription factor for subscription policies), times the client
    /// share, times one minus the policy reduction. Office costs and VAT at the activity date are
    /// then added when they apply. decimal.Divide works in decimals, so 90 minutes count as 1.5
    /// hours. Example: 200 × 1.5 × 1 × 1 × 0.9 = 270, with 5% office costs 283.50, with 21% VAT
    /// 343.035.
    /// </summary>
    private static decimal CalculateActivityGrossAmount(IDbSelectCommand selectCmd)
    {
        var date = selectCmd.GetDateTime("ActivitiesDate");
        var durationInMinutes = selectCmd.GetInteger("ActivitiesDuration");
        var rateFactor = selectCmd.GetDecimal("ActivitiesRateFactor");
        var rateFactorSubscription = selectCmd.GetDecimal("ActivitiesSubscriptionFactor");
        var lawyerGuid = selectCmd.GetGuid("ActivitiesLawyerGUID");
        var feePolicyGuid = selectCmd.GetGuid("FeePolicyGUID");
        var percentage = selectCmd.GetDecimal("ActivityForClientPercentage");
        var officeCosts = selectCmd.GetBoolean("FeePoliciesOfficeCosts");
        var vat = !selectCmd.GetBoolean("ClientsNoVat");

        var hourRate = _feePolicyCache.GetHourRate(feePolicyGuid, lawyerGuid, date);
        var reductionRate = _feePolicyCache.GetReductionRate(feePolicyGuid);
        var factor =
            _feePolicyCache.GetFeePolicyById(feePolicyGuid).Type.IsSubscription
                ? rateFactorSubscription
                : rateFactor;
        var amount =
            hourRate
            * decimal.Divide(durationInMinutes, 60)
            * factor
            * percentage                                             // verdeling over meerdere cliënten
            * (1m - reductionRate
            );
        if (officeCosts)
            amount *= 1 + OfficeCosts.Instance.GetPercentage(date, feePolicyGuid);

        if (vat)
            amount *= 1 + Vat.GetDefaultRate(date);


        return amount;
    }

    /// <summary>
    /// Bare price of the current row: the same hour rate, hours, factor and client share as the
    /// gross price, but without the policy reduction, office costs or VAT. Example: 200 per hour
    /// for 90 minutes at factor 1 and share 0.5 gives 150. It reads only columns that
    /// CalculateNetSalary's select list also provides.
    /// </summary>
    private static decimal CalculateActivityNettAmount(IDbSelectCommand selectCmd)
    {
        var date = selectCmd.GetDateTime("ActivitiesDate");
        var durationInMinutes = selectCmd.GetInteger("ActivitiesDuration");
        var rateFactor = selectCmd.GetDecimal("ActivitiesRateFactor");
        var rateFactorSubscription = selectCmd.GetDecimal("ActivitiesSubscriptionFactor");
        var lawyerGuid = selectCmd.GetGuid("ActivitiesLawyerGUID");
        var feePolicyGuid = selectCmd.GetGuid("FeePolicyGUID");
        var percentage = selectCmd.GetDecimal("ActivityForClientPercentage");
        var hourRate = _feePolicyCache.GetHourRate(feePolicyGuid, lawyerGuid, date);
        var factor =
            _feePolicyCache.GetFeePolicyById(feePolicyGuid).Type.IsSubscription
                ? rateFactorSubscription
                : rateFactor;
        var amount =
            hourRate
            * decimal.Divide(durationInMinutes, 60)
            * factor
            * percentage;
        return amount;
    }

    /// <summary>
    /// Net value of all activity shares on one case within the range, whether billed or not.
    /// </summary>
    public static decimal CalculateNetSalaryForCase(DateTime from, DateTime till, Guid caseId)
    {
        return CalculateNetSalary(from, till, Guid.Empty, Guid.Empty, Guid.Empty, caseId, true);
    }

    /// <summary>
    /// Net value still unbilled up to date. The default DateTime start leaves the lower bound off,
    /// since CalculateNetSalary only filters on dates with positive ticks. An empty caseId limits
    /// the sum to cases not billed separately.
    /// </summary>
    public static decimal CalculateNetSalaryToBill(DateTime date, Guid lawyerId, Guid companyId, Guid clientId,
        Guid caseId)
    {
        return CalculateNetSalary(new DateTime(), date, lawyerId, companyId, clientId, caseId, false);
    }

    /// <summary>
    /// Sums the net price of every activity-client share that passes the filters. The fee policy
    /// comes from the case, aliased to FeePolicyGUID so CalculateActivityNettAmount can read it.
    /// Example: two shares worth 150 and 75 give 225; no rows give 0.
    /// </summary>
    public static decimal CalculateNetSalary(DateTime from, DateTime till, Guid lawyerId, Guid companyId,
        Guid clientId, Guid caseId,
        bool includeAlreadyBilled)
    {
        Dictionary<Guid, decimal>
            activitiesListAmountToBill =
                new Dictionary<Guid, decimal>(); // Id is ActivityForClientGUID, Amount excl. VAT

        var feePolicyNotFound = FeePolicyCache.Instance;

        using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            selectCmd.AddField("ActivityForClientGUID");
            selectCmd.AddField("ActivitiesGUID");
            selectCmd.AddField("ActivitiesDate");
            selectCmd.AddField("ActivitiesRateFactor");
            selectCmd.AddField("ActivitiesSubscriptionFactor");
            selectCmd.AddField("ActivitiesDuration");
            selectCmd.AddField("ActivityForClientPercentage");
            selectCmd.AddField("ActivitiesLawyerGUID");
            selectCmd.AddFieldAs("CasesFeePolicyGUID", "FeePolicyGUID");
            selectCmd.TableName = "Activities, Cases, ActivityForClient, CaseForClient";
            selectCmd.Where.AddWhere("ActivitiesCaseGUID=CasesGUID");
            selectCmd.Where.AddWhere("ActivityForClientActivityGUID=ActivitiesGUID");
            selectCmd.Where.AddWhere("CaseForClientClientGUID=ActivityForClientClientGUID");
            selectCmd.Where.AddWhere("CaseForClientCaseGUID=ActivitiesCaseGUID");
            selectCmd.Where.AddWhere("CaseForClientProDeo", Trivalent.False);
            selectCmd.Where.AddWhere("CaseForClientIsDeleted", false);
            selectCmd.Where.AddWhere("ActivitiesIsDeleted", false);
            selectCmd.Where.AddWhere("ActivitiesIsCanceled", false);
            selectCmd.Where.AddWhere("ActivityForClientIsDeleted", false);
            selectCmd.Where.AddWhere("CasesPhase", 2, DbFieldComparer.NotEqualTo);
            // A default DateTime has zero ticks, so either bound can be left open by passing one.
            if (from.Ticks > 0)
                selectCmd.Where.AddWhere("ActivitiesDate", from, DbFieldComparer.NotSmallerThan);
            if (till.Ticks > 0)
                selectCmd.Where.AddWhere("ActivitiesDate", till, DbFieldComparer.NotGreaterThan);
            if (!includeAlreadyBilled)
                selectCmd.Where.AddWhere("ActivityForClientIsBilled", false);
            if (clientId != Guid.Empty)
                selectCmd.Where.AddWhere("ActivityForClientClientGUID", clientId);
            // With no case, only cases not billed separately are counted; a given case is counted
            // whether or not it is billed separately.
            if (caseId == Guid.Empty)
                selectCmd.Where.AddWhere("CasesBillSeparately", false);
            else
                selectCmd.Where.AddWhere("CasesGUID", caseId);
            if (lawyerId != Guid.Empty) selectCmd.Where.AddWhere("CasesDefaultLawyerGUID", lawyerId);
            if (companyId != Guid.Empty) selectCmd.Where.AddWhere("CasesCompanyGUID", companyId);

            // Sorting by ActivityForClientGUID puts duplicate rows next to each other, so the
            // check against the previous id catches them and throws before Dictionary.Add would.
            selectCmd.AddOrderByField("ActivityForClientGUID");
            selectCmd.Execute();
            var lastActivtyForClientGuid = Guid.Empty;
            var previousClientCase = new KeyValuePair<Guid, Guid>(Guid.Empty, Guid.Empty);
            while (selectCmd.Read())
            {
                if (selectCmd.GetGuid("ActivityForClientGUID") == lastActivtyForClientGuid)
                    throw new InvalidOperationException(
                        "InvoiceLogic.CalculateNetSalary: Duplicate ActivityForClientGUID found. Should not happen!");
                lastActivtyForClientGuid = selectCmd.GetGuid("ActivityForClientGUID");
                activitiesListAmountToBill.Add(lastActivtyForClientGuid,
                    CalculateActivityNettAmount(selectCmd));
            }
        }

        return activitiesListAmountToBill.Values.Sum();
    }

    /// <summary>
    /// Everything billable for one client from a fixed start date up to today, including
    /// disbursements and with open retainers fully subtracted, over all lawyers and companies.
    /// </summary>
    public static IDictionary<ClientBillingInformation, decimal> GetAmountsToBillForClient(Guid clientId)
    {
        var startDate = new DateTime(2000, 1, 1);
        var endDate = DateTime.Today;
        return CalculateAmountsToBill(startDate, endDate, Guid.Empty, Guid.Empty, true,
            RetainerSettlement.CompleteSettlement, clientId);
    }

    /// <summary>
    /// Same window and settlement as the client-only overload, with lawyerId passed on to each
    /// calculator's lawyer filter.
    /// </summary>
    public static IDictionary<ClientBillingInformation, decimal> GetAmountsToBillForClient(Guid clientId,
        Guid lawyerId)
    {
        var startDate = new DateTime(2000, 1, 1);
        var endDate = DateTime.Today;
        return CalculateAmountsToBill(startDate, endDate, lawyerId, Guid.Empty, true,
            RetainerSettlement.CompleteSettlement, clientId);
    }

    /// <summary>
    /// Returns the office-cost percentage of the first activity the invoice enumerates, or 0 when
    /// it has none. For a debit invoice the id is read as an activity and the rate comes from its
    /// case's fee policy at the activity date. Otherwise it is read as an invoiced activity and
    /// that record's stored percentage is returned.
    /// </summary>
    public static decimal GetOfficeCostsOfRandomActivity(ConceptInvoice invoice)
    {
        var activityIds = invoice.ActivityIds.GetEnumerator();
        if (!activityIds.MoveNext())
            return 0m;

        if (invoice.IsDebet)
        {
            var activity = new Activity(activityIds.Current);
            return activity.Case.FeePolicy.GetOfficeCosts(activity.Date);
        }

        return new InvoicedActivity(activityIds.Current).OfficeCostsPercentage;
    }

    /// <summary>
    /// Reads the case's unpaid final invoices into a list and returns an enumerator over it;
    /// callers walk it with MoveNext.
    /// </summary>
    public static IEnumerator<FinalInvoice> GetListOfNonPaidInvoicesByCase(Guid caseId)
    {
        var invoices = new FinalInvoiceList();
        invoices.ReadNotPaidForCase(caseId);
        return invoices.GetEnumerator();
    }


    /// <summary>
    /// One priced item: the client, the case id (Guid.Empty when the case is not billed separately)
    /// and the source id. The source id is an activity, disbursement, retainer or fee policy id,
    /// depending on the calculator that made the item.
    /// </summary>
    public class AmountToBill
    {
        public Guid CaseId { get; set; }
        public Guid ClientId { get; set; }
        public Guid ItemId { get; set; }
        public decimal Amount { get; set; }
    }


    /// <summary>
    /// List of priced items with helpers that key and sum by case and client; every key and sum
    /// query scans the whole list.
    /// </summary>
    public class ListAmountToBill : List<AmountToBill>
    {
        public void Add(Guid caseId, Guid clientId, Guid itemId, decimal amount)
        {
            Add(new AmountToBill {CaseId = caseId, ClientId = clientId, ItemId = itemId, Amount = amount});
        }

        public IEnumerable<Guid> GetCaseIds()
        {
            return this.Select(item => item.CaseId).Distinct();
        }

        public IEnumerable<CaseAndClientId> GetCaseAndClientIds()
        {
            // CaseAndClientId is a struct without its own equality, so Distinct compares it field
            // by field through the default ValueType equality, giving one entry per case-client
            // pair.
            return this.Select(item => new CaseAndClientId {CaseId = item.CaseId, ClientId = item.ClientId})
                .Distinct();
        }

        public decimal GetSumByCaseAndClientId(CaseAndClientId ids)
        {
            return GetSumByCaseAndClientId(ids.CaseId, ids.ClientId);
        }

        /// <summary>
        /// Sums the matching items; an unmatched pair gives 0 because Enumerable.Sum over no items
        /// is zero.
        /// </summary>
        public decimal GetSumByCaseAndClientId(Guid caseId, Guid clientId)
        {
            return this.Where(item => item.CaseId == caseId && item.ClientId == clientId)
                .Sum(item => item.Amount);
        }
    }

    /// <summary>
    /// Key of a billing line: client plus case, where Guid.Empty as CaseId means all of that
    /// client's work not billed separately.
    /// </summary>
    public struct CaseAndClientId
    {
        public Guid CaseId { get; set; }
        public Guid ClientId { get; set; }
    }

    /// <summary>
    /// Process-wide list of payments visible on invoices, filled on first use; reads come from this
    /// list until InitializeVisiblePaymentsByInvoiceIdCache fills it again.
    /// </summary>
    private static PaymentList _visiblePayments;

    /// <summary>
    /// Get all payments for this invoice.
    /// </summary>
    /// <param name="invoiceId">The unique identifier of the invoice.</param>
    /// <param name="type">The type of payment.</param>
    /// <returns>An <see cref="System.Collections.Generic.IEnumerable{Payment}"/> containing all payments related to this <see cref="Invoice"/>.</returns>
    public static IEnumerable<Payment> GetVisibleOnInvoicePayments(Guid invoiceId, PaymentType type)
    {
        // Fills the cache on the first call, then filters in memory by invoice and payment type
        // and orders by payment date.
        if (_visiblePayments == null) InitializeVisiblePaymentsByInvoiceIdCache();
        return _visiblePayments.Where(payment => payment.InvoiceId == invoiceId
                                                 && payment.Type == type)
            .OrderBy(payment => payment.Date);
    }

    /// <summary>
    /// Replaces the cached list with a fresh read of all payments whose IsVisibleOnInvoice is
    /// Trivalent.True; call it after payments change so GetVisibleOnInvoicePayments sees them.
    /// </summary>
    public static void InitializeVisiblePaymentsByInvoiceIdCache()
    {
        PaymentFilter filter = new PaymentFilter();
        filter.IsVisibleOnInvoice = Trivalent.True;
        _visiblePayments = new PaymentList();
        _visiblePayments.ReadList(filter);
    }

    /// <summary>
    /// Counts live case-client links whose pro deo state is still Trivalent.Unknown, on live,
    /// non-archived default-type cases with a client share above 0.005. senderIds narrows by
    /// default lawyer or by company, depending on companyStructure; null means no narrowing.
    /// </summary>
    public static int GetCountOfClientsUnknownPayingOrProDeo(Configuration.CompanyStructure companyStructure,
        List<Guid> senderIds)
    {
        using (var command = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            command.TableName = "CaseForClient, Cases, Clients";
            command.AddCount("CaseForClientGUID");
            command.Where.AddWhere("CaseForClientCaseGUID=CasesGUID");
            command.Where.AddWhere("CaseForClientClientGUID=ClientsGUID");
            command.Where.AddWhere("CaseForClientIsDeleted", false);
            command.Where.AddWhere("CasesIsDeleted", false);
            command.Where.AddWhere("ClientsIsDeleted", false);
            command.Where.AddWhere("CaseForClientProDeo", Trivalent.Unknown);
            command.Where.AddWhere("CaseForClientPercentage", .005m,
                DbFieldComparer.GreaterThan);
            command.Where.AddWhere("CasesPhase", CasePhase.PhaseArchive, DbFieldComparer.NotEqualTo);
            // Filter zaken specifiek op type Default i.v.m. met cliënten wederpartijen
            command.Where.AddWhere("CasesType", CaseType.Default);
            if (companyStructure == Configuration.CompanyStructure.CompanyPerLawyer && senderIds != null)
                command.Where.AddWhere("CasesDefaultLawyerGUID", senderIds);
            else if (companyStructure == Configuration.CompanyStructure.CompanyList && senderIds != null)
                command.Where.AddWhere("CasesCompanyGUID", senderIds);

            return command.ReadScalarAsInteger();
        }
    }

    /// <summary>
    /// Controleer of alle relevante activiteiten gefactureerd kunnen worden op basis van de tariefstructuur.
    /// </summary>
    /// <param name="companyStructure"> => Zouden ook de zaken gefiltered moeten worden op een specefieke advokaat</param>
    /// <param name="senderIds">aan dit filter wordt alleen rekenschap verlenen als het company structuur op advokaat is gezet</param>
    /// <returns>Lijst met beschrijving van de problemen (gekoppeld aan zaak en advokaten)</returns>
    public static string GetMessageForMissingHourFees(Configuration.CompanyStructure companyStructure, List<Guid> senderIds, DateTime periodStart, DateTime periodEnd)
    {
        // Maak een subselect van de relevante activiteiten gekoppeld aan Case en FeePolicy
        // met daarin de eerste startdatum van de uurtarieven per FeePolicy/Lawyer
        // en kijk of er gevallen zijn waarbij er geen uurtarief is of MIN(ActivitiesDate) < HourRatesStartDate.
        // Deze moeten worden opgenomen in de lijst omdat deze anders worden gefactureerd op nul euro tarief.

        using (var selectSub = DataCommandFactory.Instance.GetSelectDataCommand())
        using (var select = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            //Subquery voor Activities/Cases/FeePolicies/Lawyers collection
            selectSub.TableName = "Activities, Cases, Lawyers, FeePolicies";
            // The inner query groups live, unbilled activities in the period on live, non-archived
            // default-type cases with a OneHourFee or CompletePolicy fee policy by case, lawyer
            // and fee policy. It keeps each group's first and last activity date.
            selectSub.AddField("CasesNumber");
            selectSub.AddField("CasesName");
            selectSub.AddField("LawyersName");
            selectSub.AddField("FeePoliciesName");
            selectSub.AddGroupByFields();
            // The outer query reads these aggregates under the names MinOfActivitiesDate and
            // MaxOfActivitiesDate.
            selectSub.AddMin("ActivitiesDate");
            selectSub.AddMax("ActivitiesDate");

            // Te gebruiken subselect binnen subquery: MIN StartDate uit HourRates
            using (var selectSubHourRates = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                // Correlated subquery: the earliest live hour-rate start for the row's fee policy
                // that applies to the row's lawyer or to all lawyers (lawyer NULL or Guid.Empty).
                // Its text becomes the inner query's StartDateHourRate column, which is NULL when
                // no such rate exists.
                selectSubHourRates.TableName = "HourRates";
                selectSubHourRates.AddMin("HourRatesStartDate");
                selectSubHourRates.Where.AddWhere("HourRatesIsDeleted", false);
                selectSubHourRates.Where.AddWhere("HourRatesFeePolicyGUID=FeePoliciesGUID");
                selectSubHourRates.Where.AddWhere("HourRatesLawyerGUID=ActivitiesLawyerGUID OR HourRatesLawyerGUID IS NULL OR HourRatesLawyerGUID=" +
                                                  DataCommandFactory.Instance.ConvertToSqlValue(Guid.Empty));

                selectSub.AddFieldAs(selectSubHourRates.CommandText, "StartDateHourRate");
                // FeePoliciesGUID and ActivitiesLawyerGUID are grouped on as well, because the
                // correlated subquery refers to them.
                selectSub.AddGroupByField("FeePoliciesGUID");
                selectSub.AddGroupByField("ActivitiesLawyerGUID");
            }

            // clausules van de subquery
            selectSub.Where.AddWhere("ActivitiesCaseGUID=CasesGUID");
            selectSub.Where.AddWhere("ActivitiesLawyerGUID=LawyersGUID");
            selectSub.Where.AddWhere("CasesFeePolicyGUID=FeePoliciesGUID");
            selectSub.Where.AddWhere("ActivitiesIsDeleted", false);
            selectSub.Where.AddWhere("ActivitiesIsCanceled", false);
            selectSub.Where.AddWhere("ActivitiesIsBilled", 1, DbFieldComparer.SmallerThan);
            // Nog niet gefactureerd
            selectSub.Where.AddWhere("CasesIsDeleted", false);
            selectSub.Where.AddWhere("FeePoliciesType",
                new[] {FeePolicyType.OneHourFee.GetBaseValue(), FeePolicyType.CompletePolicy.GetBaseValue()});
            selectSub.Where.AddWhere("CasesPhase", CasePhase.PhaseArchive, DbFieldComparer.NotEqualTo);

            // Filter zaken specifiek op type Default i.v.m. met cliënten wederpartijen
            selectSub.Where.AddWhere("CasesType", CaseType.Default);
            selectSub.Where.AddWhere("ActivitiesDate", periodStart, DbFieldComparer.NotSmallerThan);
            selectSub.Where.AddWhere("ActivitiesDate", periodEnd, DbFieldComparer.NotGreaterThan);

            // Filter indien een bepaalde zaakeigenaar geselecteerd is (ze worden in een lijst meegegeven, meestal maar 1)
            if (companyStructure == Configuration.CompanyStructure.CompanyPerLawyer && senderIds != null)
                selectSub.Where.AddWhere("CasesDefaultLawyerGUID", senderIds);
            else if (companyStructure == Configuration.CompanyStructure.CompanyList && senderIds != null)
                selectSub.Where.AddWhere("CasesCompanyGUID", senderIds);

            // Subquery afsringgen en lokaal gebruiken. 
            // ANSI SQL eist bij een subquery alleen een alias voor de outer query.
            select.TableName = "(" + selectSub.CommandText + ") AS InnerTable"; 
            select.AddField("CasesNumber");
            select.AddField("CasesName");
            select.AddField("LawyersName");
            select.AddField("FeePoliciesName");
            select.AddField("MinOfActivitiesDate");
            select.AddField("MaxOfActivitiesDate");
            select.AddField("StartDateHourRate");
            // Keeps groups with no applicable hour rate, or whose first activity falls before the
            // earliest rate start; the activities in those groups have no rate for their date.
            select.Where.AddWhere("StartDateHourRate IS NULL OR MinOfActivitiesDate<StartDateHourRate");
            select.Execute(); // output het zijn Cases (en Lawyers) waarnaast facturen staan waarbij de minimum datum uit de subselect ouder is dan de min. staffel ouder. Deze zijn in principe fout en mogelijk gefactureerd op 0 euro (en dat is ernstig, zeker als BTW-plichtig)

            // Lists at most 20 groups; Read runs before the count check, so when there are more
            // rows a 21st is fetched but not listed.
            int counter = 0;
            string message = Internationalization.I.T("Ontbrekende uurtarieven in uw tariefbeleid. Dit kan leiden tot ongewenste nultarieven.") + Environment.NewLine;
            string previousFeePolicyName = null;
            while (select.Read() && counter < 20)
            {
                counter++;

                // The reported span runs from the first activity to the day before the first rate
                // starts, or to the last activity when no rate exists. Example: activities from
                // the 3rd to the 28th with a rate starting on the 10th are reported as the 3rd to
                // the 9th.
                var firstDate = select.GetDateTime("MinOfActivitiesDate");
                var lastDate = select.IsNull("StartDateHourRate")
                    ? select.GetDateTime("MaxOfActivitiesDate")
                    : select.GetDateTime("StartDateHourRate").AddDays(-1);
                string employee = select.GetString("LawyersName");

                string caseNumber = select.GetString("CasesNumber");
                string caseName = select.GetString("CasesName");
                string feePolicyName = select.GetString("FeePoliciesName");
                // A fee policy heading is written whenever the name differs from the previous
                // row's, so rows share one heading only when they arrive one after another.
                if (feePolicyName != previousFeePolicyName)
                {
                    message = message + Environment.NewLine + Internationalization.I.T("Tariefbeleid: {0}", feePolicyName) + Environment.NewLine;
                    previousFeePolicyName = feePolicyName;
                }
                string singleRecord = string.Format("{0} - {1}: {2} {3} {4} {5}", firstDate.ToShortDutchDate(),
                    lastDate.ToShortDutchDate(), employee, Internationalization.I.T("inzake"), caseNumber, caseName) + Environment.NewLine;
                message = message + singleRecord;
            }

            // Null means no gaps were found; the header text is only returned together with at
            // least one listed group.
            return (counter > 0) ? message : null;
        }
    }

    /// <summary>
    /// Counts live cases without a company reference, by the condition in the query; returns 0 when
    /// the count query yields no row.
    /// </summary>
    public static int GetCountOfCasesWithUnknownCompanies()
    {
        using (var command = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            var sql = @"SELECT Count(CasesGUID) AS CasesCount
                        FROM Cases
                       WHERE CasesIsDeleted = 0
                         AND (CasesCompanyGUID IS NULL OR CasesCompanyGUID = '00000000-0000-0000-0000-000000000000')";
            command.Execute(sql);
            if (command.Read())
                return command.GetInteger("CasesCount");
            return 0;
        }
    }

    /// <summary>
    /// Releases an invoice number. The invoice row is first deleted if its Total is still NULL;
    /// otherwise, if it is still a concept, its number is set to an empty string. Because the
    /// delete runs first, the update matches no row when the record is already gone. Last, the
    /// number generator's registered numbers are reset.
    /// </summary>
    public static void RemoveClaimedNumber(Guid invoiceId)
    {
        var tableName = InvoiceCrud.Instance.TableName;
        using (var command = DataCommandFactory.Instance.GetDeleteDataCommand())
        {
            command.TableName = tableName;
            command.Where.AddWhere(tableName + "GUID", invoiceId);
            command.Where.AddWhereIsNull(tableName + "Total");
            command.Execute();
        }

        using (var command = DataCommandFactory.Instance.GetUpdateDataCommand())
        {
            command.TableName = tableName;
            command.AddValue(tableName + "Number", string.Empty);
            command.Where.AddWhere(tableName + "GUID", invoiceId);
            command.Where.AddWhere(tableName + "IsConcept", true);
            command.Execute();
        }

        NumberGenerator.Instance.ResetRegisteredNumbers();
    }

    /// <summary>
    /// Numbers of all live final invoices; concept invoices are left out.
    /// </summary>
    public static List<string> GetExistingInvoiceNumbers()
    {
        List<string> listOfNumbers = new List<string>();
        using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
        {
            selectCmd.TableName = "Invoices";
            selectCmd.AddField("InvoicesNumber");
            selectCmd.Where.AddWhere("InvoicesIsDeleted", false);
            selectCmd.Where.AddWhere("InvoicesIsConcept", false);
            selectCmd.Execute();
            while (selectCmd.Read()) listOfNumbers.Add(selectCmd.GetString("InvoicesNumber"));
        }

        return listOfNumbers;
    }

    /// <summary>
    /// Collects invoices linked to the employee's cases by three routes: the invoice's own case,
    /// the cases of its live invoiced activities, and the cases of its live fixed-turnover lines.
    /// Each route requires the employee as the case's default lawyer. Distinct then removes
    /// invoices found more than once, within or across the queries.
    /// </summary>
    public static List<Guid> GetOwnerInvoicesIds(Guid idEmployee)
    {
        List<Guid> ids = new List<Guid>();
        using (var selectCmd = new SelectDataCommand())
        {
            selectCmd.TableName = "Invoices";
            selectCmd.AddField("InvoicesGuid");
            selectCmd.AddInnerJoin("Cases", "InvoicesCaseGUID", "CasesGUID", false);
            selectCmd.Where.AddWhere("InvoicesIsDeleted", false);
            selectCmd.Where.AddWhere("CasesIsDeleted", false);
            selectCmd.Where.AddWhere("CasesDefaultLawyerGUID", idEmployee);

            selectCmd.Execute();
            while (selectCmd.Read()) ids.Add(selectCmd.GetGuid("InvoicesGuid"));
        }


        using (var selectCmd = new SelectDataCommand())
        {
            // delen van de zaaklogica filter op zaken toegewezen aan de betreffende avocaat.
            selectCmd.TableName = "Invoices";
            selectCmd.AddField("InvoicesGuid");
            selectCmd.AddInnerJoin("InvoicedActivities", "InvoicesGUID", "InvoicedActivitiesInvoiceGUID", false);
            selectCmd.AddInnerJoin("Cases", "InvoicedActivitiesCaseGUID", "CasesGUID", false);
            selectCmd.Where.AddWhere("InvoicesIsDeleted", false);
            selectCmd.Where.AddWhere("InvoicedActivitiesIsDeleted", false);
            selectCmd.Where.AddWhere("CasesIsDeleted", false);
            selectCmd.Where.AddWhere("CasesDefaultLawyerGUID", idEmployee);

            selectCmd.Execute();
            while (selectCmd.Read()) ids.Add(selectCmd.GetGuid("InvoicesGuid"));
        }


        using (var selectCmd = new SelectDataCommand())
        {
            // Delen van de zaaklogica: filter op zaken toegewezen aan de betreffende avocaat.
            selectCmd.TableName = "Invoices";
            selectCmd.AddField("InvoicesGuid");
            selectCmd.AddInnerJoin("FixedTurnover", "InvoicesGUID", "FixedTurnoverInvoiceGUID", false);
            selectCmd.AddInnerJoin("Cases", "FixedTurnoverCaseGUID", "CasesGUID", false);
            selectCmd.Where.AddWhere("InvoicesIsDeleted", false);
            selectCmd.Where.AddWhere("FixedTurnoverIsDeleted", false);
            selectCmd.Where.AddWhere("CasesIsDeleted", false);
            selectCmd.Where.AddWhere("CasesDefaultLawyerGUID", idEmployee);
            selectCmd.Execute();
            while (selectCmd.Read()) ids.Add(selectCmd.GetGuid("InvoicesGuid"));
        }

        return ids.Distinct().ToList();
    }

    /// <summary>
    /// Derives a payment term in days from an invoice closing sentence, ignoring case. Day phrases
    /// in six languages are tried first, then week phrases multiplied by seven, then urgency words
    /// meaning one day, and otherwise 30. Example: 'binnen 14 dagen' gives 14, 'within 2 weeks'
    /// gives 14, 'payable immediately' gives 1. A null sentence gives 30.
    /// </summary>
    public static int GetDaysFromClosingSentence(string closingSentence, Guid clientId)
    {
        const int defaultDays = 30;

        if (closingSentence == null) return defaultDays;

        int daysParsed;
        Match match = null;
        string[] patterns =
        {
            @"binnen\s*(?<number>\w*)\s*dag(en)?",
            @"within\s*(?<number>\w*)\s*day(s)?",
            @"dans( les)?\s*(?<number>\w*)\s*jour(s)?",
            @"innerhalb( von)?\s*(?<number>\w*)\s*Tag(en)?",
            @"entro\s*(?<number>\w*)\s*giorn[io]",
            @"dentro de( los)?\s*(?<number>\w*)\s*d\u00EDa(s)?"
        };
        // Patterns are tried in order and the first match wins; when none applies, match keeps the
        // last failed attempt.
        for (var index = 0; index < patterns.Length; index++)
        {
            match = Regex.Match(closingSentence, patterns[index], RegexOptions.IgnoreCase);
            if (match.Success) break;
        }

        if (match != null && match.Success)
        {
            // The number group is \w*, so it can hold digits, a word or nothing. Digits parse
            // directly; otherwise TextToInt is tried and only a positive result is accepted. If
            // neither gives a day count, the week patterns are tried next.
            var matchedValue = match.Groups["number"].Value.Trim();
            if (matchedValue.StartsWith("[%client.") && matchedValue.EndsWith("%]"))
            {
                try
                {
                    var client = new Client(clientId);
                    var vars = new ClientVariables(client, client.ContactPersons.FirstOrDefault());
                    var clientVar = matchedValue.Split(new[] {"[%", "%]"}, StringSplitOptions.None);
                    matchedValue = vars.GetValue(clientVar[0]);
                }
                catch
                {
                    return defaultDays;
                }
            }

            if (int.TryParse(matchedValue, out daysParsed)) return daysParsed;
            daysParsed = matchedValue.TextToInt();
            if (daysParsed > 0) return daysParsed;
        }

        patterns = new[]
        {
            @"binnen\s*(?<number>\w*)\s*(weken|week)",
            @"within\s*(?<number>\w*)\s*week(s)?",
            @"dans\s*(?<number>\w*)\s*semaine(s)?",
            @"innerhalb( von)?\s*(?<number>\w*)\s*Woche(n)?",
            @"entro\s*(?<number>\w*)\s*settiman[ae]",
            @"dentro de( las)?\s*\n*\r*\t*(?<number>\w*)\s*semana(s)?"
        };

        // The week patterns reuse match; when none applies, match holds the last failed attempt
        // and the block below is skipped.
        for (var index = 0; index < patterns.Length; index++)
        {
            match = Regex.Match(closingSentence, patterns[index], RegexOptions.IgnoreCase);
            if (match.Success) break;
        }

        if (match != null && match.Success)
        {
            var value = match.Groups["number"].Value.Trim();
            // Week counts are turned into days, so '2 weeks' gives 14.
            if (int.TryParse(value, out daysParsed)) return daysParsed * 7;
            daysParsed = value.TextToInt();
            if (daysParsed > 0) return 7 * daysParsed;
        }

        // tolkische kreten
        if (new[]
            {
                "spoedig", "direct", "omgaand", "ommegaand",
                "immediate", "immediately", "by return",
                "par retour",
                "per Rückgabe", "per Rückkehr",
                "tramite reso", "con ritorno",
                "por devolución", "por el retorno"
            }.Any(s => closingSentence.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0))
            return 1;

        // Reached when no phrase gave a positive count and none of the urgency words occur; those
        // words match as substrings anywhere, so 'direct' also hits 'directly'.
        return defaultDays;
    }
}

-- The views: made after create_db.sql on a new database, and again after a schema update
-- (DatabaseUpdater.RefreshAllViews).

-- Views that the data layer reads as tables. Each one exposes the prefixed columns of the tables
-- it joins unchanged, so the Crud classes of those tables can read a row of the view. The views
-- that pair two records through a link table leave out deleted links and deleted records.

CREATE OR REPLACE VIEW ActivityClientAndRelationship AS
SELECT ActivityForClient.*, Activities.*, Clients.*
  FROM ActivityForClient
  JOIN Activities ON ActivitiesGUID = ActivityForClientActivityGUID
  JOIN Clients ON ClientsGUID = ActivityForClientClientGUID
 WHERE ActivityForClientIsDeleted = 0 AND ActivitiesIsDeleted = 0 AND ClientsIsDeleted = 0;

CREATE OR REPLACE VIEW CaseClientAndRelationship AS
SELECT CaseForClient.*, Cases.*, Clients.*
  FROM CaseForClient
  JOIN Cases ON CasesGUID = CaseForClientCaseGUID
  JOIN Clients ON ClientsGUID = CaseForClientClientGUID
 WHERE CaseForClientIsDeleted = 0 AND CasesIsDeleted = 0 AND ClientsIsDeleted = 0;

CREATE OR REPLACE VIEW DisbursementClientAndRelationship AS
SELECT DisbursementForClient.*, Disbursements.*, Clients.*
  FROM DisbursementForClient
  JOIN Disbursements ON DisbursementsGUID = DisbursementForClientDisbursementGUID
  JOIN Clients ON ClientsGUID = DisbursementForClientClientGUID
 WHERE DisbursementForClientIsDeleted = 0 AND DisbursementsIsDeleted = 0 AND ClientsIsDeleted = 0;

CREATE OR REPLACE VIEW ReminderInvoiceAndRelationship AS
SELECT InvoiceOnReminder.*, Reminders.*, Invoices.*
  FROM InvoiceOnReminder
  JOIN Reminders ON RemindersGUID = InvoiceOnReminderReminderGUID
  JOIN Invoices ON InvoicesGUID = InvoiceOnReminderInvoiceGUID
 WHERE InvoiceOnReminderIsDeleted = 0 AND RemindersIsDeleted = 0 AND InvoicesIsDeleted = 0;

CREATE OR REPLACE VIEW ReminderPaymentAndRelationship AS
SELECT PaymentOnReminder.*, Reminders.*, Payments.*
  FROM PaymentOnReminder
  JOIN Reminders ON RemindersGUID = PaymentOnReminderReminderGUID
  JOIN Payments ON PaymentsGUID = PaymentOnReminderPaymentGUID
 WHERE PaymentOnReminderIsDeleted = 0 AND RemindersIsDeleted = 0 AND PaymentsIsDeleted = 0;

-- Clients of a case: ClientInCaseCrud reads the Clients columns, CaseClientRelationshipFilter
-- selects on the CaseForClient columns.
CREATE OR REPLACE VIEW ClientsWithCaseRelationship AS
SELECT Clients.*, CaseForClient.*
  FROM Clients
  JOIN CaseForClient ON CaseForClientClientGUID = ClientsGUID
 WHERE CaseForClientIsDeleted = 0;

CREATE OR REPLACE VIEW ActivitiesWithCaseAndEmployee AS
SELECT Activities.*, Cases.*, Lawyers.*
  FROM Activities
  JOIN Cases ON CasesGUID = ActivitiesCaseGUID
  LEFT JOIN Lawyers ON LawyersGUID = ActivitiesLawyerGUID;

CREATE OR REPLACE VIEW DisbursementsWithCase AS
SELECT Disbursements.*, Cases.*
  FROM Disbursements
  JOIN Cases ON CasesGUID = DisbursementsCaseGUID;

CREATE OR REPLACE VIEW ActivitiesWithConceptId AS
SELECT Activities.*, ActivitiesOnConcept.*
  FROM ActivitiesOnConcept
  JOIN Activities ON ActivitiesGUID = ActivitiesOnConceptActivityGUID
 WHERE ActivitiesOnConceptIsDeleted = 0 AND ActivitiesIsDeleted = 0;

CREATE OR REPLACE VIEW DisbursementsWithConceptId AS
SELECT Disbursements.*, DisbursementsOnConcept.*
  FROM DisbursementsOnConcept
  JOIN Disbursements ON DisbursementsGUID = DisbursementsOnConceptDisbursementGUID
 WHERE DisbursementsOnConceptIsDeleted = 0 AND DisbursementsIsDeleted = 0;

-- One row per invoiced activity, and one row with empty activity columns for an invoice without
-- any (InvoiceWithActivitiesReader tests InvoicedActivitiesGUID for that).
CREATE OR REPLACE VIEW InvoicesWithActivity AS
SELECT Invoices.*, InvoicedActivities.*
  FROM Invoices
  LEFT JOIN InvoicedActivities ON InvoicedActivitiesInvoiceGUID = InvoicesGUID AND InvoicedActivitiesIsDeleted = 0;

CREATE OR REPLACE VIEW InvoicesWithClient AS
SELECT Invoices.*, Clients.*
  FROM Invoices
  LEFT JOIN Clients ON ClientsGUID = InvoicesClientGUID;

-- Cases with each client, fee policy and default lawyer (InvoiceLogic: fixed fees to bill).
CREATE OR REPLACE VIEW CasesWithClients AS
SELECT Cases.*, CaseForClient.*, Clients.*, FeePolicies.*, Lawyers.*
  FROM Cases
  JOIN CaseForClient ON CaseForClientCaseGUID = CasesGUID
  JOIN Clients ON ClientsGUID = CaseForClientClientGUID
  LEFT JOIN FeePolicies ON FeePoliciesGUID = CasesFeePolicyGUID
  LEFT JOIN Lawyers ON LawyersGUID = CasesDefaultLawyerGUID;

-- Activities that are still to be billed to a client: not deleted or canceled, and the client's
-- share not yet billed (InvoiceLogic: amounts and travel costs to bill). Only the columns that are
-- read: the travel costs query joins Activities and Cases again, whose "<Table>IsDeleted=0" join
-- conditions would be ambiguous with those tables' own columns in the view.
CREATE OR REPLACE VIEW BillableActivities AS
SELECT ActivitiesGUID, ActivitiesDate, ActivitiesDuration, ActivitiesRateFactor, ActivitiesSubscriptionFactor,
       ActivitiesLawyerGUID, ActivityForClientClientGUID, ActivityForClientPercentage, ClientsNoVat,
       CasesGUID, CasesBillSeparately, CasesDefaultLawyerGUID, CasesCompanyGUID, FeePoliciesGUID, FeePoliciesOfficeCosts
  FROM Activities
  JOIN ActivityForClient ON ActivityForClientActivityGUID = ActivitiesGUID
  JOIN Clients ON ClientsGUID = ActivityForClientClientGUID
  JOIN Cases ON CasesGUID = ActivitiesCaseGUID
  LEFT JOIN FeePolicies ON FeePoliciesGUID = CasesFeePolicyGUID
 WHERE ActivitiesIsDeleted = 0 AND ActivitiesIsCanceled = 0
   AND ActivityForClientIsDeleted = 0 AND ActivityForClientIsBilled = 0
   AND ClientsIsDeleted = 0 AND CasesIsDeleted = 0;

-- Disbursements that are still to be billed to a client, as BillableActivities (InvoiceLogic:
-- disbursements to bill).
CREATE OR REPLACE VIEW BillableDisbursements AS
SELECT DisbursementsGUID, DisbursementsDate, DisbursementsAmount, DisbursementsVatPercentage,
       DisbursementForClientClientGUID, DisbursementForClientPercentage, ClientsNoVat,
       CasesGUID, CasesBillSeparately, CasesDefaultLawyerGUID, CasesCompanyGUID
  FROM Disbursements
  JOIN DisbursementForClient ON DisbursementForClientDisbursementGUID = DisbursementsGUID
  JOIN Clients ON ClientsGUID = DisbursementForClientClientGUID
  JOIN Cases ON CasesGUID = DisbursementsCaseGUID
 WHERE DisbursementsIsDeleted = 0 AND DisbursementsIsCanceled = 0
   AND DisbursementForClientIsDeleted = 0 AND DisbursementForClientIsBilled = 0
   AND ClientsIsDeleted = 0 AND CasesIsDeleted = 0;

-- Payment state of each reminder, from the invoices on it (ReminderFilter.IsPaid). ReminderIsPaid
-- holds the Trivalent codes that the filter searches: 1 (FirstValue) paid with a payment booked
-- on the reminder itself, 0 (Undefined) paid otherwise, 2 (SecondValue) partly paid, NULL not
-- paid.
CREATE OR REPLACE VIEW PaidReminders AS
SELECT RemindersGUID AS PaidRemindersRemindersGUID,
       CASE
         WHEN SUM(InvoicesTotal) > 0 AND SUM(InvoicesAmountPaid) >= SUM(InvoicesTotal) THEN
           CASE WHEN EXISTS (SELECT 1 FROM PaymentOnReminder
                              WHERE PaymentOnReminderReminderGUID = RemindersGUID
                                AND PaymentOnReminderIsDeleted = 0) THEN 1 ELSE 0 END
         WHEN SUM(InvoicesAmountPaid) > 0 THEN 2
         ELSE NULL
       END AS ReminderIsPaid
  FROM Reminders
  LEFT JOIN InvoiceOnReminder ON InvoiceOnReminderReminderGUID = RemindersGUID AND InvoiceOnReminderIsDeleted = 0
  LEFT JOIN Invoices ON InvoicesGUID = InvoiceOnReminderInvoiceGUID AND InvoicesIsDeleted = 0
 GROUP BY RemindersGUID;

-- The tables ScriptGenerator exports.
CREATE OR REPLACE VIEW AllTables AS
SELECT TABLE_NAME AS TableName
  FROM information_schema.TABLES
 WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE';

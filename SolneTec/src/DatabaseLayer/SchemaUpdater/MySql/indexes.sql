-- Makes sure every Guid column that points at another record has an index (DatabaseUpdater.UpdateIndexes).
-- Indexes that are there already are left alone, so the script can run again.

DELIMITER $$

DROP PROCEDURE IF EXISTS sp_EnsureIndex $$
CREATE PROCEDURE sp_EnsureIndex(IN pTableName VARCHAR(64), IN pColumnName VARCHAR(64))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM information_schema.STATISTICS
                  WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = pTableName AND COLUMN_NAME = pColumnName) THEN
    SET @sql = CONCAT('CREATE INDEX ', pColumnName, ' ON ', pTableName, ' (', pColumnName, ')');
    PREPARE statement FROM @sql;
    EXECUTE statement;
    DEALLOCATE PREPARE statement;
  END IF;
END $$

DELIMITER ;

CALL sp_EnsureIndex('Activities', 'ActivitiesCaseGUID');
CALL sp_EnsureIndex('Activities', 'ActivitiesLawyerGUID');
CALL sp_EnsureIndex('Activities', 'ActivitiesTijdschrijfgroepGUID');
CALL sp_EnsureIndex('ActivitiesOnConcept', 'ActivitiesOnConceptInvoiceGUID');
CALL sp_EnsureIndex('ActivitiesOnConcept', 'ActivitiesOnConceptActivityGUID');
CALL sp_EnsureIndex('ActivityForClient', 'ActivityForClientClientGUID');
CALL sp_EnsureIndex('ActivityForClient', 'ActivityForClientActivityGUID');
CALL sp_EnsureIndex('ActivityTags', 'ActivityTagsTagGUID');
CALL sp_EnsureIndex('ActivityTags', 'ActivityTagsActivityGUID');
CALL sp_EnsureIndex('CaseForClient', 'CaseForClientClientGUID');
CALL sp_EnsureIndex('CaseForClient', 'CaseForClientCaseGUID');
CALL sp_EnsureIndex('CaseForClient', 'CaseForClientContactPersonGUID');
CALL sp_EnsureIndex('Cases', 'CasesDefaultLawyerGUID');
CALL sp_EnsureIndex('Cases', 'CasesCompanyGUID');
CALL sp_EnsureIndex('Cases', 'CasesFeePolicyGUID');
CALL sp_EnsureIndex('Cases', 'CasesCategaryGUID');
CALL sp_EnsureIndex('CaseTags', 'CaseTagsTagGUID');
CALL sp_EnsureIndex('CaseTags', 'CaseTagsCaseGUID');
CALL sp_EnsureIndex('ClientIdentification', 'ClientIdentificationClientGUID');
CALL sp_EnsureIndex('ClientIdentification', 'ClientIdentificationUserGUID');
CALL sp_EnsureIndex('Clients', 'ClientsCategaryGUID');
CALL sp_EnsureIndex('ClientTags', 'ClientTagsTagGUID');
CALL sp_EnsureIndex('ClientTags', 'ClientTagsClientGUID');
CALL sp_EnsureIndex('ContactInformation', 'ContactInformationClientGUID');
CALL sp_EnsureIndex('ContactInformation', 'ContactInformationContactPersonGUID');
CALL sp_EnsureIndex('ContactPersons', 'ContactPersonsClientGUID');
CALL sp_EnsureIndex('Deadlines', 'DeadlinesEmployeeGUID');
CALL sp_EnsureIndex('Deadlines', 'DeadlinesCaseGUID');
CALL sp_EnsureIndex('DeadlineTags', 'DeadlineTagsTagGUID');
CALL sp_EnsureIndex('DeadlineTags', 'DeadlineTagsDeadlineGUID');
CALL sp_EnsureIndex('DisbursementForClient', 'DisbursementForClientClientGUID');
CALL sp_EnsureIndex('DisbursementForClient', 'DisbursementForClientDisbursementGUID');
CALL sp_EnsureIndex('Disbursements', 'DisbursementsCaseGUID');
CALL sp_EnsureIndex('DisbursementsOnConcept', 'DisbursementsOnConceptInvoiceGUID');
CALL sp_EnsureIndex('DisbursementsOnConcept', 'DisbursementsOnConceptDisbursementGUID');
CALL sp_EnsureIndex('DisbursementTags', 'DisbursementTagsTagGUID');
CALL sp_EnsureIndex('DisbursementTags', 'DisbursementTagsDisbursementGUID');
CALL sp_EnsureIndex('Emails', 'EmailsInvoiceGUID');
CALL sp_EnsureIndex('Emails', 'EmailsReminderGUID');
CALL sp_EnsureIndex('EscrowAccount', 'EscrowAccountCaseGUID');
CALL sp_EnsureIndex('EscrowAccount', 'EscrowAccountPaymentGUID');
CALL sp_EnsureIndex('EscrowAccountTags', 'EscrowAccountTagsTagGUID');
CALL sp_EnsureIndex('EscrowAccountTags', 'EscrowAccountTagsPaymentGUID');
CALL sp_EnsureIndex('ExtraAddresses', 'ExtraAddressesClientGUID');
CALL sp_EnsureIndex('ExtraFieldValues', 'ExtraFieldValuesFieldGUID');
CALL sp_EnsureIndex('ExtraFieldValues', 'ExtraFieldValuesEntityGUID');
CALL sp_EnsureIndex('FixedTurnover', 'FixedTurnoverInvoiceGUID');
CALL sp_EnsureIndex('FixedTurnover', 'FixedTurnoverCaseGUID');
CALL sp_EnsureIndex('FixedTurnover', 'FixedTurnoverRetainerGUID');
CALL sp_EnsureIndex('FixedTurnover', 'FixedTurnoverDebetGUID');
CALL sp_EnsureIndex('FixedTurnover', 'FixedTurnoverDebetInvoiceGUID');
CALL sp_EnsureIndex('HourRates', 'HourRatesFeePolicyGUID');
CALL sp_EnsureIndex('HourRates', 'HourRatesLawyerGUID');
CALL sp_EnsureIndex('IncassoClaims', 'IncassoClaimsCaseGUID');
CALL sp_EnsureIndex('IncassoClaims', 'IncassoClaimsClientGUID');
CALL sp_EnsureIndex('InvoicedActivities', 'InvoicedActivitiesInvoiceGUID');
CALL sp_EnsureIndex('InvoicedActivities', 'InvoicedActivitiesEmployeeGUID');
CALL sp_EnsureIndex('InvoicedActivities', 'InvoicedActivitiesActivityGUID');
CALL sp_EnsureIndex('InvoicedActivities', 'InvoicedActivitiesCaseGUID');
CALL sp_EnsureIndex('InvoicedActivities', 'InvoicedActivitiesDebetInvoiceGUID');
CALL sp_EnsureIndex('InvoicedActivitiesOnCreditConcept', 'InvoicedActivitiesOnCreditConceptInvoiceGUID');
CALL sp_EnsureIndex('InvoicedActivitiesOnCreditConcept', 'InvoicedActivitiesOnCreditConceptInvoicedActivityGUID');
CALL sp_EnsureIndex('InvoicedDisbursements', 'InvoicedDisbursementsInvoiceGUID');
CALL sp_EnsureIndex('InvoicedDisbursements', 'InvoicedDisbursementsDisbursementGUID');
CALL sp_EnsureIndex('InvoicedDisbursements', 'InvoicedDisbursementsCaseGUID');
CALL sp_EnsureIndex('InvoicedDisbursements', 'InvoicedDisbursementsDebetInvoiceGUID');
CALL sp_EnsureIndex('InvoicedDisbursementsOnCreditConcept', 'InvoicedDisbursementsOnCreditConceptInvoiceGUID');
CALL sp_EnsureIndex('InvoicedDisbursementsOnCreditConcept', 'InvoicedDisbursementsOnCreditConceptInvoicedDisbursementGUID');
CALL sp_EnsureIndex('InvoiceLines', 'InvoiceLinesInvoiceGUID');
CALL sp_EnsureIndex('InvoiceLines', 'InvoiceLinesRetainerGUID');
CALL sp_EnsureIndex('InvoiceOnReminder', 'InvoiceOnReminderInvoiceGUID');
CALL sp_EnsureIndex('InvoiceOnReminder', 'InvoiceOnReminderReminderGUID');
CALL sp_EnsureIndex('Invoices', 'InvoicesClientGUID');
CALL sp_EnsureIndex('Invoices', 'InvoicesContactPersonGUID');
CALL sp_EnsureIndex('Invoices', 'InvoicesCaseGUID');
CALL sp_EnsureIndex('Invoices', 'InvoicesCompanyGUID');
CALL sp_EnsureIndex('Invoices', 'InvoicesEmployeeGUID');
CALL sp_EnsureIndex('Invoices', 'InvoicesRecofaRetainerRequestGUID');
CALL sp_EnsureIndex('InvoiceTags', 'InvoiceTagsTagGUID');
CALL sp_EnsureIndex('InvoiceTags', 'InvoiceTagsInvoiceGUID');
CALL sp_EnsureIndex('LegalAid', 'LegalAidCaseGUID');
CALL sp_EnsureIndex('LegalAid', 'LegalAidClientGUID');
CALL sp_EnsureIndex('MobileDevices', 'MobileDevicesLawyerGUID');
CALL sp_EnsureIndex('OfficeCosts', 'OfficeCostsPolicyGUID');
CALL sp_EnsureIndex('PaymentOnReminder', 'PaymentOnReminderPaymentGUID');
CALL sp_EnsureIndex('PaymentOnReminder', 'PaymentOnReminderReminderGUID');
CALL sp_EnsureIndex('Payments', 'PaymentsInvoiceGUID');
CALL sp_EnsureIndex('Payments', 'PaymentsCreditInvoiceGUID');
CALL sp_EnsureIndex('Payments', 'PaymentsCaseGUID');
CALL sp_EnsureIndex('RecentActivities', 'RecentActivitiesActivityGUID');
CALL sp_EnsureIndex('RecofaEmployeeFactors', 'RecofaEmployeeFactorsEmployeeGUID');
CALL sp_EnsureIndex('RecofaReports', 'RecofaReportsCaseGUID');
CALL sp_EnsureIndex('RecofaRetainerRequests', 'RecofaRetainerRequestsCaseGUID');
CALL sp_EnsureIndex('RecofaSalaryRequests', 'RecofaSalaryRequestsCaseGUID');
CALL sp_EnsureIndex('Reminders', 'RemindersClientGUID');
CALL sp_EnsureIndex('ReminderTags', 'ReminderTagsTagGUID');
CALL sp_EnsureIndex('ReminderTags', 'ReminderTagsReminderGUID');
CALL sp_EnsureIndex('RemindInvoicesOnInvoice', 'RemindInvoicesOnInvoiceReminderInvoiceGUID');
CALL sp_EnsureIndex('RemindInvoicesOnInvoice', 'RemindInvoicesOnInvoiceOnInvoiceGUID');
CALL sp_EnsureIndex('RetainerOnInvoice', 'RetainerOnInvoiceInvoiceGUID');
CALL sp_EnsureIndex('RetainerOnInvoice', 'RetainerOnInvoiceRetainerGUID');
CALL sp_EnsureIndex('Retainers', 'RetainersInvoiceGUID');
CALL sp_EnsureIndex('Retainers', 'RetainersClientGUID');
CALL sp_EnsureIndex('Retainers', 'RetainersCaseGUID');
CALL sp_EnsureIndex('Retainers', 'RetainersCompanyGUID');
CALL sp_EnsureIndex('Retainers', 'RetainersEmployeeGUID');
CALL sp_EnsureIndex('TimeReminders', 'TimeRemindersCaseGUID');
CALL sp_EnsureIndex('TimeReminders', 'TimeRemindersFeePolicyGUID');
CALL sp_EnsureIndex('UserPermissions', 'UserPermissionsUserGUID');
CALL sp_EnsureIndex('WwftDocuments', 'WwftDocumentsClientGUID');
CALL sp_EnsureIndex('Files', 'FilesKey');

DROP PROCEDURE sp_EnsureIndex;

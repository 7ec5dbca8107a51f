/*
 * Gives the application typed access to named settings kept as key/value rows in two tables: an
 * office-wide table and a local table whose rows belong to one user. Every read goes through
 * ReadFromDatabase, which first serves a cache entry younger than ten seconds, then tries the
 * office table, then the local table for the current UserName, and also caches keys found in
 * neither. Typed getters convert the raw string and fall back to the caller's default. Writes go
 * through SetOfficeSetting or SetLocalSetting, which clear the key from the other table and hand
 * over to SetSetting. SetSetting encrypts listed keys, updates or replaces the row, refreshes the
 * cache and reinitialises NumberGenerator for numbering keys. Per-legal-entity values live under
 * the key plus "_" plus a GUID, and module flags combine license flags captured at construction
 * with settings.
 */
using Norlania.BusinessLogic;
using Norlania.DataAccess;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Crypto;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer
{
	/// <summary>
	/// Holds the setting key names, the enums whose integer values are stored under those keys, and
	/// the singleton that reads and writes them; one instance serves the whole process once
	/// Instance has been touched.
	/// </summary>
	public class Configuration
	{
		//Opdeling in secties
		public class EncryptionType
		{
			/// <summary>
			/// GetDefaultPort compares against these three values with ordinal, case-sensitive
			/// equality, so a stored value must match exactly; for example "ssl" in lower case
			/// falls through to port 25.
			/// </summary>
			public const string None = "Geen"; //this is not a translated string on purpose
			public const string SSL = "SSL";
			public const string TLS = "TLS";

			/// <summary>
			/// Accepts any object, such as a selected list item, and works on its string form; null
			/// and any exception from ToString both yield port 25.
			/// </summary>
			public static int GetDefaultPort(object encryptionType)
			{
				try
				{
					if (encryptionType == null)
					{
						return 25;
					}

					// Dispatches to the string overload with the object's text, so an item whose
					// ToString returns "SSL" or "TLS" selects that port.
					return GetDefaultPort(encryptionType.ToString());
				}
				catch
				{
					return 25;
				}
			}

			/// <summary>
			/// Worked cases: "SSL" gives 465, "TLS" gives 587, and "Geen", an empty string, null or
			/// any other text gives 25. Equals is called on the constant, so a null argument
			/// compares as false there rather than throwing.
			/// </summary>
			public static int GetDefaultPort(string encryptionType)
			{
				if (SSL.Equals(encryptionType))
				{
					return 465;
				}
				else if (TLS.Equals(encryptionType))
				{
					return 587;
				}
				else
				{
					return 25;
				}
			}
		}

		#region Constants
		//Modules
		public const string MODULE_PRODEO = "ModuleProDeo";
		/// <summary>
		/// Each value in this region is the literal key stored in the configuration tables, not
		/// display text; the constant names do not always match their stored text, and changing a
		/// value would leave existing rows under the old key unread.
		/// </summary>
		public const string MODULE_INSOLVENCY = "ModuleInsolvency";
		public const string MODULE_PROCURAAT = "ModuleProcuraat";
		public const string MODULE_DEBTORMANAGEMENT = "ModuleDebtorManagement";
		public const string MODULE_LANGUAGES = "ModuleLanguages";
		public const string MODULE_DEADLINES = "ModuleDeadlines";
		public const string MODULE_DOCUMENTMANAGEMENT = "ModuleDocumentManagement";

		public const string MODULE_EXPORT_TO_ACCOUNTING_SOFTWARE = "ModuleExportSnelStart";
		public const string MODULE_ELECTRONIC_BILLING = "ModuleElectronicBilling";
		public const string MODULE_SALES_REPORTS = "ModuleSalesReports";
		public const string MODULE_USERS_AND_PERMISSIONS = "ModuleDataProtection";
		public const string MODULE_VIAVOIP = "ModuleViaVoIP";
		public const string MODULE_THIRDPARTYPAYMENTADMINISTRATION = "ModuleThirdPartyPaymentAdministration";
		public const string MODULE_SUBSCRIPTIONFEES = "ModuleSubscriptionFees";
		public const string MODULE_INCASSO = "ModuleIncasso";

		//Activity
		public const string STOPWATCH_ALWAYS_ON_TOP = "StopwatchAlwaysOnTop";
		public const string STOPWATCH_LOCATION = "StopwatchLocation";
		public const string START_STOPWATCH_ON_NEW_EMAIL = "ActivityAutostartEmail";
		public const string START_STOPWATCH_ON_NEW_WORD_FILE = "ActivityAutostartLetter";
		public const string START_STOPWATCH_ON_OPEN_FILE = "StartStopwatchOnOpenFile";
		public const string START_STOPWATCH_ON_PHONE_CALL = "ActivityAutostartCall";
		public const string ACTIVITY_ROUND_TO = "ActivityRoundTo";
		public const string ACTIVITY_ALWAYS_ROUNDUP = "ActivityAlwaysRoundUp";
		public const string ACTIVITY_TIME_UNIT = "ActivityTimeUnit";
		public const string ACTIVITY_BILLABLE_TIME_UNIT = "ActivityBillableTimeUnit";
		public const string ACTIVITY_SAVE = "ActivitySave";
		public const string START_NEW_STOPWATCH = "StartNewStopWatch";
		public const string COLLABORATION = "Collaboration";
		public const string ACTIVITY_TIME_NOTATION = "ActivityTimeNotation";

		//Cases
		public const string CASES_PROCEDURE_NUMBER = "CasesProcedureNumber";
		public const string CASES_PROSECUTION_NUMBER = "CasesProsecutionNumber";
		public const string CASES_LEGAL_AID = "CasesLegalAid";

		//Clients
		public const string CLIENT_ALIEN_NUMBER = "ClientAlienNumber";
		public const string CLIENTID_BASE_FOLDER = "ClientBaseFolder";
		public const string CLIENTID_WATERMARK = "ClientWatermarkText";
		public const string CLIENTID_WARN_FOR_EXPIRED_ID = "WarnForExpiredId";
		public const string CLIENTID_CHECK_BY_NEW_CLIENT = "CheckIdentificationIsFilledWhenEnteringNewClient";

		//Invoices
		public const string INVOICE_TEMPLATE_FILE = "InvoiceTemplateFile";
		public const string INVOICE_SPECIFICATION_TEMPLATE_FILE = "InvoiceSpecificationTemplateFile";
		public const string INVOICE_SALARY_SPECIFICATION = "InvoiceSalarySpecification";
		public const string INVOICE_STYLE = "InvoiceStyle";
		public const string INVOICE_HEAD_DEBET = "InvoiceHeadDebet";
		public const string INVOICE_HEAD_CREDIT = "InvoiceHeadCredit";
		public const string INVOICE_SHOW_SALARY_HEAD = "InvoiceSalaryHead";
		public const string INVOICE_DISBURSEMENT_SPECIFICATION = "InvoiceDisbursementSpecification";
		public const string INVOICE_RETAINER_CHARGE_TAX = "InvoiceRetainerCharge";
		public const string INVOICE_PRINT_SPECIFICATION = "InvoicePrintSpecificationDefault";
		public const string INVOICE_PRODEO_CHARGE_TAX = "InvoiceProDeoCharge";
		public const string INVOICE_SHOW_PERSONS_NAME = "InvoiceShowPersonsName";
		public const string INVOICE_SHOW_SENDING_METHOD = "InvoiceShowSendingMethod";
		/// <summary>
		/// Unlike its neighbours this value is a template file name used as a default, not a key;
		/// REMINDER_DEFAULT_TEMPLATE_FILE holds the same name.
		/// </summary>
		public const string INVOICE_DEFAULT_TEMPLATE_FILE = "Arial 01.xml";
		public const string INVOICE_VAT_TYPE = "InvoiceVatType";
		public const string INVOICE_SHOW_FEE_MUTATION = "InvoiceShowReductionMutation";
		public const string INVOICE_SHOW_SUBTOTAL = "InvoiceShowSubtotal";
		public const string INVOICE_CURRENCY = "InvoiceCurrency";
		public const string INVOICE_SHOW_NON_PAID = "InvoiceShowNonPaid";

		//Reminders
		public const string REMINDER_TEMPLATE_FILE = "ReminderTemplateFile";
		public const string REMINDER_HEAD_FIRST = "ReminderHeadFirst";
		public const string REMINDER_HEAD_SECOND = "ReminderHeadSecond";
		public const string REMINDER_HEAD_FINAL = "ReminderHeadLast";
		public const string REMINDER_CONCERNING_FIRST = "ReminderConcerningFirst";
		public const string REMINDER_CONCERNING_SECOND = "ReminderConcerningSecond";
		public const string REMINDER_CONCERNING_FINAL = "ReminderConcerningLast";
		public const string REMINDER_DATE_VISIBLE = "ReminderDateVisible";
		public const string REMINDER_INVOICE_VISIBLE = "ReminderInvoiceVisible";
		public const string REMINDER_DAYS_VISIBLE = "ReminderDaysVisible";
		public const string REMINDER_CONCERNING_VISIBLE = "ReminderConcerningVisible";
		public const string REMINDER_CASE_VISIBLE = "ReminderCaseVisible";
		public const string REMINDER_YOUR_REFERENCE_VISIBLE = "ReminderYourReferenceVisible";
		public const string REMINDER_DATE_WIDTH = "ReminderDateWidth";
		public const string REMINDER_INVOICE_WIDTH = "ReminderInvoiceWidth";
		public const string REMINDER_DAYS_WIDTH = "ReminderDaysWidth";
		public const string REMINDER_CONCERNING_WIDTH = "ReminderConcerningWidth";
		public const string REMINDER_CASE_WIDTH = "ReminderCaseWidth";
		public const string REMINDER_YOUR_REFERENCE_WIDTH = "ReminderYourReferenceWidth";
		public const string REMINDER_LEGAL_INTEREST_METHOD = "ReminderLegalInterestMethod";
		public const string REMINDER_LEGAL_INTEREST_DAYS = "ReminderLegalInterestDays";
		public const string REMINDER_STYLE = "ReminderStyle";
		public const string REMINDER_FIRST_REMINDER_COST = "ReminderFirstReminderCost";
		public const string REMINDER_SECOND_REMINDER_COST = "ReminderSecondReminderCost";
		public const string REMINDER_FINAL_REMINDER_COST = "ReminderFinalReminderCost";
		public const string REMINDER_INVOICE_DAYS = "ReminderInvoiceDays";
		public const string REMINDER_FIRST_REMINDER_DAYS = "ReminderFirstReminderDays";
		public const string REMINDER_SECOND_REMINDER_DAYS = "ReminderSecondReminderDays";
		public const string REMINDER_FIRST_REMINDER_RENT = "ReminderFirstReminderRent";
		public const string REMINDER_SECOND_REMINDER_RENT = "ReminderSecondReminderRent";
		public const string REMINDER_LAST_REMINDER_RENT = "ReminderLastReminderRent";
		public const string REMINDER_SECOND_COLLECTION_COST = "ReminderSecondCollectionCost";
		public const string REMINDER_LAST_COLLECTION_COST = "ReminderLastCollectionCost";
		public const string REMINDER_DEFAULT_TEMPLATE_FILE = "Arial 01.xml";
		public const string REMINDER_ANNUAL_RATE = "ReminderAnnualRate";
		public const string REMINDER_MONTH_RATE = "ReminderMonthRate";
		public const string REMINDER_IS_INVOICE_DAYS = "ReminderIsInvoiceDays";
		public const string REMINDER_DAYS_AFTER_INVOICE_DUE = "ReminderDaysAfterInvoiceDue";

		//Letters
		public const string LETTER_TEMPLATE_FILE = "LetterTemplateFile";
		public const string LETTER_TEMPLATE_MSG_FILE = "LetterTemplateMsgFile";
		public const string LETTER_TEMPLATE_MSG_SUBJECT = "LetterTemplateMsgSubject";
		public const string LETTER_WORD_BASE_FOLDER = "LetterWordBaseFolder";
		public const string LETTER_CASE_BASE_FOLDER = "LetterCaseBaseFolder";
		public const string LETTER_CASE_ARCHIVE_FOLDER = "LetterCaseArchiveFolder";
		public const string LETTER_CASE_FOLDER_TEMPLATE = "LetterCaseFolderTemplate";
		public const string LETTER_CREATE_NEW_CASE_FOLDER_ON_ENTERING_NEW_CASE = "LetterCreateNewCaseFolderOnEnteringNewCase";
		public const string LETTER_TEMPLATE_METHOD = "LetterTemplateMethod";
		public const string LETTER_FILE_PATTERN = "LetterFilePattern";
		public const string LETTER_EPONA_MATTER_URL = "LetterEponaMatterURL";
		public const string LETTER_TEMP_FOLDER = "LetterTempFolder";

		//Global
		public const string PDF_OUTPUT_FOLDER = "PdfOutputFolder";
		public const string EMAIL_INVOICE_SUBJECT = "EmailSubject";
		public const string EMAIL_INVOICE_HTML_BODY = "EmailHTMLBody";
		public const string EMAIL_SETTINGS = "EmailSettings";
		public const string EMAIL_REMINDER_SUBJECT = "EmailReminderSubject";
		public const string EMAIL_REMINDER_HTML_BODY = "EmailReminderHTMLBody";
		public const string PDF_OUTPUT_REMINDER_FOLDER = "PdfOutputReminderFolder";
		public const string SUBFOLDER_ROOT_FOLDER = "SubfolderRootFolder";
		public const string SUBFOLDER_WORD_FILES_FOLDER = "SubfolderWordFilesFolder";
		public const string SUBFOLDER_EMAIL_FOLDER = "SubfolderEmailFolder";
		public const string SUBFOLDER_ATTACHMENTS_FOLDER = "SubfolderAttachmentsFolder";
		public const string SAVE_PDF_INVOICES_IN_CASE_FOLDER = "SavePdfInvoicesInCaseFolder";
		public const string SAVE_PDF_REMINDERS_IN_CASE_FOLDER = "SavePdfRemindersInCaseFolder";
		public const string SUBFOLDER_INVOICES = "SubfolderInvoices";
		public const string SUBFOLDER_REMINDERS = "SubfolderReminders";
		public const string OFFICE_STRUCTURE = "OfficeStructure";
		public const string OFFICE_NAME = "OfficeName";
		public const string OFFICE_ADDRESS = "OfficeAddress";
		public const string OFFICE_POSTCODE = "OfficePostcode";
		public const string OFFICE_TOWN = "OfficeTown";
		public const string OFFICE_COURT = "OfficeCourt";
		public const string OFFICE_PHONE = "OfficePhone";
		public const string OFFICE_FAX = "OfficeFax";
		public const string OFFICE_EMAIL = "OfficeEmail";
		public const string OFFICE_WEBSITE = "OfficeWebsite";
		public const string OFFICE_VATNR = "OfficeVatNumber";
		public const string OFFICE_BANK1 = "OfficeBank1";
		public const string OFFICE_BANK2 = "OfficeBank2";
		public const string OFFICE_BIC1 = "OfficeBic1";
		public const string OFFICE_BIC2 = "OfficeBic2";
		public const string OFFICE_IBAN1 = "OfficeIban1";
		public const string OFFICE_IBAN2 = "OfficeIban2";
		public const string OFFICE_TRADE_REGISTER_NUMBER = "OfficeTradeRegisterNumber";
		public const string OFFICE_DEFAULT_FEE_POLICY = "OfficeDefaultFeePolicy";
		public const string OFFICE_TRAVELING_COST = "OfficeTravelingCost";
		public const string OFFICE_DISBURSEMENTS_COMPENSATION_METHOD = "OfficeDisbursementsCompensationMethod";
		public const string OFFICE_SETTINGS_TYPE = "OfficeSettingsType";
		public const string OFFICE_SALES_REPORTS_PASSWORD = "OfficeSalesReportsPassword";
		public const string OFFICE_LAST_PASSWORD_CHANGE = "OfficeLastPasswordChange";
		public const string INSOLVENCY_ASSETS_ADDRESSEE = "InsolvencyAssetsAddressee";
		public const string PDF_GENERATOR = "PdfGenerator";

		//Nummers
		public const string NUMBER_CASE_METHOD = "CaseNumberMethod";
		/// <summary>
		/// Keys in the numbering block start with "CaseNumber", "InvoiceNumber" or "ArchiveNumber",
		/// and SetSetting reinitialises NumberGenerator whenever a key with one of those prefixes
		/// is written.
		/// </summary>
		public const string NUMBER_CASE_PATTERN = "CaseNumberPattern";
		public const string NUMBER_CASE_PER_PERIOD = "CaseNumberPerPeriod";
		public const string NUMBER_CASE_PER_LAWYER = "CaseNumberPerLawyer";
		public const string NUMBER_CASE_PER_COMPANY = "CaseNumberPerCompany";
		public const string NUMBER_CASE_PER_CATEGORY = "CaseNumberPerCategory";

		public const string NUMBER_INVOICE_METHOD = "InvoiceNumberMethod";
		public const string NUMBER_INVOICE_PATTERN = "InvoiceNumberPattern";
		public const string NUMBER_INVOICE_PER_PERIOD = "InvoiceNumberPerPeriod";
		/// <summary>
		/// The stored text is shorter than the constant name but still starts with "InvoiceNumber",
		/// so writing it also triggers the NumberGenerator reinitialisation.
		/// </summary>
		public const string NUMBER_INVOICE_PER_COMPANY_OR_LAWYER = "InvoiceNumberPerCompany";

		public const string NUMBER_ARCHIVE_METHOD = "ArchiveNumberMethod";
		public const string NUMBER_ARCHIVE_PATTERN = "ArchiveNumberPattern";
		public const string NUMBER_ARCHIVE_PER_PERIOD = "ArchiveNumberPerPeriod";
		public const string NUMBER_ARCHIVE_PER_LAWYER = "ArchiveNumberPerLawyer";
		public const string NUMBER_ARCHIVE_RENUMBER = "ArchiveNumberRenumber";
		public const string NUMBER_ARCHIVE_ALLOW_NON_UNIQUE = "ArchiveNumberAllowNonUnique";

		/// <summary>
		/// These keys begin with "ClientNumber", which matches none of the prefixes SetSetting
		/// checks, so writing them leaves NumberGenerator alone.
		/// </summary>
		public const string NUMBER_CLIENT_METHOD = "ClientNumberMethod";
		public const string NUMBER_CLIENT_PATTERN = "ClientNumberPattern";

		//Specification
		public const string SPEC_FEE_DATE_WIDTH = "SpecificationFeeDateWidth";
		public const string SPEC_FEE_EMPLOYEE_WIDTH = "SpecificationFeeEmployeeWidth";
		public const string SPEC_FEE_EMPLOYEE_CODE_WIDTH = "SpecificationFeeEmployeeCodeWidth";
		public const string SPEC_FEE_DESCRIPTION_WIDTH = "SpecificationFeeDescriptionWidth";
		public const string SPEC_FEE_DURATION_WIDTH = "SpecificationFeeDurationWidth";
		public const string SPEC_FEE_BILLABLE_TIME_WIDTH = "SpecificationFeeBillableTimeWidth";
		public const string SPEC_FEE_HOUR_RATE_WIDTH = "SpecificationFeeHourRateWidth";
		public const string SPEC_FEE_FACTOR_WIDTH = "SpecificationFeeFactorWidth";
		public const string SPEC_FEE_AMOUNT_WIDTH = "SpecificationFeeAmountWidth";
		public const string SPEC_FEE_YOUR_PART_WIDTH = "SpecificationFeeYourPartWidth";

		public const string SPEC_FEE_DATE_VISIBLE = "SpecificationFeeDateVisible";
		public const string SPEC_FEE_EMPLOYEE_VISIBLE = "SpecificationFeeEmployeeVisible";
		public const string SPEC_FEE_EMPLOYEE_CODE_VISIBLE = "SpecificationFeeEmployeeCodeVisible";
		public const string SPEC_FEE_DURATION_VISIBLE = "SpecificationFeeDurationVisible";
		public const string SPEC_FEE_BILLABLE_TIME_VISIBLE = "SpecificationFeeBillableTimeVisible";
		public const string SPEC_FEE_HOUR_RATE_VISIBLE = "SpecificationFeeHourRateVisible";
		public const string SPEC_FEE_FACTOR_VISIBLE = "SpecificationFeeFactorVisible";
		public const string SPEC_FEE_AMOUNT_VISIBLE = "SpecificationFeeAmountVisible";
		public const string SPEC_FEE_YOUR_PART_VISIBLE = "SpecificationFeeYourPartVisible";

		public const string SPEC_DISB_DATE_WIDTH = "SpecificationDisbursementDateWidth";
		public const string SPEC_DISB_DESCRIPTION_WIDTH = "SpecificationDisbursementDescriptionWidth";
		public const string SPEC_DISB_AMOUNT_WIDTH = "SpecificationDisbursementAmountWidth";
		public const string SPEC_DISB_VAT_WIDTH = "SpecificationDisbursementVatWidth";
		public const string SPEC_DISB_YOUR_PART_WIDTH = "SpecificationDisbursementYourPartWidth";

		public const string SPEC_TOTALS_PER_EMPLOYEE_VISIBLE = "SpecificationTotalsPerEmployeeVisible";
		public const string SPEC_EMPL_NAME_WIDTH = "SpecificationEmploeeNameWidth";
		public const string SPEC_EMPL_DURATION_WIDTH = "SpecificationEmploeeDurationWidth";
		public const string SPEC_EMPL_BILLABLE_TIME_WIDTH = "SpecificationEmploeeBillableTimeWidth";
		public const string SPEC_EMPL_RATE_WIDTH = "SpecificationEmploeeRateWidth";
		public const string SPEC_EMPL_AMOUNT_WIDTH = "SpecificationEmploeeAmountWidth";

		public const string SPEC_EMPL_DURATION_VISIBLE = "SpecificationEmploeeDurationVisible";
		public const string SPEC_EMPL_BILLABLE_TIME_VISIBLE = "SpecificationEmploeeBillableTimeVisible";
		public const string SPEC_EMPL_RATE_VISIBLE = "SpecificationEmploeeRateVisible";
		public const string SPEC_EMPL_AMOUNT_VISIBLE = "SpecificationEmploeeAmountVisible";

		//Accounting
		public const string ACCOUNTING_FEE_SALES_PER_LAWYER = "AccountingFeeSalesPerLawyer";
		public const string ACCOUNTING_DEFAULT_DEBTOR_CODE = "AccountingDefaultYourReference";
		public const string ACCOUNTING_DEFAULT_DEBTOR_CODE_COUNCILLEGALAID = "AccountingDefaultDebtorCodeCouncilLegalAid";
		public const string ACCOUNTING_SALES_JOURNAL_CODE = "AccountingDefaultCashCode";
		public const string ACCOUNTING_LAST_CASH_NUMBER = "AccountingLastCashNumber";
		public const string ACCOUNTING_SPECIFY_LEGAL_AID_SALARY = "AccountingSpecifyLegalAidSalary";
		public const string ACCOUNTING_INTEGRATION = "AccountingIntegration";
		public const string ACCOUNTING_INTEGRATION_TYPE = "AccountingIntegrationType";

		public const string ACCOUNTING_SEND_BY_EMAIL_TO = "SendInvoicesByEmailToAccountingSystem";
		public const string ACCOUNTING_SEND_BY_EMAIL_UBL = "SendUblByEmailToAccountingSystem";
		public const string ACCOUNTING_SEND_BY_EMAIL_PREFIX_SUBJECT = "PrefixSubjectOfEmailToAccountingSystem";
		public const string ACCOUNTING_SEND_BY_EMAIL_SPECIFICATION = "IncludeSpecificationInEmailToAccountingSystem";

		// Subscription fees
		public const string EMPLOYEE_PRACTITIONER_REFERENCE = "EmployeePractitionerReference";
		public const string EMPLOYEE_PROVIDER_REFERENCE = "EmployeeProviderReference";

		//VoIP
		public const string VOIP_DEFAULT_SYSTEM = "VoIPDefaultSystem";
		public const string VIAVOIP_USERNAME = "ViaVoIPUserName";
		public const string VIAVOIP_PASSWORD = "ViaVoIPPassword";
		public const string VIAVOIP_SIPDEVICE = "ViaVoIPSIPDevice";
		public const string VOIP_SWYX_FILE = "VoIPSwyxFile";
		public const string VOIP_HIPIN_FILE = "VoIPHipinFile";
		public const string VOIP_URIOSPHONEHELPER_SELECTEDLAWYERS = "IxmemexPhoneHelperShowForLawyers";
		public const string VOIP_URIOSPHONEHELPER_CLOSE_AFTER_X_SECONDS = "IxmemexPhoneHelperCloseAfterXSeconds";

		//Split.Online
		public const string SPLIT_ONLINE_API_KEY = "SplitOnlineApiKey";
		public const string SPLIT_ONLINE_ANOMIZING = "SplitOnlineAnonimizing";

		//VAT
		public const string VAT_CODE_ZERO = "VatCodeZero";
		public const string VAT_CODE_LOW = "VatCodeLow";
		public const string VAT_CODE_OLD_HIGH = "VatCodeOldHigh";
		public const string VAT_CODE_HIGH = "VatCodeHigh";
		public const string VAT_CODE_OTHER = "VatCodeOther";
		public const string VAT_CODE_INSIDE_EU = "VatCodeInsideEu";
		public const string VAT_CODE_OUTSIDE_EU = "VatCodeOutsideEu";

        // Updating
        public const string LAST_UPDATE_VERSION = "LastUpdateVersion";
        public const string LAST_UPDATE_TIME = "LastUpdateTime";
        public const string UPDATE_VALUES_IS_RUNNING = "UpdateValuesIsRunning";

        // Yuki
        public const string YUKI_LAST_IMPORT_TIME = "LastImportFromYukiTime";
        public const string YUKI_IMPORT_IS_RUNNING = "YukiImportIsRunning";
        public const string YUKI_API_ACCESS_KEY = "YukiApiAccessKey";
        public const string YUKI_API_ADMIN_ID = "YukiApiAdminId";
        public const string YUKI_READING_PAYMENTS_TIME = "YukiReadingPaymentsTime";
        public const string YUKI_READING_PAYMENTS_INVOICES_FROM = "YukiReadingPaymentsInvoicesFromDate";

        // Ixmemex Hub
        public const string IXMEMEX_HUB_API_KEY = "IxmemexHubApiKey";

        // Twinfield
        public const string TWINFIELD_LAST_IMPORT_TIME = "LastImportFromTwinfieldTime";
		public const string TWINFIELD_IMPORT_IS_RUNNING = "TwinfieldImportIsRunning";
        public const string TWINFIELD_API_OFFICE = "TwinfieldApiOffice";
		public const string TWINFIELD_API_ACCESS_TOKEN = "TwinfieldApiAccessToken";
		public const string TWINFIELD_API_ACCESS_TOKEN_EXPIRES_AT = "TwinfieldApiAccessTokenExpiresAtUtc";
		public const string TWINFIELD_API_REFRESH_TOKEN = "TwinfieldApiRefreshToken";
        public const string TWINFIELD_API_CLUSTER_URL = "TwinfieldApiClusterUrl";
        public const string TWINFIELD_READING_PAYMENTS_TIME = "TwinfieldReadingPaymentsTime";
        public const string TWINFIELD_READING_PAYMENTS_INVOICES_FROM = "TwinfieldReadingPaymentsInvoicesFromDate";

        // Exact
        public const string EXACT_LAST_IMPORT_TIME = "LastImportFromExactTime";
		public const string EXACT_IMPORT_IS_RUNNING = "ExactImportIsRunning";
        public const string EXACT_READING_PAYMENTS_TIME = "ExactReadingPaymentsTime";
        public const string EXACT_READING_PAYMENTS_INVOICES_FROM = "ExactReadingPaymentsInvoicesFromDate";
        public const string EXACT_ONLINE_DIVISION = "ExactOnlineDivision";
		public const string EXACT_ONLINE_ACCESS_TOKEN = "ExactOnlineAccessToken";
		public const string EXACT_ONLINE_ACCESS_TOKEN_EXPIRES_AT = "ExactOnlineAccessTokenExpiresAtUtc";
		public const string EXACT_ONLINE_REFRESH_TOKEN = "ExactOnlineRefreshToken";

        public const string LAST_UPDATE_SCHEMA_TIME = "LastUpdateSchemaTime";
        public const string UPDATE_SCHEMA_IS_RUNNING = "UpdateSchemaIsRunning";

        // Agenda
        public const string AGENDA_MAX_PLANNED_TIME = "AgendaMaxPlannedTime";
        public const string AGENDA_ENTER_NEW_TIME_LINE = "AgendaEnterNewTimeLine";
        public const string AGENDA_AUTO_FOLLOW_UP_TASK = "AgendaAutoFollowUpTask";

        // Legallink
        public const string LEDES_CONTACT_LNAME = "LedesContactLName";
        public const string LEDES_CONTACT_FNAME = "LedesContactFName";

        // Secuvault
        public const string ECONNECT_CONSUMER_KEY = "EConnectConsumerKey";
        public const string ECONNECT_CONSUMER_SECRET = "EConnectConsumerSecret";
        public const string ECONNECT_LOGIN_EMAIL = "EConnectLoginEmail";
        public const string ECONNECT_SENDER = "EConnectSender";

        // Reports
        public const string REPORT_TITLE_FONT = "ReportTitleFont";
        public const string REPORT_TITLE_SIZE = "ReportTitleFontSize";
        public const string REPORT_TITLE_LINE_HEIGHT = "ReportTitleLineHeight";
        public const string REPORT_TITLE_COLOR = "ReportTitleColor";
        public const string REPORT_H1_FONT = "ReportH1Font";
        public const string REPORT_H1_SIZE = "ReportH1FontSize";
        public const string REPORT_H1_LINE_HEIGHT = "ReportH1LineHeight";
        public const string REPORT_H1_COLOR = "ReportH1Color";
        public const string REPORT_H2_FONT = "ReportH2Font";
        public const string REPORT_H2_SIZE = "ReportH2FontSize";
        public const string REPORT_H2_LINE_HEIGHT = "ReportH2LineHeight";
        public const string REPORT_H2_COLOR = "ReportH2Color";
        public const string REPORT_STANDARD_FONT = "ReportStandardFont";
        public const string REPORT_STANDARD_SIZE = "ReportStandardFontSize";
        public const string REPORT_STANDARD_LINE_HEIGHT = "ReportStandardLineHeight";
        public const string REPORT_STANDARD_COLOR = "ReportStandardColor";

        // CustomColors
        public const string CUSTOM_COLORS = "CustomColors";

        // TiqTime
        public const string TIQTIME_USER = "TiqTimeUser";
        public const string TIQTIME_PASSWORD = "TiqTimePassword";
        public const string TIQTIME_LAST_SYNC = "TiqTimeLastSync";

		// Microsoft 365
		public const string MICROSOFT365_ACCESS_TOKEN = "Microsoft365AccessToken";
		public const string MICROSOFT365_ACCESS_TOKEN_EXPIRES_AT = "Microsoft365AccessTokenExpiresAtUtc";
		public const string MICROSOFT365_REFRESH_TOKEN = "Microsoft365RefreshToken";
		public const string MICROSOFT365_SITE_URL = "Microsoft365SiteUrl";
		public const string MICROSOFT365_SITE_ID = "Microsoft365SiteId";
		public const string MICROSOFT365_LIBRARY = "Microsoft365LibraryName";
		public const string MICROSOFT365_DRIVE_ID = "Microsoft365DriveId";
		public const string MICROSOFT365_DRIVE_URL = "Microsoft365DriveUrl";

		// Apache Solr
		public const string APACHE_SOLR_SERVER = "ApacheSolrServer";
		public const string APACHE_SOLR_PORT = "ApacheSolrPort";
		public const string APACHE_SOLR_CORE = "ApacheSolrCore";
		public const string APACHE_SOLR_FILE_CONTENT_FIELD = "ApacheSolrFileContentField";
		public const string APACHE_SOLR_AUTO_INDEX = "ApacheSolrIndexEveryHour";

        // License file
        public const string LICENSE_FILE = "LicenseFile";

        // Templates
        public const string DEFAULT_SUBJECT = "[MSG_ONDERWERP] inzake [DOSSIERNAAM] ([DOSSIERNUMMER])";

        public const string INVOICE_INTRODUCTION_HOURBASED = "IntroductionHourBasedFee";
        public const string INVOICE_INTRODUCTION_FIXEDFEE = "IntroductionFixedFee";
        public const string INVOICE_INTRODUCTION_SUBSCRIPTION = "IntroductionSubscription";
        public const string INVOICE_INTRODUCTION_RETAINER = "IntroductionRetainer";
        public const string INVOICE_INTRODUCTION_LEGAL_AID_CONTRIBUTION = "IntroductionEigenBijdrage";
        public const string INVOICE_INTRODUCTION_COUNCIL_OF_LEGAL_AID = "IntroductionRaadVoorRechtsbijstand";
        public const string INVOICE_INTRODUCTION_TRIAL_LAWYER = "IntroductionProcureursnota";
        public const string INVOICE_INTRODUCTION_DISBURSEMENTS = "IntroductionDisbursementsOnly";
        public const string INVOICE_INTRODUCTION_INSOLVENCY = "IntroductionInsolvency";
        public const string INVOICE_INTRODUCTION_CREDIT = "IntroductionCredit";
        public const string INVOICE_DOCUMENT_FOOT = "DocumentFoot";
        public const string INVOICE_CLOSING_DEFAULT = "ClosingDefaultInvoice";
        public const string INVOICE_CLOSING_DISBURSEMENTS = "ClosingDisbursementsOnly";
        public const string INVOICE_CLOSING_SUBSCRIPTION = "ClosingSubscription";
        public const string INVOICE_CLOSING_RETAINER = "ClosingRetainerInvoice";
        public const string INVOICE_CLOSING_CREDIT = "ClosingCreditInvoice";
        public const string INVOICE_CLOSING_INSOLVENCY = "ClosingInsolvency";
        public const string INVOICE_CLOSING_ZERO = "ClosingInvoiceZero";

        public const string ACCOUNTING_SETTING_PATH_INVOICES_FILES = "AccountingSettingsPathInvoicesFiles";
        public const string ACCOUNTING_SETTING_PATH_DEBTORS_FILES = "AccountingSettingsPathDebtorsFiles";
        public const string ACCOUNTING_SETTING_ANOMIZING = "AccountingSettingsAnonimizing";

        public const string REMINDER_INTRODUCTION_FIRST = "IntroductionFirstReminder";
        public const string REMINDER_INTRODUCTION_SECOND = "IntroductionSecondReminder";
        public const string REMINDER_INTRODUCTION_LAST = "IntroductionLastReminder";
        public const string REMINDER_CLOSING_FIRST = "ClosingFirstReminder";
        public const string REMINDER_CLOSING_SECOND = "ClosingSecondReminder";
        public const string REMINDER_CLOSING_LAST = "ClosingLastReminder";

        public const string PRINTING_FINAL_INVOICE = "PrintingFinalInvoice";
        public const string PRINTING_FINAL_INVOICE_EXTRAPAGES = "PrintingFinalInvoiceExtraPages";
        public const string PRINTING_FINAL_SPECIFICATION = "PrintingFinalSpecification";
        public const string PRINTING_COPY_INVOICE = "PrintingCopyInvoice";
        public const string PRINTING_COPY_SPECIFICATION = "PrintingCopySpecification";
        public const string PRINTING_CONCEPT_INVOICE = "PrintingConceptInvoice";
        public const string PRINTING_CONCEPT_SPECIFICATION = "PrintingConceptSpecification";
        public const string PRINTING_REPORT = "PrintingReport";
        public const string PRINTING_TABLE = "PrintingTable";
        public const string PRINTING_DONT_PRINT = "PrintingDontPrint";

        public const string PRINTING_PRINT_SPECIFICATION = "PrintingPrintSpecification";
        public const string PRINTING_PRINT_INVOICE_COPY = "PrintingPrintInvoiceCopy";
        public const string PRINTING_PRINT_SPECIFICATION_COPY = "PrintingPrintSpecificationCopy";

        // DEFAULTS ON FORMS
        // FILTERS
        public const string DEF_CASE_PHASE_FILTER = "DefCasePhaseFilter";
        public const string DEF_EMPLOYEE_FILTER = "DefEmployeeFilter";
        public const string DEF_OWNER_FILTER = "DefOwnerFilter";
        public const string DEF_INVOICE_TYPE_FILTER = "DefInvoiceTypeFilter";
        public const string DEF_CASE_TYPE_FILTER = "DefCaseTypeFilter";
        public const string DEF_TIJDSCHRIJFGROEP_FILTER = "DefTijdschrijfgroepFilter";
        public const string DEF_IS_CANCELED_FILTER = "DefIsCanceledFilter";
        public const string DEF_IS_WWFT_FILTER = "DefIsWwftFilter";
        public const string DEF_FEE_POLICY_FILTER = "DefFeePolicyFilter";
        public const string DEF_CASE_SORT_FILTER = "DefCaseSortFilter";
        public const string DEF_DATE_FILTER = "DefDateFilter";
        public const string DEF_IS_DEBET_FILTER = "DefIsDebetFilter";
        public const string DEF_DEADLINE_TYPE_FILTER = "DefDeadLineTypeFilter";
        public const string DEF_IS_FINISHED_FILTER = "DefIsFinishedFilter";
        public const string DEF_REMINDER_TYPE_FILTER = "DefReminderTypeFilter";
        public const string DEF_REMINDER_PAID_FILTER = "DefReminderPaidFilter";
        public const string DEF_CASE_TYPE_ORGANIZATION_FILTER = "DefCaseTypeOrganizationFilter";

        public const string MODULE_URIOSTODAY_OUTSTANDING_BALANCE_LAWYERS = "ModuleIxmemexTodayOutstandingBalanceSelectedLawyers";
        public const string MODULE_URIOSTODAY_OUTSTANDING_BALANCE_COMPANIES = "ModuleIxmemexTodayOutstandingBalanceSelectedCompanies";
        public const string MODULE_URIOSTODAY_LAWYERS = "ModuleIxmemexTodaySelectedLawyers";

        public const string MODULE_URIOSTODAY_AGENDA_LAWYERS = "ModuleIxmemexTodayAgendaSelectedLawyers";

        // SELECTIONS
        public const string DEFAULT_SELECTION = "DefSelection";
        public const string DEFAULT_EMPLOYEE = "DefEmployee";

        public const string LAST_LOGIN_EMPLOYEE = "LastLoginEmployee";
        // OUTLOOK add-in
        public const string OUTLOOK_ADDIN_ASKSAVESENTEMAIL_ACCOUNTS = "OutlookAddInAskSaveSentEmailAccounts";
        public const string OUTLOOK_ADDIN_OPENNEWACTIVITYDIALOG = "OutlookAddInAskEnteringActivity";
        public const string OUTLOOK_OPENNEWACTIVITYDIALOG_AFTER_SENDING_EMAIL = "OutlookOpenNewActivityDialogAfterSendingEmail";
        public const string OUTLOOK_OPENNEWACTIVITYDIALOG_AFTER_SAVING_EMAIL = "OutlookOpenNewActivityDialogAfterSavingEmail";
        public const string OUTLOOK_FROM_ACCOUNT = "OutlookSendFromAccount";
        public const string OUTLOOK_DONT_ASK_FOR_INTERNAL_MAIL = "OutlookDontAskForInternalMail";
        public const string OUTLOOK_DONT_ASK_FOR_EBILLING = "OutlookDontAskForEbilling";

        public const string SECUMAILER_NTA_7516_MODE = "SecuMailerNTA7516";
        public const string COVER_PAGE_SHOW_MEMO = "CoverPageMemo";
        public const string COVER_PAGE_SHOW_FEE_POLICY = "CoverPageFeePolicy";
        public const string COVER_PAGE_SHOW_CLIENT_FIELDS = "CoverPageClientFields";
		public const string COVER_PAGE_SHOW_CASE_FIELDS = "CoverPageCaseFields";
		public const string COVER_PAGE_SHOW_LEGAL_AID = "CoverPageLegalAid";

		public const string PERIOD_BILLING_RETAINER_SETTLEMENT = "PeriodBillingRetainerSettlement";
        public const string PERIOD_BILLING_MINIMUM_AMOUNT = "PeriodBillingMinimumAmount";

        // DEDUCTIONS ON PERIOD BILLING BASED ON TIME
        public const string PERIOD_BILLING_DISBURSEMENTS = "PeriodBillingDisbursements";

        // SHOW NON PAID INVOICES ON PERIOD BILLING BASED ON TIME
        public const string PERIOD_BILLING_SHOW_NON_PAID_INVOICES = "PeriodBillingShowNonPaidInvoices";

        public const string REMINDER_CONCEPT_FOLDER = "RemindersConceptFolder";
        public const string INVOICE_CONCEPT_FOLDER = "InvoicesConceptFolder";

		/// <summary>
		/// Keys whose values SetSetting encrypts before they reach the database. Entries are
		/// matched as prefixes by NeedEncryption, so adding a key here also covers its
		/// per-legal-entity variants.
		/// </summary>
		public readonly static List<string> KeysNeedingEncryption = new List<string>{
			IXMEMEX_HUB_API_KEY,
			EMAIL_SETTINGS,
			"SMTPPassword","SMTPLogin",
			YUKI_API_ACCESS_KEY, YUKI_API_ADMIN_ID,
			VIAVOIP_USERNAME, VIAVOIP_PASSWORD,
			ECONNECT_CONSUMER_KEY, ECONNECT_CONSUMER_SECRET, ECONNECT_LOGIN_EMAIL, ECONNECT_SENDER,
			EXACT_ONLINE_DIVISION, EXACT_ONLINE_REFRESH_TOKEN, EXACT_ONLINE_ACCESS_TOKEN,
			TWINFIELD_API_OFFICE, TWINFIELD_API_ACCESS_TOKEN, TWINFIELD_API_REFRESH_TOKEN,
			TIQTIME_USER, TIQTIME_PASSWORD,
        };

		/// <summary>
		/// The integer value of each enum member below is what gets stored and read back through
		/// GetSettingAsEnum, so reordering members of enums without explicit numbers changes the
		/// meaning of rows already saved; for example AccountingIntegrationType stores Yuki as 1.
		/// </summary>
		public enum AccountingIntegrationOption { None, Office, LegalEntity }
		public enum AccountingIntegrationType { None, Yuki, ExactOnline, Twinfield }
		public enum Collaboration { Undefined, NotWorkingTogether, WarnIfWorkingTogether, NoWarning }
		/// <summary>
		/// Read by GetCompanyStructure with OneCompany as the default; GetAllActiveLegalEntities
		/// and GetLegalEntities switch on it to choose between the office, active lawyers or the
		/// company list.
		/// </summary>
		public enum CompanyStructure { OneCompany = 0, CompanyPerLawyer = 1, CompanyList = 2 };
		public enum DisbursementsCompensationMethod { OnBasicSalary, OnTotalSalary }
		public enum InsolvencyAssetsAddressee { Court, CuratorQq, Client };
		public enum InvoiceProDeoVat { ChargeClientAndLegalAidBoard = 0, ChargeCouncilOnly = 1 };
		/// <summary>
		/// No member has the value 2, so a stored 2 is not a member and GetSettingAsEnum returns
		/// the caller's default instead.
		/// </summary>
		public enum InvoiceRetainerCharge { None = 0, ChargeWithVat = 1, ChargeWithVatAndOfficeCosts = 3 }
        /// <summary>
        /// Members are bit values that can be combined: for example 5 means SpecifyPerEmployee
        /// together with SpecifyPerCase, and 0 means None.
        /// </summary>
        [Flags]
        public enum InvoiceSalarySpecification { None = 0, SpecifyPerEmployee = 1, SpecifyPerHourRate = 2, SpecifyPerCase = 4 }
        public enum InvoiceShowPersonName { NoShowPersonName = 0, ShowOnlyPersonName = 1, ShowPersonNameWithTAV = 2 }
        public enum InvoiceVatGrouping { GroupByPercentage = 0, GroupByTurnoverType = 1 }
        public enum InvoiceVatType { VatNetherlands, VatLuxembourg, NoVat, Curacao, VatSpain, VatGermany }
        public enum NumberMethod { NoNumbers = 0, ManualNumbers = 1, GeneratedNumbers = 2 }
        public enum ProDeoSetting { NoPreference = 0, NoProDeo = 1, SeldomProDeo = 2, MainlyProDeo = 3 }
        /// <summary>
        /// Each numeric value equals the minute count in its name, so the stored integer is that
        /// number of minutes.
        /// </summary>
        public enum StopwatchRoundTo { OneMinute = 1, ThreeMinutes = 3, FiveMinutes = 5, SixMinutes = 6 }
        public enum TimeBillableUnit { FactorUnit = 1, TimeUnit = 2 }
        public enum TimeNotation { Digital = 1, OneDecimal = 2, TwoDecimals = 3 }
        public enum TimeUnit { PerMinute = 1, PerFiveMinutes = 2, PerSixMinutes = 3, PerOneDecimalHour = 4, PerTwoDecimalHour = 5 }
        /// <summary>
        /// VoipSystemIsSet compares the stored integer against NoSystem (0), and a missing key also
        /// reads as 0.
        /// </summary>
        public enum VoipSystem { NoSystem = 0, Netformatie = 1, Swyx = 2, Hipin = 3, TelUri = 4 }

		#endregion

		#region Instantiation

		/// <summary>
		/// Source of the select, update, delete and insert commands issued by the helpers below;
		/// GetLegalEntities is the exception and asks DataCommandFactory.Instance directly.
		/// </summary>
		private Norlania.DataAccess.DataCommands.DataCommandFactory _dataCommandFactory;
		/// <summary>
		/// Created on first access to Instance and kept for the life of the process.
		/// </summary>
		private static Configuration _instance;

		/// <summary>
		/// Singleton
		/// </summary>
		private Configuration(DataCommandFactory dataCommandFactory)
		{
			// Field initializers have already run at this point, so _stringEncryption and the
			// license flags are set before the body starts.
			_dataCommandFactory = dataCommandFactory;
			// The cache has to exist before the read below, because ReadFromDatabase both consults
			// and fills it.
			_lastValueRead = new ConcurrentDictionary<string, CacheItem>();

			//must be after _dataCommandFactory has been initialized, because the call executes data commands
			_saveLocalConfigurationPerMachineAndUsername = GetSettingAsBoolean(Configuration.OFFICE_SETTINGS_TYPE, true);

            // The preceding read of OFFICE_SETTINGS_TYPE may query the local table. At that moment
            // UserName still sees the field's initial value true, so that lookup uses the
            // machine-qualified user name. A missing key keeps the mode at true.
            OfficeConfigurationCrud.Instance.Create();
            LocalConfigurationCrud.Instance.Create();
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static Configuration Instance
		{
			get
			{
				// The first access runs the constructor, which reads a setting, so touching
				// Instance for the first time performs database work.
				if (_instance == null)
				{
					_instance = new Configuration(DataCommandFactory.Instance);
				}
				return _instance;
			}
		}
		#endregion

		#region Settings-Read-Methods
		/// <summary>
		/// Reads a setting from the database
		/// </summary>
		public string GetSetting(string keyName)
		{
			// Returns the raw string as stored. It is null when the key is in neither table or is
			// cached as absent, and it may be empty or whitespace otherwise; GetSettingAsString
			// maps those cases to a default.
			return ReadFromDatabase(keyName);
		}
		
		public string GetSettingAsString(string keyName, string defaultValue)
		{
			string result = ReadFromDatabase(keyName);

			// Unlike the numeric and boolean getters, empty and whitespace-only values also count
			// as missing here; for example a stored "  " returns defaultValue.
			if (string.IsNullOrWhiteSpace(result))
			{
				return defaultValue;
			}
			else
			{
				return result;
			}
		}
		public string GetSettingAsString(string keyName)
		{
			// This form never returns null. A missing key becomes string.Empty, which the
			// case-number pattern properties rely on before calling Contains.
			return GetSettingAsString(keyName, string.Empty);
		}
		public string GetSettingAsFolder(string keyName, string defaultValue = "")
		{
			// Environment variables are expanded after the default has been applied, so both a
			// stored "%TEMP%\Invoices" and the same text given as the default resolve to the
			// current user's temp folder.
			return System.Environment.ExpandEnvironmentVariables(GetSettingAsString(keyName, defaultValue));
		}
		public string GetSettingAsLanguageString(string keyName, Language language)
		{
			// An unknown language is treated as Dutch, so the lookup always works with a concrete
			// RFC 4646 tag.
			if (Language.Unknown == language)
			{
				language = Language.Dutch;
			}

			string rfc4646 = LanguageTools.Instance.GetRFC4646(language);
			return GetSettingAsLanguageString(keyName, rfc4646);
		}

		public string GetSettingAsLanguageString(string keyName, string rfc4646)
		{
			// The language tag is appended directly to the key with no separator, so key and tag
			// together form one stored key name.
			string result = GetSettingAsString(keyName + rfc4646);

			// Falls back from specific to general tags. Each pass shortens the tag with
			// StripLastSubtag and retries, stopping once a value is found or IsPrimaryLanguage
			// accepts the tag. Because GetSettingAsString never returns null, this test
			// effectively checks for an empty result.
			while (string.IsNullOrEmpty(result) && !LanguageTools.IsPrimaryLanguage(rfc4646))
			{
				rfc4646 = LanguageTools.StripLastSubtag(rfc4646);
				result = GetSettingAsString(keyName + rfc4646);
			}

			// "Geen/None/Nicht/x-none" hoeft niet eerst goed te staan voor korte codes zoals LER, WIC, etc.
			if (string.IsNullOrEmpty(result) && rfc4646.StartsWith("x"))
			{
				// Private-use tags starting with "x" that found nothing are resolved once more
				// with the Dutch language, so the Dutch text is their final fallback.
				result = GetSettingAsLanguageString(keyName, Language.Dutch);
			}

			if (null == result)
			{
				return string.Empty;
			}
			else
			{
				return result;
			}
		}

		public Point GetSettingAsPoint(string keyName, Point defaultValue)
		{
			// Expects the "X,Y" form written by SetLocalSetting(Point). Point.IsEmpty is true for
			// (0,0), so a stored "0,0" cannot be told apart from a missing key and returns
			// defaultValue.
			Point value = NorlaniaTypeConverter.ToPoint(GetSettingAsString(keyName));

			if(value.IsEmpty)
			{
				return defaultValue;
			}

			return value;
		}

		public byte GetSettingAsByte(string keyName, byte defaultValue)
		{
			string value = (string)ReadFromDatabase(keyName);
			// Only null counts as missing, so an empty stored string is passed to the converter
			// rather than replaced by defaultValue; the float, decimal, integer, boolean and GUID
			// getters follow the same rule.
			if (null == value)
			{
				return defaultValue;
			}
			else
			{
				return NorlaniaTypeConverter.ToByte(value);
			}
		}

		public TEnum GetSettingAsEnum<TEnum>(string keyName, TEnum defaultValue) where TEnum : Enum
		{
			// int.MinValue serves as the "no value" sentinel. Since GetSettingAsInteger returns
			// the default only for a null read, a stored value that converts to int.MinValue is
			// also treated as absent.
			int defaultInt = int.MinValue;
			int value = GetSettingAsInteger(keyName, defaultInt);

			if (value == defaultInt)
			{
				return defaultValue;
			}

			// A stored number that is not a member of TEnum is rejected in favour of the default;
			// for example NumberMethod stored as 2 gives GeneratedNumbers, while 7 gives whatever
			// default was passed in.
			if (EnumTools.ContainsInt<TEnum>(value))
			{
				return EnumTools.FromInt<TEnum>(value);
			}

			return defaultValue;
		}

		public float GetSettingAsFloat(string keyName, float defaultValue)
		{
			string value = ReadFromDatabase(keyName);
			if (null == value)
			{
				return defaultValue;
			}
			else
			{
				return NorlaniaTypeConverter.ToFloat(value);
			}
		}

		public decimal GetSettingAsDecimal(string keyName, decimal defaultValue)
		{
			string value = ReadFromDatabase(keyName);
			if (null == value)
			{
				return defaultValue;
			}
			else
			{
				return NorlaniaTypeConverter.ToDecimal(value);
			}
		}

        public SolneTec.DatabaseLayer.Enumerations.Currency GetSettingAsCurrency(string keyName)
        {
            // A missing key reads as 0 through GetSettingAsInteger's default, and that 0 is what
            // GetByDbValue receives.
            int valueInt = GetSettingAsInteger(keyName);
            return SolneTec.DatabaseLayer.Enumerations.Currency.GetByDbValue(valueInt);
        }

        public int GetSettingAsInteger(string keyName, int defaultValue = 0)
		{
			string value = ReadFromDatabase(keyName);
			if (null == value)
			{
				return defaultValue;
			}
			else
			{
				return NorlaniaTypeConverter.ToInteger(value);
			}
		}
		public DateTime GetSettingAsDateTime(string keyName, DateTime defaultValue)
		{
			{
				string value = ReadFromDatabase(keyName);
				// Empty text, or text that TryParseIso8601String rejects, returns defaultValue
				// instead of throwing, so only the ISO 8601 form written by the DateTime setter is
				// understood.
				if (string.IsNullOrWhiteSpace(value) || !DateTools.TryParseIso8601String(value, out var result))
				{
					return defaultValue;
				}
				else
				{
					return result;
				}
			}
		}
		public bool GetSettingAsBoolean(string keyName, bool defaultValue)
		{
			string value = ReadFromDatabase(keyName);
			if (null == value)
			{
				return defaultValue;
			}
			else
			{
				// The setters store booleans through NorlaniaToStringConverter.BoolToString, and
				// this converter reads that text back.
				return NorlaniaTypeConverter.ToBool(value);
			}
		}
		public Guid GetSettingAsGUID(string keyName, Guid defaultValue)
		{
			string value = ReadFromDatabase(keyName);
			if (null == value)
			{
				return defaultValue;
			}
			else
			{
				return NorlaniaTypeConverter.ToGuid(value);
			}
		}



		#endregion

		#region Settings-Write-Methods

		/// <summary>
		/// The numeric overloads format with ToString() under the current culture, and every typed
		/// overload ends in the string overload below.
		/// </summary>
		public void SetOfficeSetting(string keyName, decimal value)
		{
			SetOfficeSetting(keyName, value.ToString());
		}
		public void SetOfficeSetting(string keyName, int value)
		{
			SetOfficeSetting(keyName, value.ToString());
		}

		public void SetOfficeSetting(string keyName, bool value)
		{
			SetOfficeSetting(keyName, NorlaniaToStringConverter.BoolToString(value));
		}
		public void SetOfficeSetting(string keyName, DateTime value)
		{
			// Dates are written as ISO 8601 text, the form GetSettingAsDateTime parses.
			SetOfficeSetting(keyName, DateTools.ToIso8601String(value));
		}

		public void SetOfficeSetting(string keyName, string value)
		{
            // Removes every local-table row for this key, for all users, since DeleteSetting adds
            // no user-name condition, so after the write only the office row remains.
            DeleteSetting(LocalConfigurationCrud.Instance, keyName);

            SetSetting(OfficeConfigurationCrud.Instance, keyName, value);
        }

        /// <summary>
        /// Set a setting per legal entity by prefixing the keyName with the LegalEntity's ID: "keyname_legalEntityID"
        /// If legalEntityId is Guid.Empty, the keyName will be saved without the postfix and all the settings with the postfix will be removed.
        /// </summary>
        public void SetLegalEntitySetting(Guid legalEntityId, string keyName, bool value)
        {
			SetLegalEntitySetting(legalEntityId, keyName,
				NorlaniaToStringConverter.BoolToString(value));
		}

        /// <summary>
        /// Set a setting per legal entity by prefixing the keyName with the LegalEntity's ID: "keyname_legalEntityID"
        /// If legalEntityId is Guid.Empty, the keyName will be saved without the postfix and all the settings with the postfix will be removed.
        /// </summary>
        public void SetLegalEntitySetting(
			Guid legalEntityId, string keyName, string value, bool localSetting = false)
        {
			// Example: with Guid.Empty and the key "InvoiceNumberPattern", every row and cache
			// entry starting with "InvoiceNumberPattern_" is removed from both tables and the
			// plain key is written. With a real GUID, the plain key is deleted from both tables
			// and the value is stored under "InvoiceNumberPattern_" followed by the GUID's default
			// string form.
			if (Guid.Empty == legalEntityId)
			{
				DeleteSettingStartsWith(keyName + "_");
			}
			else
			{
				DeleteSetting(keyName);
				keyName = keyName + "_" + legalEntityId.ToString();
			}
			
            // localSetting chooses the target table, and SetLocalSetting and SetOfficeSetting each
            // also remove the key from the other table.
            if (localSetting)
			{
				SetLocalSetting(keyName, value);
			}
            else
            {
                SetOfficeSetting(keyName, value);
            }
        }

        /// <summary>
        /// Get the setting for the LegalEntity.
        /// </summary>
        public string GetLegalEntitySettingAsString(Guid legalEntityId, string keyName, string defaultValue = "")
        {
            // Only a non-empty GUID gets the suffix, and there is no fallback: if the
            // entity-specific key is absent, defaultValue is returned even when the plain key has
            // a value.
            if (Guid.Empty != legalEntityId)
            {
                keyName = keyName + "_" + legalEntityId.ToString();
            }
            return GetSettingAsString(keyName, defaultValue);
        }

        public bool IsSettingPerLegalEntity(string keyName)
        {
            // Checks the cache first: any cached key starting with the key plus "_" means the
            // setting is stored per entity. These checks ignore the entry's age, so expired
            // entries still count.
            if (_lastValueRead.Keys.Any(k => k.StartsWith(keyName + "_")))
            {
                return true;
            }

            // A cached plain key answers false without a query, including one cached as absent
            // with a null value.
            if (_lastValueRead.Keys.Contains(keyName))
            {
                return false;
            }

            // Otherwise counts rows in the office table whose key starts with the key plus "_".
            // The local table is not queried here, and any count above zero returns true.
            using (var selectCommand = _dataCommandFactory.GetSelectDataCommand())
            {
                selectCommand.TableName = "OfficeConfiguration";
                selectCommand.AddCount("OfficeConfigurationGUID");
                selectCommand.Where.AddWhereStartsWith("OfficeConfigurationKey", keyName + "_");
                selectCommand.Execute();
				return 0 < selectCommand.ReadScalarAsInteger();
            }
        }

        public void SetLocalSetting(string keyName, Point point)
		{
			// Written as "X,Y"; for example Point(120, 45) becomes "120,45", which
			// GetSettingAsPoint converts back.
			SetLocalSetting(keyName, string.Format("{0},{1}", point.X, point.Y));
		}

		public void SetLocalSetting(string keyName, decimal value)
		{
			SetLocalSetting(keyName, value.ToString());
		}
		public void SetLocalSetting(string keyName, int value)
		{
			SetLocalSetting(keyName, value.ToString());
		}

		public void SetLocalSetting(string keyName, bool value)
		{
			SetLocalSetting(keyName, NorlaniaToStringConverter.BoolToString(value));
		}

		public void SetLocalSetting(string keyName, string value)
		{
            // Reads look in the office table before the local one, so an office row for this key
            // would hide the new local value. It is removed first, for every row with this key.
            DeleteSetting(OfficeConfigurationCrud.Instance, keyName);

            SetSetting(LocalConfigurationCrud.Instance, keyName, value);
        }

        private void SetSetting(ICrud crud, string keyName, string value)
		{
			// The cached entry is a struct copy, so changes made to it below only take effect when
			// it is written back into the dictionary.
			bool recordIsInCache = _lastValueRead.TryGetValue(keyName, out CacheItem cache);
			// Skips all database work when the cache already shows this exact value in the same
			// table, so writing an unchanged value issues no query. The comparison uses the plain
			// value, before encryption.
			if (recordIsInCache && cache.Crud != null && cache.Crud.Equals(crud) && cache.Value != null && cache.Value.Equals(value))
			{
				// Not updated or inserted
				return;
			}

			// Encrypts keys matched by NeedEncryption before storing. The database receives
			// finalValue, while the cache update further down keeps the value as it was passed in.
			string finalValue = NeedEncryption(keyName) ? _stringEncryption.Encrypt(value) : value;

			ConfigurationData configurationData = new ConfigurationData();
			
			// An in-place update is used only when the cache shows a row already exists in this
			// same table. Entries cached as absent have a null Crud and Value, so they take the
			// delete-and-insert path.
			if (recordIsInCache && cache.Crud != null && cache.Crud.Equals(crud) && cache.Value != null)
			{
				using (var updateCommand = _dataCommandFactory.GetUpdateDataCommand())
				{
					string tableName = crud.TableName;
					// Column names are formed as the table name plus the field's DatabaseField,
					// the same pattern the select and delete helpers use.
					updateCommand.Where.AddWhere(tableName + configurationData.Key.DatabaseField, keyName);
					// Local rows belong to one user, so the update is narrowed to the current
					// UserName; office rows are matched by key alone.
					if (crud is LocalConfigurationCrud)
					{
						updateCommand.Where.AddWhere(tableName + configurationData.UserName.DatabaseField, UserName); 
					}
					updateCommand.TableName = tableName;
					updateCommand.AddValue(tableName + configurationData.Value.DatabaseField, finalValue);
					updateCommand.Execute();
				}
			}
			// else we always do a delete and then an insert, because an overwritten
			// record isn't always reported as in cache. Logic unclear...
			else
			{

				// Before inserting, the key is cleared from both tables so the new row does not
				// sit beside an older one for this user in either table, whichever table the
				// insert targets.
				using (var deleteCommand = _dataCommandFactory.GetDeleteDataCommand())
				{
                    string tableName = LocalConfigurationCrud.Instance.TableName;

                    deleteCommand.TableName = tableName;
                    deleteCommand.Where.AddWhere(tableName + configurationData.Key.DatabaseField, keyName);
                    // This local delete is narrowed to the current UserName, unlike DeleteSetting,
                    // so other users' local values for the key survive.
                    deleteCommand.Where.AddWhere(tableName + configurationData.UserName.DatabaseField, UserName);
                    deleteCommand.Execute();
                }

                using (var deleteCommand = _dataCommandFactory.GetDeleteDataCommand())
                {
                    string tableName = OfficeConfigurationCrud.Instance.TableName;

                    deleteCommand.TableName = tableName;
                    deleteCommand.Where.AddWhere(tableName + configurationData.Key.DatabaseField, keyName);
                    deleteCommand.Execute();
                }

                using (var insertCommand = _dataCommandFactory.GetInsertDataCommand())
				{
					// crud.Create returns a fresh record for the chosen table. The key, the
					// possibly encrypted value and, for the local table, the user name are filled
					// in before Write stores it.
					ConfigurationData data = (ConfigurationData) crud.Create();
					data.Key.Value = keyName;
					data.Value.Value = finalValue;
					if (crud is LocalConfigurationCrud)
					{
						data.UserName.Value = UserName;
					}
					crud.Write(data);
				}
			}
			// The cache is refreshed only when an entry already existed. A key never read before
			// gets no entry here and is fetched from the database on its next read.
			if (recordIsInCache)
			{
				cache.Crud = crud;
				cache.Value = value;
				cache.Time = DateTime.Now;
				// Writing the modified copy back is what makes the new value and table visible to
				// the next read and to the skip test at the top.
				_lastValueRead[keyName] = cache;
			}

			// Per-entity variants such as "InvoiceNumberPattern_" plus a GUID also match these
			// prefixes, so writing them reinitialises NumberGenerator as well.
			if (keyName.StartsWith("InvoiceNumber")
				|| keyName.StartsWith("CaseNumber")
				|| keyName.StartsWith("ArchiveNumber"))
			{
				NumberGenerator.Instance.Init();
			}
		}

		#endregion

		public bool NeedEncryption(string key)
		{
			// Example: "yukiapiaccesskey_" followed by a GUID matches YUKI_API_ACCESS_KEY despite
			// the case difference, while a key starting with none of the entries returns false.
			return KeysNeedingEncryption.Any<string>((k) => StringTools.StartsWithIgnoreCaseAndDiacritics(key, k));
		}

		#region Settings-Validate-Methods

		public void ValidateOfficeSetting(string keyName, int value, DataValidation dataValidation)
		{
			// Integer and decimal values are validated as their ToString text, the same text the
			// matching SetOfficeSetting overloads would store.
			ValidateOfficeSetting(keyName, value.ToString(), dataValidation);
		}

		public void ValidateOfficeSetting(string keyName, decimal value, DataValidation dataValidation)
		{
			ValidateOfficeSetting(keyName, value.ToString(), dataValidation);
		}

		public void ValidateLocalSetting(string keyName, string value, DataValidation dataValidation)
		{
			ValidateSetting(LocalConfigurationCrud.Instance, keyName, value, dataValidation);
		}

		public void ValidateOfficeSetting(string keyName, string value, DataValidation dataValidation)
		{
			ValidateSetting(OfficeConfigurationCrud.Instance, keyName, value, dataValidation);
		}

		private void ValidateSetting(ICrud crud, string keyName, string value, DataValidation dataValidation)
		{
			// A null dataValidation is replaced by a local instance so the length check still
			// runs.
			if (null == dataValidation)
			{
				dataValidation = new DataValidation();
			}
			ConfigurationData configurationData = new ConfigurationData();
			configurationData.Key.Value = keyName;
			configurationData.Value.Value = value;
			
			// Builds a throw-away record with the key and value so the chosen table's field length
			// limits can be checked without writing anything.
			dataValidation.ValidateMaxLength(crud, configurationData);
		}
		#endregion

		#region Configuration Properties Methods

		/// <summary>
		/// The four number methods fall back to ManualNumbers when the key is missing or holds a
		/// value outside NumberMethod.
		/// </summary>
		public NumberMethod InvoiceNumberMethod
        {
            get
            {
				return GetSettingAsEnum(NUMBER_INVOICE_METHOD, Configuration.NumberMethod.ManualNumbers);
            }
        }
        public NumberMethod CaseNumberMethod
        {
            get
            {
                return GetSettingAsEnum(NUMBER_CASE_METHOD, Configuration.NumberMethod.ManualNumbers);
            }
        }
        public NumberMethod ArchiveNumberMethod
        {
            get
            {
                return GetSettingAsEnum(NUMBER_ARCHIVE_METHOD, Configuration.NumberMethod.ManualNumbers);
            }
        }
        public NumberMethod ClientNumberMethod
        {
            get
            {
                return GetSettingAsEnum(NUMBER_CLIENT_METHOD, Configuration.NumberMethod.ManualNumbers);
            }
        }

        public CompanyStructure GetCompanyStructure()
        {
			// A missing or unknown stored value means a single company.
			return GetSettingAsEnum(OFFICE_STRUCTURE, Configuration.CompanyStructure.OneCompany);
        }

        /// <summary>
        /// Returns sender objects: active employees for CompanyPerLawyer, all companies for
        /// CompanyList, and only Office.Instance otherwise. Unlike GetLegalEntities, the
        /// one-company path yields one entry rather than an empty list, and nothing is sorted here.
        /// </summary>
        public List<ILetterSender> GetAllActiveLegalEntities()
        {
			List<ILetterSender> result = new List<ILetterSender>();
			var structure = GetCompanyStructure();
			switch (structure)
			{
				case CompanyStructure.CompanyPerLawyer:
					EmployeeList employees = new EmployeeList();
					employees.ReadActiveEmployees();
					result.AddRange(employees);
					break;
				case CompanyStructure.CompanyList:
					CompanyList companies = new CompanyList();
					companies.ReadAll();
					result.AddRange(companies);
					break;
				default:
				case CompanyStructure.OneCompany:
					result.Add(Office.Instance);
					break;
			}
			return result;
		}

        public bool CaseNumberContainsLawyerCode
        {
            get
            {
                // The substring tests on the case number pattern are case-sensitive: a pattern
                // containing "LAW" gives true, while "law" does not. A missing pattern is an empty
                // string, so all three of these properties return false.
                string number = Configuration.Instance.GetSettingAsString(NUMBER_CASE_PATTERN);
                return number.Contains("ADV") || number.Contains("LAW") || number.Contains("ADVOCAAT") || number.Contains("LAWYER");
            }
        }

        public bool CaseNumberContainsCompanyCode
        {
            get
            {
                string number = Configuration.Instance.GetSettingAsString(NUMBER_CASE_PATTERN);
                return number.Contains("COM") || number.Contains("OND") || number.Contains("ONDERNEMING") || number.Contains("COMPANY");
            }
        }

        public bool CaseNumberContainsCategoryCode
        {
            get
            {
                string number = Configuration.Instance.GetSettingAsString(NUMBER_CASE_PATTERN);
                return number.Contains("CAT") || number.Contains("CATEGORIE") || number.Contains("CATEGORY");
            }
        }

        public DisbursementsCompensationMethod GetDisbursementsCompensationMethod
        {
            get
            {
				return GetSettingAsEnum(OFFICE_DISBURSEMENTS_COMPENSATION_METHOD, Configuration.DisbursementsCompensationMethod.OnBasicSalary);
            }
        }

        public InsolvencyAssetsAddressee GetInsolvencyAssetsAddressee
        {
            get
            {
                // Defaults to CuratorQq, not to the first member Court.
                return GetSettingAsEnum(INSOLVENCY_ASSETS_ADDRESSEE, Configuration.InsolvencyAssetsAddressee.CuratorQq);
            }
        }

        public bool ModuleProDeo
        {
            get
            {
                // The ProDeo, insolvency, debtor management and trial-lawyer modules are on unless
                // switched off explicitly, while the language module defaults to off.
                return GetSettingAsBoolean(MODULE_PRODEO, true);
            }
        }

        public bool ModuleInsolvency
        {
            get
            {
                return GetSettingAsBoolean(MODULE_INSOLVENCY, true);
            }
        }

        public bool ModuleDebtorManagement
        {
            get
            {
                return GetSettingAsBoolean(MODULE_DEBTORMANAGEMENT, true);
            }
        }

        public bool ModuleTrialLawyer
        {
            get
            {
                return GetSettingAsBoolean(MODULE_PROCURAAT, true);
            }
        }

        public bool ModuleLanguages
        {
            get
            {
                return GetSettingAsBoolean(MODULE_LANGUAGES, false);
            }
        }

        public bool ModuleDeadlines
        {
            get
            {
                // Needs a license flag (Plus or Agenda) as well as the setting, so a license
                // without either flag gives false even when the setting is true. The flags were
                // captured when the singleton was built.
                return (_modulePlusEnabled || _moduleAgenda) && GetSettingAsBoolean(MODULE_DEADLINES, false);
            }
        }

        public bool ModuleDocumentManagement
        {
            get
            {
                // The same Plus-or-specific-license gating applies to document management, sales
                // reports, users and permissions, accounting export and electronic billing, and
                // each of these settings defaults to false.
                return (_modulePlusEnabled || _moduleDocumentManagement) && GetSettingAsBoolean(MODULE_DOCUMENTMANAGEMENT, false);
            }
        }

        public bool ModuleSalesReports
        {
            get
            {
                return (_modulePlusEnabled || _moduleSalesReports) && GetSettingAsBoolean(MODULE_SALES_REPORTS, false);
            }
        }

        public bool ModuleUsersAndPermissions
        {
            get
            {
                return (_modulePlusEnabled || _moduleUsersAndPermissions) && GetSettingAsBoolean(MODULE_USERS_AND_PERMISSIONS, false);
            }
        }

		public bool ModuleIxmemexToday
		{
			get
			{
				// Enabled as soon as any of the four selection lists is non-empty; missing and
				// whitespace-only values arrive here as empty strings.
				return !string.IsNullOrEmpty(GetSettingAsString(MODULE_URIOSTODAY_AGENDA_LAWYERS))
					|| !string.IsNullOrEmpty(GetSettingAsString(MODULE_URIOSTODAY_LAWYERS))
					|| !string.IsNullOrEmpty(GetSettingAsString(MODULE_URIOSTODAY_OUTSTANDING_BALANCE_COMPANIES))
					|| !string.IsNullOrEmpty(GetSettingAsString(MODULE_URIOSTODAY_OUTSTANDING_BALANCE_LAWYERS));
			}
		}

		public bool ModuleIxmemexTodayOutstandingBalanceEnabled
		{
			get
			{
				return !string.IsNullOrEmpty(GetSettingAsString(MODULE_URIOSTODAY_OUTSTANDING_BALANCE_COMPANIES))
					|| !string.IsNullOrEmpty(GetSettingAsString(MODULE_URIOSTODAY_OUTSTANDING_BALANCE_LAWYERS));
			}
		}

		public bool ModuleExportToAccountingSoftware
        {
            get
            {
                return (_modulePlusEnabled || _moduleAccountingExport) && GetSettingAsBoolean(MODULE_EXPORT_TO_ACCOUNTING_SOFTWARE, false);
            }
        }

        public bool ModuleElectronicBilling
        {
            get
            {
                return (_modulePlusEnabled || _moduleElectronicBilling) && GetSettingAsBoolean(MODULE_ELECTRONIC_BILLING, false);
            }
        }

        public bool VoipSystemIsSet
        {
            get
            {
                // A missing key reads as 0, which equals NoSystem, so the result is false.
                return GetSettingAsInteger(VOIP_DEFAULT_SYSTEM) != (int)VoipSystem.NoSystem;
            }
        }

        public bool ModuleThirdPartyPaymentAdministration
        {
            get
            {
                // These two modules ask LicenseManager on every call instead of using a flag
                // captured at construction, and they default to on when the setting is missing.
                return License.LicenseManager.Instance.ModuleTrustAccountAdministration && GetSettingAsBoolean(MODULE_THIRDPARTYPAYMENTADMINISTRATION, true);
            }
        }

        public bool ModuleSubscriptionFees
        {
            get
            {
                return License.LicenseManager.Instance.ModuleSubscriptionFees && GetSettingAsBoolean(MODULE_SUBSCRIPTIONFEES, true);
            }
        }

        public bool ModuleIncasso
        {
            get
            {
                // Combines the license flag captured at construction with a setting that defaults
                // to true.
                return _moduleIncasso && GetSettingAsBoolean(MODULE_INCASSO, true);
            }
        }

        public string UserName
        {
            get
            {
                if (SaveLocalConfigurationPerMachineAndUsername)
                {
                    return System.Environment.MachineName + @"\" + System.Environment.UserName;
                }
                else
                {
                    return System.Environment.UserName;
                }
            }
        }

		public string CurrencySymbol
        {
            get
            {
                // The symbol is resolved once and kept for the life of the singleton, so later
                // changes to INVOICE_CURRENCY are not picked up.
                if (_currencySymbol != null)
                {
                    return _currencySymbol;
                }

                SolneTec.DatabaseLayer.Enumerations.Currency currency = GetSettingAsCurrency(INVOICE_CURRENCY);
                _currencySymbol = currency.Symbol;
                return _currencySymbol;
            }
        }

		public readonly string MinusSymbol = "-/-";

		private string _currencySymbol;
		private const long _cacheInvalidationTicks = 100 * 1000 * 1000; // 100 million is 10 sec
		/// <summary>
		/// Per-key record of the last value seen, shared by reads, writes and deletes. Entries with
		/// a null Crud mark keys that were looked up and found in neither table.
		/// </summary>
		private ConcurrentDictionary<string, CacheItem> _lastValueRead;
		/// <summary>
		/// Being a struct, values taken from the dictionary are copies. Crud records which table
		/// the value came from, and Time is when the entry was read or written.
		/// </summary>
		private struct CacheItem
		{
			public string Value;
			public DateTime Time;
			public Norlania.DataAccess.AbstractClasses.ICrud Crud;
		}

		#endregion

		#region Privates

		/// <summary>
		/// Used on the write path only, in SetSetting, for keys matched by NeedEncryption.
		/// </summary>
		private readonly StringEncryption _stringEncryption = new StringEncryption();

		/// <summary>
		/// Starts as true so that the constructor's first read, which may query the local table,
		/// uses the machine-qualified UserName; the constructor then replaces it with the stored
		/// value.
		/// </summary>
		private bool _saveLocalConfigurationPerMachineAndUsername = true;
		/// <summary>
		/// License flags are copied once when the singleton is created, and the module properties
		/// combine them with settings.
		/// </summary>
		private bool _modulePlusEnabled = License.LicenseManager.Instance.ModulePlus;
		private bool _moduleAccountingExport = License.LicenseManager.Instance.ModuleAccountingExport;
		private bool _moduleDocumentManagement = License.LicenseManager.Instance.ModuleDocumentManagement;
		private bool _moduleAgenda = License.LicenseManager.Instance.ModuleAgenda;
		private bool _moduleElectronicBilling = License.LicenseManager.Instance.ModuleElectronicBilling;
		private bool _moduleSalesReports = License.LicenseManager.Instance.ModuleSalesReports;
		private bool _moduleUsersAndPermissions = License.LicenseManager.Instance.ModuleUsersAndPermissions;
		private bool _moduleIncasso = License.LicenseManager.Instance.ModuleIncasso;

		private string ReadFromDatabase(string keyName)
		{
			bool recordIsInCache = _lastValueRead.TryGetValue(keyName, out CacheItem cache);

			if (recordIsInCache)
			{
				DateTime now = DateTime.Now;

				// Cached values, including cached nulls, are served for up to ten seconds: an
				// entry stored at second 0 is returned until just before second 10, after which
				// the tables are queried again.
				if ((now.Ticks - cache.Time.Ticks) < _cacheInvalidationTicks)
				{
					return cache.Value;
				}
			}

			
			ConfigurationData configurationData = new ConfigurationData();

			// 1. Search for an office config value.
			object recordInDb = ReadFromDatabase(keyName, OfficeConfigurationCrud.Instance);
			// When both tables hold the key, the office value wins, and the local table is
			// consulted only if no office row exists. The inner ReadFromDatabase has already
			// cached any row it found.
			if (null != recordInDb)
			{
				return (string)recordInDb;
			}
			// 2. Search for a local config value.
			recordInDb = ReadFromDatabase(keyName, LocalConfigurationCrud.Instance);
            if (null != recordInDb)
            {
				return (string) recordInDb;
            }
			
            // There is no knowledge about this key. Add to cache, to avoid need for db search in future.
			CacheItem item = new CacheItem
			{
				Value = null,
				Time = DateTime.Now
			};
			// Caching the miss means repeated reads of an unset key cost no query within the cache
			// window. TryAdd does not overwrite, so an existing expired entry is left as it was.
			_lastValueRead.TryAdd(keyName, item);

			return null;
		}

		/// <summary>
		/// Queries one table for non-deleted rows with this key, narrowed to the current user for
		/// the local table. It returns the value of the last row whose key equals keyName
		/// ordinally, or null if there is none.
		/// </summary>
		private string ReadFromDatabase(string keyName, ICrud crud)
		{
			ConfigurationData configurationData = new ConfigurationData();

			using (var selectCommand = _dataCommandFactory.GetSelectDataCommand())
			{
				string tableName = crud.TableName;

				string keyField = tableName + configurationData.Key.DatabaseField;
				string valueField = tableName + configurationData.Value.DatabaseField;

				selectCommand.TableName = tableName;
				selectCommand.AddField(keyField);
				selectCommand.AddField(valueField);
				selectCommand.Where.AddWhere(keyField, keyName);
				if (crud is LocalConfigurationCrud)
				{
					selectCommand.Where.AddWhere(tableName + configurationData.UserName.DatabaseField, UserName);
				}
				// Rows flagged as deleted are ignored, so such a row reads as absent.
				selectCommand.Where.AddWhere(tableName + "IsDeleted", false);
				selectCommand.Execute();
				string result = null;

				while (selectCommand.Read())
				{
					string foundKey = selectCommand.GetString(keyField);
					string foundValue = selectCommand.GetString(valueField);

					// record is present in database. Add to cache.
					if (keyName.Equals(foundKey))
					{
						result = foundValue;
					}

					CacheItem item = new CacheItem();
					item.Value = foundValue;
					item.Time = DateTime.Now;
					item.Crud = crud;
					// Each row read is cached under its own key with the table it came from, so a
					// later SetSetting can recognise it and take the update path.
					_lastValueRead[foundKey] = item;
				}

				return result;
			}
		}
		/// <summary>
		/// Removes the key from both tables, local first; SetLegalEntitySetting uses it before
		/// writing a per-entity variant so the plain key no longer applies.
		/// </summary>
		private void DeleteSetting(string keyName)
		{
			DeleteSetting(LocalConfigurationCrud.Instance, keyName);
			DeleteSetting(OfficeConfigurationCrud.Instance, keyName);
		}
		private void DeleteSetting(ICrud crud, string keyName)
		{
			ConfigurationData configurationData = new ConfigurationData();

			using (var deleteCommand = _dataCommandFactory.GetDeleteDataCommand())
			{
				string tableName = crud.TableName;

				deleteCommand.TableName = tableName;
				// Only the key is matched, so in the local table this removes the key for every
				// user, not just the current one.
				deleteCommand.Where.AddWhere(tableName + configurationData.Key.DatabaseField, keyName);
				deleteCommand.Execute();
			}

			bool recordIsInCache = _lastValueRead.TryGetValue(keyName, out CacheItem cachedValue);
			// The cache entry is dropped only when it came from this same table; an entry from the
			// other table, or a cached absence, stays in place.
			if (recordIsInCache && cachedValue.Crud != null && cachedValue.Crud.Equals(crud))
			{
				_lastValueRead.TryRemove(keyName, out CacheItem _);
			}
		}
		private void DeleteSettingStartsWith(string keyName)
		{
			ConfigurationData configurationData = new ConfigurationData();

			foreach (ICrud crud in new ICrud[] { LocalConfigurationCrud.Instance, OfficeConfigurationCrud.Instance })
			{
				using (var deleteCommand = _dataCommandFactory.GetDeleteDataCommand())
				{
					string tableName = crud.TableName;

					deleteCommand.TableName = tableName;
					// keyName is a prefix here, such as a key followed by "_", and every row
					// starting with it is deleted in both tables for all users.
					deleteCommand.Where.AddWhereStartsWith(tableName + configurationData.Key.DatabaseField, keyName);
					deleteCommand.Execute();
				}
			}

			// ToList takes a snapshot of the matching keys before removal starts.
			foreach (var key in _lastValueRead.Keys.Where(k => k.StartsWith(keyName)).ToList())
			{
				_lastValueRead.TryRemove(key, out CacheItem _);
			}
		}

        #endregion

        #region Properties
        public bool CourtAmsterdam
		{
			get
			{
				// The comparison ignores case, so "AMSTERDAM" also counts; a missing court setting
				// reads as an empty string and gives false.
				return "Amsterdam".Equals(this.GetSettingAsString(Configuration.OFFICE_COURT), StringComparison.OrdinalIgnoreCase);
			}
		}

		public bool ApacheSolrEnabled
		{
			get
			{
				// All four parts must be present and the port positive, so a missing or zero port
				// alone makes the result false.
				return !string.IsNullOrWhiteSpace(GetSettingAsString(APACHE_SOLR_SERVER)) &&
					GetSettingAsInteger(APACHE_SOLR_PORT, 0) > 0 &&
					!string.IsNullOrWhiteSpace(GetSettingAsString(APACHE_SOLR_CORE)) &&
					!string.IsNullOrWhiteSpace(GetSettingAsString(APACHE_SOLR_FILE_CONTENT_FIELD));
			}
		}
		#endregion
		/// <summary>
		/// Returns id-and-name pairs sorted by name for the two multi-entity structures. For
		/// OneCompany or any other value it returns an empty list without querying.
		/// </summary>
		public List<LegalEntity> GetLegalEntities()
		{
			List<LegalEntity> legalEntities = new List<LegalEntity>();
			var structure = this.GetCompanyStructure();

			using (var selectCommand = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetSelectDataCommand())
			{
				switch (structure)
				{
					case CompanyStructure.CompanyPerLawyer:
						selectCommand.TableName = "Lawyers";
						selectCommand.AddFieldAs("LawyersGUID", "EntityId");
						selectCommand.AddFieldAs("LawyersName", "EntityName");
						// Only active, non-deleted lawyers are listed, whereas companies are
						// filtered only on not being deleted.
						selectCommand.Where.AddWhere("LawyersIsActive", true);
						selectCommand.Where.AddWhere("LawyersIsDeleted", false);
						break;
					case CompanyStructure.CompanyList:
						selectCommand.TableName = "Companies";
						selectCommand.AddFieldAs("CompaniesGUID", "EntityId");
						selectCommand.AddFieldAs("CompaniesCompanyName", "EntityName");
						selectCommand.Where.AddWhere("CompaniesIsDeleted", false);
						break;
					default:
						return legalEntities;
                }

				selectCommand.Execute();

				while (selectCommand.Read())
				{
					// Both queries alias their columns to EntityId and EntityName, so one read
					// loop serves either table.
					legalEntities.Add(new LegalEntity
					{
						Id = selectCommand.GetGuid("EntityId"),
						Name = selectCommand.GetString("EntityName"),
					});
				}
			}
			return legalEntities.OrderBy(e => e.Name).ToList();
		}


		#region Configuration Database Enemas

		public bool SaveLocalConfigurationPerMachineAndUsername
		{
			get
			{
				return _saveLocalConfigurationPerMachineAndUsername;
			}
			set
			{
				// Persists the choice as an office setting, so every machine reads the same mode
				// at construction. The UserName used for local rows changes immediately in this
				// process.
				_saveLocalConfigurationPerMachineAndUsername = value;
				this.SetOfficeSetting(OFFICE_SETTINGS_TYPE, value);
			}
		}

		#endregion
	}
}

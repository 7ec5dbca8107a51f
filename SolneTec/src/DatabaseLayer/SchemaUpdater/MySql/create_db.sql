-- Creates every table, view and stored procedure of an empty Ixmemex database (MySQL 5.6 and
-- later, MariaDB 10). CreateInitialEmptyDatabase runs it in the database named in the connection
-- string, then DatabaseUpdater.UpdateSchema, which finds versions 200 to 239 in table Version and
-- so has no update script left to run.
-- Every table follows Norlania.DataAccess.Crud: columns are named table name + field name, with
-- <Table>GUID (the key), <Table>IsDeleted (soft delete) and <Table>LastModifiedTime. Guids are
-- written as 'xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx' text, booleans as 0/1, enumerations, Trivalent
-- and DataValue types as numbers, languages as RFC 4646 tags, DateTime.MinValue as NULL.
-- The splitter in MySqlDataCommandExecuter runs one statement per delimiter at a line end.

ALTER DATABASE CHARACTER SET latin1 COLLATE latin1_general_ci;

CREATE TABLE Version (
  Version INT NOT NULL,
  PRIMARY KEY (Version)
);

CREATE TABLE Files (
  FilesGUID CHAR(36) NOT NULL,
  FilesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  FilesKey VARCHAR(255) NULL,
  FilesContent LONGBLOB NULL,
  FilesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (FilesGUID),
  KEY FilesKey (FilesKey)
);

-- The last number handed out per number pattern (CaseNumber, InvoiceNumber, ArchiveNumber,
-- ClientNumber) and group. NumberGenerator writes a group twice in two encodings, so there is
-- no unique key.
CREATE TABLE NumberGenerator (
  NumberGeneratorName VARCHAR(50) NOT NULL,
  NumberGeneratorGroup VARCHAR(255) NOT NULL DEFAULT '',
  NumberGeneratorLastNumber INT NOT NULL DEFAULT 0,
  NumberGeneratorLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  KEY NumberGeneratorName (NumberGeneratorName, NumberGeneratorGroup)
);

-- Tables of the Crud classes in SolneTec.DatabaseLayer.DataCrud.

CREATE TABLE Activities (
  ActivitiesGUID CHAR(36) NOT NULL,
  ActivitiesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ActivitiesDate DATETIME NULL,
  ActivitiesDescription TEXT NULL,
  ActivitiesRateFactor DECIMAL(19,4) NOT NULL DEFAULT 0,
  ActivitiesDuration INT NOT NULL DEFAULT 0,
  ActivitiesCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ActivitiesLawyerGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ActivitiesTijdschrijfgroepGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ActivitiesIsCanceled TINYINT(1) NOT NULL DEFAULT 0,
  ActivitiesIsBilled DECIMAL(19,4) NULL DEFAULT 0,
  ActivitiesDestination VARCHAR(255) NULL,
  ActivitiesDistance INT NOT NULL DEFAULT 0,
  ActivitiesInsolvencyStatus INT NOT NULL DEFAULT 0,
  ActivitiesMemo TEXT NULL,
  ActivitiesDayOrder INT NOT NULL DEFAULT 0,
  ActivitiesSubscriptionFactor DECIMAL(19,4) NOT NULL DEFAULT 0,
  ActivitiesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ActivitiesGUID),
  KEY ActivitiesCaseGUID (ActivitiesCaseGUID),
  KEY ActivitiesLawyerGUID (ActivitiesLawyerGUID),
  KEY ActivitiesTijdschrijfgroepGUID (ActivitiesTijdschrijfgroepGUID)
);

CREATE TABLE ActivitiesOnConcept (
  ActivitiesOnConceptGUID CHAR(36) NOT NULL,
  ActivitiesOnConceptIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ActivitiesOnConceptInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ActivitiesOnConceptActivityGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ActivitiesOnConceptLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ActivitiesOnConceptGUID),
  KEY ActivitiesOnConceptInvoiceGUID (ActivitiesOnConceptInvoiceGUID),
  KEY ActivitiesOnConceptActivityGUID (ActivitiesOnConceptActivityGUID)
);

CREATE TABLE ActivityAbbreviations (
  ActivityAbbreviationsGUID CHAR(36) NOT NULL,
  ActivityAbbreviationsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ActivityAbbreviationsAbbreviation VARCHAR(255) NULL,
  ActivityAbbreviationsDescription VARCHAR(255) NULL,
  ActivityAbbreviationsFactor DECIMAL(19,4) NOT NULL DEFAULT 0,
  ActivityAbbreviationsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ActivityAbbreviationsGUID)
);

CREATE TABLE ActivityForClient (
  ActivityForClientGUID CHAR(36) NOT NULL,
  ActivityForClientIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ActivityForClientClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ActivityForClientActivityGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ActivityForClientPercentage DECIMAL(19,4) NOT NULL DEFAULT 0,
  ActivityForClientIsBilled TINYINT(1) NOT NULL DEFAULT 0,
  ActivityForClientLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ActivityForClientGUID),
  KEY ActivityForClientClientGUID (ActivityForClientClientGUID),
  KEY ActivityForClientActivityGUID (ActivityForClientActivityGUID)
);

CREATE TABLE ActivityTags (
  ActivityTagsGUID CHAR(36) NOT NULL,
  ActivityTagsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ActivityTagsTagGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ActivityTagsActivityGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ActivityTagsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ActivityTagsGUID),
  KEY ActivityTagsTagGUID (ActivityTagsTagGUID),
  KEY ActivityTagsActivityGUID (ActivityTagsActivityGUID)
);

CREATE TABLE CaseForClient (
  CaseForClientGUID CHAR(36) NOT NULL,
  CaseForClientIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  CaseForClientClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  CaseForClientCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  CaseForClientPercentage DECIMAL(19,4) NOT NULL DEFAULT 0,
  CaseForClientProDeo INT NOT NULL DEFAULT 0,
  CaseForClientRole INT NOT NULL DEFAULT 0,
  CaseForClientYourReference VARCHAR(255) NULL,
  CaseForClientSendInvoiceTo VARCHAR(255) NULL,
  CaseForClientSendInvoiceCc VARCHAR(255) NULL,
  CaseForClientContactPersonGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  CaseForClientAlimonyRole INT NOT NULL DEFAULT 0,
  CaseForClientLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (CaseForClientGUID),
  KEY CaseForClientClientGUID (CaseForClientClientGUID),
  KEY CaseForClientCaseGUID (CaseForClientCaseGUID),
  KEY CaseForClientContactPersonGUID (CaseForClientContactPersonGUID)
);

CREATE TABLE Cases (
  CasesGUID CHAR(36) NOT NULL,
  CasesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  CasesNumber VARCHAR(255) NULL,
  CasesArchiveNumber VARCHAR(255) NULL,
  CasesName VARCHAR(255) NULL,
  CasesDefaultLawyerGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  CasesCompanyGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  CasesFeePolicyGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  CasesType INT NOT NULL DEFAULT 0,
  CasesPhase INT NOT NULL DEFAULT 0,
  CasesIsWidPlichtig TINYINT(1) NOT NULL DEFAULT 0,
  CasesFolder VARCHAR(255) NULL,
  CasesFixedfee DECIMAL(19,4) NOT NULL DEFAULT 0,
  CasesRechterCommissaris VARCHAR(255) NULL,
  CasesVerdictDate DATETIME NULL,
  CasesInsolvencyNumber VARCHAR(255) NULL,
  CasesCourt VARCHAR(255) NULL,
  CasesBoedelFactor DECIMAL(19,4) NOT NULL DEFAULT 0,
  CasesIsProDeo INT NOT NULL DEFAULT 0,
  CasesBillSeparately TINYINT(1) NOT NULL DEFAULT 0,
  CasesShowForPeriodBilling TINYINT(1) NOT NULL DEFAULT 0,
  CasesYourReference VARCHAR(255) NULL,
  CasesDocumentsFolder VARCHAR(255) NULL,
  CasesCategaryGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  CasesBoedelActief DECIMAL(19,4) NOT NULL DEFAULT 0,
  CasesBeschikbaarBoedelactief DECIMAL(19,4) NOT NULL DEFAULT 0,
  CasesWwft TINYINT(1) NOT NULL DEFAULT 0,
  CasesMemo TEXT NULL,
  CasesProsecutionNumber VARCHAR(255) NULL,
  CasesProcedureNumber VARCHAR(255) NULL,
  CasesTiqTimeId BIGINT NOT NULL DEFAULT 0,
  CasesStartDate DATETIME NULL,
  CasesArchiveDate DATETIME NULL,
  CasesStartDateSubscription DATETIME NULL,
  CasesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (CasesGUID),
  KEY CasesDefaultLawyerGUID (CasesDefaultLawyerGUID),
  KEY CasesCompanyGUID (CasesCompanyGUID),
  KEY CasesFeePolicyGUID (CasesFeePolicyGUID),
  KEY CasesCategaryGUID (CasesCategaryGUID)
);

CREATE TABLE CaseTags (
  CaseTagsGUID CHAR(36) NOT NULL,
  CaseTagsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  CaseTagsTagGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  CaseTagsCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  CaseTagsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (CaseTagsGUID),
  KEY CaseTagsTagGUID (CaseTagsTagGUID),
  KEY CaseTagsCaseGUID (CaseTagsCaseGUID)
);

CREATE TABLE Categaries (
  CategariesGUID CHAR(36) NOT NULL,
  CategariesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  CategariesName VARCHAR(255) NULL,
  CategariesDescription VARCHAR(255) NULL,
  CategariesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (CategariesGUID)
);

CREATE TABLE ClientCategaries (
  ClientCategariesGUID CHAR(36) NOT NULL,
  ClientCategariesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ClientCategariesName VARCHAR(255) NULL,
  ClientCategariesDescription VARCHAR(255) NULL,
  ClientCategariesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ClientCategariesGUID)
);

CREATE TABLE ClientIdentification (
  ClientIdentificationGUID CHAR(36) NOT NULL,
  ClientIdentificationIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ClientIdentificationClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ClientIdentificationUserGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ClientIdentificationDate DATETIME NULL,
  ClientIdentificationType INT NOT NULL DEFAULT 0,
  ClientIdentificationJsonFields TEXT NULL,
  ClientIdentificationLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ClientIdentificationGUID),
  KEY ClientIdentificationClientGUID (ClientIdentificationClientGUID),
  KEY ClientIdentificationUserGUID (ClientIdentificationUserGUID)
);

CREATE TABLE Clients (
  ClientsGUID CHAR(36) NOT NULL,
  ClientsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ClientsNumber VARCHAR(255) NULL,
  ClientsCompanyName VARCHAR(255) NULL,
  ClientsCompanyNamePrefix VARCHAR(255) NULL,
  ClientsFirstName VARCHAR(255) NULL,
  ClientsCallName VARCHAR(255) NULL,
  ClientsInitials VARCHAR(255) NULL,
  ClientsLastnamePrefix VARCHAR(255) NULL,
  ClientsLastname VARCHAR(255) NULL,
  ClientsVatNumber VARCHAR(255) NULL,
  ClientsAddressHead VARCHAR(255) NULL,
  ClientsAddress VARCHAR(255) NULL,
  ClientsHouseNumber VARCHAR(255) NULL,
  ClientsPostalCode VARCHAR(255) NULL,
  ClientsCity VARCHAR(255) NULL,
  ClientsState VARCHAR(255) NULL,
  ClientsCountry VARCHAR(255) NULL,
  ClientsBirthDate DATETIME NULL,
  ClientsSex INT NOT NULL DEFAULT 0,
  ClientsSocialSecurityNumber VARCHAR(255) NULL,
  ClientsLanguage VARCHAR(20) NULL,
  ClientsMemo TEXT NULL,
  ClientsNoVat TINYINT(1) NOT NULL DEFAULT 0,
  ClientsSendPdfInvoice TINYINT(1) NOT NULL DEFAULT 0,
  ClientsNoVatOutsideEU TINYINT(1) NOT NULL DEFAULT 0,
  ClientsTradeRegisterNumber VARCHAR(255) NULL,
  ClientsCategaryGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ClientsAlienNumber VARCHAR(255) NULL,
  ClientsBillingEmailAddress VARCHAR(255) NULL,
  ClientsUseEconnect TINYINT(1) NOT NULL DEFAULT 0,
  ClientsEconnectRecipient VARCHAR(255) NULL,
  ClientsBillingCCEmailAddress VARCHAR(255) NULL,
  ClientsBillingBCCEmailAddress VARCHAR(255) NULL,
  ClientsType INT NOT NULL DEFAULT 0,
  ClientsOinGovernmentNumber VARCHAR(255) NULL,
  ClientsUseLedes TINYINT(1) NOT NULL DEFAULT 0,
  ClientsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ClientsGUID),
  KEY ClientsCategaryGUID (ClientsCategaryGUID)
);

CREATE TABLE ClientTags (
  ClientTagsGUID CHAR(36) NOT NULL,
  ClientTagsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ClientTagsTagGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ClientTagsClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ClientTagsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ClientTagsGUID),
  KEY ClientTagsTagGUID (ClientTagsTagGUID),
  KEY ClientTagsClientGUID (ClientTagsClientGUID)
);

CREATE TABLE Companies (
  CompaniesGUID CHAR(36) NOT NULL,
  CompaniesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  CompaniesCompanyName VARCHAR(255) NULL,
  CompaniesCompanyCode VARCHAR(255) NULL,
  CompaniesBankAccount1 VARCHAR(255) NULL,
  CompaniesBankAccount2 VARCHAR(255) NULL,
  CompaniesBic1 VARCHAR(255) NULL,
  CompaniesBic2 VARCHAR(255) NULL,
  CompaniesIban1 VARCHAR(255) NULL,
  CompaniesIban2 VARCHAR(255) NULL,
  CompaniesVatNumber VARCHAR(255) NULL,
  CompaniesTradeRegisterNumber VARCHAR(255) NULL,
  CompaniesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (CompaniesGUID)
);

CREATE TABLE ContactInformation (
  ContactInformationGUID CHAR(36) NOT NULL,
  ContactInformationIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ContactInformationClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ContactInformationType TINYINT UNSIGNED NOT NULL DEFAULT 0,
  ContactInformationData TEXT NULL,
  ContactInformationContactPersonGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ContactInformationLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ContactInformationGUID),
  KEY ContactInformationClientGUID (ContactInformationClientGUID),
  KEY ContactInformationContactPersonGUID (ContactInformationContactPersonGUID)
);

CREATE TABLE ContactPersons (
  ContactPersonsGUID CHAR(36) NOT NULL,
  ContactPersonsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ContactPersonsFirstName VARCHAR(255) NULL,
  ContactPersonsCallName VARCHAR(255) NULL,
  ContactPersonsInitials VARCHAR(255) NULL,
  ContactPersonsLastnamePrefix VARCHAR(255) NULL,
  ContactPersonsLastname VARCHAR(255) NULL,
  ContactPersonsBusinessUnit VARCHAR(255) NULL,
  ContactPersonsSex INT NOT NULL DEFAULT 0,
  ContactPersonsClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ContactPersonsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ContactPersonsGUID),
  KEY ContactPersonsClientGUID (ContactPersonsClientGUID)
);

CREATE TABLE DeadlineAbbreviations (
  DeadlineAbbreviationsGUID CHAR(36) NOT NULL,
  DeadlineAbbreviationsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  DeadlineAbbreviationsAbbreviation VARCHAR(255) NULL,
  DeadlineAbbreviationsDescription VARCHAR(255) NULL,
  DeadlineAbbreviationsType INT NOT NULL DEFAULT 0,
  DeadlineAbbreviationsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (DeadlineAbbreviationsGUID)
);

CREATE TABLE Deadlines (
  DeadlinesGUID CHAR(36) NOT NULL,
  DeadlinesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  DeadlinesDate DATETIME NULL,
  DeadlinesType INT NOT NULL DEFAULT 0,
  DeadlinesEmployeeGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  DeadlinesCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  DeadlinesDescription TEXT NULL,
  DeadlinesIsFinished TINYINT(1) NOT NULL DEFAULT 0,
  DeadlinesStartTime DATETIME NULL,
  DeadlinesExpectedDuration INT NOT NULL DEFAULT 0,
  DeadlinesMemo TEXT NULL,
  DeadlinesMeetingUrl VARCHAR(255) NULL,
  DeadlinesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (DeadlinesGUID),
  KEY DeadlinesEmployeeGUID (DeadlinesEmployeeGUID),
  KEY DeadlinesCaseGUID (DeadlinesCaseGUID)
);

CREATE TABLE DeadlineTags (
  DeadlineTagsGUID CHAR(36) NOT NULL,
  DeadlineTagsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  DeadlineTagsTagGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  DeadlineTagsDeadlineGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  DeadlineTagsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (DeadlineTagsGUID),
  KEY DeadlineTagsTagGUID (DeadlineTagsTagGUID),
  KEY DeadlineTagsDeadlineGUID (DeadlineTagsDeadlineGUID)
);

CREATE TABLE DisbursementAbbreviations (
  DisbursementAbbreviationsGUID CHAR(36) NOT NULL,
  DisbursementAbbreviationsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  DisbursementAbbreviationsAbbreviation VARCHAR(255) NULL,
  DisbursementAbbreviationsDescription VARCHAR(255) NULL,
  DisbursementAbbreviationsAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  DisbursementAbbreviationsVat DECIMAL(19,4) NOT NULL DEFAULT 0,
  DisbursementAbbreviationsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (DisbursementAbbreviationsGUID)
);

CREATE TABLE DisbursementForClient (
  DisbursementForClientGUID CHAR(36) NOT NULL,
  DisbursementForClientIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  DisbursementForClientClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  DisbursementForClientDisbursementGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  DisbursementForClientPercentage DECIMAL(19,4) NOT NULL DEFAULT 0,
  DisbursementForClientIsBilled TINYINT(1) NOT NULL DEFAULT 0,
  DisbursementForClientLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (DisbursementForClientGUID),
  KEY DisbursementForClientClientGUID (DisbursementForClientClientGUID),
  KEY DisbursementForClientDisbursementGUID (DisbursementForClientDisbursementGUID)
);

CREATE TABLE Disbursements (
  DisbursementsGUID CHAR(36) NOT NULL,
  DisbursementsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  DisbursementsDate DATETIME NULL,
  DisbursementsDescription TEXT NULL,
  DisbursementsAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  DisbursementsCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  DisbursementsVatPercentage DECIMAL(19,4) NOT NULL DEFAULT 0,
  DisbursementsIsCanceled TINYINT(1) NOT NULL DEFAULT 0,
  DisbursementsIsBilled DECIMAL(19,4) NULL DEFAULT 0,
  DisbursementsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (DisbursementsGUID),
  KEY DisbursementsCaseGUID (DisbursementsCaseGUID)
);

CREATE TABLE DisbursementsOnConcept (
  DisbursementsOnConceptGUID CHAR(36) NOT NULL,
  DisbursementsOnConceptIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  DisbursementsOnConceptInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  DisbursementsOnConceptDisbursementGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  DisbursementsOnConceptLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (DisbursementsOnConceptGUID),
  KEY DisbursementsOnConceptInvoiceGUID (DisbursementsOnConceptInvoiceGUID),
  KEY DisbursementsOnConceptDisbursementGUID (DisbursementsOnConceptDisbursementGUID)
);

CREATE TABLE DisbursementTags (
  DisbursementTagsGUID CHAR(36) NOT NULL,
  DisbursementTagsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  DisbursementTagsTagGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  DisbursementTagsDisbursementGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  DisbursementTagsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (DisbursementTagsGUID),
  KEY DisbursementTagsTagGUID (DisbursementTagsTagGUID),
  KEY DisbursementTagsDisbursementGUID (DisbursementTagsDisbursementGUID)
);

CREATE TABLE Emails (
  EmailsGUID CHAR(36) NOT NULL,
  EmailsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  EmailsTo TEXT NULL,
  EmailsCC TEXT NULL,
  EmailsBCC TEXT NULL,
  EmailsInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  EmailsBody LONGTEXT NULL,
  EmailsSubject VARCHAR(255) NULL,
  EmailsIsBodyHtml TINYINT(1) NOT NULL DEFAULT 0,
  EmailsAttachment1 VARCHAR(255) NULL,
  EmailsAttachment2 VARCHAR(255) NULL,
  EmailsAttachment3 VARCHAR(255) NULL,
  EmailsReminderGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  EmailsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (EmailsGUID),
  KEY EmailsInvoiceGUID (EmailsInvoiceGUID),
  KEY EmailsReminderGUID (EmailsReminderGUID)
);

CREATE TABLE EscrowAccount (
  EscrowAccountGUID CHAR(36) NOT NULL,
  EscrowAccountIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  EscrowAccountDate DATETIME NULL,
  EscrowAccountAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  EscrowAccountCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  EscrowAccountDescription TEXT NULL,
  EscrowAccountPaymentGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  EscrowAccountLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (EscrowAccountGUID),
  KEY EscrowAccountCaseGUID (EscrowAccountCaseGUID),
  KEY EscrowAccountPaymentGUID (EscrowAccountPaymentGUID)
);

CREATE TABLE EscrowAccountTags (
  EscrowAccountTagsGUID CHAR(36) NOT NULL,
  EscrowAccountTagsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  EscrowAccountTagsTagGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  EscrowAccountTagsPaymentGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  EscrowAccountTagsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (EscrowAccountTagsGUID),
  KEY EscrowAccountTagsTagGUID (EscrowAccountTagsTagGUID),
  KEY EscrowAccountTagsPaymentGUID (EscrowAccountTagsPaymentGUID)
);

CREATE TABLE ExtraAddresses (
  ExtraAddressesGUID CHAR(36) NOT NULL,
  ExtraAddressesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ExtraAddressesAddressHead VARCHAR(255) NULL,
  ExtraAddressesAddress VARCHAR(255) NULL,
  ExtraAddressesHouseNumber VARCHAR(255) NULL,
  ExtraAddressesPostalCode VARCHAR(255) NULL,
  ExtraAddressesCity VARCHAR(255) NULL,
  ExtraAddressesState VARCHAR(255) NULL,
  ExtraAddressesCountry VARCHAR(255) NULL,
  ExtraAddressesClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ExtraAddressesIsMailingAddress TINYINT(1) NOT NULL DEFAULT 0,
  ExtraAddressesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ExtraAddressesGUID),
  KEY ExtraAddressesClientGUID (ExtraAddressesClientGUID)
);

CREATE TABLE ExtraFields (
  ExtraFieldsGUID CHAR(36) NOT NULL,
  ExtraFieldsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ExtraFieldsOrder INT NOT NULL DEFAULT 0,
  ExtraFieldsCode VARCHAR(255) NULL,
  ExtraFieldsName VARCHAR(255) NULL,
  ExtraFieldsType INT NOT NULL DEFAULT 0,
  ExtraFieldsAvailableFor VARCHAR(255) NULL,
  ExtraFieldsDefaultValue VARCHAR(255) NULL,
  ExtraFieldsCategories TEXT NULL,
  ExtraFieldsOptions TEXT NULL,
  ExtraFieldsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ExtraFieldsGUID)
);

CREATE TABLE ExtraFieldValues (
  ExtraFieldValuesGUID CHAR(36) NOT NULL,
  ExtraFieldValuesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ExtraFieldValuesFieldGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ExtraFieldValuesEntityGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ExtraFieldValuesValue LONGTEXT NULL,
  ExtraFieldValuesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ExtraFieldValuesGUID),
  KEY ExtraFieldValuesFieldGUID (ExtraFieldValuesFieldGUID),
  KEY ExtraFieldValuesEntityGUID (ExtraFieldValuesEntityGUID)
);

CREATE TABLE FeePolicies (
  FeePoliciesGUID CHAR(36) NOT NULL,
  FeePoliciesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  FeePoliciesName VARCHAR(255) NULL,
  FeePoliciesType INT NOT NULL DEFAULT 0,
  FeePoliciesOfficeCosts TINYINT(1) NOT NULL DEFAULT 0,
  FeePoliciesBillActivities TINYINT(1) NOT NULL DEFAULT 0,
  FeePoliciesDefaultAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  FeePoliciesReductionRate DECIMAL(19,4) NOT NULL DEFAULT 0,
  FeePoliciesBundleMinutes INT NOT NULL DEFAULT 0,
  FeePoliciesInvoiceDateBeforeStart INT NOT NULL DEFAULT 0,
  FeePoliciesSalaryLineDescription VARCHAR(255) NULL,
  FeePoliciesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (FeePoliciesGUID)
);

CREATE TABLE FixedTurnover (
  FixedTurnoverGUID CHAR(36) NOT NULL,
  FixedTurnoverIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  FixedTurnoverInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  FixedTurnoverCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  FixedTurnoverDescription TEXT NULL,
  FixedTurnoverAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  FixedTurnoverVat DECIMAL(19,4) NOT NULL DEFAULT 0,
  FixedTurnoverOfficeCosts DECIMAL(19,4) NOT NULL DEFAULT 0,
  FixedTurnoverType INT NOT NULL DEFAULT 0,
  FixedTurnoverRetainerGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  FixedTurnoverIsCredited TINYINT(1) NOT NULL DEFAULT 0,
  FixedTurnoverDebetGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  FixedTurnoverDebetInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  FixedTurnoverDistribution TEXT NULL,
  FixedTurnoverIsDirty TINYINT(1) NOT NULL DEFAULT 0,
  FixedTurnoverIsReadOnly TINYINT(1) NOT NULL DEFAULT 0,
  FixedTurnoverLastSynchronizationTime DATETIME NULL,
  FixedTurnoverLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (FixedTurnoverGUID),
  KEY FixedTurnoverInvoiceGUID (FixedTurnoverInvoiceGUID),
  KEY FixedTurnoverCaseGUID (FixedTurnoverCaseGUID),
  KEY FixedTurnoverRetainerGUID (FixedTurnoverRetainerGUID),
  KEY FixedTurnoverDebetGUID (FixedTurnoverDebetGUID),
  KEY FixedTurnoverDebetInvoiceGUID (FixedTurnoverDebetInvoiceGUID)
);

CREATE TABLE HourRates (
  HourRatesGUID CHAR(36) NOT NULL,
  HourRatesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  HourRatesFeePolicyGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  HourRatesStartDate DATETIME NULL,
  HourRatesHourFee DECIMAL(19,4) NOT NULL DEFAULT 0,
  HourRatesLawyerGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  HourRatesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (HourRatesGUID),
  KEY HourRatesFeePolicyGUID (HourRatesFeePolicyGUID),
  KEY HourRatesLawyerGUID (HourRatesLawyerGUID)
);

CREATE TABLE IncassoClaims (
  IncassoClaimsGUID CHAR(36) NOT NULL,
  IncassoClaimsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  IncassoClaimsCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  IncassoClaimsClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  IncassoClaimsDate DATETIME NULL,
  IncassoClaimsDueDate DATETIME NULL,
  IncassoClaimsInvoiceNumber VARCHAR(255) NULL,
  IncassoClaimsDescription TEXT NULL,
  IncassoClaimsMemo TEXT NULL,
  IncassoClaimsAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  IncassoClaimsIsPaid INT NOT NULL DEFAULT 0,
  IncassoClaimsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (IncassoClaimsGUID),
  KEY IncassoClaimsCaseGUID (IncassoClaimsCaseGUID),
  KEY IncassoClaimsClientGUID (IncassoClaimsClientGUID)
);

CREATE TABLE InvoicedActivities (
  InvoicedActivitiesGUID CHAR(36) NOT NULL,
  InvoicedActivitiesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  InvoicedActivitiesInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedActivitiesDate DATETIME NULL,
  InvoicedActivitiesDescription TEXT NULL,
  InvoicedActivitiesEmployeeGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedActivitiesHourlyRate DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicedActivitiesDuration INT NOT NULL DEFAULT 0,
  InvoicedActivitiesAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicedActivitiesOfficeCosts DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicedActivitiesVat DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicedActivitiesRateFactor DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicedActivitiesClientFactor DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicedActivitiesActivityGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedActivitiesDayOrder INT NOT NULL DEFAULT 0,
  InvoicedActivitiesCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedActivitiesIsCredited TINYINT(1) NOT NULL DEFAULT 0,
  InvoicedActivitiesDebetInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedActivitiesDestination VARCHAR(255) NULL,
  InvoicedActivitiesDistance INT NOT NULL DEFAULT 0,
  InvoicedActivitiesTravelingCost DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicedActivitiesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (InvoicedActivitiesGUID),
  KEY InvoicedActivitiesInvoiceGUID (InvoicedActivitiesInvoiceGUID),
  KEY InvoicedActivitiesEmployeeGUID (InvoicedActivitiesEmployeeGUID),
  KEY InvoicedActivitiesActivityGUID (InvoicedActivitiesActivityGUID),
  KEY InvoicedActivitiesCaseGUID (InvoicedActivitiesCaseGUID),
  KEY InvoicedActivitiesDebetInvoiceGUID (InvoicedActivitiesDebetInvoiceGUID)
);

CREATE TABLE InvoicedActivitiesOnCreditConcept (
  InvoicedActivitiesOnCreditConceptGUID CHAR(36) NOT NULL,
  InvoicedActivitiesOnCreditConceptIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  InvoicedActivitiesOnCreditConceptInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedActivitiesOnCreditConceptInvoicedActivityGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedActivitiesOnCreditConceptLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (InvoicedActivitiesOnCreditConceptGUID),
  KEY InvoicedActivitiesOnCreditConceptInvoiceGUID (InvoicedActivitiesOnCreditConceptInvoiceGUID),
  KEY InvoicedActivitiesOnCreditConceptInvoicedActivityGUID (InvoicedActivitiesOnCreditConceptInvoicedActivityGUID)
);

CREATE TABLE InvoicedDisbursements (
  InvoicedDisbursementsGUID CHAR(36) NOT NULL,
  InvoicedDisbursementsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  InvoicedDisbursementsIsCredited TINYINT(1) NOT NULL DEFAULT 0,
  InvoicedDisbursementsInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedDisbursementsDate DATETIME NULL,
  InvoicedDisbursementsDescription TEXT NULL,
  InvoicedDisbursementsAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicedDisbursementsVatPercentage DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicedDisbursementsClientFactor DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicedDisbursementsDisbursementGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedDisbursementsCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedDisbursementsInvoicedAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicedDisbursementsDebetInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedDisbursementsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (InvoicedDisbursementsGUID),
  KEY InvoicedDisbursementsInvoiceGUID (InvoicedDisbursementsInvoiceGUID),
  KEY InvoicedDisbursementsDisbursementGUID (InvoicedDisbursementsDisbursementGUID),
  KEY InvoicedDisbursementsCaseGUID (InvoicedDisbursementsCaseGUID),
  KEY InvoicedDisbursementsDebetInvoiceGUID (InvoicedDisbursementsDebetInvoiceGUID)
);

CREATE TABLE InvoicedDisbursementsOnCreditConcept (
  InvoicedDisbursementsOnCreditConceptGUID CHAR(36) NOT NULL,
  InvoicedDisbursementsOnCreditConceptIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  InvoicedDisbursementsOnCreditConceptInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedDisbursementsOnCreditConceptInvoicedDisbursementGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicedDisbursementsOnCreditConceptLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (InvoicedDisbursementsOnCreditConceptGUID),
  KEY InvoicedDisbursementsOnCreditConceptInvoiceGUID (InvoicedDisbursementsOnCreditConceptInvoiceGUID),
  KEY InvoicedDisbursementsOnCreditConceptInvoicedDisbursementGUID (InvoicedDisbursementsOnCreditConceptInvoicedDisbursementGUID)
);

CREATE TABLE InvoiceLines (
  InvoiceLinesGUID CHAR(36) NOT NULL,
  InvoiceLinesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  InvoiceLinesInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoiceLinesDescription TEXT NULL,
  InvoiceLinesAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoiceLinesVatPercentage DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoiceLinesType INT NOT NULL DEFAULT 0,
  InvoiceLinesOrder TINYINT UNSIGNED NOT NULL DEFAULT 0,
  InvoiceLinesRetainerGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoiceLinesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (InvoiceLinesGUID),
  KEY InvoiceLinesInvoiceGUID (InvoiceLinesInvoiceGUID),
  KEY InvoiceLinesRetainerGUID (InvoiceLinesRetainerGUID)
);

CREATE TABLE InvoiceOnReminder (
  InvoiceOnReminderGUID CHAR(36) NOT NULL,
  InvoiceOnReminderIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  InvoiceOnReminderInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoiceOnReminderReminderGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoiceOnReminderLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (InvoiceOnReminderGUID),
  KEY InvoiceOnReminderInvoiceGUID (InvoiceOnReminderInvoiceGUID),
  KEY InvoiceOnReminderReminderGUID (InvoiceOnReminderReminderGUID)
);

CREATE TABLE Invoices (
  InvoicesGUID CHAR(36) NOT NULL,
  InvoicesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  InvoicesIsDebet TINYINT(1) NOT NULL DEFAULT 0,
  InvoicesIsConcept TINYINT(1) NOT NULL DEFAULT 0,
  InvoicesIsTaxable TINYINT(1) NOT NULL DEFAULT 0,
  InvoicesDate DATETIME NULL,
  InvoicesClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicesContactPersonGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicesCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicesCompanyGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicesEmployeeGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicesNumber VARCHAR(255) NULL,
  InvoicesIsUncollectable TINYINT(1) NOT NULL DEFAULT 0,
  InvoicesTotal DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicesCustomerAddress TEXT NULL,
  InvoicesIntroducingSentence TEXT NULL,
  InvoicesClosingSentence TEXT NULL,
  InvoicesIsDefaultClosingSentence TINYINT(1) NOT NULL DEFAULT 0,
  InvoicesIsCredited TINYINT(1) NOT NULL DEFAULT 0,
  InvoicesLanguage VARCHAR(20) NULL,
  InvoicesIsPaid INT NOT NULL DEFAULT 0,
  InvoicesAmountPaid DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicesLastPaymentDate DATETIME NULL,
  InvoicesLastReminderDate DATETIME NULL,
  InvoicesLastReminderType INT NOT NULL DEFAULT 0,
  InvoicesCaseNumbers TEXT NULL,
  InvoicesConcerning VARCHAR(255) NULL,
  InvoicesOurReference VARCHAR(255) NULL,
  InvoicesYourReference VARCHAR(255) NULL,
  InvoicesRetainerSettlement INT NOT NULL DEFAULT 0,
  InvoicesAmountStillLeft DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicesAmountRetainerSettlement DECIMAL(19,4) NOT NULL DEFAULT 0,
  InvoicesShowRetainerStillLeft TINYINT(1) NOT NULL DEFAULT 0,
  InvoicesRecofaRetainerRequestGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoicesMemo TEXT NULL,
  InvoicesNoVatOutsideEU TINYINT(1) NOT NULL DEFAULT 0,
  InvoicesDoNotRemind TINYINT(1) NOT NULL DEFAULT 0,
  InvoicesEconnectExternalId VARCHAR(255) NULL,
  InvoicesEconnectConsignmentId VARCHAR(255) NULL,
  InvoicesSendingMethod INT NOT NULL DEFAULT 0,
  InvoicesPayWithinDays INT NOT NULL DEFAULT 0,
  InvoicesLastYukiErrorMessage TEXT NULL,
  InvoicesTwinfieldTransactionNumber VARCHAR(255) NULL,
  InvoicesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (InvoicesGUID),
  KEY InvoicesClientGUID (InvoicesClientGUID),
  KEY InvoicesContactPersonGUID (InvoicesContactPersonGUID),
  KEY InvoicesCaseGUID (InvoicesCaseGUID),
  KEY InvoicesCompanyGUID (InvoicesCompanyGUID),
  KEY InvoicesEmployeeGUID (InvoicesEmployeeGUID),
  KEY InvoicesRecofaRetainerRequestGUID (InvoicesRecofaRetainerRequestGUID)
);

CREATE TABLE InvoiceTags (
  InvoiceTagsGUID CHAR(36) NOT NULL,
  InvoiceTagsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  InvoiceTagsTagGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoiceTagsInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  InvoiceTagsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (InvoiceTagsGUID),
  KEY InvoiceTagsTagGUID (InvoiceTagsTagGUID),
  KEY InvoiceTagsInvoiceGUID (InvoiceTagsInvoiceGUID)
);

CREATE TABLE Lawyers (
  LawyersGUID CHAR(36) NOT NULL,
  LawyersIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  LawyersIsActive TINYINT(1) NOT NULL DEFAULT 0,
  LawyersName VARCHAR(255) NULL,
  LawyersCode VARCHAR(255) NULL,
  LawyersBankAccount1 VARCHAR(255) NULL,
  LawyersBankAccount2 VARCHAR(255) NULL,
  LawyersBic1 VARCHAR(255) NULL,
  LawyersBic2 VARCHAR(255) NULL,
  LawyersIban1 VARCHAR(255) NULL,
  LawyersIban2 VARCHAR(255) NULL,
  LawyersVatNumber VARCHAR(255) NULL,
  LawyersCompanyName VARCHAR(255) NULL,
  LawyersWebAppUser VARCHAR(255) NULL,
  LawyersGender INT NOT NULL DEFAULT 0,
  LawyersDatumEersteBeediging DATETIME NULL,
  LawyersIsFaillissementsmedewerker TINYINT(1) NOT NULL DEFAULT 0,
  LawyersPhoneNumber VARCHAR(255) NULL,
  LawyersEmail VARCHAR(255) NULL,
  LawyersTradeRegisterNumber VARCHAR(255) NULL,
  LawyersUserRights INT NOT NULL DEFAULT 0,
  LawyersPassword VARCHAR(255) NULL,
  LawyersACode VARCHAR(255) NULL,
  LawyersKCode VARCHAR(255) NULL,
  LawyersLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (LawyersGUID)
);

CREATE TABLE LegalAid (
  LegalAidGUID CHAR(36) NOT NULL,
  LegalAidIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  LegalAidCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  LegalAidClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  LegalAidNumber VARCHAR(255) NULL,
  LegalAidApplicationDate DATETIME NULL,
  LegalAidDecisionsDate DATETIME NULL,
  LegalAidDecision INT NOT NULL DEFAULT 0,
  LegalAidTotalFee DECIMAL(19,4) NOT NULL DEFAULT 0,
  LegalAidClientsContribution DECIMAL(19,4) NOT NULL DEFAULT 0,
  LegalAidLawArea INT NOT NULL DEFAULT 0,
  LegalAidAfVergoedingKostenRechtsbijstand DECIMAL(19,4) NOT NULL DEFAULT 0,
  LegalAidProceskostenveroordeling DECIMAL(19,4) NOT NULL DEFAULT 0,
  LegalAidKopieNaarRechtbank TINYINT(1) NOT NULL DEFAULT 0,
  LegalAidBasisBedrag DECIMAL(19,4) NOT NULL DEFAULT 0,
  LegalAidLegalRvRReistijdvergoeding DECIMAL(19,4) NOT NULL DEFAULT 0,
  LegalAidLegalRvRReiskostenvergoeding DECIMAL(19,4) NOT NULL DEFAULT 0,
  LegalAidLegalRvRVasteKostenvergoeding DECIMAL(19,4) NOT NULL DEFAULT 0,
  LegalAidLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (LegalAidGUID),
  KEY LegalAidCaseGUID (LegalAidCaseGUID),
  KEY LegalAidClientGUID (LegalAidClientGUID)
);

CREATE TABLE LocalConfiguration (
  LocalConfigurationGUID CHAR(36) NOT NULL,
  LocalConfigurationIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  LocalConfigurationKey VARCHAR(255) NULL,
  LocalConfigurationValue LONGTEXT NULL,
  LocalConfigurationUserName VARCHAR(255) NULL,
  LocalConfigurationLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (LocalConfigurationGUID)
);

CREATE TABLE Logs (
  LogsGUID CHAR(36) NOT NULL,
  LogsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  LogsTimestamp DATETIME NULL,
  LogsComponent VARCHAR(255) NULL,
  LogsDescription TEXT NULL,
  LogsType TINYINT UNSIGNED NOT NULL DEFAULT 0,
  LogsUser VARCHAR(255) NULL,
  LogsIxmemexVersion VARCHAR(255) NULL,
  LogsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (LogsGUID)
);

CREATE TABLE MobileDevices (
  MobileDevicesGUID CHAR(36) NOT NULL,
  MobileDevicesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  MobileDevicesModel VARCHAR(255) NULL,
  MobileDevicesOS VARCHAR(255) NULL,
  MobileDevicesLawyerGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  MobileDevicesState INT NOT NULL DEFAULT 0,
  MobileDevicesLatestLogin DATETIME NULL,
  MobileDevicesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (MobileDevicesGUID),
  KEY MobileDevicesLawyerGUID (MobileDevicesLawyerGUID)
);

CREATE TABLE NonBillableUsers (
  NonBillableUsersGUID CHAR(36) NOT NULL,
  NonBillableUsersIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  NonBillableUsersIsActive TINYINT(1) NOT NULL DEFAULT 0,
  NonBillableUsersName VARCHAR(255) NULL,
  NonBillableUsersCode VARCHAR(255) NULL,
  NonBillableUsersPassword VARCHAR(255) NULL,
  NonBillableUsersUserRights INT NOT NULL DEFAULT 0,
  NonBillableUsersGender INT NOT NULL DEFAULT 0,
  NonBillableUsersPhoneNumber VARCHAR(255) NULL,
  NonBillableUsersEmail VARCHAR(255) NULL,
  NonBillableUsersLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (NonBillableUsersGUID)
);

CREATE TABLE OfficeConfiguration (
  OfficeConfigurationGUID CHAR(36) NOT NULL,
  OfficeConfigurationIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  OfficeConfigurationKey VARCHAR(255) NULL,
  OfficeConfigurationValue LONGTEXT NULL,
  OfficeConfigurationUserName VARCHAR(255) NULL,
  OfficeConfigurationLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (OfficeConfigurationGUID)
);

CREATE TABLE OfficeCosts (
  OfficeCostsGUID CHAR(36) NOT NULL,
  OfficeCostsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  OfficeCostsPolicyGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  OfficeCostsStartDate DATETIME NULL,
  OfficeCostsPercentage DECIMAL(19,4) NOT NULL DEFAULT 0,
  OfficeCostsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (OfficeCostsGUID),
  KEY OfficeCostsPolicyGUID (OfficeCostsPolicyGUID)
);

CREATE TABLE PaymentOnReminder (
  PaymentOnReminderGUID CHAR(36) NOT NULL,
  PaymentOnReminderIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  PaymentOnReminderPaymentGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  PaymentOnReminderReminderGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  PaymentOnReminderLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (PaymentOnReminderGUID),
  KEY PaymentOnReminderPaymentGUID (PaymentOnReminderPaymentGUID),
  KEY PaymentOnReminderReminderGUID (PaymentOnReminderReminderGUID)
);

CREATE TABLE Payments (
  PaymentsGUID CHAR(36) NOT NULL,
  PaymentsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  PaymentsDate DATETIME NULL,
  PaymentsAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  PaymentsInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  PaymentsCreditInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  PaymentsType INT NOT NULL DEFAULT 0,
  PaymentsVisibleOnInvoice TINYINT(1) NOT NULL DEFAULT 0,
  PaymentsMemo TEXT NULL,
  PaymentsCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  PaymentsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (PaymentsGUID),
  KEY PaymentsInvoiceGUID (PaymentsInvoiceGUID),
  KEY PaymentsCreditInvoiceGUID (PaymentsCreditInvoiceGUID),
  KEY PaymentsCaseGUID (PaymentsCaseGUID)
);

CREATE TABLE Phases (
  PhasesGUID CHAR(36) NOT NULL,
  PhasesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  PhasesNumber INT NOT NULL DEFAULT 0,
  PhasesName VARCHAR(255) NULL,
  PhasesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (PhasesGUID)
);

CREATE TABLE RecentActivities (
  RecentActivitiesGUID CHAR(36) NOT NULL,
  RecentActivitiesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  RecentActivitiesInputTime BIGINT NOT NULL DEFAULT 0,
  RecentActivitiesActivityGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RecentActivitiesUserName VARCHAR(255) NULL,
  RecentActivitiesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (RecentActivitiesGUID),
  KEY RecentActivitiesActivityGUID (RecentActivitiesActivityGUID)
);

CREATE TABLE RecofaEmployeeFactors (
  RecofaEmployeeFactorsGUID CHAR(36) NOT NULL,
  RecofaEmployeeFactorsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  RecofaEmployeeFactorsEmployeeGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RecofaEmployeeFactorsStartDate DATETIME NULL,
  RecofaEmployeeFactorsFactor DECIMAL(19,4) NOT NULL DEFAULT 0,
  RecofaEmployeeFactorsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (RecofaEmployeeFactorsGUID),
  KEY RecofaEmployeeFactorsEmployeeGUID (RecofaEmployeeFactorsEmployeeGUID)
);

CREATE TABLE RecofaReports (
  RecofaReportsGUID CHAR(36) NOT NULL,
  RecofaReportsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  RecofaReportsCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RecofaReportsNumber INT NOT NULL DEFAULT 0,
  RecofaReportsBeginDate DATETIME NULL,
  RecofaReportsEndDate DATETIME NULL,
  RecofaReportsPrint LONGTEXT NULL,
  RecofaReportsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (RecofaReportsGUID),
  KEY RecofaReportsCaseGUID (RecofaReportsCaseGUID)
);

CREATE TABLE RecofaRetainerRequests (
  RecofaRetainerRequestsGUID CHAR(36) NOT NULL,
  RecofaRetainerRequestsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  RecofaRetainerRequestsCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RecofaRetainerRequestsFirstReport INT NOT NULL DEFAULT 0,
  RecofaRetainerRequestsLastReport INT NOT NULL DEFAULT 0,
  RecofaRetainerRequestsDate DATETIME NULL,
  RecofaRetainerRequestsGerealiseerdActief DECIMAL(19,4) NOT NULL DEFAULT 0,
  RecofaRetainerRequestsBoedelfactor DECIMAL(19,4) NOT NULL DEFAULT 0,
  RecofaRetainerRequestsPrint LONGTEXT NULL,
  RecofaRetainerRequestsBeginDate DATETIME NULL,
  RecofaRetainerRequestsEndDate DATETIME NULL,
  RecofaRetainerRequestsTotalSalary DECIMAL(19,4) NOT NULL DEFAULT 0,
  RecofaRetainerRequestsTotalAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  RecofaRetainerRequestsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (RecofaRetainerRequestsGUID),
  KEY RecofaRetainerRequestsCaseGUID (RecofaRetainerRequestsCaseGUID)
);

CREATE TABLE RecofaSalaryRequests (
  RecofaSalaryRequestsGUID CHAR(36) NOT NULL,
  RecofaSalaryRequestsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  RecofaSalaryRequestsCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RecofaSalaryRequestsDate DATETIME NULL,
  RecofaSalaryRequestsGerealiseerdActief DECIMAL(19,4) NOT NULL DEFAULT 0,
  RecofaSalaryRequestsBeschikbaarActief DECIMAL(19,4) NOT NULL DEFAULT 0,
  RecofaSalaryRequestsBoedelfactor DECIMAL(19,4) NOT NULL DEFAULT 0,
  RecofaSalaryRequestsBeginDate DATETIME NULL,
  RecofaSalaryRequestsEndDate DATETIME NULL,
  RecofaSalaryRequestsTotalSalary DECIMAL(19,4) NOT NULL DEFAULT 0,
  RecofaSalaryRequestsTotalAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  RecofaSalaryRequestsExtraHours DECIMAL(19,4) NOT NULL DEFAULT 0,
  RecofaSalaryRequestsRetainers TEXT NULL,
  RecofaSalaryRequestsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (RecofaSalaryRequestsGUID),
  KEY RecofaSalaryRequestsCaseGUID (RecofaSalaryRequestsCaseGUID)
);

CREATE TABLE Reminders (
  RemindersGUID CHAR(36) NOT NULL,
  RemindersIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  RemindersDate DATETIME NULL,
  RemindersNumber VARCHAR(255) NULL,
  RemindersClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RemindersIntroducingSentence TEXT NULL,
  RemindersClosingSentence TEXT NULL,
  RemindersIsDefaultClosingSentence TINYINT(1) NOT NULL DEFAULT 0,
  RemindersAddress TEXT NULL,
  RemindersType INT NOT NULL DEFAULT 0,
  RemindersConcerning VARCHAR(255) NULL,
  RemindersOurReference VARCHAR(255) NULL,
  RemindersYourReference VARCHAR(255) NULL,
  RemindersIsConcept TINYINT(1) NOT NULL DEFAULT 0,
  RemindersLegalInterest DECIMAL(19,4) NOT NULL DEFAULT 0,
  RemindersAdministrationCosts DECIMAL(19,4) NOT NULL DEFAULT 0,
  RemindersLastName VARCHAR(255) NULL,
  RemindersFirstName VARCHAR(255) NULL,
  RemindersInitials VARCHAR(255) NULL,
  RemindersLastNamePrefix VARCHAR(255) NULL,
  RemindersCompanyName VARCHAR(255) NULL,
  RemindersStreetName VARCHAR(255) NULL,
  RemindersStreetNumber VARCHAR(255) NULL,
  RemindersPostalCode VARCHAR(255) NULL,
  RemindersCity VARCHAR(255) NULL,
  RemindersState VARCHAR(255) NULL,
  RemindersCountry VARCHAR(255) NULL,
  RemindersTotalAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  RemindersCollectionCosts DECIMAL(19,4) NOT NULL DEFAULT 0,
  RemindersLanguage VARCHAR(20) NULL,
  RemindersLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (RemindersGUID),
  KEY RemindersClientGUID (RemindersClientGUID)
);

CREATE TABLE ReminderTags (
  ReminderTagsGUID CHAR(36) NOT NULL,
  ReminderTagsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  ReminderTagsTagGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ReminderTagsReminderGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  ReminderTagsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (ReminderTagsGUID),
  KEY ReminderTagsTagGUID (ReminderTagsTagGUID),
  KEY ReminderTagsReminderGUID (ReminderTagsReminderGUID)
);

CREATE TABLE RemindInvoicesOnInvoice (
  RemindInvoicesOnInvoiceGUID CHAR(36) NOT NULL,
  RemindInvoicesOnInvoiceIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  RemindInvoicesOnInvoiceReminderInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RemindInvoicesOnInvoiceOnInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RemindInvoicesOnInvoiceAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  RemindInvoicesOnInvoiceLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (RemindInvoicesOnInvoiceGUID),
  KEY RemindInvoicesOnInvoiceReminderInvoiceGUID (RemindInvoicesOnInvoiceReminderInvoiceGUID),
  KEY RemindInvoicesOnInvoiceOnInvoiceGUID (RemindInvoicesOnInvoiceOnInvoiceGUID)
);

CREATE TABLE RetainerOnInvoice (
  RetainerOnInvoiceGUID CHAR(36) NOT NULL,
  RetainerOnInvoiceIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  RetainerOnInvoiceInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RetainerOnInvoiceRetainerGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RetainerOnInvoiceLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (RetainerOnInvoiceGUID),
  KEY RetainerOnInvoiceInvoiceGUID (RetainerOnInvoiceInvoiceGUID),
  KEY RetainerOnInvoiceRetainerGUID (RetainerOnInvoiceRetainerGUID)
);

CREATE TABLE Retainers (
  RetainersGUID CHAR(36) NOT NULL,
  RetainersIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  RetainersAmount DECIMAL(19,4) NOT NULL DEFAULT 0,
  RetainersAmountLeft DECIMAL(19,4) NOT NULL DEFAULT 0,
  RetainersOfficeCosts DECIMAL(19,4) NOT NULL DEFAULT 0,
  RetainersVat DECIMAL(19,4) NOT NULL DEFAULT 0,
  RetainersInvoiceGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RetainersClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RetainersCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RetainersCompanyGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RetainersEmployeeGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  RetainersIsSettled TINYINT(1) NOT NULL DEFAULT 0,
  RetainersLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (RetainersGUID),
  KEY RetainersInvoiceGUID (RetainersInvoiceGUID),
  KEY RetainersClientGUID (RetainersClientGUID),
  KEY RetainersCaseGUID (RetainersCaseGUID),
  KEY RetainersCompanyGUID (RetainersCompanyGUID),
  KEY RetainersEmployeeGUID (RetainersEmployeeGUID)
);

CREATE TABLE Roles (
  RolesGUID CHAR(36) NOT NULL,
  RolesIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  RolesNumber INT NOT NULL DEFAULT 0,
  RolesName VARCHAR(255) NULL,
  RolesCode VARCHAR(255) NULL,
  RolesLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (RolesGUID)
);

CREATE TABLE Tags (
  TagsGUID CHAR(36) NOT NULL,
  TagsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  TagsCode VARCHAR(255) NULL,
  TagsName VARCHAR(255) NULL,
  TagsColor INT NOT NULL DEFAULT 0,
  TagsAvailableForRelations TINYINT(1) NOT NULL DEFAULT 0,
  TagsAvailableForCases TINYINT(1) NOT NULL DEFAULT 0,
  TagsAvailableForActivities TINYINT(1) NOT NULL DEFAULT 0,
  TagsAvailableForDisbursements TINYINT(1) NOT NULL DEFAULT 0,
  TagsAvailableForInvoices TINYINT(1) NOT NULL DEFAULT 0,
  TagsAvailableForConceptInvoices TINYINT(1) NOT NULL DEFAULT 0,
  TagsAvailableForReminders TINYINT(1) NOT NULL DEFAULT 0,
  TagsAvailableForDeadlines TINYINT(1) NOT NULL DEFAULT 0,
  TagsForEscrowAccount TINYINT(1) NOT NULL DEFAULT 0,
  TagsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (TagsGUID)
);

CREATE TABLE Tijdschrijfgroepen (
  TijdschrijfgroepenGUID CHAR(36) NOT NULL,
  TijdschrijfgroepenIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  TijdschrijfgroepenName VARCHAR(255) NULL,
  TijdschrijfgroepenAbbreviation VARCHAR(255) NULL,
  TijdschrijfgroepenNumber INT NOT NULL DEFAULT 0,
  TijdschrijfgroepenLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (TijdschrijfgroepenGUID)
);

CREATE TABLE TimeReminders (
  TimeRemindersGUID CHAR(36) NOT NULL,
  TimeRemindersIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  TimeRemindersBeepHours DECIMAL(19,4) NOT NULL DEFAULT 0,
  TimeRemindersMessage TEXT NULL,
  TimeRemindersCaseGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  TimeRemindersFeePolicyGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  TimeRemindersIsShown TINYINT(1) NOT NULL DEFAULT 0,
  TimeRemindersBeepSalary DECIMAL(19,4) NOT NULL DEFAULT 0,
  TimeRemindersStartDate DATETIME NULL,
  TimeRemindersLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (TimeRemindersGUID),
  KEY TimeRemindersCaseGUID (TimeRemindersCaseGUID),
  KEY TimeRemindersFeePolicyGUID (TimeRemindersFeePolicyGUID)
);

CREATE TABLE UserPermissions (
  UserPermissionsGUID CHAR(36) NOT NULL,
  UserPermissionsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  UserPermissionsUserGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  UserPermissionsDataType VARCHAR(255) NULL,
  UserPermissionsAction VARCHAR(255) NULL,
  UserPermissionsWhiteList TEXT NULL,
  UserPermissionsProfile VARCHAR(255) NULL,
  UserPermissionsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (UserPermissionsGUID),
  KEY UserPermissionsUserGUID (UserPermissionsUserGUID)
);

CREATE TABLE WwftDocuments (
  WwftDocumentsGUID CHAR(36) NOT NULL,
  WwftDocumentsIsDeleted TINYINT(1) NOT NULL DEFAULT 0,
  WwftDocumentsClientGUID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  WwftDocumentsDate DATETIME NULL,
  WwftDocumentsFileName VARCHAR(255) NULL,
  WwftDocumentsDocumentType TINYINT UNSIGNED NOT NULL DEFAULT 0,
  WwftDocumentsLastModifiedTime TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (WwftDocumentsGUID),
  KEY WwftDocumentsClientGUID (WwftDocumentsClientGUID)
);

-- The views are in create_views.sql, which CreateObjectsInExistingDatabase runs after this script.

-- Stored procedures. ExecuteDataCommand calls them as "call name (value, ...)" with the values as
-- SQL literals in the order the code adds them, and takes the first column of the first row as
-- the result.

DELIMITER $$

-- Columns of a table with their type names, in table order (ScriptGenerator).
DROP PROCEDURE IF EXISTS sp_GetColumnNameInTable $$
CREATE PROCEDURE sp_GetColumnNameInTable(IN pTableName VARCHAR(64))
BEGIN
  SELECT COLUMN_NAME, DATA_TYPE
    FROM information_schema.COLUMNS
   WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = pTableName
   ORDER BY ORDINAL_POSITION;
END $$

-- The hour alarms of a case that are exceeded and not switched off: an hour limit by the minutes
-- written on the case, or else a fee limit by those minutes at their hour rate; both counted
-- from the alarm's start date when it has one.
DROP PROCEDURE IF EXISTS sp_GetActiveReminders $$
CREATE PROCEDURE sp_GetActiveReminders(IN pCaseId CHAR(36))
BEGIN
  SELECT TimeRemindersGUID
    FROM TimeReminders
   WHERE TimeRemindersCaseGUID = pCaseId
     AND TimeRemindersIsDeleted = 0
     AND TimeRemindersIsShown = 0
     AND ((TimeRemindersBeepHours > 0
           AND (SELECT COALESCE(SUM(ActivitiesDuration), 0)
                  FROM Activities
                 WHERE ActivitiesCaseGUID = pCaseId
                   AND ActivitiesIsDeleted = 0 AND ActivitiesIsCanceled = 0
                   AND (TimeRemindersStartDate IS NULL OR ActivitiesDate >= TimeRemindersStartDate))
               > TimeRemindersBeepHours * 60)
       OR (TimeRemindersBeepHours <= 0 AND TimeRemindersBeepSalary > 0
           AND (SELECT COALESCE(SUM(ActivitiesDuration / 60 * ActivitiesRateFactor *
                         COALESCE((SELECT HourRatesHourFee
                                     FROM HourRates
                                    WHERE HourRatesIsDeleted = 0
                                      AND HourRatesFeePolicyGUID = CasesFeePolicyGUID
                                      AND HourRatesLawyerGUID IN (ActivitiesLawyerGUID, '00000000-0000-0000-0000-000000000000')
                                      AND (HourRatesStartDate IS NULL OR HourRatesStartDate <= ActivitiesDate)
                                    ORDER BY HourRatesLawyerGUID = ActivitiesLawyerGUID DESC, HourRatesStartDate DESC
                                    LIMIT 1), 0)), 0)
                  FROM Activities
                  JOIN Cases ON CasesGUID = ActivitiesCaseGUID
                 WHERE ActivitiesCaseGUID = pCaseId
                   AND ActivitiesIsDeleted = 0 AND ActivitiesIsCanceled = 0
                   AND (TimeRemindersStartDate IS NULL OR ActivitiesDate >= TimeRemindersStartDate))
               > TimeRemindersBeepSalary));
END $$

-- The claim procedures give a number to a record unless another record that is not deleted
-- holds it. Result (NumberGenerator.ClaimResult and ClaimClientNumberResult):
-- 0 the record already has this number, 1 in use (record exists, unchanged), 2 number given to
-- the existing record, 3 in use (no record yet), 4 number free and no record yet: for a case or
-- an invoice a row with the id and number is stored (Case.Save and Invoice.Save update it later),
-- a new client is stored by its own save.
DROP PROCEDURE IF EXISTS sp_ClaimCaseNumber $$
CREATE PROCEDURE sp_ClaimCaseNumber(IN pCaseId CHAR(36), IN pNewNumber VARCHAR(255))
BEGIN
  DECLARE vInUse INT;
  DECLARE vExists INT;
  DECLARE vCurrent VARCHAR(255);
  SELECT COUNT(*) INTO vInUse FROM Cases
   WHERE CasesNumber = pNewNumber AND CasesGUID <> pCaseId AND CasesIsDeleted = 0;
  SELECT COUNT(*), MAX(CasesNumber) INTO vExists, vCurrent FROM Cases WHERE CasesGUID = pCaseId;
  IF vExists > 0 THEN
    IF vCurrent = pNewNumber THEN
      SELECT 0;
    ELSEIF vInUse > 0 THEN
      SELECT 1;
    ELSE
      UPDATE Cases SET CasesNumber = pNewNumber, CasesLastModifiedTime = CURRENT_TIMESTAMP WHERE CasesGUID = pCaseId;
      SELECT 2;
    END IF;
  ELSEIF vInUse > 0 THEN
    SELECT 3;
  ELSE
    INSERT INTO Cases (CasesGUID, CasesNumber) VALUES (pCaseId, pNewNumber);
    SELECT 4;
  END IF;
END $$

DROP PROCEDURE IF EXISTS sp_ClaimInvoiceNumber $$
CREATE PROCEDURE sp_ClaimInvoiceNumber(IN pInvoiceId CHAR(36), IN pNewNumber VARCHAR(255))
BEGIN
  DECLARE vInUse INT;
  DECLARE vExists INT;
  DECLARE vCurrent VARCHAR(255);
  SELECT COUNT(*) INTO vInUse FROM Invoices
   WHERE InvoicesNumber = pNewNumber AND InvoicesGUID <> pInvoiceId AND InvoicesIsDeleted = 0 AND InvoicesIsConcept = 0;
  SELECT COUNT(*), MAX(InvoicesNumber) INTO vExists, vCurrent FROM Invoices WHERE InvoicesGUID = pInvoiceId;
  IF vExists > 0 THEN
    IF vCurrent = pNewNumber THEN
      SELECT 0;
    ELSEIF vInUse > 0 THEN
      SELECT 1;
    ELSE
      UPDATE Invoices SET InvoicesNumber = pNewNumber, InvoicesIsConcept = 0, InvoicesLastModifiedTime = CURRENT_TIMESTAMP
       WHERE InvoicesGUID = pInvoiceId;
      SELECT 2;
    END IF;
  ELSEIF vInUse > 0 THEN
    SELECT 3;
  ELSE
    INSERT INTO Invoices (InvoicesGUID, InvoicesNumber, InvoicesIsConcept) VALUES (pInvoiceId, pNewNumber, 0);
    SELECT 4;
  END IF;
END $$

DROP PROCEDURE IF EXISTS sp_ClaimClientNumber $$
CREATE PROCEDURE sp_ClaimClientNumber(IN pClientId CHAR(36), IN pNewNumber VARCHAR(255))
BEGIN
  DECLARE vInUse INT;
  DECLARE vExists INT;
  DECLARE vCurrent VARCHAR(255);
  SELECT COUNT(*) INTO vInUse FROM Clients
   WHERE ClientsNumber = pNewNumber AND ClientsGUID <> pClientId AND ClientsIsDeleted = 0;
  SELECT COUNT(*), MAX(ClientsNumber) INTO vExists, vCurrent FROM Clients WHERE ClientsGUID = pClientId;
  IF vExists > 0 THEN
    IF vCurrent = pNewNumber THEN
      SELECT 0;
    ELSEIF vInUse > 0 THEN
      SELECT 1;
    ELSE
      UPDATE Clients SET ClientsNumber = pNewNumber, ClientsLastModifiedTime = CURRENT_TIMESTAMP WHERE ClientsGUID = pClientId;
      SELECT 2;
    END IF;
  ELSEIF vInUse > 0 THEN
    SELECT 3;
  ELSE
    SELECT 4;
  END IF;
END $$

-- 1 when the case exists and no other case that is not deleted has this archive number; the
-- case then gets it. 0 otherwise.
DROP PROCEDURE IF EXISTS sp_ClaimCaseArchiveNumber $$
CREATE PROCEDURE sp_ClaimCaseArchiveNumber(IN pCaseId CHAR(36), IN pNewNumber VARCHAR(255))
BEGIN
  IF EXISTS (SELECT 1 FROM Cases WHERE CasesGUID = pCaseId)
     AND NOT EXISTS (SELECT 1 FROM Cases
                      WHERE CasesArchiveNumber = pNewNumber AND CasesGUID <> pCaseId AND CasesIsDeleted = 0) THEN
    UPDATE Cases SET CasesArchiveNumber = pNewNumber, CasesLastModifiedTime = CURRENT_TIMESTAMP WHERE CasesGUID = pCaseId;
    SELECT 1;
  ELSE
    SELECT 0;
  END IF;
END $$

DELIMITER ;

-- The update scripts up to LATEST_VERSION are part of this script, so none is left to run.
INSERT INTO Version (Version) VALUES
  (200),
  (201),
  (202),
  (203),
  (204),
  (205),
  (206),
  (207),
  (208),
  (209),
  (210),
  (211),
  (212),
  (213),
  (214),
  (215),
  (216),
  (217),
  (218),
  (219),
  (220),
  (221),
  (222),
  (223),
  (224),
  (225),
  (226),
  (227),
  (228),
  (229),
  (230),
  (231),
  (232),
  (233),
  (234),
  (235),
  (236),
  (237),
  (238),
  (239);

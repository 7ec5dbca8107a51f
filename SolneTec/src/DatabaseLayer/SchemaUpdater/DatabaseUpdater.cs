/*
 * Brings a database up to date in two passes: UpdateSchema runs numbered SQL scripts embedded in
 * the assembly, and UpdateValues runs a fixed sequence of in-place data corrections and
 * migrations. Both passes guard against running twice at once with an office setting used as a
 * running flag plus a timestamp; a flag older than 30 minutes is ignored. Schema scripts are
 * picked from the backend-specific resource folder, and each runs in its own transaction with a
 * longer command timeout. Most data steps are idempotent: they select only rows still in the old
 * shape, or return early when a marker row or setting already exists, so repeated runs change
 * nothing. Every database access goes through the shared DataCommandFactory.Instance, including
 * its one current transaction and command timeout.
 */
using Norlania.DataAccess.DataCommands;
using Norlania.Library;
using Norlania.Library.Crypto;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using Internationalization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.Modules;

namespace SolneTec.DatabaseLayer.SchemaUpdater
{
    /// <summary>
    /// Holds no instance state; all shared state lives in DataCommandFactory.Instance and in the
    /// office settings of Configuration.Instance.
    /// </summary>
    public static class DatabaseUpdater
    {
        /// <summary>
        /// Highest script number UpdateSchema tries to run; it loops from 1 up to and including
        /// this value, so a new script needs both an embedded resource named with the matching
        /// three-digit number and a higher value here.
        /// </summary>
        public const int LATEST_VERSION = 239;

        /// <summary>
        /// The same name serves as both the table name and its single integer column, which holds
        /// one row per applied script.
        /// </summary>
        public const string VERSION_TABLE = "Version";

        /// <summary>
        /// Applies every missing schema script in ascending order, then rebuilds the views if any
        /// script ran. Returns without touching anything when no backend is configured, or when
        /// another run set the running flag less than 30 minutes ago. Each script records its own
        /// number, since this method never writes to the version table; the next call's GetVersions
        /// therefore sees it as installed.
        /// </summary>
        public static void UpdateSchema(IInformUser progressMessage)
        {
            if (DataCommandFactory.Instance.Backend == DataCommandFactoryBase.DatabaseBackend.NoBackend)
            {
                return;
            }

            // Read once before the loop, so scripts that run in this call are never checked again
            // within the same call.
            int[] installedVersions = GetVersions();
            // Configuration is used only when some installed version is above 38; otherwise
            // configuration stays null and every flag read and write through it is skipped by the
            // null-conditional operators. A fresh database (no versions) therefore runs with no
            // lock at all.
            Configuration configuration = ((installedVersions.Length > 0 && installedVersions.Max() > 38) ? Configuration.Instance : null);
            bool updateSchemaIsRunning = configuration?.GetSettingAsBoolean("UpdateSchemaIsRunning", false) ?? false;
            DateTime lastUpdateSchemaTime;
            // The result of the parse is ignored, so an empty or unparsable stored value leaves
            // whatever value the parser gives for the out parameter.
            DateTools.TryParseIso8601String(configuration?.GetSettingAsString("LastUpdateSchemaTime", string.Empty), out lastUpdateSchemaTime);
            TimeSpan timeSpan = Tools.GetServerTime() - lastUpdateSchemaTime;
            // Stale-lock rule: with the flag set and the last start 10 minutes ago the call
            // returns, but 45 minutes ago it proceeds. An exception thrown by a script leaves the
            // flag set, so calls within the next 30 minutes after the recorded time also return
            // here.
            if (updateSchemaIsRunning && timeSpan.TotalMinutes < 30.0)
            {
                return;
            }

            configuration?.SetOfficeSetting("UpdateSchemaIsRunning", value: true);
            bool anyScriptRun = false;
            for (int i = 1; i <= LATEST_VERSION; i++)
            {
                // A script is run when it is missing, but numbers below 200 are skipped once
                // version 200 is installed. Example: installed {1..150, 200} runs only 201..239,
                // while installed {1..150} runs 151..239, including 200.
                if (!installedVersions.Contains(i) && (i >= 200 || !installedVersions.Contains(200)))
                {
                    progressMessage.Text = Internationalization.I.T("Bezig met uitvoeren van update script {0} ...", i);
                    UpdateSchemaToVersion(i);
                    anyScriptRun = true;
                }
            }

            // Views are rebuilt once after all scripts instead of after each one, and not at all
            // when nothing ran.
            if (anyScriptRun)
            {
                progressMessage.Text = Internationalization.I.T("Bezig met verversen van database views ...");
                RefreshAllViews();
            }

            // These two writes go through Configuration.Instance directly, not through the
            // possibly-null configuration variable, so they are attempted even on a database that
            // started with no version above 38.
            Configuration.Instance.SetOfficeSetting("LastUpdateSchemaTime", DateTools.ToIso8601String(Tools.GetServerTime()));
            Configuration.Instance.SetOfficeSetting("UpdateSchemaIsRunning", value: false);
        }

        /// <summary>
        /// Reads every row of the version table into a Set, so duplicate version rows collapse to
        /// one entry; the array order is whatever the Set yields, and callers only use Contains and
        /// Max on it.
        /// </summary>
        private static int[] GetVersions()
        {
            Set<int> set = new Set<int>();
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.TableName = VERSION_TABLE;
                dbSelectCommand.AddField(VERSION_TABLE);
                dbSelectCommand.Execute();
                while (dbSelectCommand.Read())
                {
                    set.Add(dbSelectCommand.GetInteger(VERSION_TABLE));
                }
            }

            return set.ToArray();
        }

        /// <summary>
        /// Loads the embedded script for one version and executes it inside a transaction. A
        /// missing resource throws at once; any failure while executing is rethrown as an
        /// InvalidOperationException that carries the translated text plus all nested exception
        /// messages.
        /// </summary>
        private static void UpdateSchemaToVersion(int version)
        {
            string resourcePrefix = "SolneTec.DatabaseLayer.SchemaUpdater.";
            // Example: version 7 on MySQL gives the resource
            // "SolneTec.DatabaseLayer.SchemaUpdater.MySql.update_db007.sql"; on other backends the
            // "MySql." segment is left out.
            string scriptFileName = "update_db" + version.ToString("000") + ".sql";
            if (DataCommandFactory.Instance.IsMySQL)
            {
                resourcePrefix += "MySql.";
            }

            // The first exception argument is a developer message and the second a translated
            // message; both name the full resource path.
            Stream stream = Tools.StreamFromEmbeddedResource(resourcePrefix + scriptFileName);
            if (stream == null)
            {
                throw new IxmemexException("Stream is null. Probably forgotten to embed resource '" + resourcePrefix + scriptFileName + "'.", Internationalization.I.T("Probleem bij updaten van de database. Ixmemex probeert database update {0} uit te voeren maar heeft het updatescript '{1}' niet gevonden.", version, resourcePrefix + scriptFileName));
            }

            try
            {
                // Raised to 300 seconds because a single script may run long statements; the
                // finally block resets it to 0 whether or not the script succeeds.
                DataCommandFactory.Instance.CommandTimeoutSeconds = 300;
                DataCommandFactory.Instance.BeginTransaction();
                DataCommandFactory.Instance.ExecuteStream(stream);
                DataCommandFactory.Instance.CommitTransaction();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(Internationalization.I.T("Probleem bij updaten van de database. Ixmemex probeert database updatescript '{0}' uit te voeren maar constateert de volgende foutmelding:", resourcePrefix + scriptFileName) + Environment.NewLine + ex.AllMessages(Environment.NewLine));
            }
            finally
            {
                DataCommandFactory.Instance.CommandTimeoutSeconds = 0;
            }
        }

        /// <summary>
        /// Runs the data-correction steps in a fixed order, then records the assembly version and
        /// time that gate the next run. The steps run at most once per new assembly version, or
        /// again once 24 hours have passed since the last run. The running flag guards against
        /// parallel runs with the same 30-minute window as UpdateSchema.
        /// </summary>
        public static void UpdateValues(IInformUser progressMessage)
        {
            bool @bool = Configuration.Instance.GetSettingAsBoolean("UpdateValuesIsRunning", false);
            string setting = Configuration.Instance.GetSettingAsString("LastUpdateVersion", "0.0.0.1");
            DateTime setting2 = Configuration.Instance.GetSettingAsDateTime("LastUpdateTime", new DateTime(2000, 1, 1));
            TimeSpan timeSpan = Tools.GetServerTime() - setting2;
            if (@bool && timeSpan.TotalMinutes < 30.0)
            {
                return;
            }

            if ((!Tools.IsVersion(setting) || !(Assembly.GetExecutingAssembly().GetName().Version > new Version(setting))) && timeSpan.TotalHours < 24.0)
            {
                return;
            }

            Configuration.Instance.SetOfficeSetting("UpdateValuesIsRunning", value: true);
            CorrectCharacterSetAndCollation();
            progressMessage.Text = Internationalization.I.T("Aanmaken standaard afkortingen voor tijdregels, verschotten en agenda.");
            CreateInitialAdministration.AddDefaultAbbreviations();
            // SetTimeWritingGroups runs with an empty translated progress text.
            progressMessage.Text = Internationalization.I.T("");
            CreateInitialAdministration.SetTimeWritingGroups();
            progressMessage.Text = Internationalization.I.T("Bijwerken voorschotadministratie (tabellen FixedTurnover en Reminders).");
            CalculateRetainersAmountLeft();
            progressMessage.Text = Internationalization.I.T("Corrigeren datum van met kalender ingevoerde datum.");
            UpdateDateOnlyColumns();
            progressMessage.Text = Internationalization.I.T("Bijwerken beschikbare relatierollen (tabel Roles).");
            UpdateDefaultRoles();
            progressMessage.Text = Internationalization.I.T("Bijwerken e-mailadressen voor elektronisch factureren.");
            UpdateEmailForElectronicBilling();
            progressMessage.Text = Internationalization.I.T("Bijwerken 'niet herinneren' status voor declaraties (kolom InvoicesDoNotRemind).");
            UpdateDoNotRemindColumn();
            progressMessage.Text = Internationalization.I.T("Bijwerken status van tijdregels in insolventiedossiers (kolom ActivitiesInsolvencyStatus).");
            ConsistencyTools.UpdateInsolvencyStatus();
            progressMessage.Text = Internationalization.I.T("Bijwerken relatiesoort (kolom ClientsType).");
            UpdateClientType();
            progressMessage.Text = Internationalization.I.T("Bijwerken declaraties verzonden aan Raad voor Rechtsbijstand (kolom InvoicesClientGUID).");
            UpdateInvoicesToLegalAidBoard();
            progressMessage.Text = Internationalization.I.T("Verwijder contactinformatie van verwijderde contactpersonen.");
            UpdateContactInformationForDeletedPersons();
            progressMessage.Text = Internationalization.I.T("Bezig met opslaan van standaard afsluitende zinnen.");
            // UpdateDefaultClosingSentences fills sentences for at most 10 invoices per call;
            // FixConceptTextOnClosingSentences then replaces the placeholder in sentences stored
            // for final invoices.
            UpdateDefaultClosingSentences();
            FixConceptTextOnClosingSentences();
            progressMessage.Text = Internationalization.I.T("Bezig met bijwerken van ingestelde standaard zinnen.");
            UpdateSettingsInvoiceSentences();
            progressMessage.Text = Internationalization.I.T("Vervangen code [%t.variouscases%] in declaraties.");
            ReplaceCodeVariousCasesInFinalInvoices();
            progressMessage.Text = Internationalization.I.T("Bijwerken betalingstermijn voor declaraties.");
            UpdateInvoicesPayWithinDays();
            progressMessage.Text = Internationalization.I.T("Bijwerken kolom HourRatesLawyerGUID.");
            SetHourRatesLawyerGuidEmptyIfNull();
            progressMessage.Text = Internationalization.I.T("Update e-mailinstellingen.");
            UpdateEmailSettings();
            progressMessage.Text = Internationalization.I.T("Sla pdf-achtergrond op in database.");
            UpdatePdfBackgroundSettings();
            progressMessage.Text = Internationalization.I.T("Verwijderen oude logregels.");
            DeleteOutdatedLogs();
            progressMessage.Text = Internationalization.I.T("Corrigeer resterend voorschotbedrag.");
            SetRemainingAmount();
            progressMessage.Text = Internationalization.I.T("Controle versleuteling van opgeslagen wachtwoorden.");
            EncryptConfigurationData();
            progressMessage.Text = Internationalization.I.T("Verwijder voorloop- en volgspaties uit naam tariefbeleid.");
            RemoveLeadingAndTrailingSpacesFromFeePolicyNames();
            progressMessage.Text = Internationalization.I.T("Verwijder voorloop- en volgspaties uit advocaatnaam.");
            RemoveLeadingAndTrailingSpacesFromLawyerNames();
            progressMessage.Text = Internationalization.I.T("Verwijder voorloop- en volgspaties uit dossiernaam.");
            RemoveLeadingAndTrailingSpacesFromCaseNames();
            progressMessage.Text = Internationalization.I.T("Identificatiemomenten kopiëren van Wwft velden naar nieuw tabblad Identificatie.");
            MoveWwftDataFromTableWwftDocumentsToClientIdentification();
            progressMessage.Text = Internationalization.I.T("Vervang One Drive omgevingsvariabelen.");
            ReplaceOneDriveEnvironmentVariables();
            progressMessage.Text = Internationalization.I.T("Vul startdatum van abonnementen.");
            SetCasesStartDateSubscription();
            progressMessage.Text = Internationalization.I.T("Type ingelezen betaling overzetten.");
            UpdatePaymentTypeForSynchronizedPayments();
            UpdateLastVersionAndTime();
            Configuration.Instance.SetOfficeSetting("UpdateValuesIsRunning", value: false);
        }

        /// <summary>
        /// MySQL only: sets the schema's default character set and collation to latin1 /
        /// latin1_general_ci when either one differs. When information_schema has no row for the
        /// current database name, the method does nothing.
        /// </summary>
        private static void CorrectCharacterSetAndCollation()
        {
            if (DataCommandFactory.Instance.Backend != DataCommandFactoryBase.DatabaseBackend.MySQL)
            {
                return;
            }

            string characterSetName;
            string collationName;
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.TableName = "information_schema.SCHEMATA";
                dbSelectCommand.AddField("DEFAULT_CHARACTER_SET_NAME");
                dbSelectCommand.AddField("DEFAULT_COLLATION_NAME");
                // Filters on the connection's configured database name, so only the schema this
                // factory is connected to is checked.
                dbSelectCommand.Where.AddWhere("SCHEMA_NAME", DataCommandFactory.Instance.Database);
                dbSelectCommand.Execute();
                if (!dbSelectCommand.Read())
                {
                    return;
                }

                characterSetName = dbSelectCommand.GetString("DEFAULT_CHARACTER_SET_NAME");
                collationName = dbSelectCommand.GetString("DEFAULT_COLLATION_NAME");
            }

            // Altering the database changes only the defaults for tables created later; existing
            // tables and columns are not converted by this statement.
            if (!"latin1".Equals(characterSetName) || !"latin1_general_ci".Equals(collationName))
            {
                DataCommandFactory.Instance.ExecuteCommand("ALTER DATABASE " + DataCommandFactory.Instance.Database + " CHARACTER SET latin1 COLLATE latin1_general_ci");
            }
        }

        /// <summary>
        /// Recreates the views from one embedded script chosen by backend; cloud databases
        /// additionally get two extra views from separate MySQL scripts, which run after the main
        /// script.
        /// </summary>
        internal static void RefreshAllViews()
        {
            string fileName = string.Empty;
            if (DataCommandFactory.Instance.IsMicrosoftSQL)
            {
                fileName = "SolneTec.DatabaseLayer.SchemaUpdater.RefreshAllViews.sql";
            }
            else if (DataCommandFactory.Instance.IsMySQL)
            {
                fileName = "SolneTec.DatabaseLayer.SchemaUpdater.MySql.create_views.sql";
            }

            DataCommandFactory.Instance.ExecuteStream(Tools.StreamFromEmbeddedResource(fileName));
            if (DataCommandFactory.Instance.IsCloudDatabase)
            {
                DataCommandFactory.Instance.ExecuteStream(Tools.StreamFromEmbeddedResource("SolneTec.DatabaseLayer.SchemaUpdater.MySql.create_epona_view.sql"));
                DataCommandFactory.Instance.ExecuteStream(Tools.StreamFromEmbeddedResource("SolneTec.DatabaseLayer.SchemaUpdater.MySql.create_redcactus_view.sql"));
            }
        }

        /// <summary>
        /// Sets the invoice do-not-remind column to 0 wherever it is NULL; column names are formed
        /// by prefixing the CRUD table name to the entity's DatabaseField, the same pattern used
        /// throughout this class.
        /// </summary>
        private static void UpdateDoNotRemindColumn()
        {
            using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
            string tableName = InvoiceCrud.Instance.TableName;
            InvoiceData invoiceData = new InvoiceData();
            dbUpdateCommand.TableName = tableName;
            dbUpdateCommand.AddValue(tableName + invoiceData.DoNotRemind.DatabaseField, 0);
            dbUpdateCommand.Where.AddWhereIsNull(tableName + invoiceData.DoNotRemind.DatabaseField);
            dbUpdateCommand.Execute();
        }

        /// <summary>
        /// Fills the client billing e-mail address from the client's electronic-billing contact
        /// information entries, joining several addresses with ", ". NULL addresses are first
        /// turned into empty strings so that the "empty" condition in the later queries matches
        /// them. Only clients that send PDF invoices and still have an empty billing address are
        /// touched. The commit runs in finally, so it happens on every exit path.
        /// </summary>
        private static void UpdateEmailForElectronicBilling()
        {
            DataCommandFactory.Instance.BeginTransaction();
            try
            {
                string tableName = ContactInformationCrud.Instance.TableName;
                string tableName2 = ClientCrud.Instance.TableName;
                ContactInformationData contactInformationData = new ContactInformationData();
                ClientData clientData = new ClientData();
                using (IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
                {
                    dbUpdateCommand.TableName = tableName2;
                    dbUpdateCommand.AddValue(tableName2 + clientData.BillingEmailAddress.DatabaseField, string.Empty);
                    dbUpdateCommand.Where.AddWhereIsNull(tableName2 + clientData.BillingEmailAddress.DatabaseField);
                    dbUpdateCommand.Execute();
                }

                Dictionary<Guid, string> dictionary = new Dictionary<Guid, string>();
                using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    dbSelectCommand.TableName = tableName;
                    dbSelectCommand.AddField(tableName + contactInformationData.ClientId.DatabaseField);
                    dbSelectCommand.AddField(tableName + contactInformationData.Data.DatabaseField);
                    dbSelectCommand.Where.AddWhere(tableName + contactInformationData.Type.DatabaseField, ContactInformationTypeEnumeration.ElectronicBilling);
                    // Restricts contact rows to clients whose GUID appears in the Clients table
                    // with SendPdfInvoice true and an empty billing address.
                    dbSelectCommand.Where.AddWhereIn(tableName + contactInformationData.ClientId.DatabaseField, tableName2, tableName2 + "GUID", new WhereClause.Condition
                    {
                        FieldName = tableName2 + clientData.SendPdfInvoice.DatabaseField,
                        Value = true
                    }, new WhereClause.Condition
                    {
                        FieldName = tableName2 + clientData.BillingEmailAddress.DatabaseField,
                        Value = string.Empty
                    });
                    // Ordering by client id is what lets the loop below group consecutive rows by
                    // client in a single pass.
                    dbSelectCommand.AddOrderByField(tableName + contactInformationData.ClientId.DatabaseField);
                    dbSelectCommand.Execute();
                    Guid empty = Guid.Empty;
                    string text = string.Empty;
                    while (dbSelectCommand.Read())
                    {
                        Guid guid = dbSelectCommand.GetGuid(tableName + contactInformationData.ClientId.DatabaseField);
                        string @string = dbSelectCommand.GetString(tableName + contactInformationData.Data.DatabaseField);
                        // Grouping by runs of equal client id. Example: rows (A,"x"), (A,"y"),
                        // (B,"z") produce {Empty:"", A:"x, y", B:"z"}. The first row always
                        // flushes the initial Guid.Empty key with an empty string.
                        if (empty == guid)
                        {
                            text = text + ", " + @string;
                        }
                        else
                        {
                            dictionary.Add(empty, text);
                            text = @string;
                            empty = guid;
                        }
                    }

                    dictionary.Add(empty, text);
                }

                dictionary.Remove(Guid.Empty);
                foreach (KeyValuePair<Guid, string> item in dictionary)
                {
                    using IDbUpdateCommand dbUpdateCommand2 = DataCommandFactory.Instance.GetUpdateDataCommand();
                    dbUpdateCommand2.TableName = tableName2;
                    dbUpdateCommand2.AddValue(tableName2 + clientData.BillingEmailAddress.DatabaseField, item.Value);
                    dbUpdateCommand2.Where.AddWhere(tableName2 + "GUID", item.Key);
                    // Repeating the empty-address condition means an address filled in after the
                    // select is not overwritten.
                    dbUpdateCommand2.Where.AddWhere(tableName2 + clientData.BillingEmailAddress.DatabaseField, string.Empty);
                    dbUpdateCommand2.Execute();
                }
            }
            finally
            {
                DataCommandFactory.Instance.CommitTransaction();
            }
        }

        private static void UpdateDefaultRoles()
        {
            DataCommandFactory.Instance.BeginTransaction();
            try
            {
                Dictionary<int, Tuple<string, string>> dictionary = new Dictionary<int, Tuple<string, string>>();
                dictionary.Add(0, new Tuple<string, string>("cliënt", "cl"));
                dictionary.Add(1, new Tuple<string, string>("wederpartij", "wp"));
                dictionary.Add(2, new Tuple<string, string>("advocaat wederpartij", "advwp"));
                dictionary.Add(3, new Tuple<string, string>("debiteur", "deb"));
                dictionary.Add(4, new Tuple<string, string>("rechtbank", "rb"));
                dictionary.Add(5, new Tuple<string, string>("debiteur van cliënt", "debvancl"));
                bool defaultRolesDiffer = false;
                RoleFilter roleFilter = new RoleFilter();
                roleFilter.IsCustomizedRole = Trivalent.False;
                // Sorting by number lets the loop compare the n-th role with entry n of the
                // dictionary.
                IEnumerator<RoleData> enumerator = (from roleData in RoleCrud.Instance.ReadList(roleFilter)
                                                    orderby roleData.Number.Value
                                                    select roleData).GetEnumerator();
                for (int i = 0; i <= 5; i++)
                {
                    if (!enumerator.MoveNext() || enumerator.Current.Number.Value != i || enumerator.Current.Name.Value != dictionary[i].Item1 || enumerator.Current.Code.Value != dictionary[i].Item2)
                    {
                        defaultRolesDiffer = true;
                        break;
                    }
                }

                if (!defaultRolesDiffer)
                {
                    return;
                }

                RoleCrud.Instance.Delete(roleFilter);
                foreach (KeyValuePair<int, Tuple<string, string>> item in dictionary)
                {
                    RoleData roleData2 = RoleCrud.Instance.Create();
                    roleData2.Number.Value = item.Key;
                    roleData2.Name.Value = item.Value.Item1;
                    roleData2.Code.Value = item.Value.Item2;
                    RoleCrud.Instance.Write(roleData2);
                }
            }
            finally
            {
                DataCommandFactory.Instance.CommitTransaction();
            }
        }

        /// <summary>
        /// Repairs the links between FixedTurnover rows of type 5 and their retainers, merges
        /// duplicate retainers per invoice, and then recalculates amounts through
        /// RetainerCrud.ResetAmountLeft. All steps share one transaction that is committed in
        /// finally.
        /// </summary>
        private static void CalculateRetainersAmountLeft()
        {
            DataCommandFactory.Instance.BeginTransaction();
            try
            {
                using (IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand())
                {
                    // A multi-table update: it links each type-5, not-deleted turnover row that
                    // has no retainer yet to the retainer with the same invoice GUID. The raw
                    // expressions are passed as-is to the command builder.
                    dbUpdateCommand.TableName = "FixedTurnover, Retainers";
                    dbUpdateCommand.AddValue("FixedTurnoverRetainerGUID=RetainersGUID");
                    dbUpdateCommand.Where.AddWhere("FixedTurnoverInvoiceGUID=RetainersInvoiceGUID");
                    dbUpdateCommand.Where.AddWhere("FixedTurnoverType", 5);
                    dbUpdateCommand.Where.AddWhere("FixedTurnoverIsDeleted", false);
                    dbUpdateCommand.Where.AddWhere("FixedTurnoverRetainerGUID", Guid.Empty);
                    dbUpdateCommand.Execute();
                }

                using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    dbSelectCommand.TableName = "FixedTurnover";
                    dbSelectCommand.AddField("FixedTurnoverGUID");
                    dbSelectCommand.AddField("FixedTurnoverDebetGUID");
                    dbSelectCommand.Where.AddWhere("FixedTurnoverType", 5);
                    dbSelectCommand.Where.AddWhere("FixedTurnoverRetainerGUID", Guid.Empty);
                    dbSelectCommand.Where.AddWhere("FixedTurnoverDebetGUID", Guid.Empty, DbFieldComparer.NotEqualTo);
                    dbSelectCommand.Execute();
                    while (dbSelectCommand.Read())
                    {
                        Guid guid = dbSelectCommand.GetGuid("FixedTurnoverGUID");
                        Guid guid2 = dbSelectCommand.GetGuid("FixedTurnoverDebetGUID");
                        Guid value;
                        // The inner select opens a second command while the outer reader is still
                        // reading, so the backend connection must allow more than one open reader
                        // at a time.
                        using (IDbSelectCommand dbSelectCommand2 = DataCommandFactory.Instance.GetSelectDataCommand())
                        {
                            dbSelectCommand2.TableName = "FixedTurnover";
                            dbSelectCommand2.AddField("FixedTurnoverRetainerGUID");
                            dbSelectCommand2.Where.AddWhere("FixedTurnoverGUID", guid2);
                            dbSelectCommand2.Execute();
                            if (!dbSelectCommand2.Read())
                            {
                                continue;
                            }

                            value = dbSelectCommand2.GetGuid("FixedTurnoverRetainerGUID");
                        }

                        using IDbUpdateCommand dbUpdateCommand2 = DataCommandFactory.Instance.GetUpdateDataCommand();
                        dbUpdateCommand2.TableName = "FixedTurnover";
                        dbUpdateCommand2.Where.AddWhere("FixedTurnoverGUID", guid);
                        dbUpdateCommand2.AddValue("FixedTurnoverRetainerGUID", value);
                        dbUpdateCommand2.Execute();
                    }
                }

                Guid guid3 = Guid.Empty;
                Guid guid4 = Guid.Empty;
                Guid guid5 = Guid.Empty;
                Guid guid6 = Guid.Empty;
                Dictionary<Guid, Guid> dictionary = null;
                using (IDbSelectCommand dbSelectCommand3 = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    // Selects retainers of invoices that exist in Invoices and have more than one
                    // retainer, ordered by invoice, so that each invoice's retainers come out as
                    // one consecutive block.
                    dbSelectCommand3.Execute("SELECT\r\n                        RetainersGUID, RetainersInvoiceGUID\r\n                    FROM\r\n                        Retainers\r\n                    WHERE\r\n                        RetainersInvoiceGUID in (SELECT RetainersInvoiceGUID\r\n                                                   FROM Retainers, Invoices\r\n                                                  WHERE RetainersInvoiceGUID=InvoicesGUID\r\n                                               GROUP BY RetainersInvoiceGUID\r\n                                                 HAVING COUNT(*)>1)\r\n                    ORDER BY\r\n                        RetainersInvoiceGUID");
                    if (dbSelectCommand3.Read())
                    {
                        dictionary = new Dictionary<Guid, Guid>();
                        guid6 = dbSelectCommand3.GetGuid("RetainersGUID");
                        guid5 = dbSelectCommand3.GetGuid("RetainersInvoiceGUID");
                        while (dbSelectCommand3.Read())
                        {
                            guid3 = dbSelectCommand3.GetGuid("RetainersGUID");
                            guid4 = dbSelectCommand3.GetGuid("RetainersInvoiceGUID");
                            if (guid4 == guid5)
                            {
                                dictionary.Add(guid3, guid6);
                                continue;
                            }

                            guid5 = guid4;
                            guid6 = guid3;
                        }
                    }
                }

                // The dictionary stays null when the query returned no rows; it can also be
                // non-null but empty, in which case the loop and the delete below match nothing.
                if (dictionary != null)
                {
                    foreach (KeyValuePair<Guid, Guid> item in dictionary)
                    {
                        using IDbUpdateCommand dbUpdateCommand3 = DataCommandFactory.Instance.GetUpdateDataCommand();
                        dbUpdateCommand3.TableName = FixedTurnoverCrud.Instance.TableName;
                        dbUpdateCommand3.AddValue("FixedTurnoverRetainerGUID", item.Value);
                        dbUpdateCommand3.Where.AddWhere("FixedTurnoverRetainerGUID", item.Key);
                        dbUpdateCommand3.Execute();
                    }

                    using (IDbDeleteCommand dbDeleteCommand = DataCommandFactory.Instance.GetDeleteDataCommand())
                    {
                        dbDeleteCommand.TableName = RetainerCrud.Instance.TableName;
                        dbDeleteCommand.Where.AddWhere(RetainerCrud.Instance.TableName + "GUID", dictionary.Keys);
                        dbDeleteCommand.Execute();
                    }
                }

                RetainerCrud.ResetAmountLeft(Guid.Empty);
            }
            finally
            {
                DataCommandFactory.Instance.CommitTransaction();
            }
        }

        /// <summary>
        /// For reminder lines with no amount yet, stores the invoice total minus the non-deleted
        /// payments dated on or before the invoice date. Example: total 1000 with payments of 200
        /// and 100 on or before that date gives 700; with no such payments ISNULL yields 0 and the
        /// amount equals the total.
        /// </summary>
        private static void SetRemainingAmount()
        {
            string text;
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.TableName = "Payments";
                dbSelectCommand.AddSum("PaymentsAmount");
                dbSelectCommand.Where.AddWhere("PaymentsInvoiceGUID = InvoicesGUID");
                dbSelectCommand.Where.AddWhere("PaymentsIsDeleted = 0");
                dbSelectCommand.Where.AddWhere("PaymentsDate <= InvoicesDate");
                // The select command is used only to build the SQL text of a correlated subquery;
                // it is never executed. Its InvoicesGUID and InvoicesDate references resolve
                // against the Invoices table of the outer update.
                text = "ISNULL((" + dbSelectCommand.CommandText + "),0)";
            }

            using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
            // The joined table list makes InvoicesTotal and the subquery's Invoices columns
            // available; the join is done by the first where condition.
            dbUpdateCommand.TableName = "RemindInvoicesOnInvoice, Invoices";
            dbUpdateCommand.AddValue("RemindInvoicesOnInvoiceAmount = InvoicesTotal - " + text);
            dbUpdateCommand.Where.AddWhere("RemindInvoicesOnInvoiceReminderInvoiceGUID=InvoicesGUID");
            dbUpdateCommand.Where.AddWhereIsNull("RemindInvoicesOnInvoiceAmount");
            dbUpdateCommand.Execute();
        }

        /// <summary>
        /// Runs the backend-specific indexes.sql script in one transaction. It works like
        /// UpdateSchemaToVersion but keeps the current command timeout and records no version.
        /// </summary>
        public static void UpdateIndexes()
        {
            string resourcePrefix = "SolneTec.DatabaseLayer.SchemaUpdater.";
            string scriptFileName = "indexes.sql";
            if (DataCommandFactory.Instance.IsMySQL)
            {
                resourcePrefix += "MySql.";
            }

            Stream stream = Tools.StreamFromEmbeddedResource(resourcePrefix + scriptFileName);
            if (stream == null)
            {
                throw new IxmemexException("Stream is null. Probably forgotten to embed resource '" + resourcePrefix + scriptFileName + "'.", Internationalization.I.T("Probleem bij updaten van de database."));
            }

            try
            {
                DataCommandFactory.Instance.BeginTransaction();
                DataCommandFactory.Instance.ExecuteStream(stream);
                DataCommandFactory.Instance.CommitTransaction();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(Internationalization.I.T("Probleem bij updaten van de indexen. Ixmemex probeert database updatescript '{0}' uit te voeren maar constateert de volgende foutmelding:", resourcePrefix + scriptFileName) + Environment.NewLine + ex.AllMessages(Environment.NewLine));
            }
        }

        /// <summary>
        /// Strips the time part from a fixed list of date-only columns, all within one transaction
        /// that is committed in finally, even if a column update throws.
        /// </summary>
        public static void UpdateDateOnlyColumns()
        {
            DataCommandFactory.Instance.BeginTransaction();
            try
            {
                RemoveTimeFromDateColumn("Activities", "ActivitiesDate");
                RemoveTimeFromDateColumn("Disbursements", "DisbursementsDate");
                RemoveTimeFromDateColumn("Cases", "CasesVerdictDate");
                RemoveTimeFromDateColumn("RecofaReports", "RecofaReportsBeginDate");
                RemoveTimeFromDateColumn("RecofaReports", "RecofaReportsEndDate");
                RemoveTimeFromDateColumn("Deadlines", "DeadlinesDate");
                RemoveTimeFromDateColumn("HourRates", "HourRatesStartDate");
                RemoveTimeFromDateColumn("LegalAid", "LegalAidApplicationDate");
                RemoveTimeFromDateColumn("LegalAid", "LegalAidDecisionsDate");
                RemoveTimeFromDateColumn("Invoices", "InvoicesDate");
                RemoveTimeFromDateColumn("Reminders", "RemindersDate");
                RemoveTimeFromDateColumn("Payments", "PaymentsDate");
                RemoveTimeFromDateColumn("TimeReminders", "TimeRemindersStartDate");
                RemoveTimeFromDateColumn("OfficeCosts", "OfficeCostsStartDate");
                RemoveTimeFromDateColumn("EscrowAccount", "EscrowAccountDate");
            }
            finally
            {
                DataCommandFactory.Instance.CommitTransaction();
            }
        }

        /// <summary>
        /// Sets a column to midnight of its own date, but only for rows whose hour or minute is
        /// above 0. Example: 14:30 becomes 00:00 of the same day, while a value with only seconds
        /// set is left unchanged.
        /// </summary>
        private static void RemoveTimeFromDateColumn(string tableName, string columnName)
        {
            using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
            dbUpdateCommand.TableName = tableName;
            string dateOnlyExpression;
            string hourExpression;
            string minuteExpression;
            if (DataCommandFactory.Instance.IsMicrosoftSQL)
            {
                // DATEDIFF counts whole days from the base date 0 and DATEADD adds them back,
                // which removes the time on SQL Server; every other backend gets the MySQL
                // DATE/HOUR/MINUTE functions.
                dateOnlyExpression = "DATEADD(dd, 0, DATEDIFF(dd, 0, " + columnName + "))";
                hourExpression = "DATEPART(hour, " + columnName + ")";
                minuteExpression = "DATEPART(minute, " + columnName + ")";
            }
            else
            {
                dateOnlyExpression = "DATE(" + columnName + ")";
                hourExpression = "HOUR(" + columnName + ")";
                minuteExpression = "MINUTE(" + columnName + ")";
            }

            dbUpdateCommand.AddValue(columnName + " = " + dateOnlyExpression);
            dbUpdateCommand.Where.AddWhereOr(hourExpression + " > 0", minuteExpression + " > 0");
            dbUpdateCommand.Execute();
        }

        private static void UpdateLastVersionAndTime()
        {
            Configuration.Instance.SetOfficeSetting("LastUpdateVersion", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            Configuration.Instance.SetOfficeSetting("LastUpdateTime", Tools.GetServerTime());
        }

        /// <summary>
        /// Fills a missing (NULL or zero) client type using three ordered updates, then corrects
        /// one case. Clients with contact persons become CompanyManyContacts; those without but
        /// with a company name become CompanyOneContact; those with neither become PrivatePerson.
        /// The fourth update turns CompanyOneContact clients with no company name and no contact
        /// persons into PrivatePerson, including clients classified that way earlier.
        /// </summary>
        private static void UpdateClientType()
        {
            DataCommandFactory.Instance.BeginTransaction();
            try
            {
                // Each update sets a value only where the type is still NULL or zero, so the order
                // of the first three decides which rule wins, and a type set by one update is not
                // changed by the next.
                IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
                dbUpdateCommand.TableName = "Clients";
                dbUpdateCommand.AddValue("ClientsType", ClientType.CompanyManyContacts);
                dbUpdateCommand.Where.AddWhereIsNullOrZero("ClientsType");
                dbUpdateCommand.Where.AddWhereIn("ClientsGUID", "ContactPersons", "ContactPersonsClientGUID");
                dbUpdateCommand.Execute();
                IDbUpdateCommand dbUpdateCommand2 = DataCommandFactory.Instance.GetUpdateDataCommand();
                dbUpdateCommand2.TableName = "Clients";
                dbUpdateCommand2.AddValue("ClientsType", ClientType.CompanyOneContact);
                dbUpdateCommand2.Where.AddWhereIsNullOrZero("ClientsType");
                dbUpdateCommand2.Where.AddWhereIsNotNullOrStringEmpty("ClientsCompanyName");
                dbUpdateCommand2.Where.AddWhereNotIn("ClientsGUID", "ContactPersons", "ContactPersonsClientGUID");
                dbUpdateCommand2.Execute();
                IDbUpdateCommand dbUpdateCommand3 = DataCommandFactory.Instance.GetUpdateDataCommand();
                dbUpdateCommand3.TableName = "Clients";
                dbUpdateCommand3.AddValue("ClientsType", ClientType.PrivatePerson);
                dbUpdateCommand3.Where.AddWhereIsNullOrZero("ClientsType");
                dbUpdateCommand3.Where.AddWhereIsNullOrStringEmpty("ClientsCompanyName");
                dbUpdateCommand3.Where.AddWhereNotIn("ClientsGUID", "ContactPersons", "ContactPersonsClientGUID");
                dbUpdateCommand3.Execute();
                IDbUpdateCommand dbUpdateCommand4 = DataCommandFactory.Instance.GetUpdateDataCommand();
                dbUpdateCommand4.TableName = "Clients";
                dbUpdateCommand4.AddValue("ClientsType", ClientType.PrivatePerson);
                dbUpdateCommand4.Where.AddWhere("ClientsType", ClientType.CompanyOneContact);
                dbUpdateCommand4.Where.AddWhereIsNullOrStringEmpty("ClientsCompanyName");
                dbUpdateCommand4.Where.AddWhereNotIn("ClientsGUID", "ContactPersons", "ContactPersonsClientGUID");
                dbUpdateCommand4.Execute();
            }
            finally
            {
                DataCommandFactory.Instance.CommitTransaction();
            }
        }

        /// <summary>
        /// Saves the legal-aid-board client record first, then reassigns to it every invoice that
        /// has a FixedTurnover row of type RvRTotaalVergoeding but another client. The select
        /// command opened by the using statement is not used in the block.
        /// </summary>
        private static void UpdateInvoicesToLegalAidBoard()
        {
            ClientLogic.LegalAidBoard.Save();
            using (DataCommandFactory.Instance.GetSelectDataCommand())
            {
                IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
                dbUpdateCommand.TableName = "Invoices, FixedTurnover";
                dbUpdateCommand.Where.AddWhere("FixedTurnoverInvoiceGUID=InvoicesGUID");
                dbUpdateCommand.Where.AddWhere("InvoicesClientGUID", ClientLogic.LegalAidBoardId, DbFieldComparer.NotEqualTo);
                dbUpdateCommand.Where.AddWhere("FixedTurnoverType", TurnoverType.RvRTotaalVergoeding);
                dbUpdateCommand.AddValue("InvoicesClientGUID", ClientLogic.LegalAidBoardId);
                dbUpdateCommand.Execute();
            }
        }

        /// <summary>
        /// Soft-deletes the contact information of every contact person already marked deleted. The
        /// select command is nested as a subquery into the update rather than executed on its own.
        /// </summary>
        private static void UpdateContactInformationForDeletedPersons()
        {
            IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
            dbUpdateCommand.TableName = "ContactInformation";
            dbUpdateCommand.AddValue("ContactInformationIsDeleted", value: true);
            IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand();
            dbSelectCommand.TableName = "ContactPersons";
            dbSelectCommand.AddField("ContactPersonsGUID");
            dbSelectCommand.Where.AddWhere("ContactPersonsIsDeleted", value: true);
            dbUpdateCommand.Where.AddWhereIn("ContactInformationContactPersonGUID", dbSelectCommand);
            dbUpdateCommand.Execute();
        }

        /// <summary>
        /// Replaces the literal text "CONCEPT" in the closing sentence of final, non-deleted
        /// invoices with the invoice's number. The changes are collected first and written
        /// afterwards, so no update runs while the reader is open.
        /// </summary>
        public static void FixConceptTextOnClosingSentences()
        {
            Dictionary<Guid, string> dictionary = new Dictionary<Guid, string>();
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.TableName = "Invoices";
                dbSelectCommand.AddField("InvoicesGUID");
                dbSelectCommand.AddField("InvoicesNumber");
                dbSelectCommand.AddField("InvoicesClosingSentence");
                dbSelectCommand.Where.AddWhere("InvoicesIsDeleted", false);
                dbSelectCommand.Where.AddWhere("InvoicesIsConcept", false);
                dbSelectCommand.Where.AddWhereContains("InvoicesClosingSentence", "CONCEPT");
                dbSelectCommand.Execute();
                while (dbSelectCommand.Read())
                {
                    Guid guid = dbSelectCommand.GetGuid("InvoicesGUID");
                    string @string = dbSelectCommand.GetString("InvoicesNumber");
                    string text = dbSelectCommand.GetString("InvoicesClosingSentence");
                    if (text.Contains("CONCEPT"))
                    {
                        text = text.Replace("CONCEPT", @string);
                        dictionary.Add(guid, text);
                    }
                }
            }

            foreach (KeyValuePair<Guid, string> item in dictionary)
            {
                using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
                dbUpdateCommand.TableName = "Invoices";
                dbUpdateCommand.Where.AddWhere("InvoicesGUID", item.Key);
                dbUpdateCommand.AddValue("InvoicesClosingSentence", item.Value);
                dbUpdateCommand.Execute();
            }
        }

        /// <summary>
        /// Generates and stores closing sentences for final invoices that use the default sentence
        /// but have none stored yet. The sentence text comes from
        /// FinalInvoice.GetDefaultClosingSentence with variables filled in by
        /// InvoiceLogic.SubstituteVariables.
        /// </summary>
        public static void UpdateDefaultClosingSentences()
        {
            List<Guid> list = new List<Guid>();
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.TableName = "Invoices";
                // At most 10 invoices are handled per call; the rest are picked up by later
                // UpdateValues runs, since filled rows no longer match the NULL condition.
                dbSelectCommand.Top = 10;
                dbSelectCommand.AddField("InvoicesGUID");
                dbSelectCommand.Where.AddWhereIsNull("InvoicesClosingSentence");
                dbSelectCommand.Where.AddWhere("InvoicesIsDeleted", false);
                dbSelectCommand.Where.AddWhere("InvoicesIsConcept", false);
                dbSelectCommand.Where.AddWhere("InvoicesIsDefaultClosingSentence", true);
                dbSelectCommand.Execute();
                while (dbSelectCommand.Read())
                {
                    list.Add(dbSelectCommand.GetGuid("InvoicesGUID"));
                }
            }

            if (!list.Any())
            {
                return;
            }

            FinalInvoiceList finalInvoiceList = new FinalInvoiceList();
            InvoiceFilter filter = new InvoiceFilter
            {
                InvoiceIds = list
            };
            finalInvoiceList.ReadList(filter);
            foreach (FinalInvoice item in finalInvoiceList)
            {
                string text = item.GetDefaultClosingSentence();
                text = InvoiceLogic.SubstituteVariables(item, text);
                using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
                dbUpdateCommand.TableName = "Invoices";
                dbUpdateCommand.Where.AddWhere("InvoicesGUID", item.Id);
                dbUpdateCommand.AddValue("InvoicesClosingSentence", text);
                dbUpdateCommand.Execute();
            }
        }

        /// <summary>
        /// Replaces the "[%t.variouscases%]" placeholder in the invoice Concerning field with a
        /// phrase in the invoice's language. Invoices with no language get the Dutch phrase.
        /// Invoices with a language code not in the dictionary keep the placeholder.
        /// </summary>
        public static void ReplaceCodeVariousCasesInFinalInvoices()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                { "en", "various matters" },
                { "en-US", "various matters" },
                { "en-GB", "various matters" },
                { "fr", "divers dossiers" },
                { "es", "varios expedientes" },
                { "de", "verschiedene Dossiers" },
                { "nl", "diverse dossiers" },
                { "X-unknown", "diverse dossiers" }
            };
            DataCommandFactory.Instance.BeginTransaction();
            try
            {
                foreach (KeyValuePair<string, string> item in dictionary)
                {
                    using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
                    dbUpdateCommand.TableName = "Invoices";
                    dbUpdateCommand.Where.AddWhere("InvoicesConcerning", "[%t.variouscases%]");
                    dbUpdateCommand.Where.AddWhere("InvoicesLanguage", item.Key);
                    dbUpdateCommand.AddValue("InvoicesConcerning", item.Value);
                    dbUpdateCommand.Execute();
                }

                using IDbUpdateCommand dbUpdateCommand2 = DataCommandFactory.Instance.GetUpdateDataCommand();
                // Runs after the per-language updates, and only for rows whose language is NULL or
                // empty.
                dbUpdateCommand2.TableName = "Invoices";
                dbUpdateCommand2.Where.AddWhere("InvoicesConcerning", "[%t.variouscases%]");
                dbUpdateCommand2.Where.AddWhereIsNullOrStringEmpty("InvoicesLanguage");
                dbUpdateCommand2.AddValue("InvoicesConcerning", dictionary["nl"]);
                dbUpdateCommand2.Execute();
            }
            finally
            {
                DataCommandFactory.Instance.CommitTransaction();
            }
        }

        /// <summary>
        /// Fills InvoicesPayWithinDays wherever it is NULL, using the number of days that
        /// InvoiceLogic.GetDaysFromClosingSentence derives from the closing sentence and the
        /// client. Values are read first and written afterwards in one transaction.
        /// </summary>
        public static void UpdateInvoicesPayWithinDays()
        {
            DataCommandFactory.Instance.BeginTransaction();
            try
            {
                Dictionary<Guid, int> dictionary = new Dictionary<Guid, int>();
                using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    dbSelectCommand.TableName = "Invoices";
                    dbSelectCommand.AddField("InvoicesGUID");
                    dbSelectCommand.AddField("InvoicesClientGUID");
                    dbSelectCommand.AddField("InvoicesClosingSentence");
                    dbSelectCommand.Where.AddWhereIsNull("InvoicesPayWithinDays");
                    dbSelectCommand.Execute();
                    while (dbSelectCommand.Read())
                    {
                        Guid guid = dbSelectCommand.GetGuid("InvoicesGUID");
                        Guid guid2 = dbSelectCommand.GetGuid("InvoicesClientGUID");
                        int daysFromClosingSentence = InvoiceLogic.GetDaysFromClosingSentence(dbSelectCommand.GetString("InvoicesClosingSentence"), guid2);
                        dictionary.Add(guid, daysFromClosingSentence);
                    }
                }

                foreach (KeyValuePair<Guid, int> item in dictionary)
                {
                    using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
                    dbUpdateCommand.TableName = "Invoices";
                    dbUpdateCommand.AddValue("InvoicesPayWithinDays", item.Value);
                    dbUpdateCommand.Where.AddWhere("InvoicesGUID", item.Key);
                    dbUpdateCommand.Execute();
                }
            }
            finally
            {
                DataCommandFactory.Instance.CommitTransaction();
            }
        }

        /// <summary>
        /// Removes log rows older than 60 days, then caps the log rows of one component at 10000.
        /// </summary>
        private static void DeleteOutdatedLogs()
        {
            DeleteLogOlderThan60Days();
            KeepAtMost10000ApacheSolrLogs();
        }

        private static void DeleteLogOlderThan60Days()
        {
            using IDbDeleteCommand dbDeleteCommand = DataCommandFactory.Instance.GetDeleteDataCommand();
            dbDeleteCommand.TableName = LogCrud.Instance.TableName;
            // The cut-off uses the local clock of the machine running this code, not
            // Tools.GetServerTime as the other time checks in this class do.
            dbDeleteCommand.Where.AddWhere("LogsTimestamp", DateTime.Now.AddDays(-60.0), DbFieldComparer.SmallerThan);
            dbDeleteCommand.Execute();
        }

        /// <summary>
        /// Keeps the 10000 newest log rows of the component named by LogLogic.Component.ApacheSolr.
        /// With exactly 10000 rows the method goes on, but both branches then delete nothing.
        /// </summary>
        private static void KeepAtMost10000ApacheSolrLogs()
        {
            string tableName = LogCrud.Instance.TableName;
            string componentName = LogLogic.GetComponentName(LogLogic.Component.ApacheSolr);
            using IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand();
            dbSelectCommand.TableName = tableName;
            dbSelectCommand.AddCount("LogsGUID");
            dbSelectCommand.Where.AddWhere("LogsComponent", LogLogic.GetComponentName(LogLogic.Component.ApacheSolr));
            int numberOfLogs = Convert.ToInt32(dbSelectCommand.ExecuteScalar());
            if (numberOfLogs < 10000)
            {
                return;
            }

            // SQL Server: deletes every row of the component that is not among the 10000 newest by
            // timestamp, selected through a TOP subquery. Backends that are neither SQL Server nor
            // MySQL delete nothing.
            if (DataCommandFactory.Instance.IsMicrosoftSQL)
            {
                using IDbDeleteCommand dbDeleteCommand = DataCommandFactory.Instance.GetDeleteDataCommand();
                using IDbSelectCommand dbSelectCommand2 = DataCommandFactory.Instance.GetSelectDataCommand();
                dbSelectCommand2.TableName = tableName;
                dbSelectCommand2.Top = 10000;
                dbSelectCommand2.AddOrderByField("LogsTimestamp", ascending: false);
                dbSelectCommand2.AddField("LogsGUID");
                dbSelectCommand2.Where.AddWhere("LogsComponent", componentName);
                dbDeleteCommand.TableName = tableName;
                dbDeleteCommand.Where.AddWhere("LogsComponent", componentName);
                dbDeleteCommand.Where.AddWhereNotIn("LogsGUID", dbSelectCommand2);
                dbDeleteCommand.Execute();
            }
            else if (DataCommandFactory.Instance.IsMySQL)
            {
                // MySQL: deletes the surplus oldest rows directly. Example: 12500 rows gives LIMIT
                // 2500, which leaves the newest 10000.
                int numberOfLogsToDelete = numberOfLogs - 10000;
                string command = $"DELETE FROM {tableName} WHERE LogsComponent='{componentName}' ORDER BY LogsTimestamp LIMIT {numberOfLogsToDelete};";
                DataCommandFactory.Instance.ExecuteCommand(command);
            }
        }

        /// <summary>
        /// Runs once: if any office setting key starts with "ClosingDisbursementsOnly", the
        /// migration counts as done. Otherwise each per-language sentence setting is seeded from
        /// the older setting it replaces, for every Language value except 0.
        /// </summary>
        private static void UpdateSettingsInvoiceSentences()
        {
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.TableName = "OfficeConfiguration";
                dbSelectCommand.AddField("OfficeConfigurationGUID");
                dbSelectCommand.Where.AddWhereStartsWith("OfficeConfigurationKey", "ClosingDisbursementsOnly");
                dbSelectCommand.Execute();
                if (dbSelectCommand.Read())
                {
                    return;
                }
            }

            foreach (Language value in Enum.GetValues(typeof(Language)))
            {
                if (value != 0)
                {
                    CheckAndUpdateSetting("IntroductionSubscription", "IntroductionFixedFee", value);
                    CheckAndUpdateSetting("ClosingDisbursementsOnly", "ClosingDefaultInvoice", value);
                    CheckAndUpdateSetting("ClosingSubscription", "ClosingDefaultInvoice", value);
                }
            }
        }

        /// <summary>
        /// Copies the old key's text for that language into the new key only when the new key's
        /// text is empty or whitespace. The stored key is the new key followed by the language's
        /// RFC 4646 tag, which is the form GetSettingAsLanguageString is expected to read back.
        /// </summary>
        private static void CheckAndUpdateSetting(string keyNew, string keyOld, Language language)
        {
            if (string.IsNullOrEmpty(Configuration.Instance.GetSettingAsLanguageString(keyNew, language).Trim()))
            {
                string rFC = LanguageTools.Instance.GetRFC4646(language);
                Configuration.Instance.SetOfficeSetting(keyNew + rFC, Configuration.Instance.GetSettingAsLanguageString(keyOld, language));
            }
        }

        /// <summary>
        /// Turns NULL lawyer GUIDs in hour rates into Guid.Empty.
        /// </summary>
        private static void SetHourRatesLawyerGuidEmptyIfNull()
        {
            using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
            dbUpdateCommand.TableName = "HourRates";
            dbUpdateCommand.Where.AddWhereIsNull("HourRatesLawyerGUID");
            dbUpdateCommand.AddValue("HourRatesLawyerGUID", Guid.Empty);
            dbUpdateCommand.Execute();
        }

        /// <summary>
        /// Runs once: if any office setting key starts with "EmailSettings", nothing happens.
        /// Otherwise the older flat SMTP settings are copied into an EmailSettingsLegalEntity with
        /// LegalEntityId Guid.Empty and written back through SetEmailSettingsByGuidToConfiguration.
        /// </summary>
        private static void UpdateEmailSettings()
        {
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.TableName = "OfficeConfiguration";
                dbSelectCommand.AddField("OfficeConfigurationGUID");
                dbSelectCommand.Where.AddWhereStartsWith("OfficeConfigurationKey", "EmailSettings");
                dbSelectCommand.Execute();
                if (dbSelectCommand.Read())
                {
                    return;
                }
            }

            if (!string.IsNullOrWhiteSpace(Configuration.Instance.GetSettingAsString("SMTPServer")))
            {
                new EmailSettingsLegalEntity
                {
                    LegalEntityId = Guid.Empty,
                    EmailFrom = Configuration.Instance.GetSettingAsString("EmailFrom"),
                    EmailCc = Configuration.Instance.GetSettingAsString("EmailCC"),
                    EmailBcc = Configuration.Instance.GetSettingAsString("EmailBCC"),
                    SmtpServer = Configuration.Instance.GetSettingAsString("SMTPServer"),
                    Encryption = Configuration.Instance.GetSettingAsString("SMTPEncryptionType"),
                    SmtpUser = Configuration.Instance.GetSettingAsString("SMTPLogin"),
                    SmtpPassword = Configuration.Instance.GetSettingAsString("SMTPPassword"),
                    Port = Configuration.Instance.GetSettingAsInteger("SMTPPort"),
                    AskReadConfirmation = Configuration.Instance.GetSettingAsBoolean("AskForReadReceipt", false)
                }.SetEmailSettingsByGuidToConfiguration();
            }
        }

        /// <summary>
        /// Runs once: when no Files row has a key starting with "PdfBackground", the file named by
        /// the PdfFileFolder office setting is stored in Files. The key is "PdfBackground_"
        /// followed by Guid.Empty in its default string form.
        /// </summary>
        private static void UpdatePdfBackgroundSettings()
        {
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.TableName = "Files";
                dbSelectCommand.AddField("FilesGUID");
                dbSelectCommand.Where.AddWhereStartsWith("FilesKey", "PdfBackground");
                dbSelectCommand.Execute();
                if (dbSelectCommand.Read())
                {
                    return;
                }
            }

            string text;
            using (IDbSelectCommand dbSelectCommand2 = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand2.TableName = "OfficeConfiguration";
                dbSelectCommand2.AddField("OfficeConfigurationValue");
                dbSelectCommand2.Where.AddWhere("OfficeConfigurationKey", "PdfFileFolder");
                dbSelectCommand2.Execute();
                // A missing setting row, an empty value or a path that does not exist as a file
                // ends the method without inserting, so the migration is tried again on the next
                // run.
                if (!dbSelectCommand2.Read())
                {
                    return;
                }

                text = dbSelectCommand2.GetString("OfficeConfigurationValue");
            }

            if (string.IsNullOrEmpty(text) || !File.Exists(text))
            {
                return;
            }

            using IDbInsertCommand dbInsertCommand = DataCommandFactory.Instance.GetInsertDataCommand();
            dbInsertCommand.TableName = "Files";
            dbInsertCommand.AddValue("FilesGUID", Guid.NewGuid());
            dbInsertCommand.AddValue("FilesIsDeleted", false);
            dbInsertCommand.AddValue("FilesKey", $"PdfBackground_{Guid.Empty}");
            dbInsertCommand.AddValue("FilesContent", PathTools.GetFileBytes(text));
            dbInsertCommand.Execute();
        }

        private static void RemoveLeadingAndTrailingSpacesFromFeePolicyNames()
        {
            RemoveLeadingAndTrailingSpaces("FeePolicies", "FeePoliciesName");
        }

        private static void RemoveLeadingAndTrailingSpacesFromLawyerNames()
        {
            RemoveLeadingAndTrailingSpaces("Lawyers", "LawyersName");
        }

        private static void RemoveLeadingAndTrailingSpacesFromCaseNames()
        {
            RemoveLeadingAndTrailingSpaces("Cases", "CasesName");
        }

        /// <summary>
        /// Trims spaces from both ends of one text column, but only in rows that start or end with
        /// a space. The where condition is raw SQL with an OR and no parentheses around it, and is
        /// passed to the command builder as a single condition.
        /// </summary>
        private static void RemoveLeadingAndTrailingSpaces(string table, string field)
        {
            using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
            dbUpdateCommand.TableName = table;
            // ltrim and rtrim remove spaces only, so tabs or line breaks at the ends stay.
            dbUpdateCommand.AddValue(field + "=ltrim(rtrim(" + field + "))");
            dbUpdateCommand.Where.AddWhere(field + " like ' %' or " + field + " like '% '");
            dbUpdateCommand.Execute();
        }

        /// <summary>
        /// Encrypts stored values of sensitive keys in both configuration tables. It selects rows
        /// whose key starts with one of Configuration.KeysNeedingEncryption, whose value is not
        /// empty and does not yet start with "#encrypted#", then writes each encrypted value back
        /// by GUID. Everything runs in one transaction committed in finally.
        /// </summary>
        private static void EncryptConfigurationData()
        {
            DataCommandFactory.Instance.BeginTransaction();
            try
            {
                StringEncryption stringEncryption = new StringEncryption();
                string[] tableNames = new string[2] { "OfficeConfiguration", "LocalConfiguration" };
                foreach (string tableName in tableNames)
                {
                    string guidColumn = tableName + "GUID";
                    string keyColumn = tableName + "Key";
                    string valueColumn = tableName + "Value";
                    Dictionary<Guid, string> dictionary = new Dictionary<Guid, string>();
                    using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                    {
                        dbSelectCommand.TableName = tableName;
                        dbSelectCommand.AddField(guidColumn);
                        dbSelectCommand.AddField(keyColumn);
                        dbSelectCommand.AddField(valueColumn);
                        string[] keyConditions = (from key in SolneTec.BusinessLayer.Configuration.KeysNeedingEncryption
                                          select keyColumn + " LIKE '" + key.Replace("_", "[_]") + "%'").ToArray();
                        dbSelectCommand.Where.AddWhereOr(keyConditions);
                        // The marker check is what keeps a second run from encrypting an already
                        // encrypted value again.
                        dbSelectCommand.Where.AddWhere(valueColumn + " NOT LIKE '#encrypted#%'");
                        dbSelectCommand.Where.AddWhereIsNotNullOrStringEmpty(valueColumn);
                        dbSelectCommand.Execute();
                        while (dbSelectCommand.Read())
                        {
                            dictionary.Add(dbSelectCommand.GetGuid(guidColumn), stringEncryption.Encrypt(dbSelectCommand.GetString(valueColumn)));
                        }
                    }

                    foreach (KeyValuePair<Guid, string> item in dictionary)
                    {
                        using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
                        dbUpdateCommand.TableName = tableName;
                        dbUpdateCommand.AddValue(valueColumn, item.Value);
                        dbUpdateCommand.Where.AddWhere(guidColumn, item.Key);
                        dbUpdateCommand.Execute();
                    }
                }
            }
            finally
            {
                DataCommandFactory.Instance.CommitTransaction();
            }
        }

        /// <summary>
        /// Soft-deletes surplus retainers: for each invoice with more than one non-deleted
        /// retainer, the one with the largest amount left is kept and the others are marked
        /// deleted.
        /// </summary>
        private static void RemoveDuplicatedRetainers()
        {
            List<Guid> invoiceIds = new List<Guid>();
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.TableName = "Retainers";
                dbSelectCommand.AddField("RetainersInvoiceGUID");
                // Groups by the selected invoice GUID and keeps only invoices with more than one
                // retainer, using a HAVING condition.
                dbSelectCommand.AddGroupByFields();
                dbSelectCommand.Where.AddWhere("RetainersIsDeleted", false);
                dbSelectCommand.Having.AddWhere("count(RetainersGUID)>1");
                dbSelectCommand.Execute();
                while (dbSelectCommand.Read())
                {
                    invoiceIds.Add(dbSelectCommand.GetGuid("RetainersInvoiceGUID"));
                }
            }

            if (!invoiceIds.Any())
            {
                return;
            }

            List<Guid> duplicateRetainerIds = new List<Guid>();
            using (IDbSelectCommand dbSelectCommand2 = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand2.TableName = "Retainers";
                dbSelectCommand2.AddField("RetainersGUID");
                dbSelectCommand2.AddField("RetainersInvoiceGUID");
                dbSelectCommand2.Where.AddWhere("RetainersIsDeleted", false);
                dbSelectCommand2.Where.AddWhere("RetainersInvoiceGUID", invoiceIds);
                dbSelectCommand2.AddOrderByField("RetainersInvoiceGUID");
                // Within one invoice, sorting amount left in descending order puts the retainer to
                // keep first. Example: amounts 500, 200 and 0 keep 500 and mark 200 and 0.
                dbSelectCommand2.AddOrderByField("RetainersAmountLeft", ascending: false);
                dbSelectCommand2.Execute();
                Guid previousInvoiceId = Guid.Empty;
                while (dbSelectCommand2.Read())
                {
                    Guid guid = dbSelectCommand2.GetGuid("RetainersInvoiceGUID");
                    // Every row after the first of its invoice block is marked as a duplicate. The
                    // first comparison is against Guid.Empty, so a block whose invoice GUID is
                    // Guid.Empty would lose its first row as well.
                    if (previousInvoiceId == guid)
                    {
                        duplicateRetainerIds.Add(dbSelectCommand2.GetGuid("RetainersGUID"));
                    }

                    previousInvoiceId = guid;
                }
            }

            using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
            dbUpdateCommand.TableName = "Retainers";
            dbUpdateCommand.Where.AddWhere("RetainersGUID", duplicateRetainerIds);
            dbUpdateCommand.AddValue("RetainersIsDeleted", value: true);
            dbUpdateCommand.Execute();
        }

        /// <summary>
        /// Converts each non-deleted WwftDocuments row into a ClientIdentification record and
        /// soft-deletes only the rows that converted. Rows that fail stay unchanged and are tried
        /// again on the next run. The local functions map the document type codes: 1 to 3 are
        /// person documents, 4 and 5 are company documents, and any other code is not converted.
        /// </summary>
        private static void MoveWwftDataFromTableWwftDocumentsToClientIdentification()
        {
            bool IsPersonIdentification(int documentType)
            {
                return documentType == 1 || documentType == 2 || documentType == 3;
            }

            bool IsCompanyVerification(int documentType)
            {
                return documentType == 4 || documentType == 5;
            }

            string FromDocumentTypeToString(int documentType)
            {
                if (documentType == 1)
                {
                    return "paspoort";
                }

                if (documentType == 2)
                {
                    return "rijbewijs";
                }

                if (documentType == 3)
                {
                    return "identiteitskaart";
                }

                if (documentType == 4)
                {
                    return "uittreksel KvK";
                }

                if (documentType == 5)
                {
                    return "akte van oprichting";
                }

                return "";
            }

            ClientIdentificationModule identificationModule = ClientIdentificationModule.Instance;
            bool ConvertWwftDocumentToClientIdentification(Guid documentId, Guid clientId, DateTime documentDate, string fileName, int documentType, DateTime modifiedDate)
            {
                try
                {
                    string documentNumber = "";
                    string linkToFile = "";
                    DateTime expirationDate = default(DateTime);
                    DateTime documentDate2 = default(DateTime);
                    // A rooted file name is a file to copy into the client folder, which requires
                    // the module's base folder and the file itself to exist. Any other value is
                    // taken to be a document number.
                    if (Path.IsPathRooted(fileName))
                    {
                        if (!identificationModule.BaseFolderIsSetAndExists() || !File.Exists(fileName))
                        {
                            return false;
                        }

                        linkToFile = PathTools.GetFileName(identificationModule.StoreFileInClientFolder(clientId, fileName));
                    }
                    else
                    {
                        documentNumber = fileName;
                    }

                    // For person documents the stored date is split against the modified day.
                    // Earlier means a document (issue) date, later means an expiration date, and
                    // the same day sets neither, so both stay default(DateTime).
                    if (documentDate < modifiedDate.Date)
                    {
                        documentDate2 = documentDate;
                    }

                    if (documentDate > modifiedDate.Date)
                    {
                        expirationDate = documentDate;
                    }

                    ClientIdentification.IIdentityFields fields = null;
                    ClientIdentification.IdentificationType type = ClientIdentification.IdentificationType.Unknown;
                    if (IsPersonIdentification(documentType))
                    {
                        type = ClientIdentification.IdentificationType.PersonDocument;
                        fields = new ClientIdentification.IdentifiyVerificationFields
                        {
                            DocumentDate = documentDate2,
                            DocumentType = FromDocumentTypeToString(documentType),
                            ExpirationDate = expirationDate,
                            LinkToFile = linkToFile,
                            DocumentNumber = documentNumber
                        };
                    }
                    else
                    {
                        if (!IsCompanyVerification(documentType))
                        {
                            return false;
                        }

                        // Company documents keep the original date as is and put the document
                        // number after the type name, separated by a space; an empty number is
                        // skipped.
                        type = ClientIdentification.IdentificationType.CompanyDocument;
                        fields = new ClientIdentification.CompanyVerificationFields
                        {
                            DocumentDate = documentDate,
                            DocumentType = StringTools.JoinSkipEmpty(" ", FromDocumentTypeToString(documentType), documentNumber),
                            LinkToFile = linkToFile
                        };
                    }

                    // The identification is dated with the row's last-modified time, not with the
                    // document date.
                    ClientIdentification clientIdentification = new ClientIdentification
                    {
                        ClientId = clientId,
                        Date = modifiedDate,
                        Type = type
                    };
                    clientIdentification.SetFields(fields);
                    clientIdentification.Save();
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            List<Guid> list = new List<Guid>();
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.TableName = "WwftDocuments";
                dbSelectCommand.AddField("WwftDocumentsGUID");
                dbSelectCommand.AddField("WwftDocumentsClientGUID");
                dbSelectCommand.AddField("WwftDocumentsDate");
                dbSelectCommand.AddField("WwftDocumentsFileName");
                dbSelectCommand.AddField("WwftDocumentsDocumentType");
                dbSelectCommand.AddField("WwftDocumentsLastModifiedTime");
                dbSelectCommand.Where.AddWhere("WwftDocumentsIsDeleted", false);
                dbSelectCommand.Execute();
                while (dbSelectCommand.Read())
                {
                    Guid guid = dbSelectCommand.GetGuid("WwftDocumentsGUID");
                    if (ConvertWwftDocumentToClientIdentification(guid, dbSelectCommand.GetGuid("WwftDocumentsClientGUID"), dbSelectCommand.GetDateTime("WwftDocumentsDate"), dbSelectCommand.GetString("WwftDocumentsFileName"), dbSelectCommand.GetInteger("WwftDocumentsDocumentType"), dbSelectCommand.GetDateTime("WwftDocumentsLastModifiedTime")))
                    {
                        list.Add(guid);
                    }
                }
            }

            if (!list.Any())
            {
                return;
            }

            using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
            dbUpdateCommand.TableName = "WwftDocuments";
            dbUpdateCommand.AddValue("WwftDocumentsIsDeleted", value: true);
            dbUpdateCommand.Where.AddWhere("WwftDocumentsGUID", list);
            dbUpdateCommand.Execute();
        }

        /// <summary>
        /// Replaces the literal "%OneDrive%", "%OneDriveConsumer%" and "%OneDriveCommercial%"
        /// placeholders in stored paths with the current values of those environment variables.
        /// </summary>
        private static void ReplaceOneDriveEnvironmentVariables()
        {
            ReplaceReplaceOneDriveEnvironmentVariable("OneDrive");
            ReplaceReplaceOneDriveEnvironmentVariable("OneDriveConsumer");
            ReplaceReplaceOneDriveEnvironmentVariable("OneDriveCommercial");
        }

        /// <summary>
        /// Skips a variable that is unset, blank, or not naming an existing directory, so the
        /// placeholder stays in the data until a run on a machine where the variable resolves.
        /// </summary>
        private static void ReplaceReplaceOneDriveEnvironmentVariable(string variableName)
        {
            string environmentVariable = Environment.GetEnvironmentVariable(variableName);
            if (string.IsNullOrWhiteSpace(environmentVariable))
            {
                return;
            }

            if (!Directory.Exists(environmentVariable))
            {
                return;
            }

            string text = PathTools.FillEnvironmentVariablesIn(environmentVariable);
            ReplaceStringInTable("Cases", "CasesDocumentsFolder", "%" + variableName + "%", text);
            ReplaceStringInTable("OfficeConfiguration", "OfficeConfigurationValue", "%" + variableName + "%", text);
            ReplaceStringInTable("LocalConfiguration", "LocalConfigurationValue", "%" + variableName + "%", text);
        }

        /// <summary>
        /// Replaces every occurrence of oldValue in one column, but only in rows that contain it.
        /// </summary>
        private static void ReplaceStringInTable(string table, string column, string oldValue, string newValue)
        {
            using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
            dbUpdateCommand.TableName = table;
            // On SQL Server the configuration value columns are cast to nvarchar(max) before
            // REPLACE, and both strings are formatted as SQL literals by ConvertToSqlValue. Every
            // other column, and every other backend, uses the command's own Replace.
            if (DataCommandFactory.Instance.IsMicrosoftSQL && (column == "OfficeConfigurationValue" || column == "LocalConfigurationValue"))
            {
                dbUpdateCommand.AddValue(column + "=REPLACE(CAST(" + column + " AS nvarchar(max)), " + DataCommandFactory.Instance.ConvertToSqlValue(oldValue) + ", " + DataCommandFactory.Instance.ConvertToSqlValue(newValue) + ")");
            }
            else
            {
                dbUpdateCommand.Replace(column, oldValue, newValue);
            }

            dbUpdateCommand.Where.AddWhereContains(column, oldValue);
            dbUpdateCommand.Execute();
        }

        /// <summary>
        /// Fills the subscription start date of subscription cases that lack one. Case ids are
        /// collected first, then the date of each case's first fixed-fee invoice is looked up, then
        /// each case is updated one by one.
        /// </summary>
        private static void SetCasesStartDateSubscription()
        {
            UpdateCasesSetStartDateSubscription(GetDateOfFirstFixedFeeInvoice(GetCaseIdsOfSubscriptionCasesWithoutStartDate()));
        }

        private static void UpdateCasesSetStartDateSubscription(Dictionary<Guid, DateTime> startDates)
        {
            foreach (KeyValuePair<Guid, DateTime> startDate in startDates)
            {
                UpdateCaseSetStartDateSubscription(startDate.Key, startDate.Value);
            }
        }

        private static void UpdateCaseSetStartDateSubscription(Guid caseId, DateTime startDateSubscription)
        {
            using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
            dbUpdateCommand.TableName = "Cases";
            dbUpdateCommand.AddValue("CasesStartDateSubscription", startDateSubscription);
            dbUpdateCommand.Where.AddWhere("CasesGUID", caseId);
            dbUpdateCommand.Execute();
        }

        /// <summary>
        /// Changes payments of type PaymentIndicativeDate whose memo starts with "Ingelezen uit" to
        /// SynchronizedPayment.
        /// </summary>
        private static void UpdatePaymentTypeForSynchronizedPayments()
        {
            using IDbUpdateCommand dbUpdateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
            dbUpdateCommand.TableName = "Payments";
            dbUpdateCommand.AddValue("PaymentsType", PaymentType.SynchronizedPayment);
            dbUpdateCommand.Where.AddWhere("PaymentsType", PaymentType.PaymentIndicativeDate);
            dbUpdateCommand.Where.AddWhereStartsWith("PaymentsMemo", "Ingelezen uit");
            dbUpdateCommand.Execute();
        }

        private static List<Guid> GetCaseIdsOfSubscriptionCasesWithoutStartDate()
        {
            // Selects cases whose fee policy type is 6, 7 or 8 and whose start date is NULL or has
            // a year before 2000.
            string text = "select  CasesGUID\r\n                    from  Cases\r\n              inner join  FeePolicies \r\n                      on  FeePoliciesGUID = CasesFeePolicyGUID\r\n                   where  FeePoliciesType in (6, 7, 8) \r\n                     and  (CasesStartDateSubscription is null or year(CasesStartDateSubscription)< 2000)";
            List<Guid> list = new List<Guid>();
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.Execute(text);
                while (dbSelectCommand.Read())
                {
                    list.Add(dbSelectCommand.GetGuid("CasesGUID"));
                }
            }

            return list;
        }

        /// <summary>
        /// Returns, per case, the earliest invoice date among its FixedFee turnover rows. Cases
        /// with no such row get no entry and are left unchanged by
        /// UpdateCasesSetStartDateSubscription.
        /// </summary>
        private static Dictionary<Guid, DateTime> GetDateOfFirstFixedFeeInvoice(List<Guid> caseIds)
        {
            Dictionary<Guid, DateTime> dictionary = new Dictionary<Guid, DateTime>();
            using (IDbSelectCommand dbSelectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dbSelectCommand.TableName = "FixedTurnover";
                dbSelectCommand.AddInnerJoin("Invoices", "InvoicesGUID", "FixedTurnoverInvoiceGUID");
                dbSelectCommand.AddMin("InvoicesDate");
                dbSelectCommand.AddField("FixedTurnoverCaseGUID");
                dbSelectCommand.Where.AddWhere("FixedTurnoverType", TurnoverType.FixedFee);
                dbSelectCommand.Where.AddWhere("FixedTurnoverCaseGUID", caseIds);
                dbSelectCommand.AddGroupByField("FixedTurnoverCaseGUID");
                dbSelectCommand.Execute();
                while (dbSelectCommand.Read())
                {
                    Guid guid = dbSelectCommand.GetGuid("FixedTurnoverCaseGUID");
                    DateTime dateTime = dbSelectCommand.GetDateTime("MinOfInvoicesDate");
                    dictionary.Add(guid, dateTime);
                }
            }

            return dictionary;
        }
    }
}

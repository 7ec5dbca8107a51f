/*
 * Checks the database layer against real MariaDB databases, in a collection that runs one test at
 * a time. SchemaTests makes an empty database, starts the client's Main on it through a temporary
 * config file, checks the schema version and seed data, then forces the daily update to run again
 * and compares a snapshot of the seed to show nothing changed. CrudRoundTripTests finds every
 * concrete Crud by reflection, fills each field of a new record, writes it and reads it back. It
 * also checks that growing a column keeps its other attributes and that a new record names its
 * Crud's table.
 */
using BusinessLayerTests;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MySql.Data.MySqlClient;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec;
using SolneTec.BusinessLayer;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.SchemaUpdater;
using Xunit;

namespace SolneTecTests.DatabaseLayer
{
    /// <summary>
    /// Each of these makes a database of its own; they run one at a time, after the other tests
    /// (two schema builds on two threads of one process crashed mono once).
    /// </summary>
    [CollectionDefinition("Schema", DisableParallelization = true)]
    public class SchemaCollection
    {
    }

    /// <summary>
    /// The schema made and seeded on an empty MariaDB database by the client's own start.
    /// </summary>
    [Collection("Schema")]
    public class SchemaTests
    {
        /// <summary>
        /// The connection string of the server, with no database named, read from the environment;
        /// Raw opens a new connection to it for each call.
        /// </summary>
        private static readonly string Server = Environment.GetEnvironmentVariable("IXMEMEX_TEST_MYSQL");

        /// <summary>
        /// Runs one statement and returns the first column of the first row as a string.
        /// </summary>
        internal static string Raw(string sql)
        {
            using (var connection = new MySqlConnection(Server))
            {
                connection.Open();
                using (var command = new MySqlCommand(sql, connection))
                    return Convert.ToString(command.ExecuteScalar());
            }
        }

        [Fact]
        public void Empty_database_gets_schema_and_seed_and_a_second_run_changes_nothing()
        {
            // The name gets a random suffix so repeated runs never reuse a database; the config
            // file is named after it in the temp folder.
            string name = "schematest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string config = Path.Combine(Path.GetTempPath(), name + ".xml");
            Raw("CREATE DATABASE " + name);
            try
            {
                // The factory is pointed at the new database so IsDatabaseEmpty checks that
                // database and not another.
                DataCommandFactory.Instance.SetMySqlConnectionString(Server + ";Database=" + name);
                Assert.True(Tools.IsDatabaseEmpty());
                // Main reads the connection string from this file, which is passed to it with the
                // /config argument.
                File.WriteAllText(config, "<AppConfig><mysqlconnectionstring>" + Server + ";Database=" + name + "</mysqlconnectionstring></AppConfig>");

                IxmemexClient.Program.Main(new[] { "/config", config });

                // Joins the version count, the roles, the activity abbreviations, the counts of
                // the two other abbreviation tables and the time-writing groups into one
                // '|'-separated string; the ORDER BY clauses keep that text the same from run to
                // run.
                string seeded = "SELECT CONCAT_WS('|', (SELECT COUNT(*) FROM {0}.Version), (SELECT GROUP_CONCAT(RolesNumber, RolesName, RolesCode ORDER BY RolesNumber) FROM {0}.Roles),"
                    + " (SELECT GROUP_CONCAT(ActivityAbbreviationsAbbreviation ORDER BY 1) FROM {0}.ActivityAbbreviations), (SELECT COUNT(*) FROM {0}.DisbursementAbbreviations),"
                    + " (SELECT COUNT(*) FROM {0}.DeadlineAbbreviations), (SELECT GROUP_CONCAT(TijdschrijfgroepenName ORDER BY 1) FROM {0}.Tijdschrijfgroepen))";
                string before = Raw(string.Format(seeded, name));
                Assert.False(Tools.IsDatabaseEmpty());
                // The version table must have reached the updater's latest version.
                Assert.Equal(DatabaseUpdater.LATEST_VERSION.ToString(), Raw("SELECT MAX(Version) FROM " + name + ".Version"));
                // The roles part of the snapshot must hold this seeded role entry.
                Assert.Contains("1wederpartijwp", before);
                Assert.NotEqual("0", Raw("SELECT COUNT(*) FROM " + name + ".ActivityAbbreviations"));
                Assert.NotEqual("0", Raw("SELECT COUNT(*) FROM " + name + ".Tijdschrijfgroepen"));

                // The next day's start runs UpdateValues again.
                Configuration.Instance.SetOfficeSetting("LastUpdateTime", new DateTime(2000, 1, 1));
                // The second start finds a schema already there, so only the update step should do
                // any work.
                IxmemexClient.Program.Main(new[] { "/config", config });

                // LastUpdateTime has moved from the old value, which shows the update really ran.
                Assert.NotEqual(new DateTime(2000, 1, 1), Configuration.Instance.GetSettingAsDateTime("LastUpdateTime", new DateTime(2000, 1, 1)));
                // An unchanged snapshot shows the second seeding adds and changes no rows.
                Assert.Equal(before, Raw(string.Format(seeded, name)));
            }
            finally
            {
                // Runs even when an assert fails, so neither the database nor the config file is
                // left behind.
                Raw("DROP DATABASE " + name);
                File.Delete(config);
            }
        }
    }

    /// <summary>
    /// One row written and read back through each Crud, every field set.
    /// </summary>
    [Collection("Schema")]
    public class CrudRoundTripTests : IClassFixture<SolneTecDatabase>
    {
        public CrudRoundTripTests(SolneTecDatabase db)
        {
            db.Connect();
        }

        /// <summary>
        /// Takes the concrete ICrud types in ActivityCrud's namespace whose direct base is a
        /// Crud&lt;&gt; and gives each name as one sorted theory case.
        /// </summary>
        public static IEnumerable<object[]> Cruds => typeof(ActivityCrud).Assembly.GetTypes()
            .Where(t => t.Namespace == typeof(ActivityCrud).Namespace && !t.IsAbstract && typeof(ICrud).IsAssignableFrom(t) && t.BaseType.GetGenericTypeDefinition() == typeof(Crud<>))
            .Select(t => new object[] { t.Name }).OrderBy(n => (string)n[0]);

        /// <summary>
        /// Picks a value for each field by its type, never the type's default, so a field that is
        /// not stored or not read back shows up as a difference.
        /// </summary>
        private static object Sample(IDataField field)
        {
            Type type = field.DataType;
            // Fields that hold a data object get the value 1, whatever their declared type.
            if (field is IDataObjectField) return 1;
            if (type == typeof(string)) return "w" + field.DatabaseField.Length;
            if (type == typeof(Guid)) return Guid.NewGuid();
            if (type == typeof(bool)) return true;
            if (type == typeof(int)) return 7;
            if (type == typeof(byte)) return (byte)3;
            if (type == typeof(long)) return 1234567890123L;
            if (type == typeof(decimal)) return 12.34m;
            // The time carries hours, minutes and seconds, so a column that drops the time part
            // would fail the comparison.
            if (type == typeof(DateTime)) return new DateTime(2024, 5, 6, 7, 8, 9);
            // An enum gets its last declared value.
            if (type.IsEnum) return Enum.GetValues(type).Cast<object>().Last();
            // A field type not handled above stops the test with the type's name.
            throw new NotSupportedException(type.Name);
        }

        [Theory]
        [MemberData(nameof(Cruds))]
        public void Write_and_read_back_every_field(string crudName)
        {
            // Gets the Crud's static Instance property by reflection from the name the theory
            // passes in.
            var crud = (ICrud)typeof(ActivityCrud).Assembly.GetType(typeof(ActivityCrud).Namespace + "." + crudName)
                .GetProperty("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            IData data = crud.Create();
            foreach (IDataField field in data.DataFields)
                field.Value = Sample(field);

            crud.Write(data);
            IData read = crud.Read(data.RecordInformation.Id);

            // Compares the (column, value) pairs of the written and the read record in field
            // order.
            Assert.Equal(data.DataFields.Select(f => new KeyValuePair<string, object>(f.DatabaseField, f.Value)),
                read.DataFields.Select(f => new KeyValuePair<string, object>(f.DatabaseField, f.Value)));
        }

        /// <summary>
        /// MySQL's MODIFY writes a column anew, so a widened column is given again all it had beside its length.
        /// </summary>
        [Fact]
        public void A_widened_column_keeps_its_not_null_default_and_character_set()
        {
            // The column starts NOT NULL, with a default and a binary utf8mb4 collation, so all
            // three can be checked after it is widened.
            DataCommandFactory.Instance.ExecuteCommand("CREATE TABLE WidenedColumns (WidenedColumnsText VARCHAR(10) CHARACTER SET utf8mb4 COLLATE utf8mb4_bin NOT NULL DEFAULT 'geen')");
            try
            {
                // Asks for the column to grow from 10 to 20 characters.
                SentenceMaxSize.CheckAndGrowMaxLength(new List<SentenceMaxSize.NewFieldSize> { new SentenceMaxSize.NewFieldSize { TableName = "WidenedColumns", FieldName = "WidenedColumnsText", NewMaxLength = 20 } });

                // Length 20, not nullable, the same default and the same collation must all be
                // there after the change.
                Assert.Equal("20|NO|'geen'|utf8mb4_bin", SchemaTests.Raw("SELECT CONCAT_WS('|', CHARACTER_MAXIMUM_LENGTH, IS_NULLABLE, COLUMN_DEFAULT, COLLATION_NAME) FROM INFORMATION_SCHEMA.COLUMNS"
                    + " WHERE TABLE_SCHEMA = '" + DataCommandFactory.Instance.Database + "' AND TABLE_NAME = 'WidenedColumns'"));
            }
            finally
            {
                DataCommandFactory.Instance.ExecuteCommand("DROP TABLE WidenedColumns");
            }
        }

        [Fact]
        public void A_new_record_names_the_table_of_its_own_crud()
        {
            // Each new record must carry the table name of the Crud that writes it.
            Assert.Equal(ClientIdentificationCrud.Instance.TableName, new ClientIdentificationData().RecordInformation.TableName);
            Assert.Equal(DeadlineTagCrud.Instance.TableName, new DeadlineTagData().RecordInformation.TableName);
            Assert.Equal(RemindInvoicesOnInvoiceCrud.Instance.TableName, new RemindInvoicesOnInvoiceData().RecordInformation.TableName);
            Assert.Equal(RecofaEmployeeFactorsCrud.Instance.TableName, new RecofaEmployeeFactorsData().RecordInformation.TableName);
        }
    }
}

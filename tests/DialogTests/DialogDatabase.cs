using System;
using MySql.Data.MySqlClient;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.SchemaUpdater;
using Xunit;

namespace DialogTests
{
    /// <summary>
    /// A database of its own on the server of IXMEMEX_TEST_MYSQL, with the product's schema made by
    /// its own SchemaUpdater; dropped at the end.
    /// </summary>
    public class DialogDatabase : IDisposable
    {
        private static readonly string Server = Environment.GetEnvironmentVariable("IXMEMEX_TEST_MYSQL");
        private readonly string _name = "dlgtest" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public DialogDatabase()
        {
            Raw("CREATE DATABASE " + _name);
            Connect();
            CreateInitialEmptyDatabase.CreateObjectsInExistingDatabase();
        }

        /// <summary>
        /// The factory keeps one connection per thread, so each test connects on its own thread.
        /// </summary>
        public void Connect()
        {
            DataCommandFactory.Instance.SetMySqlConnectionString(Server + ";Database=" + _name);
        }

        private void Raw(string sql)
        {
            using (var connection = new MySqlConnection(Server))
            {
                connection.Open();
                using (var command = new MySqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            Raw("DROP DATABASE " + _name);
        }
    }

    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<DialogDatabase>
    {
    }
}

using System;
using MySql.Data.MySqlClient;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.SchemaUpdater;

namespace SolneTecTests.DatabaseLayer
{
    /// <summary>
    /// A database of its own on the server of IXMEMEX_TEST_MYSQL, made by the product's own
    /// CreateInitialEmptyDatabase; dropped at the end.
    /// </summary>
    public class TestDatabase : IDisposable
    {
        private static readonly string Server = Environment.GetEnvironmentVariable("IXMEMEX_TEST_MYSQL");
        private readonly string _name = "dbltest" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public TestDatabase()
        {
            Raw("CREATE DATABASE " + _name);
            Connect();
            CreateInitialEmptyDatabase.CreateObjectsInExistingDatabase();
        }

        /// <summary>
        /// DataCommandFactory keeps a connection per thread, so each test connects on its own.
        /// </summary>
        public void Connect()
        {
            DataCommandFactory.Instance.SetMySqlConnectionString(Server + ";Database=" + _name);
        }

        public object Raw(string sql, params object[] values)
        {
            using (var connection = new MySqlConnection(Server))
            {
                connection.Open();
                connection.ChangeDatabase(sql.StartsWith("CREATE DATABASE") || sql.StartsWith("DROP DATABASE") ? "mysql" : _name);
                using (var command = new MySqlCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    return command.ExecuteScalar();
                }
            }
        }

        public void Dispose()
        {
            Raw("DROP DATABASE " + _name);
        }
    }
}

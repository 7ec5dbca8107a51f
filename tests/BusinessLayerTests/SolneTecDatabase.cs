using System;
using System.IO;
using MySql.Data.MySqlClient;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.SchemaUpdater;

namespace BusinessLayerTests
{
    /// <summary>
    /// A database of its own on the server of IXMEMEX_TEST_MYSQL, with the product's schema made by
    /// its own SchemaUpdater; dropped at the end.
    /// </summary>
    public class SolneTecDatabase : IDisposable
    {
        private static readonly string Server = Environment.GetEnvironmentVariable("IXMEMEX_TEST_MYSQL");
        public readonly string Name = "bltest" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public SolneTecDatabase()
        {
            Raw("CREATE DATABASE " + Name);
            Connect();
            CreateInitialEmptyDatabase.CreateObjectsInExistingDatabase();
        }

        /// <summary>
        /// The factory keeps one connection per thread, so each test connects on its own thread.
        /// </summary>
        public void Connect()
        {
            DataCommandFactory.Instance.SetMySqlConnectionString(ConnectionString);
        }

        public string ConnectionString => Server + ";Database=" + Name;

        /// <summary>
        /// A config file (LocalConfig's format) of the program that points at this database.
        /// </summary>
        public void WriteConfigFile(string file)
        {
            File.WriteAllText(file, "<AppConfig><mysqlconnectionstring>" + ConnectionString + "</mysqlconnectionstring></AppConfig>");
        }

        public object Raw(string sql, params object[] values)
        {
            using (var connection = new MySqlConnection(Server))
            {
                connection.Open();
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
            Raw("DROP DATABASE " + Name);
        }
    }
}

/*
 * Reads two secret strings from a MySQL hub database through stored procedures and keeps them in a
 * static, in-memory cache of SecureString values keyed by procedure name. Each public getter goes
 * through GetStringFromCacheOrStoredProcedure: a cache hit is turned back into a string, and a
 * miss runs the procedure and stores the result. The connection string is the current cloud
 * database's if DataCommandFactory reports one. Otherwise it is built for the hub server with a
 * password derived from the configured API key, and a missing key shows a message box and throws.
 * TestIxmemexHubApiKey checks a candidate key by opening a hub connection with it.
 */
using Norlania.DataAccess.DataCommands;
using Norlania.Library;
using Norlania.Library.DataTypes;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using System.Windows.Forms;
using SolneTec.BusinessLayer;

namespace SolneTec.Modules
{
    public static class IxmemexHub
    {
        public static string GetIxmemexSecret()
        {
            return GetStringFromCacheOrStoredProcedure("sp_GetIxmemexSecret");
        }

        public static string GetTwinfieldSecret()
        {
            return GetStringFromCacheOrStoredProcedure("sp_GetTwinfieldSecret");
        }

        #region Private functions

        /// <summary>
        /// Any miss returns false with result null, so the caller falls back to the database. That
        /// covers a null cache, an absent key, and a stored value that fails to convert.
        /// </summary>
        private static bool TryGetFromCache(string procedureName, out string result)
        {
            result = null;

            if (_cache == null)
            { return false; }

            if (_cache.TryGetValue(procedureName, out SecureString cachedValue))
            {
                try
                {
                    result = SecureStringTools.ToString(cachedValue);
                    return true;
                }
                catch
                { return false; }
            }

            return false;
        }

        private static void AddToCache(string procedureName, string value)
        {
            DictionaryTools.AddOrUpdate(_cache, procedureName, SecureStringTools.ToSecureString(value));
        }

        /// <summary>
        /// The procedure name is the cache key, so each secret is queried once and later calls are
        /// served from the cache while conversion keeps succeeding.
        /// </summary>
        private static string GetStringFromCacheOrStoredProcedure(string procedureName)
        {
            if (TryGetFromCache(procedureName, out string cachedValue))
            { return cachedValue; }

            var value = GetStringFromStoredProcedure(procedureName);
            AddToCache(procedureName, value);
            return value;
        }

        /// <summary>
        /// Connection string resolution runs before Open and can throw IxmemexException there.
        /// After the connection opens, the finally block commits and closes it even when the query
        /// throws.
        /// </summary>
        private static string GetStringFromStoredProcedure(string procedureName)
        {
            IDbConnection cn = new MySqlConnection(GetCloudDatabaseConnectionString());
            cn.Open();
            IDbTransaction tr = cn.BeginTransaction();
            var commandExecuter = new MySqlDataCommandExecuter(tr);

            try
            {
                using (var executer = new ExecuteDataCommand())
                {
                    // The scalar result of the parameterless procedure in the solnetec schema is
                    // returned as its string form.
                    return commandExecuter.ExecuteScalar($"call solnetec.{procedureName}()").ToString();
                }
            }
            finally
            {
                tr.Commit();
                cn.Close();
            }
        }

        #endregion

        /// <summary>
        /// Returns true only if a connection opens with the derived password. Any exception gives
        /// false, including a null apiKey failing in ApiKeyToPassword inside the try.
        /// </summary>
        public static bool TestIxmemexHubApiKey(string apiKey)
        {
            try
            {
                using IDbConnection cn = new MySqlConnection(GetIxmemexHubSecretsConnectionString(ApiKeyToPassword(apiKey)));
                cn.Open();
                cn.Close();
            }
            catch
            { return false; }
            return true;
        }

        private static string GetCloudDatabaseConnectionString()
        {
            // Validation comes first so the user sees the explanatory message before any
            // connection is attempted.
            ThrowExceptionIfConfigurationIsNotValid();

            if (DataCommandFactory.Instance.IsCloudDatabase)
            {
                return DataCommandFactory.Instance.GetConnectionString();
            }
            return GetIxmemexHubSecretsConnectionString(GetIxmemexHubPassword());
        }

        private static void ThrowExceptionIfConfigurationIsNotValid()
        {
            if (ValidConfiguration())
            { return; }

            var message = "Om gebruik te maken van de live-koppeling met Twinfield of Exact Online moet u:" + Environment.NewLine +
                        "of (1) verbonden zijn met uw Ixmemex Cloud Database" + Environment.NewLine +
                        "of (2) de Ixmemex Hub API-sleutel moet ingevoerd zijn." + Environment.NewLine +
                        "Bel met onze helpdesk om de benodigde API-sleutel in te lezen.";

            // The message box is shown before the throw, so interactive users see the text even if
            // the caller swallows the exception.
            MessageBox.Show(message, "Ixmemex Hub API-sleutel ontbreekt.");

            throw new IxmemexException(message);
        }

        private static bool ValidConfiguration()
        {
            // A cloud database connection makes the API key unnecessary. Otherwise the key must
            // give a non-whitespace password.
            if (DataCommandFactory.Instance.IsCloudDatabase)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(GetIxmemexHubPassword()))
            {
                return false;
            }

            return true;
        }

        private static string GetIxmemexHubSecretsConnectionString(string password)
        {
            var cb = new MySqlConnectionStringBuilder
            {
                // The office setting IxmemexHubServer may point at another hub database server.
                Server = Configuration.Instance.GetSettingAsString("IxmemexHubServer", "database.hub.example"),
                Database = "solnetec",
                UserID = "<hub-database-user-id>",
                Password = password
            };

            return cb.ToString();
        }

        private static string GetIxmemexHubPassword()
        {
            return ApiKeyToPassword(Configuration.Instance.GetSettingAsString("IxmemexHubApiKey"));
        }

        /// <summary>
        /// The key is lowercased and each hyphen becomes 'x', so "AB-CD" becomes "abxcd".
        /// </summary>
        private static string ApiKeyToPassword(string apiKey)
        {
            return apiKey.ToLower().Replace('-', 'x');
        }

        /// <summary>
        /// Shared by every caller for the life of the process, and only added to or updated.
        /// </summary>
        private static Dictionary<string, SecureString> _cache = new Dictionary<string, SecureString>();
    }
}

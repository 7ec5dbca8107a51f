/*
 * Base for the factory that builds data commands and owns connection and transaction state for
 * either Microsoft SQL Server or MySQL. A Set...ConnectionString call chooses the backend.
 * GetDatabaseConnectionString adds the timeout settings, and CreateNewOpenConnection opens a fresh
 * connection from that string. One shared connection in Connection is reference-counted through
 * OpenConnection and CloseConnection; BeginTransaction takes one count, and CommitTransaction or
 * RollbackTransaction gives it back. Nested BeginTransaction calls reuse the one transaction and
 * only count depth, so only the outermost commit or rollback reaches the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;


namespace Norlania.DataAccess.DataCommands
{
    public abstract class DataCommandFactoryBase : IDataCommandFactory
    {
        /// <summary>
        /// Supplies the executer through which ExecuteDataCommand runs its SQL.
        /// </summary>
        internal abstract IDataCommandExecuter GetCommandExecuter();
        /// <summary>
        /// Returns the backend-specific pair, such as MySqlColumnValuePair, that turns a column and
        /// a value into SQL text.
        /// </summary>
        internal abstract AbstractColumnValuePair GetColumnValuePair(string column, object value);

        #region Abstract methods
        public abstract IDbSelectCommand GetSelectDataCommand();
        public abstract IDbDeleteCommand GetDeleteDataCommand();
        public abstract IDbInsertCommand GetInsertDataCommand();
        public abstract IDbUpdateCommand GetUpdateDataCommand();
        public abstract IDbExecuteCommand GetExecuteCommand();
        /// <summary>
        /// useTransaction defaults to true, and ExecuteStream relies on that default.
        /// </summary>
        public abstract void ExecuteCommand(string sql, bool useTransaction = true);
        public abstract string ConvertToSqlValue(object value, bool encryptString = true);
        public abstract string ConvertToSqlValue(object value, DatabaseBackend databaseBackend);
        #endregion

        /// <summary>
        /// Zero or less adds nothing; a positive value is appended as Connect Timeout by
        /// GetDatabaseConnectionString for either backend.
        /// </summary>
        public int ConnectionTimeoutSeconds { get; set; }
        /// <summary>
        /// A positive value is set on each command from GetDatabaseCommand and, for MySQL only, is
        /// also appended to the connection string as Default Command Timeout.
        /// </summary>
        public int CommandTimeoutSeconds { get; set; }


        /// <summary>
        /// Execute a stream (eg ReportDefinition) with Sql commands
        /// </summary>
        /// <param name="stream"></param>
        public void ExecuteStream(Stream stream)
        {
            StreamReader reader = new StreamReader(stream);
            string text = reader.ReadToEnd();
            // Blank lines are dropped and the rest is rejoined with the platform newline, so the
            // whole stream runs as one command. For example, a, an empty line and b become a and b
            // on two lines.
            string[] lines = text.Split(new char[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
            text = String.Join( Environment.NewLine, lines );
            ExecuteCommand(text);
        }

        /// <summary>
        /// Host name used to build cloud connection strings; IsCloudDatabase also matches it as a
        /// substring to tell whether the MySQL string points at that server.
        /// </summary>
        public const string IxmemexCloudDatabaseServer = "database.hosting.example";


        /// <summary>
        /// Cache for the Database property; both connection string setters clear it.
        /// </summary>
        protected string _database;
        /// <summary>
        /// Stays NoBackend until a connection string setter or the Backend setter runs;
        /// CreateNewOpenConnection throws while it is NoBackend.
        /// </summary>
        protected DatabaseBackend _backend = DatabaseBackend.NoBackend;
        /// <summary>
        /// The one open transaction shared by all nested BeginTransaction calls; null when none is
        /// active, which is what InTransaction checks.
        /// </summary>
        protected IDbTransaction _transaction;

        public enum DatabaseBackend { NoBackend, MicrosoftSQL, MySQL };
        /// <summary>
        /// Set only by OpenConnection and cleared only by CloseConnection; GetDatabaseCommand
        /// throws while it is null.
        /// </summary>
        protected IDbConnection Connection; // persistent connection reserved for when transactions are used or for the thread that instantiated the connection
        /// <summary>
        /// Reset to zero when a new connection is made, so the first OpenConnection leaves it at 1.
        /// CloseConnection closes the connection only once the count drops to zero or below.
        /// </summary>
        protected int OpenConnections; // counter of OpenConnection() and CloseConnection() calls

        /// <summary>
        /// Each string is stored as given. GetConnectionString returns it raw, and
        /// GetDatabaseConnectionString returns it with extra settings added.
        /// </summary>
        protected string MsSqlConnectionString;
        protected string MySqlConnectionString;
        /// <summary>
        /// Number of BeginTransaction calls made while a transaction was already open; each inner
        /// commit or rollback lowers it by one.
        /// </summary>
        protected int NestedTransactions;
        /// <summary>
        /// Set by an inner rollback: the outermost commit then rolls the whole transaction back.
        /// </summary>
        private bool _nestedRollback;

        /// <summary>
        /// Gets the connection to use for regular Sql commands.
        /// Never holds an open connection.
        /// But the connection returned can be used for instantiating transactions.
        /// </summary>
        public string GetDatabaseConnectionString()
        {
            

            string connectionString = string.Empty;

            // Only the selected backend's string is used; with NoBackend the result starts as an
            // empty string.
            switch (_backend)
            {
                case DatabaseBackend.MicrosoftSQL:
                    connectionString = MsSqlConnectionString;
                    // Microsoft SQL Server connection strings to not support specifying a command timeout.
                    //If :connectionString is null or empty and it is a Microsoft SQL Server connection, return immediatley.
                    if (String.IsNullOrWhiteSpace(connectionString))
                        return connectionString;
                    break;
                case DatabaseBackend.MySQL:
                    connectionString = MySqlConnectionString;
                    // Let's add a default command timeout to the MySQL connection string from the settings.
                    //If :connectionString is null or empty and it is a MySql database connection, return immediatley.
                    if (String.IsNullOrWhiteSpace(connectionString))
                        return connectionString;

                    // added to support MySQL 5.6.22
                    connectionString += ";Allow User Variables=True;Convert Zero Datetime=True;Allow Zero Datetime=True";
                    // With CommandTimeoutSeconds 60 and ConnectionTimeoutSeconds 15, a MySQL
                    // string ends in the three options above, then ;Default Command
                    // Timeout=60;Connect Timeout=15.
                    if (CommandTimeoutSeconds > 0)
                        connectionString += string.Format(";Default Command Timeout={0}", CommandTimeoutSeconds);
                    break;
                default:
                    break;
            }
            

            // Also reached for NoBackend, which then returns either an empty string or only the
            // Connect Timeout part.
            if (ConnectionTimeoutSeconds > 0)
                connectionString += String.Format(";Connect Timeout={0}", ConnectionTimeoutSeconds);

            return connectionString;
        }

        public IDbCommand GetDatabaseCommand()
        {
            // Needs a connection opened through OpenConnection, as BeginTransaction does; every
            // command made here shares that connection.
            if( Connection == null )
                throw new InvalidOperationException( "No open connection." );

            IDbCommand command = Connection.CreateCommand();
            if( CommandTimeoutSeconds > 0 )
                command.CommandTimeout = CommandTimeoutSeconds;
            // Enlists the command in the current transaction, because SQL Server refuses to run a
            // command on a connection with a pending local transaction unless the command is
            // enlisted.
            if( _transaction != null )
                command.Transaction = _transaction;
            return command;
        }

        public void AddParameter(IDbCommand command, string paramName, DbType paramType, object paramValue)
        {
            // CreateParameter yields the provider's own parameter type, so the same call works for
            // both SqlCommand and MySqlCommand.
            IDbDataParameter param = command.CreateParameter();
            param.ParameterName = paramName;
            param.DbType = paramType;
            param.Value = paramValue;
            command.Parameters.Add(param);
        }

        public IDbTransaction BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.ReadCommitted);
        }

        public IDbTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            
            // A nested call only counts depth and returns the same transaction, so its isolation
            // level is ignored.
            if (InTransaction)
            {
                NestedTransactions++;
                return _transaction;
            }

            // Takes one count on the shared connection, which the commit or rollback later gives
            // back.
            OpenConnection();

            _transaction =  Connection.BeginTransaction(isolationLevel);
            return _transaction;
        }

        public IDbConnection CreateNewOpenConnection()
        {
            // Each call builds a new connection that carries the timeout settings. The caller owns
            // it and must close it, as DataCommandExecuter does for commands that are not readers.
            string connectionString = GetDatabaseConnectionString();
            IDbConnection connection = null;
            if (_backend == DatabaseBackend.MySQL)
            {
                connection = new MySqlConnection(connectionString);
                ((MySqlConnection)connection).Open();
            }
            else if (_backend == DatabaseBackend.MicrosoftSQL)
            {
                connection = new SqlConnection(connectionString);
                connection.Open();
            }
            else
            {
                // Also reached when no connection string setter or Backend assignment has chosen a
                // backend.
                throw new InvalidOperationException("CreateNewOpenConnection: Back-end not set.");
            }

            return connection;
        }


        public bool InTransaction
        {
            get
            {
                return _transaction != null;
            }
        }

        public void CommitTransaction()
        {
            
            if (_transaction != null)
            {
                // An inner commit returns without touching the connection count, because only the
                // outermost BeginTransaction took one.
                if (NestedTransactions > 0)
                {
                    NestedTransactions--;
                    return;
                }

                // An inner rollback marked this transaction earlier, so the whole transaction is
                // rolled back, the connection is released, and the caller is told through the
                // exception.
                if (_nestedRollback)
                {
                    RollbackTransaction();
                    throw new RollbackNestedTransactionException();
                }

                // On success, the finally block clears the transaction and CloseConnection runs
                // after the if. On failure, the catch releases the connection itself before
                // rethrowing. Either way CloseConnection runs once.
                try
                {
                    _transaction.Commit();
                    _transaction.Dispose();
                }
                catch
                {
                    // A failed commit still disposes the transaction and releases the connection use.
                    try
                    {
                        _transaction.Dispose();
                    }
                    finally
                    {
                        _transaction = null;
                        CloseConnection();
                    }
                    throw;
                }
                finally
                {
                    _transaction = null;
                }
            }
            // Also runs when no transaction is open, so it still lowers the open-connection count
            // by one.
            CloseConnection();
        }

        public void RollbackTransaction()
        {
            // Without a transaction there is nothing to undo, and the connection count is left
            // alone.
            if (_transaction == null) return;

            // An inner rollback lowers the counter and marks the transaction, so the outermost
            // commit undoes all of it instead of keeping what was rolled back.
            if (NestedTransactions > 0)
            {
                NestedTransactions--;
                _nestedRollback = true;
                return;
            }

            // The finally block resets the nesting state and releases the connection even if
            // Rollback or Dispose throws, so a later BeginTransaction starts fresh.
            try
            {
                _transaction.Rollback();
                _transaction.Dispose();
            }
            finally
            {
                _transaction = null;
                NestedTransactions = 0;
                _nestedRollback = false;

                CloseConnection();
            }
        }

        protected IDbConnection OpenConnection()
        {
            // A connection is created only when none exists; later calls share it and only raise
            // the count.
            if (Connection == null)
            {
                Connection = CreateNewOpenConnection();
                OpenConnections = 0;
            }

            OpenConnections++;

            

            // Writes the running count to the console on every call.
            Console.WriteLine("OpenConnection (" + OpenConnections + ")");

            return Connection;
        }

        public int GetNumberOfOpenConnections() {
            return OpenConnections;
        }

        /// <summary>
        /// Each call gives back one count; the connection stays open while other users still hold
        /// counts.
        /// </summary>
        protected void CloseConnection()
        {
            OpenConnections--;

            if (OpenConnections > 0) return; // connection still in use

            // The count reached zero while a transaction is still set. For MySQL, the connection
            // is kept and the count stays at zero. For SQL Server, the method throws with the
            // connection still open.
            if (_transaction != null)
            {
                if (IsMySQL)
                {
                    // There seems to be no Begin/CommitTransaction for MySQL.
                    return;
                }
                if (IsMicrosoftSQL)
                {
                    throw new InvalidOperationException("Still in transaction");
                }
            }

            // The finally block clears the field and the count even if Close or Dispose throws, so
            // the next OpenConnection creates a new connection.
            try
            {
                if (Connection != null)
                {
                
                    Connection.Close();
                    Connection.Dispose();
                }
            }
            finally
            {
                Connection = null;
                OpenConnections = 0;
            }
        }

        /// <summary>
        /// Read from the current backend's connection string on first access and cached until the
        /// next Set...ConnectionString.
        /// </summary>
        public string Database
        {
            get
            {
                // SQL Server takes the name from Initial Catalog and MySQL from Database, so
                // Initial Catalog=Sales yields Sales. With NoBackend the field is returned as it
                // is.
                if (IsMicrosoftSQL && String.IsNullOrEmpty(_database))
                {
                    var builder = new SqlConnectionStringBuilder(MsSqlConnectionString);
                    _database = builder.InitialCatalog;
                }
                if (IsMySQL && String.IsNullOrEmpty(_database))
                {
                    var builder = new MySqlConnectionStringBuilder(MySqlConnectionString);
                    _database = builder.Database;
                }
                return _database;
            }
        }

        /// <summary>
        /// Also switches the backend to SQL Server and clears the cached name, so the next Database
        /// read parses the new string.
        /// </summary>
        public void SetMsSqlConnectionString( string msSqlConnectionString ) {
            _backend = DatabaseBackend.MicrosoftSQL;
            MsSqlConnectionString = msSqlConnectionString;
            _database = null;

        }

        /// <summary>
        /// Also switches the backend to MySQL and clears the cached database name.
        /// </summary>
        public void SetMySqlConnectionString( string mySqlConnectionString ) {
            _backend = DatabaseBackend.MySQL;
            MySqlConnectionString = mySqlConnectionString;
            _database = null;

        }

        public DatabaseBackend Backend
        {
            get { return _backend; }
            // Changes only the backend flag; connection strings and the cached database name are
            // left as they are.
            set { _backend = value; }
        }

        public bool IsMicrosoftSQL
        {
            get { return _backend == DatabaseBackend.MicrosoftSQL; }
        }

        public bool IsMySQL
        {
            get { return _backend == DatabaseBackend.MySQL; }
        }

        public bool IsCloudDatabase
        {
            get
            {
                // Only a MySQL connection can count as the cloud database.
                if (!IsMySQL) return false;
                return MySqlConnectionString.Contains( IxmemexCloudDatabaseServer );
            }
        }

        public string GetConnectionString()
        {
            // Returns the string as set, without the options that GetDatabaseConnectionString
            // adds.
            if( IsMicrosoftSQL ) return MsSqlConnectionString;
            if( IsMySQL ) return MySqlConnectionString;
            return String.Empty;
        }

        public bool DebugMode { get; set; }

        public static string CreateMsSqlConnectionString(string serverName, string database, bool trusted, string username, string password)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = serverName;
            builder.InitialCatalog = database;
            // Integrated security replaces the user name and password, which are then ignored.
            if (trusted)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = username;
                builder.Password = password;
            }
            return builder.ToString();
        }

        public static string CreateIxmemexCloudDatabaseConnectionString( string username, string password ) {
            // The user name doubles as the database name.
            return CreateIxmemexCloudDatabaseConnectionString( username, username, password );
        }

        public static string CreateIxmemexCloudDatabaseConnectionString( string database, string username, string password ) {
            var builder = new MySqlConnectionStringBuilder();
            builder.Server = IxmemexCloudDatabaseServer;
            builder.Database = database;
            builder.UserID = username;
            builder.Password = password;
            // The cloud server uses a fixed port of 3306 with SSL required.
            builder.Port = ( uint ) 3306;
            builder.SslMode = MySqlSslMode.Required;
            return builder.ToString();
        }

        public static string CreateMySqlConnectionString( string serverName, string database, uint port, string username, string password ) {
            var builder = new MySqlConnectionStringBuilder();
            builder.Server = serverName;
            builder.Database = database;
            builder.UserID = username;
            builder.Password = password;
            builder.Port = port;
            return builder.ToString();
        }


        public bool TestConnection()
        {
            // Tests the full string, including timeouts; with NoBackend it returns false without
            // opening anything.
            switch (_backend)
            {
                case DatabaseBackend.MicrosoftSQL:
                    {
                        string msg;
                        return TestMsSqlConnectionString(GetDatabaseConnectionString(), out msg);
                    }
                case DatabaseBackend.MySQL:
                    {
                        string msg;
                        return TestMySqlConnectionString(GetDatabaseConnectionString(), out msg);
                    }
            }
            return false;
        }

        public static bool TestMySqlConnectionString(string serverName, string database, uint port, string username, string password, out string message) {
            return TestMySqlConnectionString( CreateMySqlConnectionString( serverName, database, port, username, password ), out message );
        }

        public static bool TestIxmemexCloudDbConnectionString( string username, string password, out string message ) {
            return TestMySqlConnectionString( CreateIxmemexCloudDatabaseConnectionString( username, password ), out message );
        }

        public static bool TestIxmemexWebUserConnectionString( string database, string username, string password, out string message ) {
            return TestMySqlConnectionString( CreateIxmemexCloudDatabaseConnectionString( database, username, password ), out message );
        }

        public static bool TestMsSqlConnectionString(string serverName, string database, bool trusted, string username, string password, out string message)
        {
            return TestMsSqlConnectionString( CreateMsSqlConnectionString( serverName, database, trusted, username, password ), out message );
        }

        public static bool TestMsSqlConnectionString(string connectionString, out string message)
        {
            // A missing string fails at once with a fixed message. Only SqlException becomes
            // false; other exceptions, such as ArgumentException from a malformed string, reach
            // the caller.
            if (String.IsNullOrEmpty(connectionString))
            {
                message = "Geen connectiestring opgegeven.";
                return false;
            }
            SqlConnection connection = new SqlConnection(connectionString);
            try
            {
                connection.Open();
                connection.Close();
                // message is null on success.
                message = null;
                return true;
            }
            catch (SqlException exc)
            {
                message = exc.Message;
                return false;
            }
            finally
            {
                connection.Dispose();
            }
        }

        public static bool TestMySqlConnectionString(string connectionString, out string message)
        {
            // Same contract as the SQL Server test, except that only MySqlException is turned into
            // false.
            if (String.IsNullOrEmpty(connectionString))
            {
                message = "Geen connectiestring opgegeven.";
                return false;
            }
            MySqlConnection connection = new MySqlConnection(connectionString);
            try
            {
                connection.Open();
                connection.Close();
                message = null;
                return true;
            }
            catch (MySqlException exc)
            {
                message = exc.Message;
                return false;
            }
            finally
            {
                connection.Dispose();
            }
        }

        public IDbTransaction Transaction { get { return _transaction; } }

        /// <summary>
        /// DataCommandExecuter uses this check: when a reader is still open on the transaction's
        /// connection, it opens a separate connection instead. A null connection gives false, and
        /// connection types other than SqlConnection and MySqlConnection throw
        /// NotImplementedException.
        /// </summary>
        public static bool IsDataReaderRunning(IDbConnection connection) {
            if ( connection == null ) {
                return false; }
            Type type = connection.GetType();
            if ( connection is SqlConnection ) {
                // Reads private members of SqlConnection by reflection: first the inner
                // connection, then the reference collection two base types up. A missing
                // collection means no reader is open.
                object innerConnection = type.GetField(
                    "_innerConnection",
                    BindingFlags.NonPublic | BindingFlags.Instance )
                    .GetValue( connection );
                FieldInfo FieldInfoReferenceCollection = innerConnection.GetType().BaseType.BaseType
                    .GetField( "_referenceCollection", BindingFlags.NonPublic | BindingFlags.Instance );
                if ( FieldInfoReferenceCollection == null ) {
                    return false; }
                object referenceCollection = FieldInfoReferenceCollection.GetValue( innerConnection );
                if ( referenceCollection == null ) {
                    return false; }
                // Reads the collection's private item array, its Length and each item through
                // reflection.
                object PropertyItemsArrayList = referenceCollection.GetType().BaseType
                    .GetField( "_items", BindingFlags.NonPublic | BindingFlags.Instance )
                    .GetValue( referenceCollection );
                int length = Convert.ToInt32( PropertyItemsArrayList.GetType().GetProperty( "Length", BindingFlags.Public | BindingFlags.Instance ).GetValue( PropertyItemsArrayList, null ) );
                MethodInfo arrayListItemGet = PropertyItemsArrayList.GetType().GetMethod( "GetValue", new Type[] { typeof( int ) } );
                for ( int i = 0; i < length; i++ ) {
                    object item = arrayListItemGet.Invoke( PropertyItemsArrayList, new object [] { i } );
                    if ( Convert.ToBoolean( item.GetType().GetProperty( "HasTarget" ).GetValue( item, null ) ) ) {
                        // if at least one active reference exists -> data reader is open
                        return true;
                    }
                }
            } else if ( connection is MySqlConnection ) {                
                // The MySQL connection exposes either a Reader property, which is non-null while a
                // reader is open, or a HasActiveReader flag; whichever is found is read.
                PropertyInfo pi = type.GetProperty( "Reader", BindingFlags.NonPublic | BindingFlags.Instance ) ??
                    type.GetProperty( "HasActiveReader", BindingFlags.NonPublic | BindingFlags.Instance ); // Versions > 6.7 don't know about MysqlDataReader.
                object reader = pi.GetValue( connection, null );
                if ( pi.Name == "Reader" ) {
                    return reader != null; }
                if ( pi.Name == "HasActiveReader" ) {
                    return ( bool )reader; }
                throw new NotImplementedException( "DataCommandFactory.IsDataReaderRunning is not implemented MySqlConnection property " + pi.Name + "." );
            } else {
                throw new NotImplementedException( "DataCommandFactory.IsDataReaderRunning is not implemented for " + type.Name + "." );
            }
            // Reached only for a SqlConnection when no live reference was found.
            return false;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Linq;
using MySql.Data.Types;

using Norlania.Library;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.DataAccess.Crypto;

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    /// An instance of an IDbSelectCommand, for selecting data from a database.
    /// </summary>
    public class SelectDataCommand : DataCommand, IDbSelectCommand, IDbWhereClause
    {
        private IDataReader _dataReader;
        private List<string> _joins = new List<string>();
        private List<string> _fields = new List<string>();
        private List<string> _groupBy = new List<string>();
        private List<OrderByStruct> _orderBy = new List<OrderByStruct>();
        /// <summary>
        /// Maps each readable name to its column position. It must stay in step with the order of
        /// _fields, or of the parsed select list after Execute(string).
        /// </summary>
        private Dictionary<string, int> _ordinals = new Dictionary<string,int>();
        private int _top;
        private bool _distinct;
        private string _commandText;
        private string _whereText;
        private WhereClause _where = new WhereClause();
        private WhereClause _having = new WhereClause();
        private List<string> _useIndex = new List<string>();
        private List<string> _ignoreIndex = new List<string>();

        #region constructor
        /// <summary>
        /// Constructs a new instance of a SelectDataCommand. It this case, 
        /// you'll want to set the tableName for this command.
        /// </summary>
        public SelectDataCommand()
        {

        }
        #endregion

        /// <summary>
        /// Returns the text of this command
        /// </summary>
        public override string CommandText
        {
            get
            {
                // Reuses the text built last time only while the WHERE clause still renders to the
                // same string as when that text was built. Every other change sets _commandText to
                // null: the Add methods, Top, Distinct, and reading Having, UseIndex or IgnoreIndex.
                if (_commandText != null && _whereText != null && _whereText.Equals(_where.ToString()))
                {
                    return _commandText;
                }

                var sb = new StringBuilder("SELECT ");

                if (_distinct)
                {
                    // For SQL Server, DISTINCT must come before TOP, as in "SELECT DISTINCT TOP 5
                    // ...".
                    sb.Append("DISTINCT ");
                }

                // On SQL Server the row limit goes right after SELECT. MySQL gets it as LIMIT at
                // the very end instead.
                if (_top > 0 && DataCommandFactory.Instance.IsMicrosoftSQL)
                {
                    sb.Append("TOP ");
                    sb.Append(_top);
                    sb.Append(" ");
                }
                sb.Append(string.Join(", ", _fields));

                //add from and join
                sb.Append(" FROM ").Append(TableName);

                //use index and ignore index for mysql
                if (DataCommandFactory.Instance.IsMySQL)
                {
                    // MySQL index hints must follow the table name directly, so they are written
                    // before the joins. Both lists are used only on MySQL.
                    if (_useIndex != null && _useIndex.Any())
                    {
                        sb.Append(" USE INDEX (");
                        sb.Append(string.Join(", ", _useIndex));
                        sb.Append(") ");
                    }
                    if (_ignoreIndex != null && _ignoreIndex.Any())
                    {
                        sb.Append(" IGNORE INDEX (");
                        sb.Append(string.Join(", ", _ignoreIndex));
                        sb.Append(") ");
                    }
                }
                foreach (var join in _joins)
                {
                    sb.Append(join);
                }

                //append the where also
                _whereText = _where.ToString();
                if (!string.IsNullOrEmpty(_whereText))
                {
                    sb.Append(" WHERE ");
                    sb.Append(_whereText);
                }
                if (_groupBy.Count > 0)
                {
                    sb.Append(" GROUP BY ");
                    for (int i = 0; i < _groupBy.Count; i++)
                    {
                        sb.Append(_groupBy[i]);
                        if (i < (_groupBy.Count - 1))
                        {
                            sb.Append(", ");
                        }
                    }

                    // HAVING is written only together with GROUP BY. Conditions added to Having
                    // are left out when there is no grouping.
                    if (_having.Count > 0)
                    {
                        sb.Append(" HAVING ");
                        _having.AppendToString(sb);
                    }
                }
                if (_orderBy.Count > 0)
                {
                    sb.Append(" ORDER BY ");

                    for (int i = 0; i < _orderBy.Count; i++)
                    {
                        sb.Append(_orderBy[i].FieldName);
                        sb.Append(" ");
                        sb.Append(_orderBy[i].Ascending ? "ASC" : "DESC");
                        if (i < (_orderBy.Count - 1))
                        {
                            sb.Append(", ");
                        }
                    }
                }

                // LIMIT comes after ORDER BY so rows are sorted before they are cut off.
                if (_top > 0 && DataCommandFactory.Instance.IsMySQL)
                {
                    sb.Append( " LIMIT ");
                    sb.Append(_top);
                    sb.Append(" ");
                }

                // The escaping fix and keyword translation run on the finished statement, and the
                // cached value is the translated text.
                FixEscapingForMySql(sb);

                _commandText = sb.ToString();
                _commandText = TranslateSqlKeywords(_commandText);
                return _commandText;               
            }
        }

        /// <summary>
        /// Executes a command that selects data from a database.
        /// </summary>
        /// <exception cref="Norlania.Library.DataTypes.NorlaniaException">Exception occurred while making a database connection.</exception>
        /// <exception cref="Norlania.Library.DataTypes.NorlaniaException">Exception occurred while executing the SQL command.</exception>
        public void Execute()
        {
            var cmdExecuter = DataCommandFactory.Instance.GetCommandExecuter();
            // Keeps the reader for Read and the Get methods; it is released by Dispose.
            _dataReader = cmdExecuter.ExecuteReader(this);
        }


        /// <summary>
        /// Executes a command that selects data from a database.
        /// </summary>
        /// <exception cref="Norlania.Library.DataTypes.NorlaniaException">Exception occurred while making a database connection.</exception>
        /// <exception cref="Norlania.Library.DataTypes.NorlaniaException">Exception occurred while executing the SQL command.</exception>
        public void Execute(string sqlStatement)
        {
            if (sqlStatement == null)
            {
                throw new ArgumentNullException("sqlStatement");
            }
            sqlStatement = sqlStatement.Trim();
            // The trimmed statement is stored as the command text before it is checked, so it
            // stays in place even when the check below throws.
            _commandText = sqlStatement;
            if (!sqlStatement.StartsWith("SELECT", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ArgumentException("sqlStatement doesn't start with SELECT");
            }
            int fromPosition = sqlStatement.IndexOfWordIgnoreParentheses("FROM", StringComparison.InvariantCultureIgnoreCase);
            var cmdExecuter = DataCommandFactory.Instance.GetCommandExecuter();
            // Without a FROM outside parentheses no names are registered. The statement still
            // runs, but its columns can only be read by ordinal, and reading by name throws
            // FieldNotFoundException.
            if (fromPosition < 0)
            {
                _dataReader = cmdExecuter.ExecuteReader(sqlStatement);
                return;
            }
            // The select list is the text between the 6 letters of "SELECT" and the first FROM
            // outside parentheses, split on every comma outside parentheses, so the commas of a
            // function call such as IFNULL(a, b) stay in its piece. Each piece gets the next
            // ordinal. A name after AS replaces the expression, and brackets and backticks are
            // trimmed. Example: "SELECT Id, Name AS [Label] FROM T" registers Id=0 and Label=1.
            var kolommen = new List<string>();
            int depth = 0, start = 6;
            for (int i = 6; i <= fromPosition; i++)
            {
                if (i == fromPosition || (sqlStatement[i] == ',' && depth == 0))
                {
                    kolommen.Add(sqlStatement.Substring(start, i - start));
                    start = i + 1;
                }
                else if (sqlStatement[i] == '(') depth++;
                else if (sqlStatement[i] == ')') depth--;
            }
            int index = 0;

            foreach (var kolom in kolommen)
            {
                string colName = kolom.Trim();
                int asPosition = colName.IndexOfWordIgnoreParentheses("AS", StringComparison.InvariantCultureIgnoreCase);
                // AS must come after the first character; a piece that starts with AS keeps its
                // full text as the name.
                if (asPosition > 0)
                {
                    colName = colName.Substring(asPosition + 2).Trim();
                }
                colName = colName.Trim(new char[] { '[', ']', '`' });
                // Dictionary.Add throws ArgumentException for a name that is already registered,
                // including names added earlier through the Add methods.
                _ordinals.Add(colName, index);
                ++index;
            }
            _dataReader = cmdExecuter.ExecuteReader(sqlStatement);
        }
        public object ExecuteScalar()
        {
            return DataCommandFactory.Instance.GetCommandExecuter().ExecuteScalar(this);
        }

        #region ReadScalar
        /// <summary>
        /// Executes a command that selects a single value.
        /// </summary>
        /// <returns>The single value</returns>
        public string ReadScalarAsString()
        {
            object result = ExecuteScalar();
            if (result == null || Convert.IsDBNull(result)) return null;
            string s = result.ToString();
            // Same decrypt-then-decode order as GetString, but a null result returns null here,
            // not an empty string.
            s = Norlania.DataAccess.Crypto.DatabaseEncryption.Instance.Decrypt(s);
            return s.DecodeSqlSafeAsciiString();
        }

        /// <summary>
        /// Executes a command that selects a single value.
        /// </summary>
        /// <returns>The single value</returns>
        public Int32 ReadScalarAsInteger()
        {
            try
            {
                object result = ExecuteScalar();
                // Only InvalidCastException maps to 0. Format and overflow errors from
                // Convert.ToInt32 propagate, as do errors from running the query.
                if (result == null || Convert.IsDBNull(result)) return 0;
                return Convert.ToInt32(result);
            }
            catch (InvalidCastException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Executes a command that selects a single value.
        /// </summary>
        /// <returns>The single value</returns>
        public decimal ReadScalarAsDecimal()
        {
            try
            {
                object result = ExecuteScalar();
                if (result == null || Convert.IsDBNull(result)) return decimal.Zero;
                if (result is decimal) return (decimal)result;
                if (result is double) return (decimal)(double)result;
                if (result is float) return (decimal)(float)result;

                return NorlaniaTypeConverter.ToDecimal(result.ToString());
            }
            catch
            {
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Executes a command that selects a single value.
        /// </summary>
        /// <returns>The single value</returns>
        public DateTime ReadScalarAsDateTime()
        {
            try
            {
                object result = ExecuteScalar();
                // Null and any failure return new DateTime(0), which is zero ticks. GetDateTime
                // returns DateUnknown instead.
                if (result == null || Convert.IsDBNull(result)) return new DateTime(0);
                if (result is DateTime) return (DateTime)result;
                if (result is MySqlDateTime) return ((MySqlDateTime)result).GetDateTime();

                return NorlaniaTypeConverter.ToDateTime(result.ToString());
            }
            catch
            {
                return new DateTime(0);
            }
        }
        #endregion

        #region Read
        /// <summary>
        /// Advances the IDataReader to the next row
        /// </summary>
        /// <returns>true if there are more rows; otherwise, false</returns>
        public bool Read()
        {
            // Execute must have run first. _dataReader is assigned only there and is null again
            // after Dispose.
            return _dataReader.Read();
        }
        #endregion

        #region IsNull
        /// <summary>
        /// Determines if the given column contains a null value in the current record.
        /// </summary>
        /// <param name="kolom">Name van de kolom</param>
        /// <returns>
        /// Boolean: true if the column contains a <see cref="DBNull"/>; false if it contains a value.
        /// </returns>
        public bool IsNull(string kolom)
        {
            return IsNull(LookUpOrdinal(kolom));
        }

        /// <summary>
        /// Determines if the given column contains a null value in the current record.
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>
        /// Boolean: true if the column contains a <see cref="DBNull"/>; false if it contains a value.
        /// </returns>
        public bool IsNull(int ordinal)
        {
            try
            {
                return _dataReader.IsDBNull(ordinal);
            }
            catch (MySqlConversionException)
            {
                return true;
            }
        }
        #endregion

        #region GetByteArray
        /// <summary>
        /// Reads the column with the given name as a bytearray
        /// </summary>
        /// <param name="column">The column to read</param>
        /// <returns>the value of the current column as byte[]</returns>
        public byte[] GetByteArray(string column)
        {
            return GetByteArray(LookUpOrdinal(column));
        }

        /// <summary>
        /// Reads the column with the given name as a bytearray
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>the value of the current column as byte[]</returns>
        public byte[] GetByteArray(int ordinal)
        {
            // Null returns an empty array, not null. Other values are cast directly, so the column
            // must hold binary data.
            if (IsNull(ordinal)) return new byte[0];
            return (byte[])_dataReader.GetValue(ordinal);
        }
        #endregion

        #region GetString
        /// <summary>
        /// Reads a string from the current DataReader
        /// </summary>
        /// <param name="column">The column to read</param>
        /// <returns>The value of the current column as a string</returns>
        public string GetString(string column)
        {
            int o = LookUpOrdinal(column);
            return GetString(o);
        }

        /// <summary>
        /// Reads a string from the current DataReader
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>The value of the current column as a string</returns>
        public string GetString(int ordinal)
        {
            // Null returns String.Empty, so callers cannot tell a null from empty text.
            if (IsNull(ordinal)) return String.Empty;

            //do NOT use the (string) notation for casting the output from GetValue. 
            //Only GetString returns a string that actually is an instance of System.String.
            //(The property value is an instance of System.String.)
            String value = _dataReader.GetString(ordinal);

            // Stored text is decrypted first and then decoded; in the other order, decoding would
            // run on ciphertext.
            value = DatabaseEncryption.Instance.Decrypt(value);
            return value.DecodeSqlSafeAsciiString();

            
        }
        #endregion

        #region GetByte
        /// <summary>
        /// Reads a byte from the current DataReader
        /// </summary>
        /// <param name="column">The column to read</param>
        /// <returns>The value of the current column as a byte</returns>
        public byte GetByte(string column)
        {
            var ordinal = LookUpOrdinal(column);
            return GetByte(ordinal);
        }

        /// <summary>
        /// Reads a byte from the current DataReader
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>The value of the current column as a byte</returns>
        public byte GetByte(int ordinal)
        {
            if (IsNull(ordinal)) return 0;

            Type fieldType = _dataReader.GetFieldType(ordinal);

            if (fieldType.Equals(TypeOf.Byte))
            {
                return _dataReader.GetByte(ordinal);
            }
            return Convert.ToByte(_dataReader.GetValue(ordinal));
        }
        #endregion

        #region GetInteger
        /// <summary>
        /// Reads a 32-bit integer from the current DataReader
        /// </summary>
        /// <param name="kolom">The column to read</param>
        /// <returns>The value of the current column as a 32-bit integer</returns>
        public int GetInteger(string kolom)
        {
            var ordinal = LookUpOrdinal(kolom);
            return GetInteger(ordinal);
        }

        /// <summary>
        /// Reads a 32-bit integer from the current DataReader
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>The value of the current column as a 32-bit integer</returns>
        public int GetInteger(int ordinal)
        {
            if (IsNull(ordinal)) return 0;

            Type fieldType = _dataReader.GetFieldType(ordinal);

            if (fieldType.Equals(TypeOf.Int))
            {
                return _dataReader.GetInt32(ordinal);
            }

            return Convert.ToInt32(_dataReader.GetValue(ordinal));
        }
        #endregion

        #region GetLong
        /// <summary>
        /// Reads a 64-bit integer from the current DataReader
        /// </summary>
        /// <param name="kolom">The column to read</param>
        /// <returns>The value of the current column as a 64-bit integer</returns>
        public long GetLong(string kolom)
        {
            var ordinal = LookUpOrdinal(kolom);
            return GetLong(ordinal);
        }

        /// <summary>
        /// Reads a 64-bit integer from the current DataReader
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>The value of the current column as a 64-bit integer</returns>
        public long GetLong (int ordinal) 
        { 
            if (IsNull(ordinal)) return 0;

            Type fieldType = _dataReader.GetFieldType(ordinal);

            if (fieldType.Equals(TypeOf.Long))
            {
                return _dataReader.GetInt64(ordinal);
            }
            if (fieldType.Equals(TypeOf.DateTime))
            {
                // A DateTime column is returned as its tick count. Example: one day after
                // DateTime.MinValue gives 864000000000.
                return _dataReader.GetDateTime(ordinal).Ticks;
            }
            return Convert.ToInt64(_dataReader.GetValue(ordinal));
        }
        #endregion

        #region GetGuid
        /// <summary>
        /// Reads a GUID from the current DataReader
        /// </summary>
        /// <param name="kolom">The column to read</param>
        /// <returns>The value of the current column as a GUID</returns>
        public Guid GetGuid(string kolom)
        {
            var ordinal = LookUpOrdinal(kolom);
            return GetGuid(ordinal);
        }

        /// <summary>
        /// Reads a GUID from the current DataReader
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>The value of the current column as a GUID</returns>
        public Guid GetGuid(int ordinal)
        {
            if (IsNull(ordinal)) return Guid.Empty;

            Type fieldType = _dataReader.GetFieldType(ordinal);

            if (fieldType.Equals(TypeOf.Guid))
            {
                return _dataReader.GetGuid(ordinal);
            }
            Guid g;
            // Only Guid and string columns are converted. Unparsable strings and all other types
            // return Guid.Empty, the same as null.
            if (fieldType.Equals(TypeOf.String))
            {
                try
                {
                    g = new Guid(_dataReader.GetString(ordinal));
                }
                catch (FormatException)
                {
                    g = Guid.Empty;
                }
            }
            else
            {
                return Guid.Empty;
            }

            return g;
        }
        #endregion

        #region GetDecimal
        /// <summary>
        /// Reads a decimal from the current DataReader
        /// </summary>
        /// <param name="kolom">The column to read</param>
        /// <returns>The value of the current column as a decimal</returns>
        public decimal GetDecimal(string kolom)
        {
            var ordinal = LookUpOrdinal(kolom);
            return GetDecimal(ordinal);
        }

        /// <summary>
        /// Reads a decimal from the current DataReader
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>The value of the current column as a decimal</returns>
        public decimal GetDecimal(int ordinal)
        {
            if (IsNull(ordinal)) return decimal.Zero;

            Type fieldType = _dataReader.GetFieldType(ordinal);

            if (fieldType.Equals(TypeOf.Decimal))
            {
                return _dataReader.GetDecimal(ordinal);
            }
            if (fieldType.Equals(TypeOf.Double))
            {
                return Convert.ToDecimal(_dataReader.GetDouble(ordinal));
            }
            if (fieldType.Equals(TypeOf.Float))
            {
                return Convert.ToDecimal(_dataReader.GetFloat(ordinal));
            }

            try
            {
                return Convert.ToDecimal(_dataReader.GetValue(ordinal));
            }
            catch (InvalidCastException)
            {
                // An unconvertible value returns decimal.MinValue, which sets it apart from the 0
                // returned for null. Format and overflow errors still propagate.
                return decimal.MinValue;
            }
        }
        #endregion

        #region GetFloat
        /// <summary>
        /// Reads a float from the current DataReader
        /// </summary>
        /// <param name="kolom">The column to read</param>
        /// <returns>The value of the current column as a float</returns>
        public float GetFloat(string kolom)
        {
            var ordinal = LookUpOrdinal(kolom);
            return GetFloat(ordinal);
        }

        /// <summary>
        /// Reads a float from the current DataReader
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>The value of the current column as a float</returns>
        public float GetFloat(int ordinal)
        {
            if (IsNull(ordinal)) return 0;

            Type fieldType = _dataReader.GetFieldType(ordinal);

            if (fieldType.Equals(TypeOf.Float))
            {
                return _dataReader.GetFloat(ordinal);
            }
            if (fieldType.Equals(TypeOf.Double))
            {
                return Convert.ToSingle(_dataReader.GetDouble(ordinal));
            }
            if (fieldType.Equals(TypeOf.Decimal))
            {
                return Convert.ToSingle(_dataReader.GetDecimal(ordinal));
            }

            return Convert.ToSingle(_dataReader.GetValue(ordinal));
        }
        #endregion

        #region GetDateTime
        /// <summary>
        /// Reads a datetime from the current DataReader
        /// </summary>
        /// <param name="column">The column to read</param>
        /// <returns>The value of the current column as a datetime</returns>
        public DateTime GetDateTime(string column)
        {
            var ordinal = LookUpOrdinal(column);
            return GetDateTime(ordinal);
        }

        /// <summary>
        /// Reads a datetime from the current DataReader
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>The value of the current column as a datetime</returns>
        public DateTime GetDateTime(int ordinal)
        {
            if (IsNull(ordinal)) return NorlaniaTypeConverter.DateUnknown;

            try
            {
                Type fieldType = _dataReader.GetFieldType(ordinal);
                if (fieldType.Equals(TypeOf.DateTime))
                {
                    return _dataReader.GetDateTime(ordinal);
                }
                return Convert.ToDateTime(_dataReader.GetValue(ordinal));
            }
            catch (SystemException)
            {
                // Null and any SystemException from reading or converting both return DateUnknown.
                return NorlaniaTypeConverter.DateUnknown;
            }
        }
        #endregion

        #region GetBoolean
        /// <summary>
        /// Reads a boolean from the current DataReader
        /// </summary>
        /// <param name="column">The column to read</param>
        /// <returns>The value of the current column as a boolean</returns>
        public bool GetBoolean(string column)
        {
            var ordinal = LookUpOrdinal(column);
            return GetBoolean(ordinal);
        }

        /// <summary>
        /// Reads a boolean from the current DataReader
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>The value of the current column as a boolean</returns>
        public bool GetBoolean(int ordinal)
        {
            if (IsNull(ordinal)) return false;

            Type fieldType = _dataReader.GetFieldType(ordinal);

            if (fieldType.Equals(TypeOf.Boolean))
            {
                return _dataReader.GetBoolean(ordinal);
            }

            return Convert.ToBoolean(_dataReader.GetValue(ordinal));
        }
        #endregion

        #region GetTrivalent
        /// <summary>
        /// Reads a Trivalent from the current DataReader
        /// </summary>
        /// <param name="col">The column to read</param>
        /// <returns>The value of the current column as a Trivalent</returns>
        public Trivalent GetTrivalent(string col)
        {
            // The enum value is the stored byte as read by GetByte; null reads as 0.
            return (Trivalent)GetByte(col);
        }

        /// <summary>
        /// Reads a Trivalent from the current DataReader
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>The value of the current column as a Trivalent</returns>
        public Trivalent GetTrivalent(int ordinal)
        {
            return (Trivalent)GetByte(ordinal);
        } 
        #endregion

        #region GetLanguage
        /// <summary>
        /// Reads a Language from the current DataReader
        /// </summary>
        /// <param name="col">The column to read</param>
        /// <returns>The value of the current column as a Language</returns>
        public Language GetLanguage(string col)
        {
            // A null column reads as an empty string before the RFC 4646 lookup.
            return LanguageTools.Instance.GetLanguageByRFC4646(GetString(col));
        }

        /// <summary>
        /// Reads a Language from the current DataReader
        /// </summary>
        /// <param name="ordinal">The ordinal column position</param>
        /// <returns>The value of the current column as a Language</returns>
        public Language GetLanguage(int ordinal)
        {
            return LanguageTools.Instance.GetLanguageByRFC4646(GetString(ordinal));
        }
        #endregion

        #region FieldExist
        /// <summary>
        /// Determines whether the current record contains a column with the given name
        /// </summary>
        /// <param name="naam">The naam of the column</param>
        /// <returns>true if the column exists; otherwise, false</returns>
        public bool FieldExist(string naam)
        {
            // Checks only the names registered through the Add methods or Execute(string), not the
            // columns the reader actually returned.
            return _ordinals.ContainsKey(naam);
        }
        #endregion

        #region All these things about the SQL query

        #region Top
        /// <summary>
        /// Sets the maximum number of records returned in the current select-statement
        /// </summary>
        public int Top
        {
            set
            {
                // A value of 0 or below means no row limit; neither TOP nor LIMIT is written.
                _commandText = null;
                _top = value;
            }
        }
        #endregion

        #region Distinct
        /// <summary>
        /// Gets or sets the value wether to use a DISTINCT-clause in the SELECT-statement
        /// </summary>
        public Boolean Distinct
        {
            get
            {
                return _distinct;
            }
            set
            {
                _commandText = null;
                _distinct = value;
            }
        }
        #endregion

        #region AddLeftJoin
        /// <summary>
        /// Adds a LEFT JOIN-statement to the current query
        /// </summary>
        /// <param name="table">The table to join from</param>
        /// <param name="leftField">The left field</param>
        /// <param name="rightField">The right field</param>
        /// <param name="showDeleted">Indicates wether to show deleted rows of the joined table, 
        /// if this table has an IsDeleted-field</param>
        public void AddLeftJoin(string table, string leftField, string rightField, bool showDeleted = false)
        {
            AddJoin("LEFT", table, leftField, rightField, showDeleted);
        }
        #endregion

        #region AddInnerJoin
        /// <summary>
        /// Adds an INNER JOIN-statement to the current query
        /// </summary>
        /// <param name="table">The table to join from</param>
        /// <param name="leftField">The left field</param>
        /// <param name="rightField">The right field</param>
        /// <param name="showDeleted">Indicates wether to show deleted rows of the joined table, 
        /// if this table has an IsDeleted-field</param>
        public void AddInnerJoin(string table, string leftField, string rightField, bool showDeleted = false)
        {
            AddJoin("INNER", table, leftField, rightField, showDeleted);
        }
        #endregion

        #region AddJoin
        /// <summary>
        /// Adds a JOIN-statement to the current query
        /// </summary>
        /// <param name="joinType">the naam of the join (like LEFT or INNER)</param>
        /// <param name="table">The table to join from</param>
        /// <param name="leftField">The left field</param>
        /// <param name="rightField">The right field</param>
        /// <param name="showDeleted">Indicates wether to show deleted rows of the joined table, 
        /// if this table has an IsDeleted-field</param>
        private void AddJoin(string joinType, string table, string leftField, string rightField, bool showDeleted = false)
        {
            // Each join starts with a space so it can follow the table name and index hints
            // directly. Table and field names are inserted as given.
            var join = " " + joinType + " JOIN " + table + " ON " + leftField + "=" + rightField;
            // Unless showDeleted is set, only non-deleted joined rows match. The column is the
            // table name with IsDeleted appended: table "Orders" adds " AND OrdersIsDeleted=0".
            if (!showDeleted) join += " AND " + table + "IsDeleted=0";
            _commandText = null;
            _joins.Add(join);
        }
        #endregion

        #region AddField
        /// <summary>
        /// Adds a field to the select-query
        /// </summary>
        /// <param name="fieldName">The naam of the field</param>
        /// <returns>The ordinal of the added field</returns>
        public Int32 AddField(string fieldName)
        {
            try
            {
                _commandText = null;
                _fields.Add(GetSafeFieldName(fieldName));
                // The ordinal is the count of registered names. It matches the position in the
                // select list as long as every field add registers exactly one name. The key is
                // fieldName as passed, not the safe form written to SQL, so look the field up by
                // the name you added.
                int nextOrdinal = _ordinals.Count;
                _ordinals.Add(fieldName, nextOrdinal);
                return nextOrdinal;
            }
            catch (ArgumentException ae)
            {
                // Lists the names already registered before rethrowing, to show which key clashed.
                foreach (string s in _ordinals.Keys)
                    Console.WriteLine(s);
                Console.WriteLine("Failed to add key " + fieldName);
                throw ae;
            }
        }
        #endregion

        #region AddFieldAs
        /// <summary>
        /// Adds a sub-query as a field to the select-query
        /// </summary>
        /// <param name="query">The sub-query</param>
        /// <param name="fieldName">The alias to give to the result of the sub-query</param>
        /// <returns>The alias of the added field</returns>
        public string AddFieldAs(string query, string fieldName)
        {
            try
            {
                _commandText = null;
                _fields.Add("(" + query + ") AS " + fieldName);
                _ordinals.Add(fieldName, _ordinals.Count);
            }
            catch (ArgumentException ae)
            {
                foreach (string s in _ordinals.Keys)
                    Console.WriteLine(s);
                Console.WriteLine("Failed to add key " + fieldName);
                throw ae;
            }
            return fieldName;
        }

        /// <summary>
        /// Adds a select-statement with a TOP 1.
        /// </summary>
        /// <param name="selectCmd">The other select command</param>
        /// <param name="fieldName">The newly added field's name</param>
        public string AddTop1As(IDbSelectCommand selectCmd, string fieldName)
        {
            // Sets Top on the passed command itself, so that command keeps the limit after this
            // call. It renders as TOP 1 or LIMIT 1 depending on the database.
            selectCmd.Top = 1;
            return AddFieldAs(selectCmd.CommandText, fieldName);
        } 
        #endregion

        #region AddSum
        /// <summary>
        /// Adds the SUM of the given field.
        /// </summary>
        /// <param name="fieldName">The field to use in the SUM.</param>
        /// <returns>The new field name</returns>
        public string AddSum(string fieldName)
        {
            return AddSumAs(GetSafeFieldName(fieldName), "SumOf" + fieldName);
        }

        /// <summary>
        /// Adds the SUM of the given field, with a new naam.
        /// </summary>
        /// <param name="fieldName">The field to use in the SUM.</param>
        /// <param name="newFieldName">The new name for the SUM-field.</param>
        /// <returns>The added field, with alias.</returns>
        public string AddSumAs(string fieldName, string newFieldName)
        {
            try
            {
                // Only the SQL alias has its spaces stripped. The ordinal key and the return value
                // keep them, so read the result by the returned name.
                _commandText = null;
                _fields.Add("SUM(" + fieldName + ") AS " + newFieldName.StripAllSpaces());
                _ordinals.Add(newFieldName, _ordinals.Count);
            }
            catch (ArgumentException ae)
            {
                foreach (string s in _ordinals.Keys)
                    Console.WriteLine(s);
                Console.WriteLine("Failed to add key " + newFieldName);
                throw ae;
            }
            return newFieldName;
        }
        #endregion

        #region AddMin
        /// <summary>
        /// Adds the MIN of the given field
        /// </summary>
        /// <param name="fieldName">The field to use in the MIN</param>
        /// <returns>The new naam wherwith the field may be referenced</returns>
        public string AddMin(string fieldName)
        {
            // Spaces are stripped from both the alias and the lookup key, so "Unit Price" is read
            // back as "MinOfUnitPrice".
            string addedFieldName = "MinOf" + fieldName.StripAllSpaces();
            try
            {
                _commandText = null;
                _fields.Add("Min(" + GetSafeFieldName(fieldName) + ") AS " + addedFieldName);
                _ordinals.Add(addedFieldName, _ordinals.Count);
            }
            catch (ArgumentException ae)
            {
                foreach (string s in _ordinals.Keys)
                    Console.WriteLine(s);
                Console.WriteLine("Failed to add key " + addedFieldName);
                throw ae;
            }
            return addedFieldName;
        }
        #endregion

        #region AddMax
        /// <summary>
        /// Adds the MAX of the given field
        /// </summary>
        /// <param name="fieldName">The field to use in the MAX</param>
        /// <returns>The new naam wherwith the field may be referenced</returns>
        public string AddMax(string fieldName)
        {
            string addedFieldName = "MaxOf" + fieldName.StripAllSpaces();
            try
            {
                _commandText = null;
                _fields.Add("Max(" + GetSafeFieldName(fieldName) + ") AS " + addedFieldName);
                _ordinals.Add(addedFieldName, _ordinals.Count);
            }
            catch (ArgumentException ae)
            {
                foreach (string s in _ordinals.Keys)
                    Console.WriteLine(s);
                Console.WriteLine("Failed to add key " + addedFieldName);
                throw ae;
            }
            return addedFieldName;
        }
        #endregion

        #region AddHasDataAs
        /// <summary>
        /// Adds a "HasData"-field to the current query. Whenever the given fieldName 
        /// contains data, this new field will have a value of 1. In other cases 
        /// it will have a value of 0.
        /// </summary>
        /// <param name="fieldName">the field to check for an empty value</param>
        /// <param name="newFieldName">The new name under which the value can be 
        /// retrieved with GetInteger.</param>
        /// <returns>the newly added fieldName</returns>
        public string AddHasDataAs(string fieldName, string newFieldName)
        {
            // NULL and the empty string both yield 0, anything else yields 1. The field is
            // inserted as given, without GetSafeFieldName.
            _commandText = null;
            _fields.Add("CASE WHEN " + fieldName + " IS NULL THEN 0 WHEN " + fieldName + "='' THEN 0 ELSE 1 END AS " + newFieldName);
            _ordinals.Add(newFieldName, _ordinals.Count);
            return newFieldName;
        }
        #endregion

        #region AddCount
        /// <summary>
        /// Adds the COUNT of the given field
        /// </summary>
        /// <param name="fieldName">The field to use in the COUNT</param>
        /// <returns>The new naam wherwith the field may be referenced</returns>
        public string AddCount(string fieldName)
        {
            string addedFieldName = "CountOf" + fieldName.StripAllSpaces();
            try
            {
                _commandText = null;
                _fields.Add("COUNT(" + GetSafeFieldName(fieldName) + ") AS " + addedFieldName);
                _ordinals.Add(addedFieldName, _ordinals.Count);
            }
            catch (ArgumentException ae)
            {
                foreach (string s in _ordinals.Keys)
                    Console.WriteLine(s);
                Console.WriteLine("Failed to add key " + addedFieldName);
                throw ae;
            }
            return addedFieldName;
        }
        #endregion

        #region AddGroupByFields
        /// <summary>
        /// Use all select-fields in the GROUP-by-clause.
        /// </summary>
        public void AddGroupByFields()
        {
            // Copies each select-list entry exactly as rendered, in select order. Only fields
            // added before this call are included.
            _commandText = null;
            foreach (string s in _fields)
            {
                _groupBy.Add(s);
            }
        }
        #endregion

        #region AddGroupByField
        /// <summary>
        /// Adds a field to the grouping-clause
        /// </summary>
        /// <param name="fieldName">The field to group by</param>
        public void AddGroupByField(string fieldName)
        {
            _commandText = null;
            _groupBy.Add(GetSafeFieldName(fieldName));
        }
        #endregion

        #region AddOrderByField
        /// <summary>
        /// Adds a field to sort the data on using an ORDER BY-clause (Ascending sort)
        /// </summary>
        /// <param name="fieldName">The field to sort on</param>
        public void AddOrderByField(string fieldName)
        {
            AddOrderByField(GetSafeFieldName(fieldName), true);
        }

        /// <summary>
        /// Adds a field to sort the data on using an ORDER BY-clause
        /// </summary>
        /// <param name="fieldName">The field to sort on</param>
        /// <param name="ascending">Sort ascending (or descending)</param>
        public void AddOrderByField(string fieldName, bool ascending)
        {
            _commandText = null;

            var orderBy = new OrderByStruct();
            orderBy.FieldName = GetSafeFieldName(fieldName);
            orderBy.Ascending = ascending;
            _orderBy.Add(orderBy);
        }
        #endregion

        #region LookUpOrdinal
        /// <summary>
        /// Returns the integer corresponding to the given field naam
        /// </summary>
        /// <param name="fieldName">The fieldName of which the ordinal should be returned</param>
        /// <returns>The ordinal corresponding with the given field</returns>
        public Int32 LookUpOrdinal(string fieldName)
        {
            int ordinal;
            // Names are matched with the dictionary's default, case-sensitive comparison.
            if (!_ordinals.TryGetValue(fieldName, out ordinal))
            {
                // The exception carries the current command text, which is built here if nothing
                // is cached.
                throw new FieldNotFoundException(fieldName, CommandText);
            }
            return ordinal;
        } 
        #endregion

        #region Where
        /// <summary>
        /// Gets or sets the where object for this query
        /// </summary>
        public WhereClause Where
        {
            get
            {
                return _where;
            }
            set
            {
                // The WHERE text is compared with the cached one on every CommandText read, so
                // replacing the clause forces a rebuild.
                _where = value;
            }
        }
        #endregion

        #region Having
        /// <summary>
        /// Gets the having object for this query
        /// </summary>
        public WhereClause Having
        {
            get
            {
                _commandText = null;
                return _having;
            }
        }
        #endregion

        #region UseIndex
        /// <summary>
        /// Gets the use index object for this query
        /// </summary>
        public IList<string> UseIndex
        {
            get
            {
                _commandText = null;
                return _useIndex;
            }
        }
        #endregion

        #region IgnoreIndex
        /// <summary>
        /// Gets the ignore index object for this query
        /// </summary>
        public IList<string> IgnoreIndex
        {
            get
            {
                _commandText = null;
                return _ignoreIndex;
            }
        }
        #endregion
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes this instance
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Internally used structure that contains a specification of what kolom to sort on, and in what direction
        /// </summary>
        private struct OrderByStruct
        {
            public string FieldName;
            public Boolean Ascending;
        }

        ~SelectDataCommand()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes underlying resources
        /// </summary>
        /// <param name="disposing">indicates from where this method is called</param>
        protected void Dispose(bool disposing)
        {
            // The reader is closed on both paths and set to null, so a second call skips it. The
            // lists and the where clause are released only on an explicit Dispose.
            if (_dataReader != null)
            {
                _dataReader.Close();
                _dataReader.Dispose();
                _dataReader = null;
            }
            if (disposing)
            {
                DisposeObject(_fields);
                DisposeObject(_where);
                DisposeObject(_groupBy);
                DisposeObject(_orderBy);
                DisposeObject(_ordinals);
            }
        }
        #endregion
    }
}

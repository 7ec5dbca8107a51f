#region

using System;
using System.Collections.Generic;
using Norlania.Library.DataTypes;


#endregion

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    ///     Interface for a MySQL "select" command.
    /// </summary>
    public interface IDbSelectCommand : IDataCommand, IDbWhereClause, IDisposable
    {
        /// <summary>
        ///     Executes the command and returns the first column of the first row.
        /// </summary>
        object ExecuteScalar();

        /// <summary>
        ///     Select command execute scalar returns object. This function casts and returns it as a string value.
        /// </summary>
        /// <returns>As string</returns>
        string ReadScalarAsString();

        /// <summary>
        ///     Select command execute scalar returns object. This function casts and returns it as an integer value.
        /// </summary>
        /// <returns>As integer</returns>
        int ReadScalarAsInteger();

        /// <summary>
        ///     Select command execute scalar returns object. This function casts and returns it as a decimal value.
        /// </summary>
        /// <returns>As decimal</returns>
        decimal ReadScalarAsDecimal();

        /// <summary>
        ///     Select command execute scalar returns object. This function casts and returns it as a DateTime value.
        /// </summary>
        /// <returns>As DateTime</returns>
        DateTime ReadScalarAsDateTime();

        /// <summary>
        ///     Execute the sql statement in string passed to it.
        /// </summary>
        /// <param name="sqlStatement"></param>
        void Execute(string sqlStatement);

        /// <summary>
        ///     Move object MySqlDataReader pointer to point to the next record and read
        ///     its data into memory.
        /// </summary>
        /// <returns>false if end of file, else true</returns>
        bool Read();

        /// <summary>
        ///     Limit the result to be top n number of records
        /// </summary>
        int Top { set; }

        /// <summary>
        ///     Specify indices to be use for optimizing performance.
        /// </summary>
        IList<string> UseIndex { get; }

        /// <summary>
        ///     Specify indices to be ignore for optimizing performance.
        /// </summary>
        IList<string> IgnoreIndex { get; }

        /// <summary>
        ///     Adds "distinct" attribute to this select command.
        /// </summary>
        bool Distinct { get; set; }

        /// <summary>
        ///     ADD an inner join to this select command.
        /// </summary>
        /// <param name="table">Table on the right side of the join</param>
        /// <param name="leftField">Table.Field on the left side of the join SQL statement</param>
        /// <param name="rightField">Table.Field on the right side of the join SQL statement</param>
        /// <param name="showDeleted">When true, records that are marked "Deleted" will be shown</param>
        void AddInnerJoin(string table, string leftField, string rightField, bool showDeleted = false);

        /// <summary>
        ///     Add a "left join" to this select command
        /// </summary>
        /// <param name="table">Table on the right side of the join</param>
        /// <param name="leftField">Table.Field on the left side of the join SQL statement</param>
        /// <param name="rightField">Table.Field on the right side of the join SQL statement</param>
        /// <param name="showDeleted">When true, records that are marked "Deleted" will be shown</param>
        void AddLeftJoin(string table, string leftField, string rightField, bool showDeleted = false);
        #region Select command

        /// <summary>
        ///     Add a field to be retrieved from the current row
        /// </summary>
        /// <param name="fieldName">Field name prefixed by table name to avoid ambiguity</param>
        /// <returns>Ordinal of data added to this select command object</returns>
        int AddField(string fieldName);

        /// <summary>
        ///     Return "xxxxx" as "FIELDNAME"
        /// </summary>
        /// <param name="query">Result of a query</param>
        /// <param name="fieldName">New field name</param>
        string AddFieldAs(string query, string fieldName);

        /// <summary>
        ///     Add the top-1 query as another field
        /// </summary>
        string AddTop1As(IDbSelectCommand selectCmd, string newFieldName);

        /// <summary>
        ///     Add a "Sum" aggerate function to the select command object
        /// </summary>
        /// <param name="fieldName">field name that needs to be summed</param>
        /// <returns>Field name to be used to locate data set in MySqlDataReader</returns>
        string AddSum(string fieldName);

        /// <summary>
        ///     Add a "Sum" aggerate function to the select command 
        ///     object and name the new field to be something specified.
        /// </summary>
        /// <param name="fieldName">field name that needs to be summed</param>
        /// <param name="newFieldName">custom field name</param>
        /// <returns>Field name to be used to locate data set in MySqlDataReader, which is newFieldName in this case</returns>
        string AddSumAs(string fieldName, string newFieldName);

        /// <summary>
        ///     Add "Count" aggerate function to get the count of a field in current table
        /// </summary>
        /// <param name="fieldName">field that needs to be counted</param>
        /// <returns>Field name to be used to locate data set in MySqlDataReader</returns>
        string AddCount(string fieldName);

        /// <summary>
        ///     Add "min" aggregate function
        /// </summary>
        /// <param name="fieldName">field name that minimum needs to get from</param>
        /// <returns>Field name to be used to locate data set in MySqlDataReader</returns>
        string AddMin(string fieldName);

        /// <summary>
        ///     Add "max" agregate function
        /// </summary>
        /// <param name="fieldName">Field name that maximum needs to get from</param>
        /// <returns>Field name to be used to locate data set in MySqlDataReader</returns>
        string AddMax(string fieldName);

        /// <summary>
        ///     Add an SQL command to check if a field has data
        /// </summary>
        /// <param name="fieldName">Field that needs to be known whether it has data or not</param>
        /// <param name="newFieldName">Custom field name</param>
        /// <returns>Field name to be used to locate data set in MySqlDataReader, which is newFieldName in this case</returns>
        string AddHasDataAs(string fieldName, string newFieldName);

        /// <summary>
        ///     Add a MySQL "group by" to the select command
        /// </summary>
        /// <param name="fieldName"></param>
        void AddGroupByField(string fieldName);

        /// <summary>
        ///     Add a MySQL "group by" to the select command. GROUP BY will use
        ///     all non-aggregate fields to add fields to group by.
        /// </summary>
        void AddGroupByFields();

        /// <summary>
        ///     Add a MySQL "order by" to the select command
        /// </summary>
        /// <param name="fieldName"></param>
        void AddOrderByField(string fieldName);

        /// <summary>
        ///     Add a MySQL "order by" to the select command
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="ascending">Ascending if true, descending if false</param>
        void AddOrderByField(string fieldName, bool ascending);

        /// <summary>
        /// HAVING filters the grouped rows after GROUP BY, whereas Where filters rows before
        /// grouping.
        /// </summary>
        WhereClause Having { get; }

        /// <summary>
        ///     Get a GUID value from the current row.
        /// </summary>
        /// <param name="fieldName">
        ///     Field with the name of the field stored in the select command whose value is to be retrieved
        /// </param>
        /// <returns>GUID value of the field in the row</returns>
        Guid GetGuid(string fieldName);

        /// <summary>
        ///     Get the data stored in a field as bool. This function will handle conversion.
        /// </summary>
        /// <param name="fieldName">Field name in select command object</param>
        /// <returns>Value as bool</returns>
        bool GetBoolean(string fieldName);

        /// <summary>
        ///     Get the data stored in a field as Trivalent. This function will handle conversion.
        /// </summary>
        /// <param name="fieldName">Field name in select command object</param>
        /// <returns>Value as Trivalent</returns>
        Trivalent GetTrivalent(string fieldName);

        /// <summary>
        ///     Get the data stored in a field as a string. This function will handle conversion.
        /// </summary>
        /// <param name="fieldName">Field name in select command object</param>
        /// <returns>Value as string</returns>
        string GetString(string fieldName);

        /// <summary>
        ///     Get the data stored in a field as a byte array. This function will handle conversion.
        /// </summary>
        /// <param name="fieldName">Field name in select command object</param>
        /// <returns>Value as byte array</returns>
        byte[] GetByteArray(string fieldName);

        /// <summary>
        ///     Get the data stored in a field as a byte. This function will handle conversion.
        /// </summary>
        /// <param name="fieldName">Field name in select command object</param>
        /// <returns>Value as byte</returns>
        byte GetByte(string fieldName);

        /// <summary>
        ///     Get the data stored in a field as int. This function will handle conversion.
        /// </summary>
        /// <param name="fieldName">Field name in select command object</param>
        /// <returns>Value as int</returns>
        int GetInteger(string fieldName);

        /// <summary>
        ///     Get the data stored in a field as long. This function will handle conversion.
        /// </summary>
        /// <param name="fieldName">Field name in select command object</param>
        /// <returns>Value as long</returns>
        long GetLong(string fieldName);

        /// <summary>
        ///     Get the data stored in a field as decimal. This function will handle conversion.
        /// </summary>
        /// <param name="fieldName">Field name in select command object</param>
        /// <returns>Value as decimal</returns>
        decimal GetDecimal(string fieldName);

        /// <summary>
        ///     Get the data stored in a field as float. This function will handle conversion.
        /// </summary>
        /// <param name="fieldName">Field name in select command object</param>
        /// <returns>Value as float</returns>
        float GetFloat(string fieldName);

        /// <summary>
        ///     Get the data stored in a field as DateTime. This function will handle conversion.
        /// </summary>
        /// <param name="fieldName">Field name in select command object</param>
        /// <returns>Value as DateTime</returns>
        DateTime GetDateTime(string fieldName);

        /// <summary>
        ///     Get the data stored in a field as Language enum type. This function will handle conversion.
        /// </summary>
        /// <param name="fieldName">Field name in select command object</param>
        /// <returns>Value as Language</returns>
        Language GetLanguage(string fieldName);

        /// <param name="fieldName">column name</param>
        int LookUpOrdinal(string fieldName);

        /// <param name="ordinal">index of the column with</param>
        Guid GetGuid(int ordinal);

        /// <summary>
        /// The ordinal getters skip the name lookup; take ordinals from AddField or LookUpOrdinal
        /// so they match the column order of the select list.
        /// </summary>
        bool GetBoolean(int ordinal);

        /// <summary>
        /// Trivalent has its own overload so that a three-state column is not forced into a bool.
        /// </summary>
        Trivalent GetTrivalent(int ordinal);

        /// <summary>
        /// Each of these reads the current row, so Read() must have returned true first.
        /// </summary>
        string GetString(int ordinal);

        /// <summary>
        /// The named overloads resolve a column through LookUpOrdinal and then read it like these
        /// ordinal overloads.
        /// </summary>
        byte GetByte(int ordinal);

        /// <summary>
        /// An ordinal outside the select list cannot be mapped to any column.
        /// </summary>
        int GetInteger(int ordinal);

        /// <summary>
        /// The contract leaves open whether a NULL column is converted to a default value or raises
        /// an error; test with IsNull first if it matters.
        /// </summary>
        long GetLong(int ordinal);

        /// <summary>
        /// Money and percentage columns made by the create-table command are naturally read back
        /// here as decimal.
        /// </summary>
        decimal GetDecimal(int ordinal);

        /// <summary>
        /// Float is less precise than decimal; use GetDecimal for exact amounts.
        /// </summary>
        float GetFloat(int ordinal);

        /// <summary>
        /// GetDateTime pairs with ReadScalarAsDateTime, which serves single-value queries.
        /// </summary>
        DateTime GetDateTime(int ordinal);

        /// <summary>
        /// Converts the stored column value to the Language enum.
        /// </summary>
        Language GetLanguage(int ordinal);

        /// <summary>
        ///     Determine whether MySqlDataReader has information on the field passed in.
        /// </summary>
        /// <param name="fieldName">Column name</param>
        /// <returns>
        ///     TRUE, if MySqlDataReader has column named specified. Else, return FALSE.
        /// </returns>
        bool FieldExist(string fieldName);

        /// <summary>
        ///     Determine if value is null.
        /// </summary>
        /// <param name="fieldName">Column name</param>
        /// <returns>
        ///     TRUE, if the data is null. FALSE otherwise.
        /// </returns>
        bool IsNull(string fieldName);

        #endregion
    }
}

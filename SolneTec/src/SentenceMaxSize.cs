using System;
using System.Text;
using Norlania.DataAccess.DataCommands;
using System.Collections.Generic;

namespace SolneTec
{
    /// <summary>
    /// Widens character columns in the current database. Supports MySQL and Microsoft SQL Server.
    /// </summary>
    public class SentenceMaxSize
    {
        public class NewFieldSize
        {
            public string TableName;
            public string FieldName;
            public int NewMaxLength;
            // Read from the database by CheckMaxLength, so the widened column keeps them.
            public string DataType;
            public bool IsNullable;
            public string CharacterSet;
            public string Collation;
            public string DefaultValue;
        }

        /// <summary>
        ///  Grows the maximum length of the given fields where the current
        ///  maximum length in the database is smaller than the new one.
        /// </summary>
        ///  <param name="fieldsWithNewSizes">SentenceMaxSize.NewFieldSize.</param>
        public static void CheckAndGrowMaxLength(List<NewFieldSize> fieldsWithNewSizes)
        {
            List<NewFieldSize> fieldToGrow = new List<NewFieldSize>();

            foreach (NewFieldSize fieldInfo in fieldsWithNewSizes)
            {
                // CheckMaxLength returns true when no widening is needed.
                if (!CheckMaxLength(fieldInfo))
                {
                    fieldToGrow.Add(fieldInfo);
                }
            }

            GrowMaxLength(fieldToGrow);
        }

        /// <summary>
        /// A row exists only when the column is known and its CHARACTER_MAXIMUM_LENGTH is below
        /// NewMaxLength. A missing column, a large enough column, an unlimited one (SQL Server
        /// reports varchar(max) as -1) or a NULL length gives no row, so the result is true.
        /// </summary>
        private static bool CheckMaxLength(NewFieldSize fieldInfo)
        {
            using (IDbSelectCommand selectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                selectCommand.TableName = "INFORMATION_SCHEMA.COLUMNS";
                selectCommand.AddField("COLUMN_NAME");
                selectCommand.AddField("CHARACTER_MAXIMUM_LENGTH");
                selectCommand.AddField("DATA_TYPE");
                selectCommand.AddField("IS_NULLABLE");
                selectCommand.AddField("CHARACTER_SET_NAME");
                selectCommand.AddField("COLLATION_NAME");
                selectCommand.AddField("COLUMN_DEFAULT");

                selectCommand.Where.AddWhere("TABLE_NAME", fieldInfo.TableName);
                selectCommand.Where.AddWhere("COLUMN_NAME", fieldInfo.FieldName);
                selectCommand.Where.AddWhere("CHARACTER_MAXIMUM_LENGTH", fieldInfo.NewMaxLength, DbFieldComparer.SmallerThan);
                selectCommand.Where.AddWhere("CHARACTER_MAXIMUM_LENGTH", 0, DbFieldComparer.GreaterThan);

                // MySQL's INFORMATION_SCHEMA spans every schema on the server, so the query is
                // limited to the current database.
                if (DataCommandFactory.Instance.IsMySQL)
                {
                    selectCommand.Where.AddWhere("TABLE_SCHEMA", DataCommandFactory.Instance.Database);
                }

                selectCommand.Execute();

                if (!selectCommand.Read())
                {
                    return true;
                }
                fieldInfo.DataType = selectCommand.GetString("DATA_TYPE");
                fieldInfo.IsNullable = selectCommand.GetString("IS_NULLABLE") == "YES";
                fieldInfo.CharacterSet = selectCommand.GetString("CHARACTER_SET_NAME");
                fieldInfo.Collation = selectCommand.GetString("COLLATION_NAME");
                fieldInfo.DefaultValue = selectCommand.IsNull("COLUMN_DEFAULT") ? null : selectCommand.GetString("COLUMN_DEFAULT");
                return false;
            }
        }

        private static void GrowMaxLength(List<NewFieldSize> fieldsNeedGrow)
        {
            StringBuilder stringBuilder = new StringBuilder();

            // All ALTER statements are joined into one script and sent in a single call.
            foreach (NewFieldSize fieldInfo in fieldsNeedGrow)
            {
                if (DataCommandFactory.Instance.IsMySQL)
                {
                    // MODIFY redefines the whole column, so its character set, collation, NOT NULL
                    // and default are written again. MariaDB reports a text default as a quoted
                    // literal and a NULL default as NULL; MySQL reports the bare text.
                    string defaultValue = fieldInfo.DefaultValue == null || fieldInfo.DefaultValue == "NULL" ? "" :
                        " DEFAULT " + (fieldInfo.DefaultValue.StartsWith("'") ? fieldInfo.DefaultValue : "'" + fieldInfo.DefaultValue.Replace("\\", "\\\\").Replace("'", "''") + "'");
                    stringBuilder.AppendLine(String.Format("ALTER TABLE `{0}` MODIFY `{1}` varchar({2}) CHARACTER SET {3} COLLATE {4}{5}{6};", EscapeMySqlName(fieldInfo.TableName), EscapeMySqlName(fieldInfo.FieldName), fieldInfo.NewMaxLength,
                        fieldInfo.CharacterSet, fieldInfo.Collation, fieldInfo.IsNullable ? "" : " NOT NULL", defaultValue));
                }
                else if (DataCommandFactory.Instance.IsMicrosoftSQL)
                {
                    // The column stays Unicode (nchar, nvarchar) and NOT NULL when it was. nvarchar(n)
                    // takes at most 4000, so a longer Unicode column becomes nvarchar(max).
                    bool unicode = fieldInfo.DataType == "nvarchar" || fieldInfo.DataType == "nchar";
                    stringBuilder.AppendLine(String.Format("ALTER TABLE [{0}] ALTER COLUMN [{1}] {3}({2}){4}", EscapeSqlServerName(fieldInfo.TableName), EscapeSqlServerName(fieldInfo.FieldName),
                        unicode && fieldInfo.NewMaxLength > 4000 ? "max" : fieldInfo.NewMaxLength.ToString(), unicode ? "nvarchar" : "varchar", fieldInfo.IsNullable ? "" : " NOT NULL"));
                    // GO is a batch separator of SQL Server tools, not a T-SQL statement.
                    stringBuilder.AppendLine("GO");
                }
            }

            // An empty list, or a provider other than these two, executes nothing.
            if (!String.IsNullOrEmpty(stringBuilder.ToString()))
            {
                DataCommandFactory.Instance.ExecuteCommand(stringBuilder.ToString(), true);
            }
        }

        /// <summary>
        /// Doubling the closing quote keeps the name inside its delimiters.
        /// </summary>
        private static string EscapeMySqlName(string name)
        {
            return (name ?? String.Empty).Replace("`", "``");
        }

        private static string EscapeSqlServerName(string name)
        {
            return (name ?? String.Empty).Replace("]", "]]");
        }
    }
}

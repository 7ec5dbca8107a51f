/*
 * Produces a MySQL script that drops, recreates and fills a temporary table from the inherited
 * field list and select statements. Unlike the SQL Server version, reading CommandText runs
 * nothing and leaves TableName unchanged; the drop is written into the script itself. Drop on its
 * own executes at once.
 */
using System;
using System.Text;
using Norlania.Library;

namespace Norlania.DataAccess.DataCommands
{
    public class MySqlCreateTemporaryTable : CreateTemporaryTable
    {

        public override string CommandText
        {
            get
            {
                StringBuilder sql = new StringBuilder();
                // Each statement ends with ';' and a line break, so the script holds its DROP,
                // CREATE and INSERT statements in that order.
                sql.Append("DROP TEMPORARY TABLE IF EXISTS ");
                sql.Append(TableName);
                sql.AppendLine(";");
                sql.Append("CREATE TEMPORARY TABLE ");
                sql.Append(TableName);
                sql.Append(" (");
                bool first = true;
                foreach (FieldAndType fieldType in Fields)
                {
                    if (!first) sql.Append(", ");
                    first = false;

                    sql.Append(fieldType.FieldName);
                    sql.Append(" ");
                    sql.Append(GetMySqlType(fieldType.DataType));
                }
                sql.AppendLine(");");
                foreach (string selectStatement in SelectStatements)
                {
                    // Each select statement is appended as it is after the table name, so its
                    // result columns must match the field list in count and order.
                    sql.Append("INSERT INTO ");
                    sql.Append(TableName);
                    sql.Append(" ");
                    sql.Append(selectStatement);
                    sql.AppendLine(";");
                }

                return (sql.ToString());
            }
        }



        public override void Drop()
        {
            DataCommandFactory.Instance.ExecuteCommand("DROP TEMPORARY TABLE IF EXISTS " + TableName);
        }



        private string GetMySqlType(Type type)
        {

            // 36 characters fit a Guid in its hyphenated text form; types not listed here throw.
            if (type == TypeOf.Guid) return ("CHAR(36)");
            else if (type == TypeOf.Boolean) return ("BIT");
            else if (type == TypeOf.String) return ("VARCHAR(5000)");
            else if (type == TypeOf.DateTime) return ("DATETIME");
            else if (type == TypeOf.Long) return ("BIGINT");
            else if ((type == TypeOf.Int || type == TypeOf.Byte)) return ("INTEGER");
            else if ((type == TypeOf.Float || type == TypeOf.Decimal || type == TypeOf.Double)) return ("DECIMAL(12,5)");

            throw new ArgumentException("GetMySqlType: Type " + type.Name + " not supported in Norlania.DataAccess.DataCommands.MySqlCreateTemporaryTable.");
        }

    }
}

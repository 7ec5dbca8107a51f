/*
 * Produces an SQL Server script that creates a local temporary table from the inherited field list
 * and fills it from each inherited select statement. Reading CommandText has side effects: it
 * first calls Drop, which prefixes the table name with '#' and at once runs a drop of any existing
 * table of that name. Execute then sends the whole script through the factory's ExecuteCommand.
 */
using System;
using System.Text;
using Norlania.Library;

namespace Norlania.DataAccess.DataCommands
{
    public class MsSqlCreateTemporaryTable : CreateTemporaryTable
    {

        public override string CommandText
        {
            get
            {
                // Drop must run first so that TableName already carries the '#' prefix when it is
                // written into CREATE TABLE and INSERT; e.g. Tmp with Id as Guid and Name as
                // String gives "CREATE TABLE #Tmp (Id uniqueidentifier, Name VARCHAR(5000))".
                Drop();
                StringBuilder sql = new StringBuilder();
                sql.Append("CREATE TABLE ");
                sql.Append(TableName);
                sql.Append(" (");
                bool first = true;
                foreach (FieldAndType fieldType in Fields)
                {
                    if (!first) sql.Append(", ");
                    first = false;

                    sql.Append(fieldType.FieldName);
                    sql.Append(" ");
                    sql.Append(GetMsSqlType(fieldType.DataType));
                }
                sql.AppendLine(")");
                sql.AppendLine("GO");

                foreach (string selectStatement in SelectStatements)
                {
                    sql.Append("INSERT INTO ");
                    sql.Append(TableName);
                    sql.Append(" ");
                    sql.AppendLine(selectStatement);
                    sql.AppendLine("GO");
                }

                return (sql.ToString());
            }
        }



        public override void Drop()
        {
            // The prefix check keeps repeated reads of CommandText from turning #Tmp into ##Tmp.
            if (!TableName.StartsWith("#"))
            {
                TableName = "#" + TableName;
            }

            DataCommandFactory.Instance.ExecuteCommand(
                "IF OBJECT_ID('tempdb.." + TableName + "') IS NOT NULL DROP TABLE " + TableName);
        }



        private string GetMsSqlType(Type type)
        {

            if (type == TypeOf.Guid) return ("uniqueidentifier");
            else if (type == TypeOf.Boolean) return ("BIT");
            else if (type == TypeOf.String) return ("VARCHAR(5000)");
            else if (type == TypeOf.DateTime) return ("DATETIME");
            else if (type == TypeOf.Long) return ("BIGINT");
            else if ((type == TypeOf.Int || type == TypeOf.Byte)) return ("INTEGER");
            else if ((type == TypeOf.Float || type == TypeOf.Decimal || type == TypeOf.Double)) return ("DECIMAL(12,5)");

            throw new ArgumentException("GetMySqlType: Type " + type.Name + " not supported in Norlania.DataAccess.DataCommands.MySqlCreateTemporaryTable.");
        }



        public override void Execute() { DataCommandFactory.Instance.ExecuteCommand(CommandText); }
    }
}

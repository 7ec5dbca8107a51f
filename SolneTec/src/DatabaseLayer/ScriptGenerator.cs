/*
 * Exports the data of the current database to a file of SQL INSERT statements for MySQL or
 * Microsoft SQL Server. GenerateFile reads table names from AllTables and drops a fixed ignore
 * list. For each table it fetches column names and types with sp_GetColumnNameInTable, selects
 * those columns, and turns every row into one INSERT whose values come from GetSqlValue. The
 * backend set in the constructor picks the dialect: Microsoft SQL output is batched with GO, while
 * MySQL output gets semicolons, doubled backslashes, and check toggles around each table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer
{
	public class ScriptGenerator
	{
		/// <summary>
		/// Path of the output script; File.CreateText creates the file or overwrites an existing
		/// one.
		/// </summary>
		private readonly string _nameFile = string.Empty;
		private DataCommandFactoryBase.DatabaseBackend _serverType = DataCommandFactoryBase.DatabaseBackend.MicrosoftSQL;

		public ScriptGenerator(string nameFile, DataCommandFactoryBase.DatabaseBackend serverType)
		{
			_serverType = serverType;
			_nameFile = nameFile;
		}

		public void GenerateFile()
		{
			GenerateScript();
		}

		/// <summary>
		/// The column list and the value list both follow table.Columns, so the n-th value lines up
		/// with the n-th name. For NumberGenerator the names are swapped for a fixed list of four,
		/// which only lines up while that table's columns come back as those four fields in that
		/// order. Rows are read from a command that the caller has already executed.
		/// </summary>
		private List<string> GenerateSqlInsertsStatements(IDbSelectCommand selectCmd, TableWithColumns table)
		{
			string columnNames = StringTools.JoinSkipEmpty(table.GetCorrectedColumnNames(_serverType), ", ");
			string insertStatement = "INSERT INTO " + table.TableName + " (" + columnNames + ") VALUES ({0})";

			List<string> results = new List<string>();

			while (selectCmd.Read())
			{
				string values = StringTools.JoinSkipEmpty(table.Columns.Select(column => GetSqlValue(selectCmd, column)), ", ");

				string statement = string.Format(insertStatement, values);

				results.Add(statement);
			}

			return results;
		}

		/// <summary>
		/// MySQL treats a backslash inside a string literal as an escape character by default, so
		/// each one is doubled to keep it literal. The replace covers the whole statement text.
		/// </summary>
		private string CorrectBackslashEscapeForMySql(string statement)
		{
			if (IsMySql)
			{
				return statement.Replace(@"\", @"\\");
			}

			return statement;
		}

		/// <summary>
		/// Names come back sorted by TableName, which fixes the order of the tables in the script.
		/// </summary>
		private List<string> GetAllExportableTableNames()
		{
			List<string> tableNames = new List<string>();
			using (IDbSelectCommand selectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
			{
				selectCommand.TableName = "AllTables";
				selectCommand.AddField("TableName");
				selectCommand.AddOrderByField("TableName");

				selectCommand.Execute();

				while (selectCommand.Read())
				{
					string name = selectCommand.GetString("TableName");
					if (!IgnoreTable(name))
					{
						tableNames.Add(name);
					}
				}
			}

			return tableNames;
		}

		/// <summary>
		/// Holds one table's name and its columns in the order the stored procedure returned them;
		/// that order drives the SELECT and both INSERT lists.
		/// </summary>
		private class TableWithColumns
		{
			public string TableName = null;

			public List<ColumnNameAndType> Columns = new List<ColumnNameAndType>();

			public string GetColumnType(string columnName)
			{
				return Columns.FirstOrDefault(column => column.ColumnName == columnName)?.ColumnType;
			}

			public void AddColumn(ColumnNameAndType column)
			{
				Columns.Add(column);
			}

			public IEnumerable<string> GetColumnNames()
			{
				return Columns.Select(column => column.ColumnName);
			}

			/// <summary>
			/// Only the INSERT column list uses these corrected names; the SELECT still uses the
			/// names reported by the stored procedure. On Microsoft SQL Server, Group needs
			/// brackets because GROUP is a reserved word.
			/// </summary>
			public IEnumerable<string> GetCorrectedColumnNames(DataCommandFactoryBase.DatabaseBackend serverType)
			{
				if (TableName == "NumberGenerator")
				{
					return GetCorrectedNumberGeneratorColumnNames(serverType);
				}

				return Columns.Select(column => column.ColumnName);
			}

			private IEnumerable<string> GetCorrectedNumberGeneratorColumnNames(DataCommandFactoryBase.DatabaseBackend serverType)
			{
				if (serverType == DataCommandFactoryBase.DatabaseBackend.MySQL)
				{
					return new List<string> { "NumberGeneratorName", "NumberGeneratorGroup", "NumberGeneratorLastNumber", "NumberGeneratorLastModifiedTime" };
				}
				else if (serverType == DataCommandFactoryBase.DatabaseBackend.MicrosoftSQL)
				{
					return new List<string> { "[Name]", "[Group]", "LastNumber", "NumberGeneratorLastModifiedTime" };
				}

				// Any backend other than MySQL and Microsoft SQL throws here, but only when
				// exporting the NumberGenerator table.
				throw new ArgumentException("ScriptGenerator.GetCorrectedNumberGeneratorColumnNames: Unexpected server type.");
			}
		}

		/// <summary>
		/// Each row from the procedure is read as two strings: column name first, type second.
		/// </summary>
		private TableWithColumns GetColumnNamesAndTypes(string tableName)
		{
			TableWithColumns table = new TableWithColumns { TableName = tableName };

			using (IDbExecuteCommand executeCommand = DataCommandFactory.Instance.GetExecuteCommand())
			{
				executeCommand.ProcedureName = "sp_GetColumnNameInTable";
				executeCommand.AddParameter("TableName", tableName);

				executeCommand.ExecuteReader();

				using (IDataReader reader = executeCommand.DataReader)
				{
					while (reader.Read())
					{
						ColumnNameAndType column = new ColumnNameAndType
						{
							ColumnName = reader.GetString(0),
							ColumnType = reader.GetString(1)
						};

						table.AddColumn(column);
					}

					reader.Close();
				}
			}

			return table;
		}

		/// <summary>
		/// Matching ignores case because the name is lowered before it is compared with the
		/// lowercase list.
		/// </summary>
		private bool IgnoreTable(string tableName)
		{
			List<string> tablesToIgnore = new List<string> { "version", "nationalenederlandenreport", "nationalenederlandenreporthead", "sysdiagrams" };

			return tablesToIgnore.Contains(tableName.ToLower());
		}

		/// <summary>
		/// The header block records the creation time, application version and target server.
		/// Tables then follow in the order GetAllExportableTableNames returned.
		/// </summary>
		private void GenerateScript()
		{
			List<string> ExportableTableNames = GetAllExportableTableNames();

			StreamWriter scriptWriter = File.CreateText(_nameFile);

			WriteCommentsBlock(scriptWriter,
				"Dump van alle Ixmemex data.",
				"Gemaakt op: " + DateTime.Now.ToString(),
				"Met Ixmemex versie: " + GlobalVariables.AppVersion,
				"Geschikt voor: " + SqlServerName);

			foreach (string tableName in ExportableTableNames)
			{
				GenerateScriptForTable(scriptWriter, tableName);
			}

			scriptWriter.Flush();
			scriptWriter.Close();
		}

		private void WriteCommentsBlock(StreamWriter scriptWriter, params string[] comments)
		{
			WriteCommentLine(scriptWriter, "---------------------------------------------");
			foreach (string comment in comments)
			{
				WriteCommentLine(scriptWriter, comment);
			}
			WriteCommentLine(scriptWriter, "---------------------------------------------");
		}

		private void WriteCommentLine(StreamWriter scriptWriter, string comment)
		{
			scriptWriter.WriteLine("-- " + comment);
		}

		/// <summary>
		/// Each table section is written in a fixed order: a comment line, MySQL statements that
		/// turn checks off, all inserts, then statements that turn the checks back on and commit.
		/// </summary>
		private void GenerateScriptForTable(StreamWriter scriptWriter, string tableName)
		{
			WriteCommentLine(scriptWriter, "Tabel: " + tableName);
			WriteDisableIndexesStatements(scriptWriter, tableName);

			TableWithColumns table = GetColumnNamesAndTypes(tableName);

			using (IDbSelectCommand selectCmd = CreateSelectStatement(table))
			{
				selectCmd.Execute();

				List<string> insertStatements = GenerateSqlInsertsStatements(selectCmd, table);

				WriteInsertStatementsToStreamWriter(scriptWriter, insertStatements);
			}

			WriteEnableIndexesStatements(scriptWriter, tableName);
		}

		/// <summary>
		/// On Microsoft SQL a GO follows every hundredth insert, and one more closes the table.
		/// Example: 250 rows give a GO after rows 100 and 200 plus the closing one, three in all.
		/// Exactly 200 rows end with two GO lines in a row. An empty table still gets one GO, and
		/// MySQL output gets none.
		/// </summary>
		private void WriteInsertStatementsToStreamWriter(StreamWriter scriptWriter, IEnumerable<string> insertStatements)
		{
			const int NumberOfInsertsPerBatch = 100;
			int NumberOfInserts = 0;

			foreach (string statement in insertStatements)
			{
				WriteInsertStatementToStreamWriter(scriptWriter, statement);

				NumberOfInserts++;

				if (NumberOfInserts % NumberOfInsertsPerBatch == 0)
				{
					if (IsMicrosoftSql)
					{
						scriptWriter.WriteLine("GO");
					}
				}
			}
			if (IsMicrosoftSql)
			{
				scriptWriter.WriteLine("GO");
			}
		}

		/// <summary>
		/// MySQL statements get their backslashes doubled and a closing semicolon. Microsoft SQL
		/// statements have no terminator and rely on the GO lines.
		/// </summary>
		private void WriteInsertStatementToStreamWriter(StreamWriter scriptWriter, string insertStatement)
		{
			if (IsMySql)
			{
				insertStatement = CorrectBackslashEscapeForMySql(insertStatement);
				insertStatement = insertStatement + ";";
			}

			scriptWriter.WriteLine(insertStatement);
		}

		private IDbSelectCommand CreateSelectStatement(TableWithColumns table)
		{
			IDbSelectCommand selectCmd = DataCommandFactory.Instance.GetSelectDataCommand();
			selectCmd.TableName = table.TableName;

			foreach (string columnName in table.GetColumnNames())
			{
				selectCmd.AddField(columnName);
			}

			return selectCmd;
		}

		/// <summary>
		/// Turning off foreign key and unique checks lets the inserts load whatever order the
		/// tables appear in. With autocommit off, the rows are committed together by the COMMIT
		/// written after the table.
		/// </summary>
		private void WriteDisableIndexesStatements(StreamWriter writer, string tableName)
		{
			if (IsMySql)
			{
				writer.WriteLine("SET FOREIGN_KEY_CHECKS = 0;");
				writer.WriteLine("SET UNIQUE_CHECKS = 0;");
				writer.WriteLine("SET AUTOCOMMIT = 0;");
			}
		}

		private void WriteEnableIndexesStatements(StreamWriter writer, string tableName)
		{
			if (IsMySql)
			{
				writer.WriteLine("SET UNIQUE_CHECKS = 1;");
				writer.WriteLine("SET FOREIGN_KEY_CHECKS = 1;");
				writer.WriteLine("COMMIT;");
			}
		}

		private bool IsMySql
		{
			get { return _serverType == DataCommandFactoryBase.DatabaseBackend.MySQL; }
		}

		private bool IsMicrosoftSql
		{
			get { return _serverType == DataCommandFactoryBase.DatabaseBackend.MicrosoftSQL; }
		}

		private string SqlServerName
		{
			get
			{
				if (IsMySql)
				{
					return "MySQL 5.1 en nieuwer.";
				}
				else if (IsMicrosoftSql)
				{
					return "Microsoft SQL Server 2012 en nieuwer.";
				}

				return "(onbekend)";
			}
		}

		private class ColumnNameAndType
		{
			public string ColumnName;
			public string ColumnType;
		}

		/// <summary>
		/// Picks a typed getter from the column's type name, trimmed and lowercased, and passes the
		/// value to ConvertToSqlValue to get a literal for the chosen backend. Text columns that
		/// are null or empty become '', so a null text value is exported as an empty string. Float
		/// and real columns are read as decimal. An unknown type, or any failure while reading or
		/// converting, ends in an InvalidOperationException whose message joins all inner messages.
		/// </summary>
		private string GetSqlValue(IDbSelectCommand selectCmd, ColumnNameAndType column)
		{
			string columnName = column.ColumnName;
			string resultValue;

			try
			{
				switch (column.ColumnType.Trim().ToLower())
				{
					case "bit":
						resultValue = DataCommandFactory.Instance.ConvertToSqlValue(selectCmd.GetBoolean(columnName), _serverType);
						break;
					case "string":
					case "longtext":
					case "text":
					case "ntext":
					case "varchar":
					case "nvarchar":
					case "char":
					case "nchar":
						if (selectCmd.IsNull(columnName) || string.IsNullOrEmpty(selectCmd.GetString(columnName)))
							resultValue = "''";
						else
							resultValue = DataCommandFactory.Instance.ConvertToSqlValue(selectCmd.GetString(columnName), _serverType);
						break;
					case "uniqueidentifier":
						resultValue = DataCommandFactory.Instance.ConvertToSqlValue(selectCmd.GetGuid(columnName), _serverType);
						break;
					case "datetime":
					case "date":
					case "time":
					case "timestamp":
						resultValue = DataCommandFactory.Instance.ConvertToSqlValue(selectCmd.GetDateTime(columnName), _serverType);
						break;
					case "decimal":
					case "numeric":
					case "float":
					case "real":
						resultValue = DataCommandFactory.Instance.ConvertToSqlValue(selectCmd.GetDecimal(columnName), _serverType);
						break;
					case "int":
					case "integer":
					case "tinyint":
					case "smallint":
						resultValue = DataCommandFactory.Instance.ConvertToSqlValue(selectCmd.GetInteger(columnName), _serverType);
						break;
					case "bigint":
						resultValue = DataCommandFactory.Instance.ConvertToSqlValue(selectCmd.GetLong(columnName), _serverType);
						break;
					case "varbinary":
					case "longblob":
						resultValue = DataCommandFactory.Instance.ConvertToSqlValue(selectCmd.GetByteArray(columnName), _serverType);
						break;
					default:
						throw new InvalidOperationException("ScriptGenerator.GetSqlValue: Unexpected column type '" + column.ColumnType + "'.");
				}
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException("ScriptGenerator.GetSqlValue: Error while reading or converting. " + ExceptionTools.AllMessages(ex, " "));
			}
			return resultValue;
		}
	}
}

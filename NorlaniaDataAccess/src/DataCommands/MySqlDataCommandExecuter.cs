using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Norlania.Library.DataTypes;

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    /// DELIMITER is a client directive that the MySQL server does not accept, so scripts using it
    /// are split into single statements here.
    /// </summary>
    public class MySqlDataCommandExecuter : DataCommandExecuter
    {

        public MySqlDataCommandExecuter(IDbTransaction transaction) : base(transaction) {}


        /// <summary>
        /// The check is case-sensitive, so only an uppercase DELIMITER leads to splitting.
        /// </summary>
        protected override object ExecuteSqlCommand(string sqlStatement, SqlStatementType type)
        {
            // If there is no delimiter, execute the command without taking care of a changing delimiter:
            if (!sqlStatement.Contains("DELIMITER"))
                return base.ExecuteSqlCommand(sqlStatement, type);
            
           // If statement contains a changing delimiter, split the statement and execute it accordingly:
            var results = new List<object>();
            // Splitting is lazy, so commands before a malformed part have already run when its
            // exception is thrown.
            foreach (string sql in SplitByNewDelimiter(sqlStatement))
                results.Add(base.ExecuteSqlCommand(sql, type));

            // Callers get null, a single result, or a List<object> depending on how many commands
            // ran.
            if (results.Count == 0)
                return null;
            if (results.Count == 1)
                return results[0];
            
            return results;
        }

        private IEnumerable<string> SplitByNewDelimiter(string sqlScript)
        {
            if (!sqlScript.Contains("DELIMITER"))
            {
                yield return sqlScript;
            }
            else
            {
                // Set the default delimiter
                using (var reader = new StringReader(sqlScript))
                {
                    // Every script starts with ";" as its delimiter.
                    string currentDelimiter = ";";
                    
                    // Loop through the whole script
                    string sql = string.Empty;
                    string line = reader.ReadLine();
                    while (line != null)
                    {
                        // Trimming lets indented delimiters, comments and DELIMITER lines be
                        // recognized; the stored command text is trimmed too.
                        line = line.Trim();

                        // Blank lines and comments are dropped, even in the middle of a command.
                        if (!LineIsEmpty(line) && !LineIsComment(line))
                        {

                            // If the current line ends with the delimiter
                            if (LineEndsWithDelimiter(line, currentDelimiter))
                            {
                                // End of current command
                                sql += Environment.NewLine + StringTools.RemoveEnd(line, currentDelimiter);
                                // The delimiter counts only at the end of a line, and each command
                                // begins with a newline.
                                yield return sql;
                                sql = string.Empty;
                            }
                            // elseif the current line changes the delimiter
                            else if (LineChangesDelimiter(line))
                            {
                                // Check for begin of command
                                if (sql != string.Empty)
                                    throw new ArgumentException("Script changes delimiter while command before did not end with current delimiter ('" + currentDelimiter + "').");
                                
                                // A delimiter change is only allowed between commands; pending
                                // text throws.
                                currentDelimiter = GetDelimiter(line);
                            }
                            // else SQL is not complete yet, add it to the command
                            else
                            {
                                sql += Environment.NewLine + line;
                            }
                        }

                        line = reader.ReadLine();
                    }

                    // Check for unexpected end of script while command is still on the way
                    if (sql != string.Empty)
                        throw new ArgumentException("Script changes unexpectedly with command not ending with current delimiter ('" + currentDelimiter + "').");
                }
            }
        }

        private bool LineIsEmpty(string line)
        {
            return string.IsNullOrWhiteSpace(line);
        }

        private bool LineIsComment(string line)
        {
            // Only "-- " with a trailing space counts as a comment; "--x" stays SQL.
            return line.StartsWith("-- ");
        }

        private bool LineChangesDelimiter(string line)
        {
            // Case-insensitive, but a space must follow the keyword.
            return line.StartsWith("DELIMITER ", StringComparison.InvariantCultureIgnoreCase);
        }

        private bool LineEndsWithDelimiter(string line, string delimiter)
        {
            return line.EndsWith(delimiter);
        }

        private string GetDelimiter(string line)
        {
            if (!LineChangesDelimiter(line))
                throw new ArgumentException("Line should be of form 'DELIMITER ##'.");
            
            // The rest of the line after the keyword, trimmed, e.g. "DELIMITER $$" gives "$$".
            return line.Substring("DELIMITER".Length).Trim();
        }
        
        
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Norlania.Library;
using Norlania.Library.DataTypes;
using System.Linq;


namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    /// Base for SQL commands: subclasses build CommandText, and Execute runs it through the
    /// factory's executer as a non-query.
    /// </summary>
    public abstract class DataCommand : IDataCommand
    {
        private string _tableName;


        protected bool _debugMode = true;


        protected DataCommand()
        {
            this.TableName = "";
        }



        /// <summary>
        /// Table name which should match THE CLASS NAME!!
        /// </summary>
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        /// <summary>
        /// Override to provide sql... 
        /// </summary>
        public abstract string CommandText { get; }

        public virtual void Execute()
        {
            DataCommandFactory.Instance.GetCommandExecuter().ExecuteNonQuery(this);
        }


        public bool DebugMode
        {
            get { return this._debugMode; }
            set { this._debugMode = value; }
        }



        protected virtual string GetSafeFieldName(string fieldName)
        {
            return DataCommandFactory.GetSafeFieldName(fieldName);
        }

        /// <summary>
        /// Only changes text on MySQL. Backslashes are doubled first so the backslashes added for
        /// [_] and [%] are not doubled again, e.g. "a[_]b" becomes "a\_b". SQL Server bracket
        /// escapes become MySQL backslash escapes.
        /// </summary>
        protected void FixEscapingForMySql(StringBuilder sql)
        {
            if (!DataCommandFactory.Instance.IsMySQL) return;
            sql.Replace(@"\", @"\\");
            sql.Replace("[_]", @"\_");
            sql.Replace("[%]", @"\%");
            sql.Replace(@"[[]", @"[");
        }

        protected string FixEscapingForMySql(string sql)
        {
            if (!DataCommandFactory.Instance.IsMySQL) return sql;
            sql = sql.Replace(@"\", @"\\");
            sql = sql.Replace("[_]", @"\_");
            sql = sql.Replace("[%]", @"\%");
            sql = sql.Replace(@"[[]", @"[");
            return sql;
        }

        /// <summary>
        /// Translate keywords differing between SQL dialects (MS SQL Server, MySQL, ...).
        /// </summary>
        /// <param name="sql">SQL statement or part, maybe containing one of the keywords to be translated.</param>
        /// <returns>SQL statement or part with updated SQL language specific keywords.</returns>
        protected string TranslateSqlKeywords(string sql)
        {
            // Keys are the MySQL keywords and values the SQL Server ones; the lookup direction is
            // flipped by dialect below.
            Dictionary<string, string> translations = new Dictionary<string, string>()
            {
                { "LENGTH", "DATALENGTH" },
                { "CHAR_LENGTH", "LEN" },
                { "IFNULL", "ISNULL"}
            };

            // If nothing by chance found to substitute - early return...
            if (!translations.Keys.Union(translations.Values).Any(keyword => sql.Contains(keyword)))
            {
                return sql;
            }

            bool mysql = DataCommandFactory.Instance.IsMySQL;

            // On MySQL the SQL Server names are replaced by MySQL names, otherwise the reverse.
            // Keywords are matched case-sensitively.
            string[] keysToSubstitute = mysql ? translations.Values.ToArray() : translations.Keys.ToArray();
            string[] substitutions = mysql ? translations.Keys.ToArray() : translations.Values.ToArray();

            // Replace all keywords with database specific ones - except if inside a string...
            string sqlFixed = sql;

            for (int i = 0; i < keysToSubstitute.Length; i++)
            {
                int indexStart = sqlFixed.IndexOf(keysToSubstitute[i]);

                while (indexStart >= 0)
                {

                    int indexBefore = indexStart - 1;
                    int indexAfter = indexStart + keysToSubstitute[i].Length;
                    // An odd number of quotes before the match means it sits inside a literal; a
                    // doubled quote adds two and keeps the count balanced.
                    bool insideString = sqlFixed.Take(indexStart).Count(c => c == '\'') % 2 > 0;
                    // A letter or underscore next to the match means it is part of a longer name,
                    // so LENGTH inside CHAR_LENGTH or DATALENGTH is never replaced.
                    bool surrondingCharactersValid = 
                        (indexStart == 0 || !IsLatinCharacterOrUnderscore(sqlFixed[indexBefore]))
                        && (indexAfter >= sqlFixed.Length || !IsLatinCharacterOrUnderscore(sqlFixed[indexAfter]));

                    // Searching resumes after the inserted word, so a replacement that contains
                    // the key, such as DATALENGTH, is not scanned again.
                    int nextSearchStart = indexStart + 1;
                    if (!insideString && surrondingCharactersValid)
                    {
                        sqlFixed = sqlFixed.Substring(0, indexStart) + substitutions[i] + sqlFixed.Substring(indexAfter);
                        nextSearchStart = indexStart + substitutions[i].Length;
                    }

                    indexStart = sqlFixed.IndexOf(keysToSubstitute[i], nextSearchStart);
                }
            }

            return sqlFixed;
        }

        /// <summary>
        /// Returns, if passed character is a Latin (ASCII) letter or underscore (valid as first character for SQL keywords or names).
        /// </summary>
        /// <param name="c">Character to check.</param>
        /// <returns>True, if character is a Latin letter or underscore, otherwise False.</returns>
        private bool IsLatinCharacterOrUnderscore(char c)
        {
            return StringTools.IsLatinLetter(c) || c == '_';
        }

        protected void DisposeObject(IDisposable obj)
        {
            if ((obj != null))
            {
                obj.Dispose();
                obj = null;
            }
        }



        /// <summary>
        /// Only empties the collection; its elements are not disposed.
        /// </summary>
        protected void DisposeObject(IList list)
        {
            if ((list != null))
            {
                list.Clear();
                list = null;
            }
        }

        protected void DisposeObject(IDictionary list)
        {
            if ((list != null))
            {
                list.Clear();
                list = null;
            }
        }

    }
}

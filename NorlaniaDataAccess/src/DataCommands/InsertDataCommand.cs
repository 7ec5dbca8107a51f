/*
 * Builds an SQL INSERT statement from column/value pairs collected through AddValue, and always
 * adds a last-modified timestamp column named after the table. Each AddValue call asks the data
 * command factory for a dialect-specific pair. CommandText reads the pairs back in insertion order
 * to write the column list and then the value list. The text is rebuilt on every read, so values
 * added after one read appear in the next.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Norlania.DataAccess.DataCommands
{
    public class InsertDataCommand : DataCommand, IDbInsertCommand
    {
        /// <summary>
        /// Pairs kept in the order they were added; the column list and the value list are both
        /// written from this order, so their positions line up.
        /// </summary>
        private List<AbstractColumnValuePair> _fields;



        public InsertDataCommand()
        {
            _fields = new List<AbstractColumnValuePair>();
        }



        public override string CommandText
        {
            get
            {

                StringBuilder fields = new StringBuilder("INSERT INTO ");
                if (DataCommandFactory.Instance.IsMicrosoftSQL)
                {
                    fields.Append("[").Append(TableName).Append("]");
                }
                if (DataCommandFactory.Instance.IsMySQL)
                {
                    fields.Append(TableName);
                }
                fields.Append(" (");
                // Each column is followed by ", ", so the generated timestamp column closes the
                // list; e.g. table Customer with columns Name and Age gives "(Name, Age,
                // CustomerLastModifiedTime)".
                for (int i = 0; i < _fields.Count; i++)
                {
                    fields.Append(_fields[i].Column);
                    fields.Append(", ");
                }
                fields.Append(TableName);
                fields.Append("LastModifiedTime");
                fields.Append(") VALUES (");
                for (int i = 0; i < _fields.Count; i++)
                {
                    fields.Append(_fields[i].Value);
                    fields.Append(", ");
                }
                // Fills the table-named last-modified column that was written last in the column
                // list.
                fields.Append("CURRENT_TIMESTAMP");
                fields.Append(")");

                // Only backslashes are doubled here; the bracket forms and keyword translation
                // from the base class are not applied to this text.
                if (DataCommandFactory.Instance.IsMySQL)
                {
                    // BEWARE: If there are backslashes, they have to be escaped
                    // for MySQL, otherwise they are interpreted as escape characters!
                    fields.Replace(@"\", @"\\");
                }

                return (fields.ToString());
            }
        }



        public void AddValue(string columnName, object value)
        {
            AbstractColumnValuePair cp = DataCommandFactory.Instance.GetColumnValuePair(columnName, value);
            _fields.Add(cp);
        }



        public int FieldCount { get { return (_fields.Count); } }



        #region IDisposable Members


        /// <summary>
        /// Frees ressources used.
        /// </summary>
        public void Dispose()
        {
            // Disposing:
            Dispose(true);

            // Prevent destructors to be ran later:
            GC.SuppressFinalize(this);
        }

        ~InsertDataCommand()
        {
            Dispose(false);
        }


        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeObject(_fields);
            }
        }
        #endregion
    }
}

/*
 * Base for a column name and value rendered as SQL text. The constructor decides from the raw
 * field name whether string values may be encrypted, cleans the name through
 * DataCommandFactory.GetSafeFieldName, and then lets the backend subclass turn the value into SQL.
 */
using System;

namespace Norlania.DataAccess.DataCommands
{
    /// <summary>
    /// Sql column name and sql string value.
    /// </summary>
    internal abstract class AbstractColumnValuePair
    {

        /// <summary>
        /// Determines if the fieldname should not be encrypted before saving it in the database.
        /// Encryption is only done if strings need to be encrypted.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static bool ExcludeFieldFromEncryption( string fieldName ) {
            // Three names match by their ending and the rest only exactly, all case-sensitive.
            // ClientConfigurationKey is excluded, but ClientsName is not, since only the exact
            // name Name matches.
            if (fieldName.EndsWith("ConfigurationKey")) return true;
            if (fieldName.EndsWith("ConfigurationValue")) return true;
            if (fieldName.EndsWith("UserName")) return true;
            if (fieldName.Equals("CasesNumber")) return true;
            if( fieldName.Equals( "CasesArchiveNumber" ) ) return true;
            if( fieldName.Equals( "InvoicesNumber" ) ) return true;
            if( fieldName.Equals( "ClientsNumber" ) ) return true;            
            if( fieldName.Equals( "TABLE_NAME" ) ) return true;
            if( fieldName.Equals( "TABLE_SCHEMA" ) ) return true;
            if( fieldName.Equals( "DATA_TYPE" ) ) return true;
            if( fieldName.Equals( "COLUMN_NAME" ) ) return true;
            if (fieldName.Equals("ExtraFieldsAvailableFor")) return true;
            if (fieldName.Equals("ExtraFieldsName"))  return true;
            if (fieldName.Equals("LawyersWebAppUser")) return true;
            if (fieldName.Equals("NumberGeneratorName")) return true;
            if (fieldName.Equals("NumberGeneratorGroup")) return true;
            if (fieldName.Equals("Name")) return true;
            if (fieldName.Equals("Group")) return true;
            return false;
        }

        protected string _fieldName;
        protected string _value;

        /// <summary>
        /// This is called from the base constructor, so an override must not depend on fields that
        /// a derived constructor sets.
        /// </summary>
        protected abstract string ToSqlString( object value, bool encryptStrings = true );
        /// <summary>
        /// Hidden so that every pair is built with a name and a value.
        /// </summary>
        private AbstractColumnValuePair( ) { }
        public AbstractColumnValuePair( string fieldName, object value ) {
            // The check uses the name as passed in, before GetSafeFieldName changes it.
            var encrypt = !ExcludeFieldFromEncryption( fieldName );
            _fieldName = DataCommandFactory.GetSafeFieldName( fieldName );
            _value = ToSqlString( value, encrypt );
        }

        public string Column { get { return _fieldName; } }
        public string Value { get { return _value; } }
    }
}

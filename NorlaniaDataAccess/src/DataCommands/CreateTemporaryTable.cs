/*
 * Abstract temporary-table command that holds column names with their CLR types and a list of
 * SELECT strings; derived classes must implement Drop.
 */
using System;
using System.Collections.Generic;

namespace Norlania.DataAccess.DataCommands
{
    public abstract class CreateTemporaryTable : DataCommand
    {
        public class FieldAndType
        {
            public string FieldName;
            public System.Type DataType;
        }

        public IList<FieldAndType> Fields = new List<FieldAndType>();
        public IList<string> SelectStatements = new List<string>();

        public abstract void Drop();
    }
}

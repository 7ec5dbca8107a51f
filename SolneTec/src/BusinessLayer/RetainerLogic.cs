using System;
using System.Collections.Generic;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer
{
    /// <summary>
    /// Class that handles all business logic with retainers.
    /// </summary>
    public static class RetainerLogic
    {
        /// <summary>
        /// Updates the company id for the list of retainer ids with the specified company id.
        /// </summary>
        /// <param name="companyId">The id of the company.</param>
        /// <param name="retainerIds">A list of retainers you would like to update.</param>
        public static void SetCompanyId(Guid companyId, IEnumerable<Guid> retainerIds)
        {
            // Column names are built by prefixing the table name, so every field reference below
            // depends on this value.
            string tableName = RetainerCrud.Instance.TableName;
            var rd = new DatabaseLayer.DataTypes.RetainerData();

            using (IDbUpdateCommand command = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                command.TableName = tableName;
                command.AddValue(tableName + rd.CompanyId.DatabaseField, companyId);
                // Matches rows whose GUID is in the given set; all listed retainers get the same
                // company id in one statement.
                command.Where.AddWhere(tableName + "GUID", retainerIds);
                command.Execute();
            }
        }
    }
}

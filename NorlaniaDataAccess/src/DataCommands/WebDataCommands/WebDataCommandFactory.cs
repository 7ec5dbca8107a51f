/*
 * Supplies the field-name rule for web commands, which only trims surrounding whitespace.
 */
using System;
using System.Data.SqlClient;

namespace Norlania.DataAccess.DataCommands.WebDataCommands
{
	public abstract partial class WebDataCommandFactory : DataCommandFactoryBase
	{
		internal static string GetSafeFieldName(string fieldName)
		{
			return fieldName.Trim();
		}
	}
}

/*
 * Base for web commands: Execute runs the command as a non-query through the current factory's
 * executer, and field names are trimmed.
 */
using System.Data.SqlClient;

namespace Norlania.DataAccess.DataCommands.WebDataCommands
{
	public abstract class WebDataCommand : DataCommand
	{
		public override void Execute()
		{
			DataCommandFactory.Instance.GetCommandExecuter().ExecuteNonQuery(this);
		}

		protected override string GetSafeFieldName(string fieldName)
		{
			return WebDataCommandFactory.GetSafeFieldName(fieldName);
		}
	}
}

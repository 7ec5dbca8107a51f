/*
 * A MySQL column-value pair whose field name is passed through the web factory's trimming rule.
 */
namespace Norlania.DataAccess.DataCommands.WebDataCommands
{
	internal class WebColumnValuePair : MySqlColumnValuePair
	{
		public WebColumnValuePair(string column, object value)
			: base(column, value)
		{
			_fieldName = WebDataCommandFactory.GetSafeFieldName(column);
		}
	}
}

using SolneTec.Modules.Twinfield.Services.Browse.Data;
using SolneTec.Modules.Twinfield.Services.Browse.Query;

namespace SolneTec.Modules.Twinfield.Services.Browse
{
	/// <summary>
	/// Reads a browse definition of the session's office and runs browse queries, both through
	/// ProcessXml.
	/// </summary>
	public class BrowseService
	{
		private readonly Session _session;
		private readonly ProcessXmlService _processXmlService;

		public BrowseService(Session session)
		{
			_session = session;
			_processXmlService = new ProcessXmlService(session);
		}

		public BrowseDefinition ReadBrowseDefinition(string code)
		{
			var command = new ReadBrowseDefinitionCommand
			{
				Office = _session.CompanyCode,
				Code = code
			};

			return BrowseDefinition.FromXml(_processXmlService.Process(command.ToXml()));
		}

		/// <summary>
		/// A query with the code and a copy of the columns of the definition.
		/// </summary>
		public static BrowseQuery CreateBrowseQuery(BrowseDefinition browseDefinition)
		{
			return new BrowseQuery
			{
				Code = browseDefinition.Code,
				QueryColumns = new QueryColumnList(browseDefinition.QueryColumns)
			};
		}

		public BrowseResult Read(BrowseQuery query)
		{
			return BrowseResult.FromXml(_processXmlService.Process(query.ToXml()));
		}
	}
}

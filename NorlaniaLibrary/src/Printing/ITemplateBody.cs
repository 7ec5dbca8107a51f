using System;
using System.Collections.Generic;

namespace Norlania.Library.Printing
{
	/// <summary>
	/// The body of a report: it creates the page content and gives the values of variables. See
	/// DocumentBody.
	/// </summary>
	public interface ITemplateBody
	{
		float CmyReportHeadHeight { get; set; }
		float CmyReportFootTop { get; set; }
		float CmyPageHeadHeight { get; set; }
		float CmyPageFootTop { get; set; }
		StyleDefinitions Styles { get; set; }
		Guid SourceId { get; }

		void BeforePrint(Dictionary<string, string> bodyProperties);
		bool CreatePageContent(out ICollection<PrintableObject> result);
		void AfterPrint();
		string GetVariableValue(string variableName);
	}
}

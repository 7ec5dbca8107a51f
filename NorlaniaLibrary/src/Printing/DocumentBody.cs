/*
 * Base for a printable body that fills pages. Subclasses produce the page content and a source id,
 * can hook BeforePrint and AfterPrint, and register variable definitions keyed by prefix.
 * GetVariableValue resolves a dotted name through those definitions, while the styles and the four
 * position values are plain settings held for whoever lays out the pages.
 */
using System;
using System.Collections.Generic;

namespace Norlania.Library.Printing
{
	public abstract class DocumentBody : ITemplateBody
	{
		protected float _cmyReportHeadHeight;
		protected float _cmyReportFootTop;
		protected float _cmyPageHeadHeight;
		protected float _cmyPageFootTop;
		
		protected StyleDefinitions _styles;
		protected IDictionary<string, IPrintingVariableDefinition> _variableDefinitions = new Dictionary<string, IPrintingVariableDefinition>();

		public abstract bool CreatePageContent(out ICollection<PrintableObject> result);
		public abstract Guid SourceId { get; }

		public virtual void BeforePrint(Dictionary<string, string> bodyProperties)
		{
		}
		public virtual void AfterPrint()
		{
		}

		/// <summary>
		/// The text before the first dot picks the definition, but the whole name is passed to it,
		/// so 'a.b.c' asks the 'a' definition for 'a.b.c'. Problems come back as ERROR text instead
		/// of exceptions.
		/// </summary>
		public string GetVariableValue(string variableName)
		{
			int dotIndex = variableName.IndexOf('.');
			if (dotIndex < 0)
			{
				return "ERROR: No dot found in variable name '" + variableName + "'.";
			}

			string prefix = variableName.Substring(0, dotIndex);
			if (_variableDefinitions.TryGetValue(prefix, out IPrintingVariableDefinition variableDefinition))
			{
				return XmlDocumentIO.ReplaceEscapedCharacters(variableDefinition.GetValue(variableName));
			}
			return "ERROR: Variable prefix '" + prefix + "' unknown.";
		}
		/// <summary>
		/// A later definition with the same prefix replaces the earlier one instead of throwing.
		/// </summary>
		protected void AddVariableDefinition(IPrintingVariableDefinition variableDefinition)
		{
			if (_variableDefinitions.ContainsKey(variableDefinition.Prefix))
			{
				_variableDefinitions.Remove(variableDefinition.Prefix);
			}
			_variableDefinitions.Add(variableDefinition.Prefix, variableDefinition);
		}

		public float CmyPageFootTop
		{
			get => _cmyPageFootTop;
			set => _cmyPageFootTop = value;
		}
		public float CmyPageHeadHeight
		{
			get => _cmyPageHeadHeight;
			set => _cmyPageHeadHeight = value;
		}
		public float CmyReportFootTop
		{
			get => _cmyReportFootTop;
			set => _cmyReportFootTop = value;
		}
		public float CmyReportHeadHeight
		{
			get => _cmyReportHeadHeight;
			set => _cmyReportHeadHeight = value;
		}

		public StyleDefinitions Styles
		{
			get => _styles;
			set => _styles = value;
		}
	}
}

/*
 * A document body that prints no content and only carries variable definitions for a final
 * invoice. Assigning Invoice registers the invoice, client, office, case and template-text
 * definitions, most in both English and Dutch form, so a template can use either prefix.
 */
using System;
using System.Collections.Generic;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
    public class DummyInvoiceBody : DocumentBody
	{
		#region Fields

		protected FinalInvoice _invoice;

		#endregion

		#region Properties

		public FinalInvoice Invoice
		{
			get { return _invoice; }
			// Each non-null assignment adds a new set of definitions and none are removed here;
			// assigning null only clears the field.
			set
			{
				_invoice = value;
				if (_invoice == null)
				{
					return;
				}
				AddVariableDefinition(new InvoiceVariables(_invoice));
				AddVariableDefinition(new DeclaratieVariables(_invoice));
				AddVariableDefinition(new LetterVariables(_invoice));
				AddVariableDefinition(new BriefVariables(_invoice));
				AddVariableDefinition(new ClientVariables(_invoice.Client, _invoice.ContactPerson));
				AddVariableDefinition(TemplateTextVariables.GetInstance(Language.Dutch));
				AddVariableDefinition(new OfficeVariables());
                AddVariableDefinition(new KantoorVariables());
                AddVariableDefinition(new CaseVariables(_invoice));
				AddVariableDefinition(new DossierVariables(_invoice));
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// The body only supplies variables: one empty page.
		/// </summary>
		public override bool CreatePageContent(out ICollection<PrintableObject> result)
		{
			result = new List<PrintableObject>();
			return false;
		}

		public override Guid SourceId
		{
			get
			{
				if (_invoice == null)
				{
					// With no invoice the body reports Guid.Empty as its source.
					return Guid.Empty;
				}
				return _invoice.Id;
			}
		}

		#endregion
	}
}

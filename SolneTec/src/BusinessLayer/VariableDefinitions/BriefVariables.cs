/*
 * Resolves Dutch-named 'brief.' placeholders by translating each one to the matching 'letter.'
 * name and asking the LetterVariables base for its value. Names are compared in lower case, and
 * several Dutch names share one English target. Any name outside the list yields an error text
 * instead of an exception.
 */
using Norlania.GUI;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
	/// <summary>
	/// Definition of the 'brief' variables, used to set the 'brief' placeholders.
	/// </summary>
	public class BriefVariables : LetterVariables
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public BriefVariables()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="letter">Letter to use to generate variables.</param>
		public BriefVariables(ILetterObject letter)
		{
			// Stores the letter in the field the base class declares, so the translated names the
			// base resolves read from this letter; the parameterless constructor does not set it
			// here.
			_letter = letter;
		}

		/// <summary>
		/// Gets the variable to go with this definition.
		/// </summary>
		/// <param name="variableName">Variable name (with brief. prefix).</param>
		/// <returns>String value for this variable.</returns>
		public override string GetValue(string variableName)
		{
			// Lower-casing makes the match case-insensitive, so 'Brief.Datum' and 'brief.datum'
			// both reach the date case; the original spelling is kept only for the error text.
			switch (variableName.ToLower())
			{
				case "brief.adres":
					return base.GetValue("letter.address");

				case "brief.datum":
					return base.GetValue("letter.date");

				case "brief.efactuur_aan":
					return base.GetValue("letter.emailto");

				case "brief.efactuur_cc":
					return base.GetValue("letter.emailcc");

				// Both 'inzake' and 'onderwerp' resolve to the same subject value.
				case "brief.inzake":
				case "brief.onderwerp":
					return base.GetValue("letter.subject");

				case "brief.dossiernummers":
					return base.GetValue("letter.casenumbers");

				case "brief.onskenmerk":
					return base.GetValue("letter.ourreference");

				case "brief.uwkenmerk":
					return base.GetValue("letter.yourreference");

				case "brief.inleidendezin":
					return base.GetValue("letter.introduction");

				// The closing-sentence placeholder is served by the payment conditions value.
				case "brief.afsluitendezin":
					return base.GetValue("letter.paymentconditions");

				case "brief.kop":
					return base.GetValue("letter.head");

				case "brief.afzender":
					return base.GetValue("letter.sendername");

				case "brief.afzendercode":
					return base.GetValue("letter.sendercode");

				case "brief.btwnummer":
					return base.GetValue("letter.vatnumber");

				// Plain 'bank', 'bic' and 'iban' are aliases of their '1' forms, so templates may
				// use either spelling for the first account.
				case "brief.bank":
				case "brief.bank1":
					return base.GetValue("letter.bank");

				case "brief.bank2":
					return base.GetValue("letter.bank2");

				case "brief.bic":
				case "brief.bic1":
					return base.GetValue("letter.bic");

				case "brief.bic2":
					return base.GetValue("letter.bic2");

				case "brief.iban":
				case "brief.iban1":
					return base.GetValue("letter.iban");

				case "brief.iban2":
					return base.GetValue("letter.iban2");

				case "brief.emailrechtstreeks":
					return base.GetValue("letter.directemail");

				case "brief.telefoonrechtstreeks":
					return base.GetValue("letter.directphone");

				case "brief.maand":
					return base.GetValue("letter.datemonth");

				case "brief.kvknummer":
					return base.GetValue("letter.registernumber");

				case "brief.nl":
					return base.GetValue("letter.nl");

				case "brief.de":
					return base.GetValue("letter.de");

				case "brief.en":
					return base.GetValue("letter.en");

				case "brief.fr":
					return base.GetValue("letter.fr");

				case "brief.voettekst":
					return base.GetValue("letter.foottext");
			}

			// The error is returned as text, so an unknown placeholder shows up in the generated
			// output rather than stopping it.
			return "ERROR: Unknown variable name '" + variableName + "'.";
		}

		/// <summary>
		/// Gets the prefix that this variable definition uses.
		/// </summary>
		public override string Prefix
		{
			get
			{
				return "brief";
			}
		}
	}
}

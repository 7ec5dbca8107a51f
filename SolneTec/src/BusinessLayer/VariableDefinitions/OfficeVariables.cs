/*
 * Maps "office.*" variable names to configuration setting keys and returns the setting's value
 * from Configuration.Instance, with several names acting as aliases of one key. Unlike the invoice
 * and letter definitions it holds no state, and it matches names case-sensitively.
 */
using Norlania.Library.Printing;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
	public class OfficeVariables : IPrintingVariableDefinition
	{
		/// <summary>
		/// Gets the value of a certain variable.
		/// </summary>
		/// <param name="variableName">The requested values variable.</param>
		/// <returns>Returns the value.</returns>
		public virtual string GetValue(string variableName)
		{
			// Stays null when no case matches, which marks the name as unknown.
			string itemName = null;

			switch (variableName)
			{
				case "office.name":
					itemName = "OfficeName";
					break;

				case "office.address":
					itemName = "OfficeAddress";
					break;

				case "office.town":
				case "office.city":
					itemName = "OfficeTown";
					break;

				case "office.postcode":
				case "office.zipcode":
					itemName = "OfficePostcode";
					break;

				case "office.phone":
					itemName = "OfficePhone";
					break;

				case "office.fax":
					itemName = "OfficeFax";
					break;

				case "office.email":
					itemName = "OfficeEmail";
					break;

				case "office.website":
					itemName = "OfficeWebsite";
					break;

				case "office.vat":
					itemName = "OfficeVatNumber";
					break;

				case "office.bank":
				case "office.bank1":
					itemName = "OfficeBank1";
					break;

				case "office.bank2":
					itemName = "OfficeBank2";
					break;

				case "office.bic":
				case "office.bic1":
					itemName = "OfficeBic1";
					break;

				case "office.bic2":
					itemName = "OfficeBic2";
					break;

				case "office.iban":
				case "office.iban1":
					itemName = "OfficeIban1";
					break;

				case "office.iban2":
					itemName = "OfficeIban2";
					break;

				case "office.documentfoot":
					// Always uses the "nl" footer key, whereas letter.foottext chooses the key by
					// the letter's language.
					itemName = "DocumentFootnl";
					break;

				case "office.registernumber":
					itemName = "OfficeTradeRegisterNumber";
					break;
			}

			// Any name outside the switch, including a differently cased known name, returns the
			// error text.
			if (itemName == null)
			{
				return "ERROR: Unknown variable name '" + variableName + "'.";
			}

			return Configuration.Instance.GetSetting(itemName);
		}

		/// <summary>
		/// The prefix that should be used to identify the variables from this class.
		/// </summary>
		public virtual string Prefix
		{
			get
			{
				return "office";
			}
		}
	}
}

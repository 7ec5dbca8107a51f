/*
 * Resolves placeholders of the form '<prefix>.<name>' for one client and an optional contact
 * person. The caller chooses the prefix, so several instances can serve 'client', 'client2',
 * 'contactpersoon' and so on side by side. Personal fields come from the contact person when one
 * is given and otherwise from the client, while street, postcode, numbers and registrations always
 * come from the client. Names not in the fixed list are tried as extra field codes of the client
 * before an error text is returned.
 */
using System;
using System.Linq;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
	/// <summary>
	/// Definition of the 'client' variables, used to set the 'client' placeholders.
	/// </summary>
	public class ClientVariables : IPrintingVariableDefinition
	{
		private Client _client;
		private ContactPerson _contactPerson;
		private string _prefix;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="prefix">Prefix to use: i.e. "client", "contactpersoon", "client2", "contactpersoon2", etc.</param>
		public ClientVariables(string prefix, Client client, ContactPerson contactPerson)
		{
			_prefix = prefix;
			_client = client;
			_contactPerson = contactPerson;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="client">Client to get the information from.</param>
		public ClientVariables(Client client, ContactPerson contactPerson)
			: this("client", client, contactPerson)
		{
		}

		/// <summary>
		/// Gets the variable to go with this definition.
		/// </summary>
		/// <param name="variableName">Variable name (with client. prefix).</param>
		/// <returns>String value for this variable.</returns>
		public string GetValue(string variableName)
		{
			// The contact person takes precedence for full address, name, salutation and gender
			// values; without one, the client itself acts as the person.
			IPerson logicPerson = _client;
			if (_contactPerson != null)
			{
				logicPerson = _contactPerson;
			}

			// A company of the many-contacts type with no contact person has no single person to
			// name, so name fields come back empty and the salutation is the generic one built
			// without a person.
			bool isManyContactsAndGotContactPersonOnly = _client.Type == ClientType.CompanyManyContacts && _contactPerson == null;

			// The dot is part of the match, so with prefix 'client' a name such as 'client2.naam'
			// does not start with 'client.' and falls through to the error text.
			string clientPrefix = _prefix + ".";
			if (variableName.StartsWith(clientPrefix))
			{
				switch (variableName.RemoveStart(clientPrefix))
				{
					case "address":
					case "adres":
						return logicPerson.FullAddress;

					case "straat":
						return _client.StreetName;

					case "huisnr":
						return _client.HouseNumber;

					case "postcode":
						return _client.PostalCode;

					case "plaats":
						return _client.City.ConvertCityNameToSentenceCase();

					case "staat":
						return _client.State;

					case "land":
						return _client.CountryClass.Full;

					case "landcode":
						return _client.CountryClass.Code;

					case "shortname":
						return _client.IsCompany ? _client.CompanyName : logicPerson.LastName;

					case "bedrijfsnaam":
						return _client.CompanyFullName;

					case "fullname":
					case "volledigenaam":
						return isManyContactsAndGotContactPersonOnly ? string.Empty : logicPerson.FullName;

					case "formalname":
					case "naam":
						return isManyContactsAndGotContactPersonOnly ? string.Empty : logicPerson.FormalName;

					case "lastname":
					case "achternaam":
						return isManyContactsAndGotContactPersonOnly ? string.Empty : logicPerson.LastName;

					case "achternaamtv":
						return isManyContactsAndGotContactPersonOnly ? string.Empty : logicPerson.LastNameCommaPrefix;

					case "firstname":
					case "voornaam":
					case "voornamen":
						return isManyContactsAndGotContactPersonOnly ? string.Empty : logicPerson.FirstName;

					case "roepnaam":
						return isManyContactsAndGotContactPersonOnly ? string.Empty : logicPerson.CallName;

					case "initialen":
						return isManyContactsAndGotContactPersonOnly ? string.Empty : logicPerson.Initials;

					case "salutation":
					case "aanhefvm":
					case "aanhef":
						// With no person, the salutation is generated from the client's language
						// alone; the last argument differs between 'aanhef' and 'aanhefmv',
						// matching the female-male and male-female person properties.
						return isManyContactsAndGotContactPersonOnly ? Client.GenerateSalutation(null, _client.Language, true) : logicPerson.SalutationFemaleMale;

					case "aanhefmv":
						return isManyContactsAndGotContactPersonOnly ? Client.GenerateSalutation(null, _client.Language, false) : logicPerson.SalutationMaleFemale;

					case "btwnummer":
					case "btwnr":
					case "vatnumber":
						return _client.VatNumber;

					case "number":
					case "nummer":
					case "debtorcode":
						return _client.Number;

					case "email":
						return _client.GetFirstEmailAddress();

					case "bsn":
					case "ssn":
						return _client.SocialSecurityNumber;

					case "vreemdelingennr":
						return _client.AlienNumber;

					case "kvk":
						return _client.TradeRegisterNumber;

					case "geslacht":
						return (logicPerson == null ? null : logicPerson.Gender.ManVrouw) ?? string.Empty;

					case "dhr_mevr":
						return (logicPerson == null ? null : logicPerson.Gender.DhrMevr) ?? string.Empty;

					case "deheer_mevrouw":
						return (logicPerson == null ? null : logicPerson.Gender.DeHeerMevrouw) ?? string.Empty;

					case "hij_zij":
						return (logicPerson == null ? null : logicPerson.Gender.HijZij) ?? string.Empty;

					case "hem_haar":
						return (logicPerson == null ? null : logicPerson.Gender.HemHaar) ?? string.Empty;

					case "zijn_haar":
						return (logicPerson == null ? null : logicPerson.Gender.ZijnHaar) ?? string.Empty;

					case "gebdatum":
					case "geboortedatum":
					case "birthdate":
						// An unknown birth date gives an empty string rather than a formatted
						// date; known dates are always written as a Dutch long date.
						return NorlaniaTypeConverter.IsDateUnknown(_client.BirthDate)
							? string.Empty
							: DateTools.ToLongDate(_client.BirthDate, Language.Dutch, false);

					case "contactpersoon":
						return (logicPerson == null ? null : logicPerson.FormalName) ?? string.Empty;

					case "afdeling":
						return logicPerson.BusinessUnit ?? string.Empty;
				}

				// Maybe it's an ExtraField, like BSN, or something entirely different?
				string code = variableName.RemoveStart(clientPrefix).ToLower();
				// The switch compares the name as written, but the extra-field code is lower-cased
				// first, so 'client.BSN' misses the 'bsn' case yet can still match an extra field
				// whose code is 'bsn'.
				var field = _client.ExtraFieldValues.FirstOrDefault(p => p.Key.Code == code);
				// FirstOrDefault yields a default pair with a null key when no code matches, which
				// is how a miss is detected; an empty stored value falls back to the field's
				// default text.
				if (field.Key != null)
				{
					// Cool, this is an ExtraField, so we can return ExtraFieldValue.
					return !string.IsNullOrEmpty(field.Value) ? field.Value : field.Key.DefaultStringValue;
				}
			}

			return "ERROR: Unknown variable name '" + variableName + "'.";
		}

		/// <summary>
		/// Gets the prefix that this variable definition uses.
		/// </summary>
		public string Prefix
		{
			get
			{
				return _prefix;
			}
		}
	}
}

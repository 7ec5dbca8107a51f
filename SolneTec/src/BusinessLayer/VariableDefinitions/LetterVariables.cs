/*
 * Resolves "letter.*" template variables for any ILetterObject held in _letter, which is set
 * through the constructor or the Letter property. GetValue lowercases the name and dispatches
 * through a switch, where several names are aliases of one value. Sender-specific fields fall back
 * to the office-wide value on Office.Instance when the sender's own value is null or blank.
 * Language flags return "yes" or an empty string, and a missing letter or unknown name yields an
 * "ERROR:" text.
 */
using Norlania.Library.Printing;
using System;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
	public class LetterVariables : IPrintingVariableDefinition
	{
		private const string YES = "yes";

		/// <summary>
		/// The letter that must be replaced with printed data.
		/// </summary>
		protected ILetterObject _letter;

		/// <summary>
		/// Empty constructor, letter should be set later.
		/// </summary>
		public LetterVariables() { }

		/// <summary>
		/// The constructor expecting a letter.
		/// </summary>
		/// <param name="letter"></param>
		public LetterVariables(ILetterObject letter)
		{
			_letter = letter;
		}

		/// <summary>
		/// The letter to be used in printing this document.
		/// </summary>
		public ILetterObject Letter
		{
			get
			{
				return _letter;
			}
			set
			{
				_letter = value;
			}
		}

		/// <summary>
		/// Gets the value of a certain variable.
		/// </summary>
		/// <param name="variableName">The requested values variable.</param>
		/// <returns>Returns the value.</returns>
		public virtual string GetValue(string variableName)
		{
			if (_letter == null)
			{
				return "ERROR: No letter (invoice or reminder) set.";
			}

			// The parameter itself is lowercased, so an unknown-name error quotes the lowercased
			// name.
			variableName = variableName.ToLower();
			switch (variableName)
			{
				case "letter.address":
					string address = _letter.Address;
					// The setting defaults to false. When enabled, the sending-method text is
					// appended after a blank line, and only if that text is non-empty.
					if (Configuration.Instance.GetSettingAsBoolean("InvoiceShowSendingMethod", false))
					{
						string text = SendingMethodHelper.GetSendingMethodStringForAddress(_letter);
						if (!string.IsNullOrEmpty(text))
						{
							address += Environment.NewLine + Environment.NewLine;
							address += text;
						}
					}
					return address;

				case "letter.date":
					return DateTools.ToLongDate(_letter.Date, _letter.Language, false);

				case "letter.emailto":
					// Email recipients are printed only for clients whose sending method is
					// SendByEmail; every other method yields an empty string.
					if (_letter.Client.SendingMethod != DatabaseLayer.Enumerations.SendingMethodType.SendByEmail)
						return string.Empty;
					return ILetterObjectLogic.GetEmailTo(_letter).ToString();

				case "letter.emailcc":
					if (_letter.Client.SendingMethod != DatabaseLayer.Enumerations.SendingMethodType.SendByEmail)
						return string.Empty;
					return ILetterObjectLogic.GetEmailCc(_letter).ToString();

				// Both names return the same value.
				case "letter.concerning":
				case "letter.subject":
					return _letter.Concerning;

				case "letter.casenumbers":
					return _letter.CaseNumbers;

				case "letter.ourreference":
					return _letter.OurReference;

				case "letter.yourreference":
					return _letter.YourReference;

				case "letter.introduction":
					return _letter.IntroducingSentence;

				case "letter.paymentconditions":
					return _letter.GetClosingSentence();
				case "letter.head":
					return _letter.Head;
				case "letter.sendername":
					// Here and below, a sender value that is null, empty or whitespace falls back
					// to the office-wide value.
					string senderName = _letter.Sender.SenderName;
					if (string.IsNullOrWhiteSpace(senderName))
						senderName = Office.Instance.SenderName;
					return senderName;
				case "letter.sendercode":
					return _letter.Sender.ShortName;
				case "letter.vatnumber":
					string vatNumber = _letter.Sender.VatNumber;
					if (string.IsNullOrWhiteSpace(vatNumber))
						vatNumber = Office.Instance.VatNumber;
					return vatNumber;
				case "letter.bank1":
				// "letter.bank" is an alias of "letter.bank1", just as bic and iban alias their
				// first account below.
				case "letter.bank":
					string bank1 = _letter.Sender.BankAccount1;
					if (string.IsNullOrWhiteSpace(bank1))
						bank1 = Office.Instance.BankAccount1;
					return bank1;
				case "letter.bank2":
					string bank2 = _letter.Sender.BankAccount2;
					if (string.IsNullOrWhiteSpace(bank2))
						bank2 = Office.Instance.BankAccount2;
					return bank2;
				case "letter.bic1":
				case "letter.bic":
					string bic1 = _letter.Sender.Bic1;
					if (string.IsNullOrWhiteSpace(bic1))
						bic1 = Office.Instance.Bic1;
					return bic1;
				case "letter.bic2":
					string bic2 = _letter.Sender.Bic2;
					if (string.IsNullOrWhiteSpace(bic2))
						bic2 = Office.Instance.Bic2;
					return bic2;
				case "letter.iban1":
				case "letter.iban":
					string iban1 = _letter.Sender.Iban1;
					if (string.IsNullOrWhiteSpace(iban1))
						iban1 = Office.Instance.Iban1;
					return iban1;
				case "letter.iban2":
					string iban2 = _letter.Sender.Iban2;
					if (string.IsNullOrWhiteSpace(iban2))
						iban2 = Office.Instance.Iban2;
					return iban2;
				case "letter.directemail":
					string email = _letter.Sender.Email;
					if (string.IsNullOrWhiteSpace(email))
						email = Office.Instance.Email;
					return email;
				case "letter.directphone":
					string directphone = _letter.Sender.PhoneNumber;
					if (string.IsNullOrWhiteSpace(directphone))
						directphone = Office.Instance.PhoneNumber;
					return directphone;
				case "letter.datemonth":
					// Gives the month name in the letter's language, a space, and the year number.
					return DateTools.GetMonthName(_letter.Date, _letter.Language) + " " + _letter.Date.Year;
				case "letter.registernumber":
					string registernumber = _letter.Sender.TradeRegisterNumber;
					if (string.IsNullOrWhiteSpace(registernumber))
						registernumber = Office.Instance.TradeRegisterNumber;
					return registernumber;
				case "letter.nl":
					if (_letter.Language != Language.Dutch)
						return string.Empty;
					return YES;
				case "letter.de":
					if (_letter.Language != Language.German)
						return string.Empty;
					return YES;
				case "letter.en":
					// Any of the three English variants counts as English.
					if (_letter.Language != Language.English && _letter.Language != Language.EnglishUnitedKingdom && _letter.Language != Language.EnglishUnitedStates)
						return string.Empty;
					return YES;
				case "letter.fr":
					if (_letter.Language != Language.French)
						return string.Empty;
					return YES;
				case "letter.foottext":
					// The setting key is "DocumentFoot" plus the language's RFC4646 tag, or
					// "DocumentFootnl" when no language attribute is found.
					LanguageAttribute languageAttribute = LanguageTools.Instance.GetLanguageAttribute(_letter.Language);
					string key = "DocumentFoot" + (languageAttribute == null ? "nl" : languageAttribute.RFC4646);
					return Configuration.Instance.GetSetting(key);
				default:
					return "ERROR: Unknown variable name '" + variableName + "'.";
			}
		}

		/// <summary>
		/// The prefix that should be used to identify the variables from this class.
		/// </summary>
		public virtual string Prefix
		{
			get
			{
				return "letter";
			}
		}
	}
}

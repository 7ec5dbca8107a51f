/*
 * Normalizes phone numbers and email addresses for Twinfield and compares debtor codes.
 */
using Norlania.Library.DataTypes;

using System;
using System.Net.Mail;
using System.Text.RegularExpressions;


namespace SolneTec.Modules.Twinfield
{
	internal static class TwinfieldTools
	{
		/// <summary>
		/// Codes match when they are equal, or equal once leading zeros are removed: "00123"
		/// matches "123", and "000" matches "0" because both trim to empty. A blank or null code on
		/// either side never matches.
		/// </summary>
		public static bool MatchingDebtorCodes(string code1, string code2)
		{
			if (string.IsNullOrWhiteSpace(code1))
				return false;

			if (string.IsNullOrWhiteSpace(code2))
				return false;

			if (code1 == code2)
				return true;

			if (code1.TrimStart('0') == code2.TrimStart('0'))
				return true;

			return false;
		}

		public static string GetTwinfieldApprovedPhoneNumber(string phoneNumber)
		{
			// Twinfield telnr.mobiel: fieldtype nvarchar(15).
			return
				StringTools.CutStringOnMaxLength(
					StringTools.StripAllNonDigits(phoneNumber), 15);
		}

		public static string GetTwinfieldApprovedEmailAddress(string emailAddress)
		{
			if (string.IsNullOrWhiteSpace(emailAddress))
				return string.Empty;


			try
			{
				// A form that includes a display name is first reduced to the bare address by
				// MailAddress.
				emailAddress = new MailAddress(emailAddress).Address;
			}
			catch
			{
				// Invalid email address.
				return string.Empty;
			}

			emailAddress = emailAddress.ToLower();

			// The address must end in a dot followed by at least two letters, so an address whose
			// domain has no dot comes back empty.
			Regex regex = new Regex("^[a-z0-9._%+-]+@[a-z0-9.-]+\\.[a-z]{2,}$");

			if (regex.IsMatch(emailAddress))
				return emailAddress;

			return string.Empty;
		}
	}
}

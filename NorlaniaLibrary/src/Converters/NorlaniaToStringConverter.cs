/*
 * Turns minute counts, money amounts, fractions, dates, times, postcodes, factors and enum values
 * into display or edit strings, with Dutch conventions as the default. Several methods treat
 * decimal.MinValue, or a date that NorlaniaTypeConverter.IsDateUnknown reports, as "no value" and
 * return an empty string. Overloads without a Language argument pass Language.Dutch. Money
 * formatting builds its thousand groups by hand from the integer part rather than using culture
 * formatting.
 */
using Norlania.Library.DataTypes;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Norlania.Library.Converters
{
	public static class NorlaniaToStringConverter
	{
		public static string MinutesToDigitalClock(this int total)
		{
			var hours = 0;
			var minutes = 0;

			// Math.DivRem truncates toward zero, so both parts carry the sign: -75 gives hours -1
			// and minutes -15, and taking absolute values plus one leading "-" gives "-1:15"; -30
			// gives "-0:30".
			hours = Math.DivRem(total, 60, out minutes);
			return (total < 0 ? "-" : "") + Math.Abs(hours) + ":" + Math.Abs(minutes).ToString("00");
		}

		public static string MinutesToDigitalClock(this long total)
		{
			var hours = 0L;
			var minutes = 0L;

			hours = Math.DivRem(total, 60, out minutes);
			return (total < 0 ? "-" : "") + Math.Abs(hours) + ":" + Math.Abs(minutes).ToString("00");
		}

		public static string MinutesToDecimalClock(int total)
		{
			// Only a dot is replaced, so the result has a comma whether or not the current culture
			// already writes one: 90 minutes is 1.5 hours, giving "1,50".
			return Decimal.Divide((decimal)total, new decimal(60)).ToString("0.00").Replace('.', ',');
		}

		public static string MinutesToOneDecimalClock(this int total)
		{
			// 100 minutes is 1.666… hours, which rounds to "1,7".
			return Decimal.Divide((decimal)total, new decimal(60)).ToString("0.0").Replace('.', ',');
		}

		public static string MinutesToTwoDecimalClock(this int total)
		{
			return MinutesToDecimalClock(total);
		}

		public static string MoneyToPrintableString(this decimal amount)
		{
			return MoneyToPrintableString(amount, language: Language.Dutch);
		}

		public static string MoneyToPrintableString(this decimal amount, Language language)
		{
			// decimal.MinValue is the "no amount" marker and prints as an empty string.
			if (amount == decimal.MinValue) {
				return "";
			}

			char decimalSeparator = ',';
			char thousandSeparator = '.';
			// English variants swap to dot decimals and comma grouping; French keeps the comma
			// decimal but groups with a space; every other language keeps comma decimal and dot
			// grouping.
			switch (language) {
				case Language.EnglishUnitedStates:
				case Language.EnglishUnitedKingdom:
				case Language.English:
					decimalSeparator = '.';
					thousandSeparator = ',';
					break;
				case Language.French:
					thousandSeparator = ' ';
					break;
				default:
					break;
			}

			bool isNegative = amount < 0;
			if (isNegative) {
				amount = Math.Abs(amount);
			}

			// Rounding before splitting lets a carry reach the integer part, so 0.999 becomes 1.00
			// instead of a fraction that would round to 100 cents.
			amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);

			decimal preDotAmount = Math.Floor(amount);
			decimal postDotAmount = amount - preDotAmount;

			if (isNegative && preDotAmount == 0 && postDotAmount == 0) {
				// Wanneer bijvoorbeeld -0.001 wordt netjes geslikt als 0.00 en niet -0,00
				isNegative = false;
			}

			// The fraction already has at most two decimals, so this yields whole cents from "00"
			// to "99".
			string decimalPart = decimal.Round(postDotAmount * 100, 0, MidpointRounding.AwayFromZero).ToString("00");

			// Negative amounts get a minus followed by a space.
			var astr = new StringBuilder(isNegative ? "- " : "");

			// Splits the integer part into groups of three: 1234567.89 gives billions 0, millions
			// 1, thousands 1234 - 1000 = 234, and the remainder 567, printed as "1.234.567,89".
			decimal billions = Math.Floor(preDotAmount / 1000000000);
			decimal millions = Math.Floor(preDotAmount / 1000000) - 1000 * billions;
			decimal thousands = Math.Floor(preDotAmount / 1000) - 1000 * (millions + 1000 * billions);
			preDotAmount -= 1000 * (thousands + 1000 * (millions + 1000 * billions));

			// Only the leading group is unpadded; lower groups use "000" so inner zeros survive,
			// as in 1005 becoming "1.005".
			if (billions > 0) {
				astr.Append(billions.ToString());
				astr.Append(thousandSeparator);
				astr.Append(millions.ToString("000"));
				astr.Append(thousandSeparator);
				astr.Append(thousands.ToString("000"));
				astr.Append(thousandSeparator);
				astr.Append(preDotAmount.ToString("000"));
			} else if (millions > 0) {
				astr.Append(millions.ToString());
				astr.Append(thousandSeparator);
				astr.Append(thousands.ToString("000"));
				astr.Append(thousandSeparator);
				astr.Append(preDotAmount.ToString("000"));
			} else if (thousands > 0) {
				astr.Append(thousands.ToString());
				astr.Append(thousandSeparator);
				astr.Append(preDotAmount.ToString("000"));
			} else {
				astr.Append(preDotAmount.ToString());
			}

			astr.Append(decimalSeparator);
			astr.Append(decimalPart);

			return astr.ToString();
		}

		public static string PercentageToPrintableString(float percentage)
		{
			return PercentageToPrintableString((decimal)percentage);
		}

		public static string PercentageToPrintableString(decimal percentage)
		{
			return PercentageToPrintableString(percentage, Language.Dutch);
		}

		public static string PercentageToPrintableString(decimal percentage, Language language)
		{
			if (percentage == decimal.MinValue) {
				return "";
			}

			char decimalSeparator = ',';
			switch (language) {
				case Language.EnglishUnitedStates:
				case Language.EnglishUnitedKingdom:
				case Language.English:
					decimalSeparator = '.';
					break;
				default:
					break;
			}

			// The input is a fraction, so 0.125 becomes 12.5.
			percentage *= 100;

			int sign = (percentage < 0) ? -1 : 1;
			percentage *= sign;

			int preDot = (int)(Math.Floor(percentage));
			// The part after the point is rounded to three places, so -0.12345 becomes 12 and
			// 0.345.
			decimal postDot = Math.Round(percentage - preDot, 3, MidpointRounding.AwayFromZero);

			// The minus is shown only when something nonzero remains after rounding, so a tiny
			// negative value prints as "0%" rather than "-0%".
			var str = (sign < 0 && preDot + postDot > 0 ? "-" : "") + preDot.ToString();
			if (postDot > 0) {
				str += decimalSeparator.ToString();
				// Substring(2) drops the leading "0" and separator of the formatted fraction, so
				// 0.345 leaves "345" and the earlier example prints "-12,345%".
				str += postDot.ToString("0.0##").Substring(2);
			}

			str += "%";

			return str;
		}

		/// <summary>
		/// Toon het percentage zonder cijfers achter de decimalen.
		/// </summary>
		public static string PercentageWithoutDecimalsToPrintableString(decimal percentage)
		{
			// The "P0" format multiplies by 100 and uses the current culture's percent layout.
			return percentage.ToString("P0");
		}

		public static string PercentageToEditableString(decimal percentage)
		{
			if (percentage == decimal.MinValue) {
				return "";
			}

			percentage *= 100;
			// 0.125 becomes "12,5" and 0.5 becomes "50", with no separator when there is no
			// fraction.
			return percentage.ToString("###0.###").Replace('.', ',');
		}
		public static string DateToString(DateTime date, string formatString)
		{
			if (NorlaniaTypeConverter.IsDateUnknown(date)) {
				return "";
			}

			return date.ToString(formatString);
		}

		public static string DateToDutchString(DateTime date, string formatString)
		{
			if (NorlaniaTypeConverter.IsDateUnknown(date)) {
				return string.Empty;
			}

			// The Dutch culture is used so month and day names in the format come out in Dutch.
			return date.ToString(formatString, new CultureInfo("nl-NL"));
		}

		public static string DateToString(this DateTime date)
		{
			return DateToString(date, "dd-MM-yyyy");
		}

		public static string TimeToString(this DateTime date)
		{
			return DateToString(date, "HH:mm");
		}

		public static string TimeToString(this TimeSpan time)
		{
			// Zero and negative spans print as empty; "hh" is only the hours component, so a span
			// of one day and two hours prints "02:00".
			if (time.Ticks <= 0) {
				return string.Empty;
			}
			return time.ToString("hh\\:mm");
		}

		public static string BoolToString(bool b)
		{
			if (!b) {
				return "false";
			} else {
				return "true";
			}
		}

		/// <summary>
		/// Accepts four digits followed by two letters, with or without a space: "1234ab" becomes
		/// "1234 AB" and "1234 ab" becomes "1234 AB"; any other input is returned unchanged,
		/// original casing included.
		/// </summary>
		public static string FormatPostcode(string postcode)
		{
			if (postcode == null) {
				return "";
			}
			if (postcode.Length == 6) {
				var str = postcode.ToUpper();
				for (var i = 0; i < 4; i++) {
					if (!System.Char.IsDigit(str[i])) {
						return postcode;
					}
				}
				for (var i = 4; i < 6; i++) {
					if (!System.Char.IsLetter(str[i])) {
						return postcode;
					}
				}
				return str.Substring(0, 4) + " " + str.Substring(4, 2);
			} else if (postcode.Length == 7) {
				var str = postcode.ToUpper();
				for (var i = 0; i < 4; i++) {
					if (!System.Char.IsDigit(str[i])) {
						return postcode;
					}
				}
				if (str[4] != ' ') {
					return postcode;
				}
				for (var i = 5; i < 7; i++) {
					if (!System.Char.IsLetter(str[i])) {
						return postcode;
					}
				}
				return str;
			} else {
				return postcode;
			}
		}

		public static string FormatInteger(string str)
		{
			return NorlaniaTypeConverter.ToInteger(str).ToString();
		}

		public static string MoneyToEditableString(decimal d)
		{
			if (d == decimal.MinValue) {
				return "";
			}

			// No separator replacement and no grouping here, so the decimal mark follows the
			// current culture.
			return d.ToString("################0.00");
		}

		public static string FormatFactor(string str)
		{
			return FactorToString(NorlaniaTypeConverter.ToDecimal(str));
		}

		public static string FormatFactor(decimal d)
		{
			return FactorToString(d);
		}

		public static string FactorToString(decimal d)
		{
			if (d == decimal.MinValue) {
				return "";
			}

			// Shows at least two and at most nine decimals with a comma: 1.5 gives "1,50" and
			// 0.123456789012 gives "0,123456789".
			return d.ToString("################0.00#######").Replace('.', ',');
		}

		public static string DecimalToOneDecimalString(decimal d)
		{
			return d.ToString("0.0").Replace('.', ',');
		}

		public static string NoPartialYesToString(NoPartialYes value)
		{

			// Undefined, All and any value not listed all print as "(alle)".
			switch (value) {
				case NoPartialYes.No:
					return "Nee";
				case NoPartialYes.Partial:
					return "Deels";
				case NoPartialYes.Yes:
					return "Ja";
				case NoPartialYes.PartialAndNo:
					return "Nee/Deels";
				case NoPartialYes.PartialAndYes:
					return "Ja/Deels";
				case NoPartialYes.Undefined:
				case NoPartialYes.All:
				default:
					return "(alle)";
			}
		}
		/// <summary>
		/// Input is trimmed and lowercased before matching, so " Twee " gives 2; only 1 to 8, 14,
		/// 15 and 30 are known, and empty, whitespace or unknown words give -1.
		/// </summary>
		public static int TextToInt(this string str)
		{
			if (string.IsNullOrWhiteSpace(str)) {
				return -1;
			}
			switch (str.Trim().ToLowerInvariant()) {
				case "een":
				case "één":
				case "one":
				case "a":
				case "une":
				case "una":
				case "un":
				case "eine":
				case "einer":
				case "ein":
					return 1;
				case "twee":
				case "two":
				case "deux":
				case "zwei":
				case "due":
				case "dos":
					return 2;
				case "drie":
				case "three":
				case "trois":
				case "drei":
				case "tres":
				case "tre":
					return 3;
				case "vier":
				case "four":
				case "quatre":
				case "quattro":
				case "cuatro":
					return 4;
				case "vijf":
				case "five":
				case "fünf":
				case "cinq":
				case "cinque":
				case "cinco":
					return 5;
				case "zes":
				case "six":
				case "sechs":
				case "seis":
				case "sei":
					return 6;
				case "zeven":
				case "seven":
				case "sept":
				case "sieben":
					return 7;
				case "acht":
				case "eight":
				case "ocho":
				case "huit":
				case "otto":
					return 8;
				case "veertien":
				case "fourteen":
				case "quatorze":
				case "vierzehn":
				case "quattordici":
				case "catorce":
					return 14;
				case "vijftien":
				case "fifteen":
				case "quinze":
				case "quince":
				case "quindici":
				case "fünfzehn":
					return 15;
				case "dertig":
				case "thirty":
				case "trente":
				case "trenta":
				case "treinta":
				case "dreißig":
					return 30;
				default:
					return -1;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer
{
	/// <summary>
	/// Struct to store postcode information, used by PostCodeReader.
	/// </summary>
	public struct PostCodeStruct
	{
		private int _firstPostcode;
		private int _lastPostcode;
		private string _townName;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="firstPostcode">The first postcode in this struct.</param>
		/// <param name="lastPostcode">The last postcode in this struct.</param>
		/// <param name="townName">The name of the town.</param>
		public PostCodeStruct(int firstPostcode, int lastPostcode, string townName)
		{
			_firstPostcode = firstPostcode;
			_lastPostcode = lastPostcode;
			_townName = townName;
		}

		/// <summary>
		/// Gets the first postcode in this struct.
		/// </summary>
		public int FirstPostcode
		{
			get
			{
				return _firstPostcode;
			}
		}

		/// <summary>
		/// Gets the last postcode in this struct.
		/// </summary>
		public int LastPostcode
		{
			get
			{
				return _lastPostcode;
			}
		}

		/// <summary>
		/// Gets the name of the town.
		/// </summary>
		public string TownName
		{
			get
			{
				return _townName;
			}
		}
	}

	/// <summary>
	/// Class that reads all postcodes.
	/// </summary>
	public class PostCodeReader
	{
		/// The single Instance of the class.
		private static PostCodeReader _instance;

		/// Local variable to store the list of postcodes.
		private List<PostCodeStruct> _postCodesList;

		/// <summary>
		/// Singleton: private constructor.
		/// </summary>
		private PostCodeReader()
		{
			// The whole embedded file is parsed once, here. A read or parse error is rethrown as
			// IxmemexException, and because Instance only assigns after a successful construction,
			// the next access tries the load again.
			try
			{
				_postCodesList = new List<PostCodeStruct>();

				// Read file.
				using (var stringReader = new StringReader(Tools.StringFromEmbeddedResourse("SolneTec.BusinessLayer.postcode.txt")))
				{
					// Every line, including a trailing empty one, must parse or the whole load
					// fails.
					string line = stringReader.ReadLine();

					while (line != null)
					{
						_postCodesList.Add(StringToPostCodeStruct(line));
						line = stringReader.ReadLine();
					}
				}
			}
			catch (Exception err)
			{
				throw new IxmemexException(err.Message, err.Message);
			}
		}

		/// <summary>
		/// Singleton property implementation.
		/// </summary>
		public static PostCodeReader Instance
		{
			get
			{
				return _instance ?? (_instance = new PostCodeReader());
			}
		}

		/// <summary>
		/// Converts a string to PostCodeStruct.
		/// </summary>
		/// <param name="inStr">String to convert, format: &lt;first postcode&gt;\t&lt;last postcode&gt;\t&lt;plaatsnaam&gt;.</param>
		/// <returns>PostCodeStruct with the correct info.</returns>
		private PostCodeStruct StringToPostCodeStruct(string inStr)
		{
			// Expects at least three tab-separated fields with integer first and last codes. Fewer
			// fields or a non-numeric code throws, which aborts the constructor.
			string[] items = inStr.Split('\t');

			return new PostCodeStruct(int.Parse(items[0]), // First postcode in struct
				int.Parse(items[1]), // Last postcode in struct
				items[2]); // Townname
		}

		/// <summary>
		/// Gets the municipality for a given postcode. If there is no such municipality, an empty municipality struct is returned.
		/// </summary>
		/// <returns>PostCodeStruct for the postcode, or empty municipality if no municipality can be found.</returns>
		public PostCodeStruct GetPostCodeStructForCode(int code)
		{
			// Create an empty municipality.
			PostCodeStruct responseCode = new PostCodeStruct(0, 0, String.Empty);

			// Check if this postcode is in the Dutch post code range.
			if (code >= 1000 && code <= 9999)
			{
				// Look for a range with our postcode (there will be only one, as it is a complete coverage).
				foreach (var pCode in _postCodesList)
				{
					// Linear scan in file order; the first range that contains the code wins.
					// Codes outside 1000..9999 or not covered keep the (0, 0, "") result, so
					// TownName is an empty string and not null.
					if (code >= pCode.FirstPostcode && code <= pCode.LastPostcode)
					{
						// We have found our match.
						responseCode = pCode;
						break;
					}
				}
			}

			// Return our result.
			return responseCode;
		}

		#region Public methods to check if a Municipality or a Postcode is valid or not.

		/// <summary>
		/// Function that checks Dutch postal codes.
		/// They need to be in the format of 1234 AB.
		/// </summary>
		/// <param name="postcode">The postal code to check.</param>
		/// <returns>True if this is a Dutch postal code, false if not.</returns>
		public static bool IsPostcodeNL(string postcode)
		{
			// Needs exactly one space and upper-case letters, and the first digit cannot be 0.
			// "1234ab" fails here, so callers that accept free input reformat first.
			Regex re = new Regex(@"^[1-9][0-9][0-9][0-9] [A-Z][A-Z]$");
			return re.IsMatch(postcode);
		}

		/// <summary>
		/// Function that checks British postal codes.
		/// They need to be in the format of A1 9XY, A12 9XY, AB1 9XY, AB12 9XY, A1B 9XY or AB1C 9XY.
		/// </summary>
		/// <param name="postcode">The postal code to check.</param>
		/// <returns>True if this is a British postal code, false if not.</returns>
		public static bool IsPostcodeGB(string postcode)
		{
			// Example matches are "A1 9XY", "AB12 3CD" and "AB1C 9XY". The inward part after the
			// space is always one digit and two letters.
			Regex re = new Regex(@"^[A-Z]{1,2}[0-9]{1,2}[A-Z]{0,1} [0-9][A-Z]{2}$");
			return re.IsMatch(postcode);
		}

		/// <summary>
		/// Function that checks Canadian postal codes.
		/// They need to be in the format of A1A 1A1.
		/// </summary>
		/// <param name="postcode">The postal code to check.</param>
		/// <returns>True if this is a Canadian postal code, false if not.</returns>
		public static bool IsPostcodeCA(string postcode)
		{
			Regex re = new Regex(@"^[A-Z][0-9][A-Z] [0-9][A-Z][0-9]$");
			return re.IsMatch(postcode);
		}

		/// <summary>
		/// Function that checks Belgian postal codes.
		/// They need to be in the format of 1234.
		/// </summary>
		/// <param name="postcode">The postal code to check.</param>
		/// <returns>True if this is a Belgian postal code, false if not.</returns>
		public static bool IsPostcodeBE(string postcode)
		{
			return postcode.Length == 4 && postcode.IsNumber();
		}

		/// <summary>
		/// Function that checks German postal codes.
		/// They need to be in the format of 12345.
		/// </summary>
		/// <param name="postcode">The postal code to check.</param>
		/// <returns>True if this is a German postal code, false if not.</returns>
		public static bool IsPostcodeDE(string postcode)
		{
			// Same rule as IsPostcodeMA.
			return postcode.Length == 5 && postcode.IsNumber();
		}

		/// <summary>
		/// Function that checks Moroccan postal codes.
		/// They need to be in the format of 12345.
		/// </summary>
		/// <param name="postcode">The postal code to check.</param>
		/// <returns>True if this is a Moraccan postal code, false if not.</returns>
		public static bool IsPostcodeMA(string postcode)
		{
			return postcode.Length == 5 && postcode.IsNumber();
		}

		#endregion

		/// <summary>
		/// Function that reformats postcodes.
		/// </summary>
		/// <param name="country">The country that the postcode is in.</param>
		/// <param name="postcode">The postcode itself.</param>
		/// <returns>The reformatted postcode.</returns>
		public string ReformatPostcode(string country, string postcode)
		{
			// Upper-casing happens before the country dispatch so lower-case input with stray
			// spaces still matches the patterns. Other countries get only this trim and
			// upper-casing.
			postcode = postcode.Trim().ToUpper();
			string countryCode = CountryLogic.GetCountry(country).Code;

			if (countryCode == "NL")
			{
				return ReformatPostcodeNL(postcode);
			}
			if (countryCode == "GB")
			{
				return ReformatPostcodeGB(postcode);
			}
			if (countryCode == "CA")
			{
				return ReformatPostcodeCA(postcode);
			}
			return postcode;
		}

		/// <summary>
		/// Function that reformats Dutch postcodes.
		/// They need to be in the format of 1234 AB.
		/// </summary>
		/// <param name="postcode">The postal code to reformat.</param>
		/// <returns>The reformatted postcode, or the postcode unchanged if it does not match.</returns>
		public string ReformatPostcodeNL(string postcode)
		{
			// Only the compact form without a space is rewritten. "1234 AB" does not match and is
			// returned as is, and it is already in the target format.
			Regex re = new Regex(@"^[1-9][0-9][0-9][0-9][A-Z][A-Z]$");
			if (!re.IsMatch(postcode))
			{
				return postcode;
			}
			return postcode.Substring(0, 4) + " " + postcode.Substring(4, 2);
		}

		/// <summary>
		/// Function that reformats British postcodes.
		/// They need to be in the format of A1 9XY, A12 9XY, AB1 9XY, AB12 9XY, A1A 9XY, A1B 9XY, AB1C 9XY or AB12CD.
		/// </summary>
		/// <param name="postcode">The postal code to reformat.</param>
		/// <returns>The reformatted postcode, or the postcode unchanged if it does not match.</returns>
		public string ReformatPostcodeGB(string postcode)
		{
			Regex re = new Regex(@"^[A-Z]{1,2}[0-9]{1,2}[A-Z]{0,1}[0-9][A-Z]{2}$");
			if (!re.IsMatch(postcode))
			{
				return postcode;
			}
			// The inward code is always the last three characters, so the space goes in front of
			// them: "AB123CD" becomes "AB12 3CD", and "A19XY" becomes "A1 9XY".
			int loc = postcode.Length - 3;
			return postcode.Substring(0, loc) + " " + postcode.Substring(loc, 3);
		}

		/// <summary>
		/// Function that reformats Canadian postcodes.
		/// They need to be in the format of A1A 1A1 or A1A1A1.
		/// </summary>
		/// <param name="postcode">The postal code to reformat.</param>
		/// <returns>The reformatted postcode, or the postcode unchanged if it does not match.</returns>
		public string ReformatPostcodeCA(string postcode)
		{
			Regex re = new Regex(@"^[A-Z][0-9][A-Z][0-9][A-Z][0-9]$");
			if (!re.IsMatch(postcode))
			{
				return postcode;
			}
			// Example: "K1A0B1" becomes "K1A 0B1".
			return postcode.Substring(0, 3) + " " + postcode.Substring(3, 3);
		}
        

		/// <summary>
		/// Checks if a postcode is valid.
		/// </summary>
		/// <param name="country">The country that the postcode is in.</param>
		/// <param name="postcode">Postcode to check.</param>
		/// <param name="expectedFormat">The expected format of the postcode.</param>
		/// <returns>True if the postcode is valid, false otherwise.</returns>
		public bool IsValidPostcode(string country, string postcode, out string expectedFormat)
		{
			// The reformatted value is the one validated, so "1234ab" passes for NL. Countries
			// without a rule always pass and get an empty expectedFormat.
			postcode = ReformatPostcode(country, postcode);
			switch (CountryLogic.GetCountry(country).Code)
			{
				case "NL":
					expectedFormat = "1234 AB";
					return IsPostcodeNL(postcode);

				case "BE":
					expectedFormat = "1234";
					return IsPostcodeBE(postcode);

				case "DE":
					expectedFormat = "12345";
					return IsPostcodeDE(postcode);

				case "MA":
					expectedFormat = "12345";
					return IsPostcodeMA(postcode);

				case "GB":
					expectedFormat = "A1 9XY, A12 9XY, AB1 9XY, AB12 9XY A1B 9XY or AB1C 9XY";
					return IsPostcodeGB(postcode);

				case "CA":
					expectedFormat = "A1A 1A1";
					return IsPostcodeCA(postcode);

				default:
					expectedFormat = string.Empty;
					return true;
			}
		}

		/// <summary>
		/// Gets the name of the city for this postcode/country. If this is an unknown combination, we return an empty string.
		/// This CURRENTLY only works for the Netherlands.
		/// </summary>
		/// <param name="country">Country to find the city in.</param>
		/// <param name="postcode">Postcode to find the city for.</param>
		/// <returns>Name of the city the postcode is in, or an empty string if unknown.</returns>
		public string GetCityName(string country, string postcode)
		{
			// We can't get cities from non-Dutch places.
			if (!CountryLogic.IsNetherlands(country))
			{
				return string.Empty;
			}

			// If this is not a Dutch postcode, we will also not be able to retrieve a city name.
			if (!IsPostcodeNL(postcode))
			{
				// No reformatting happens here, so the postcode must already be in "1234 AB" form;
				// "1234AB" yields an empty string.
				return string.Empty;
			}

			// Use the first four numbers to find the proper city.
			int postCode4Num = int.Parse(postcode.Substring(0, 4));

			// Return the city.
			return GetPostCodeStructForCode(postCode4Num).TownName;
		}

		/// <summary>
		/// Gets the cached list of postcodes and cities.
		/// </summary>
		public List<PostCodeStruct> PostCodesList
		{
			get
			{
				// Returns the list itself, so changes made through it affect later lookups.
				return _postCodesList;
			}
		}
    }
}

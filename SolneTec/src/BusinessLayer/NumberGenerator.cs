/*
 * Builds formatted case, invoice, archive and client numbers from configured patterns such as
 * "[JJJJ]-[NNNN]", and records in the NumberGenerator table the highest sequence number used per
 * pattern and group. GenerateNumber walks a pattern and asks GetVariableValue for each bracketed
 * code; an N-run code reads the last registered number for its group and adds one. A number is
 * only recorded once a Claim method gets a success code from its stored procedure and calls
 * RegisterNumber. RegisterNumber parses the number back with GetValuesFromNumber, so each code
 * needs a fixed width; SetCodeLengths measures those widths from the active employees, companies
 * and case categories. ResetRegisteredNumbers rebuilds the table from the numbers already stored
 * in the entity tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using Norlania.Library.DataTypes;
using Norlania.DataAccess.DataCommands;

using SolneTec.BusinessLayer.Entities.Lists;

using static Norlania.Library.DataTypes.DateTools;

namespace SolneTec.BusinessLayer
{
	/// <summary>
	/// Singleton that holds the pattern settings and code widths as instance state, while the
	/// column names are static and are rewritten once by the constructor.
	/// </summary>
	public class NumberGenerator
	{
		#region SQL tables
		// zelfde waardes als in procedures sp_ClaimArchiveNumber & sp_ClaimInvoiceNumber & sp_ClaimCaseNumber
		// are used in function sp_RegisterHighestCaseNumber & sp_RegisterHighestCaseArchiveNumber
		public const string _caseNumberPatternName = "CaseNumber";
		/// <summary>
		/// These names are the values written to the Name column, and GetNumberSettings uses them
		/// to pick the matching settings.
		/// </summary>
		public const string _invoiceNumberPatternName = "InvoiceNumber";
		public const string _archiveNumberPatternName = "ArchiveNumber";
		public const string _clientNumberPatternName = "ClientNumber";

		private const string _tableName = "NumberGenerator";
		/// <summary>
		/// The column names are static and mutable: on MySQL the constructor prefixes them with the
		/// table name, giving "NumberGeneratorName", "NumberGeneratorGroup" and
		/// "NumberGeneratorLastNumber".
		/// </summary>
		private static string _fieldName = "Name";
		private static string _fieldGroup = "Group";
		private static string _fieldNumber = "LastNumber";
		#endregion

		#region members
		/// <summary>
		/// Set once by the Instance getter; the Claim methods also go through Instance to register
		/// numbers.
		/// </summary>
		private static NumberGenerator _instance = null;
		private static readonly object _mutex = new object();

		/// <summary>
		/// Fixed widths of the lawyer, company and category codes, used both to write the codes and
		/// to cut them back out of a number; zero when the matching list is empty.
		/// </summary>
		private byte _lengthLawyerCode;
		private byte _lengthCompanyCode;
		private byte _lengthCategoryCode;

		// CaseNumberPattern
		private NumberSettings _caseNumberSettings;
		// InvoiceNumberPattern
		private NumberSettings _invoiceNumberSettings;
		// ArchiveNumberPattern
		private NumberGenerator.NumberSettings _archiveNumberSettings;
		// ClientNumberPattern
		private NumberGenerator.NumberSettings _clientNumberSettings;
		#endregion

		/// <summary>
		/// Settings for one number kind. Pattern holds the literal text and bracketed codes; the
		/// GroupBy flags decide which parts make up the group key, and each group keeps its own
		/// running counter.
		/// </summary>
		public struct NumberSettings
		{
			public string Pattern;
			public PeriodEnumeration GroupByPeriod;
			public bool GroupByLawyer;
			public bool GroupByCompany;
			public bool GroupByCategory;
		}

		/// <summary>
		/// Loads the settings and code widths first, then adjusts the static column names for
		/// MySQL.
		/// </summary>
		private NumberGenerator()
		{
			SetNumberSettings();

			if (DataCommandFactory.Instance.IsMySQL)
			{
				_fieldName = _tableName + _fieldName;
				_fieldGroup = _tableName + _fieldGroup;
				_fieldNumber = _tableName + _fieldNumber;
			}
		}

		private void SetNumberSettings()
		{
			Init();
		}

		/// <summary>
		/// Public so the settings can be reloaded; the code widths are measured after the four
		/// pattern settings are read.
		/// </summary>
		public void Init()
		{
			SetCaseNumberSettings();
			SetInvoiceNumberSettings();
			SetArchiveNumberSettings();
			SetClientNumberSettings();

			SetCodeLengths();
		}

		/// <summary>
		/// Reloads every pattern setting and all code widths whenever the configuration data
		/// changes.
		/// </summary>
		private void OnOfficeConfigurationChanged(object sender, Norlania.DataAccess.AbstractClasses.DataChangedEventArgs e)
		{
			Init();
		}

		private void SetCaseNumberSettings()
		{
			_caseNumberSettings = new NumberSettings();
			_caseNumberSettings.Pattern = Configuration.Instance.GetSetting("CaseNumberPattern");
			// A missing period setting falls back to None, so the counter then runs across all
			// dates.
			_caseNumberSettings.GroupByPeriod = Configuration.Instance.GetSettingAsEnum<PeriodEnumeration>("CaseNumberPerPeriod", PeriodEnumeration.None);
			_caseNumberSettings.GroupByLawyer = Configuration.Instance.GetSettingAsBoolean("CaseNumberPerLawyer", false);
			_caseNumberSettings.GroupByCompany = Configuration.Instance.GetSettingAsBoolean("CaseNumberPerCompany", false);
			_caseNumberSettings.GroupByCategory = Configuration.Instance.GetSettingAsBoolean("CaseNumberPerCategory", false);
		}

		private void SetInvoiceNumberSettings()
		{
			_invoiceNumberSettings = new NumberSettings();

			_invoiceNumberSettings.Pattern = Configuration.Instance.GetSetting("InvoiceNumberPattern");
			_invoiceNumberSettings.GroupByPeriod = Configuration.Instance.GetSettingAsEnum<PeriodEnumeration>("InvoiceNumberPerPeriod", PeriodEnumeration.None);
			var companyStructure = Configuration.Instance.GetCompanyStructure();
			var companyNumberSetting = Configuration.Instance.GetSettingAsBoolean("InvoiceNumberPerCompany", false);
			// Per-company invoice numbering turns into either company grouping or lawyer grouping,
			// depending on the configured company structure; with any other structure both stay
			// false. Category grouping is never set for invoices.
			var companyStructureList = companyNumberSetting && companyStructure == Configuration.CompanyStructure.CompanyList;
			var companyStructureLawyers = companyNumberSetting && companyStructure == Configuration.CompanyStructure.CompanyPerLawyer;
			_invoiceNumberSettings.GroupByCompany = companyStructureList;
			_invoiceNumberSettings.GroupByLawyer = companyStructureLawyers;
		}

		private void SetArchiveNumberSettings()
		{
			// Archive numbers can be grouped by period and lawyer only; the company and category
			// flags stay false.
			_archiveNumberSettings = new NumberSettings();
			_archiveNumberSettings.Pattern = Configuration.Instance.GetSetting("ArchiveNumberPattern");
			_archiveNumberSettings.GroupByPeriod = Configuration.Instance.GetSettingAsEnum<PeriodEnumeration>("ArchiveNumberPerPeriod", PeriodEnumeration.None);
			_archiveNumberSettings.GroupByLawyer = Configuration.Instance.GetSettingAsBoolean("ArchiveNumberPerLawyer", false);
		}

		private void SetClientNumberSettings()
		{
			// Client numbers carry only a pattern, so every client number shares the single empty
			// group.
			_clientNumberSettings = new NumberSettings();
			_clientNumberSettings.Pattern = Configuration.Instance.GetSetting("ClientNumberPattern");
		}

		public void SetCodeLengths()
		{
			// Each width is taken from the first entry of its list. A later entry with a different
			// length only prints a console warning for each mismatch, and the recorded width stays
			// that of the first entry.
			var lawyers = new EmployeeList();
			lawyers.ReadActiveEmployees();
			var lawyerEnumerator = lawyers.GetEnumerator();
			_lengthLawyerCode = 0;
			if (lawyerEnumerator.MoveNext())
			{
				// The length is cast to byte, which is also the type that CalculateVariableLength
				// and the padding calls work with.
				_lengthLawyerCode = (byte)lawyerEnumerator.Current.ShortName.Length;
				while (lawyerEnumerator.MoveNext())
					if (lawyerEnumerator.Current.ShortName.Length != _lengthLawyerCode)
					{
						Console.WriteLine("WAARSCHUWING: Niet alle advocatenafkorting hebben dezelfde lengte.");
						Console.WriteLine("Geregistreerde lengte is " + _lengthLawyerCode + ".");
					}
			}

			var companies = new CompanyList();
			companies.ReadAll();
			var companyEnumerator = companies.GetEnumerator();
			_lengthCompanyCode = 0;
			if (companyEnumerator.MoveNext())
			{
				_lengthCompanyCode = (byte)companyEnumerator.Current.ShortName.Length;
				while (companyEnumerator.MoveNext())
					if (companyEnumerator.Current.ShortName.Length != _lengthCompanyCode)
					{
						Console.WriteLine("WAARSCHUWING: Niet alle afkorting van ondernemingen hebben dezelfde lengte.");
						Console.WriteLine("Geregistreerde lengte is " + _lengthCompanyCode + ".");
					}
			}

			// The category width stays zero when no categories exist, and GetVariableLength then
			// rejects a CAT code in any pattern it parses.
			_lengthCategoryCode = 0;
			if (CaseLogic.CategoriesExists)
			{
				_lengthCategoryCode = (byte)CaseLogic.CaseCategories.First().Code.Length;
				if (CaseLogic.CaseCategories.Any(cat => cat.Code.Length != _lengthCategoryCode))
				{
					Console.WriteLine("WAARSCHUWING: Niet alle categoriecodes hebben dezelfde lengte.");
					Console.WriteLine("Geregistreerde lengte is " + _lengthCategoryCode + ".");
				}
			}
		}

		/// <summary>
		/// The instance is created on first access and reused afterwards. The double-checked lock
		/// keeps two threads that both saw null from each building one, which would prefix the
		/// static column names twice.
		/// </summary>
		public static NumberGenerator Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_mutex)
					{
						if (_instance == null)
						{
							_instance = new NumberGenerator();
						}
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Invoice numbers never use a category, so Guid.Empty is passed for it.
		/// </summary>
		public string GenerateNewInvoiceNumber(DateTime date, Guid employeeId, Guid companyId)
		{
			return GenerateNumber(_invoiceNumberPatternName, _invoiceNumberSettings, date, employeeId, companyId, Guid.Empty);
		}

		/// <summary>
		/// The parameter order here is company before employee, unlike GenerateNewInvoiceNumber;
		/// both ids are passed on to GenerateNumber in its own order.
		/// </summary>
		public string GenerateNewCaseNumber(DateTime date, Guid companyId, Guid employeeId, Guid categoryId)
		{
			return GenerateNumber(_caseNumberPatternName, _caseNumberSettings, date, employeeId, companyId, categoryId);
		}

		public string GenerateNewArchiveNumber(DateTime date, Guid employeeId, Guid categoryId)
		{
			return GenerateNumber(_archiveNumberPatternName, _archiveNumberSettings, date, employeeId, Guid.Empty, categoryId);
		}

		/// <summary>
		/// Only the date is passed; lawyer, company or category codes in a client pattern come out
		/// as question marks.
		/// </summary>
		public string GenerateNewClientNumber(DateTime date)
		{
			return GenerateNumber(_clientNumberPatternName, _clientNumberSettings, date, Guid.Empty, Guid.Empty, Guid.Empty);
		}

		/// <summary>
		/// Copies literal characters as they are and replaces each bracketed code with its value.
		/// For example, "[JJJJ]-[NNN]" with a last registered number of 41 in the group gives the
		/// year, a dash and "042". Nothing is reserved here, so two calls made before a claim
		/// return the same number.
		/// </summary>
		private string GenerateNumber(string patternName, NumberSettings numberSettings, DateTime date, Guid employeeId, Guid companyId, Guid categoryId)
		{
			StringBuilder sb = new StringBuilder();

			// A pattern that is not configured yields an empty string rather than an exception.
			if (numberSettings.Pattern == null)
				return "";

			var patternCharacters = numberSettings.Pattern.GetEnumerator();
			patternCharacters.Reset();
			while (patternCharacters.MoveNext())
			{
				if (patternCharacters.Current == '[')
				{
					string numberVariableName = "";
					// Collects the code name up to the closing bracket; an unclosed bracket takes
					// the rest of the pattern as the name.
					while (patternCharacters.MoveNext() && patternCharacters.Current != ']')
						numberVariableName += patternCharacters.Current;

					sb.Append(GetVariableValue(patternName, numberSettings, numberVariableName, date, employeeId, companyId, categoryId));
				}
				else
				{
					sb.Append(patternCharacters.Current);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns the text for one code. Equal-name checks run before the prefix checks, so "YY"
		/// is matched exactly before "YY-xx" is tried. An unrecognised code is written into the
		/// number as readable text instead of throwing.
		/// </summary>
		private string GetVariableValue(string patternName, NumberSettings numberSettings, string variableName, DateTime date, Guid employeeId, Guid companyId, Guid categoryId)
		{
			// Date variables:
			if ("YYYY".Equals(variableName) || "JJJJ".Equals(variableName))
			{
				var year = date.Year;
				return year.ToString("0000");
			}
			if ("YY".Equals(variableName) || "JJ".Equals(variableName))
			{
				return date.ToString("yy");
			}
			if ("MM".Equals(variableName))
			{
				var month = date.Month;
				return month.ToString("00");
			}
			// Q and K give a one-digit quarter and WW a two-digit week, both worked out by
			// DateTools.
			if ("Q".Equals(variableName) || "K".Equals(variableName))
			{
				var quarter = DateTools.GetQuarterNumber(date);
				return quarter.ToString("0");
			}
			if ("DD".Equals(variableName))
			{
				var day = date.Day;
				return day.ToString("00");
			}
			if ("WW".Equals(variableName))
			{
				var week = DateTools.GetWeek(date);
				return week.WeekNumber.ToString("00");
			}

			// Company variables:
			if ("COM".Equals(variableName) || "OND".Equals(variableName) || "ONDERNEMING".Equals(variableName) || "COMPANY".Equals(variableName))
			{
				// With no company id the code is filled with question marks up to the company
				// width, so a width of 3 gives "???" and the number keeps its fixed layout.
				if (companyId == Guid.Empty)
					return string.Empty.PadRight(_lengthCompanyCode, '?');
				var company = new Entities.Company(companyId);
				return company.ShortName.FixedLength(_lengthCompanyCode);
			}

			// Lawyer variables:
			if ("ADV".Equals(variableName) || "LAW".Equals(variableName) || "ADVOCAAT".Equals(variableName) || "LAWYER".Equals(variableName))
			{
				if (employeeId == Guid.Empty)
					return string.Empty.PadRight(_lengthLawyerCode, '?');
				Entities.Employee employee = new Entities.Employee(employeeId);
				return employee.ShortName.FixedLength(_lengthLawyerCode);
			}

			if ("CAT".Equals(variableName) || "CATEGORIE".Equals(variableName) || "CATEGORY".Equals(variableName))
			{
				if (categoryId == Guid.Empty)
					return string.Empty.PadRight(_lengthCategoryCode, '?');
				var category = new Entities.CaseCategory(categoryId);
				return category.Code.FixedLength(_lengthCategoryCode);
			}

			// Any name that starts and ends with N is the counter, and its length is the minimum
			// digit count: "[NNNN]" with last number 41 gives "0042". A value wider than the run,
			// such as 10000, is not cut short.
			if (variableName.StartsWith("N") && variableName.EndsWith("N"))
			{
				string group = CreateGroupString(numberSettings, date, employeeId, companyId, categoryId);
				// The group key is built from the date and ids in the same form that
				// RegisterNumber builds from a parsed number, so the lookup finds that group's
				// row.
				int nr = GetLatestRegisteredNumber(patternName, group);
				nr++;
				return nr.ToString().PadLeft(variableName.Length, '0');
			}
			if (variableName.StartsWith("YY-") || variableName.StartsWith("JJ-"))
			{
				// for pattern [YY-xx]:
				int year = date.Year;
				int base20 = 2000;
				// The text after "YY-" or "JJ-" is the base year, since GetVariableLength returns
				// 2 for these names and the substring starts at index 3. With "[YY-1990]" a year
				// 25 later is written "25".
				int.TryParse(variableName.Substring(GetVariableLength(variableName) + 1), out base20);
				return (year - base20).ToString("00");
			}
			return "UNKNOWN VARIABLE " + variableName;
		}

		/// <summary>
		/// Runs sp_ClaimCaseNumber and turns its integer return value into success or failure.
		/// </summary>
		public bool ClaimCaseNumber(string number, Guid newCaseId)
		{
			var result = -1;
			using (IDbExecuteCommand sqlCommand = DataCommandFactory.Instance.GetExecuteCommand())
			{
				sqlCommand.ProcedureName = "sp_ClaimCaseNumber";
				sqlCommand.AddParameter("CaseId", newCaseId);
				sqlCommand.AddParameter("NewNumber", number);
				sqlCommand.Execute();
				// A missing return value is treated as an error rather than as a failed claim.
				if (sqlCommand.Result == null)
				{
					throw new NullReferenceException("Return value of sp_ClaimCaseNumber is null");
				}
				result = Convert.ToInt32(sqlCommand.Result);
			}

			// Only results 2 and 4 advance the counter. Result 0, where the number already
			// belonged to this case, succeeds without registering again.
			if (result == (int)ClaimResult.UpdateNumberSucceeded || result == (int)ClaimResult.ClaimNumberForNewEntitySucceeded)
			{
				// Update numberGenerator with new value:
				Instance.RegisterNumber(_caseNumberPatternName, number);
			}
			switch ((ClaimResult)result)
			{
				case ClaimResult.UpdateNumberNotNeededNumberWasAlreadyClaimedForThisEntity:
				case ClaimResult.UpdateNumberSucceeded:
				case ClaimResult.ClaimNumberForNewEntitySucceeded:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Same flow as ClaimCaseNumber, but uses ClaimClientNumberResult codes.
		/// </summary>
		public bool ClaimClientNumber(string number, Guid newClientId)
		{
			var result = ClaimClientNumberResult.NoResult;
			using (IDbExecuteCommand sqlCommand = DataCommandFactory.Instance.GetExecuteCommand())
			{
				sqlCommand.ProcedureName = "sp_ClaimClientNumber";
				sqlCommand.AddParameter("ClientId", newClientId);
				sqlCommand.AddParameter("NewNumber", number);
				sqlCommand.Execute();
				if (sqlCommand.Result == null)
				{
					throw new NullReferenceException("Return value of sp_ClaimClientNumber is null");
				}
				// The integer is cast straight to the enum, so a code outside the listed values
				// falls to the default branch below and returns false.
				result = (ClaimClientNumberResult)Convert.ToInt32(sqlCommand.Result);
			}

			// Always update numberGenerator with new value
			Instance.RegisterNumber(_clientNumberPatternName, number);

			// RegisterNumber has already run for every result, including the failed ones; it only
			// writes when the number is not below the group's recorded counter.
			switch (result)
			{
				case ClaimClientNumberResult.UpdateClientNumberSucceeded:
				case ClaimClientNumberResult.UpdateClientNumberNotNeededNumberWasAlreadyClaimedForThisClient:
				case ClaimClientNumberResult.ClaimNumberForNewClientSucceeded:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Unlike the other claim procedures, sp_ClaimCaseArchiveNumber signals success with 1 and
		/// not with the ClaimResult codes.
		/// </summary>
		public bool ClaimArchiveNumber(string number, Guid caseId)
		{
			var result = -1;
			using (IDbExecuteCommand sqlCommand = DataCommandFactory.Instance.GetExecuteCommand())
			{
				sqlCommand.ProcedureName = "sp_ClaimCaseArchiveNumber";
				sqlCommand.AddParameter("CaseId", caseId);
				sqlCommand.AddParameter("NewNumber", number);
				sqlCommand.Execute();
				if (sqlCommand.Result == null)
				{
					throw new NullReferenceException("Return value of sp_ClaimCaseArchiveNumber is null");
				}
				result = Convert.ToInt32(sqlCommand.Result);
			}

			// sp_ClaimCaseArchiveNumber returns 1 when the number was claimed
			if (result == 1)
			{
				Instance.RegisterNumber(_archiveNumberPatternName, number);
			}
			return result == 1;
		}

		/// <summary>
		/// Same result handling as ClaimCaseNumber, applied to invoices.
		/// </summary>
		public bool ClaimInvoiceNumber(string number, Guid newInvoiceId)
		{
			var result = -1;
			using (IDbExecuteCommand sqlCommand = DataCommandFactory.Instance.GetExecuteCommand())
			{
				sqlCommand.ProcedureName = "sp_ClaimInvoiceNumber";
				sqlCommand.AddParameter("InvoiceId", newInvoiceId);
				sqlCommand.AddParameter("NewNumber", number);
				sqlCommand.Execute();
				if (sqlCommand.Result == null)
				{
					throw new NullReferenceException("Return value of sp_ClaimInvoiceNumber is null");
				}
				result = Convert.ToInt32(sqlCommand.Result);
			}

			if (result == (int)ClaimResult.UpdateNumberSucceeded || result == (int)ClaimResult.ClaimNumberForNewEntitySucceeded)
			{
				// Update numberGenerator with new value:
				Instance.RegisterNumber(_invoiceNumberPatternName, number);
			}
			switch ((ClaimResult)result)
			{
				case ClaimResult.UpdateNumberNotNeededNumberWasAlreadyClaimedForThisEntity:
				case ClaimResult.UpdateNumberSucceeded:
				case ClaimResult.ClaimNumberForNewEntitySucceeded:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Holds the register lock for the whole rebuild, so a RegisterNumber call in this instance
		/// cannot run between the delete and the new inserts.
		/// </summary>
		public void ResetRegisteredNumbers()
		{
			lock (_registerNumberLock)
			{
				// delete all records from NumberGenerator table:
				using (IDbDeleteCommand sqlCommand = DataCommandFactory.Instance.GetDeleteDataCommand())
				{
					// No where clause is added, so every pattern's rows are removed.
					sqlCommand.TableName = _tableName;
					sqlCommand.Execute();
				}

				// recalculate and register numbers in NumberGenerator table from Cases, Clients, and Invoices
				RegisterHighestNumber(_caseNumberPatternName, "Cases", "CasesNumber");
				RegisterHighestNumber(_archiveNumberPatternName, "Cases", "CasesArchiveNumber");
				RegisterHighestNumber(_invoiceNumberPatternName, "Invoices", "InvoicesNumber");
				RegisterHighestNumber(_clientNumberPatternName, "Clients", "ClientsNumber");
			}
		}

		/// <summary>
		/// Recalculates and registers the highest used client number from Clients table in NumberGenerator table.
		/// Needed when number generator settings changes.
		/// </summary>
		public void ResetHighestClientNumber()
		{
			// Deletes only the rows whose Name is the client pattern name, then rebuilds them from
			// the Clients table.
			using (IDbDeleteCommand sqlCommand = DataCommandFactory.Instance.GetDeleteDataCommand())
			{ // delete client numbers from NumberGenerator table:
				sqlCommand.TableName = _tableName;
				sqlCommand.Where.AddWhere(_fieldName, _clientNumberPatternName);
				sqlCommand.Execute();
			}

			// recalculate and register highest client number in NumberGenerator table from Clients
			RegisterHighestNumber(_clientNumberPatternName, "Clients", "ClientsNumber");
		}

		/// <summary>
		/// For each stored number that fits the current pattern, keeps the highest counter per
		/// group and inserts one row per group. Numbers that do not parse, such as hand-typed ones,
		/// are skipped.
		/// </summary>
		private void RegisterHighestNumber(string patternName, string tableName, string fieldName)
		{
			var settings = GetNumberSettings(patternName);
			// With no pattern nothing can be parsed, so the table is left without rows for this
			// name.
			if (string.IsNullOrWhiteSpace(settings.Pattern)) return;

			var SqlPattern = settings.Pattern;
			// Each bracketed code becomes one underscore per character, the single-character
			// wildcard of SQL LIKE. "[JJJJ]-[NNN]" becomes "____-___", which filters the rows
			// before parsing.
			SqlPattern = Regex.Replace(SqlPattern, @"\[[^\]]+\]", match => new string('_', CalculateVariableLength(match.Value)));

			var registeredNumbers = new Dictionary<string, int>();

			using (IDbSelectCommand sqlCommand = DataCommandFactory.Instance.GetSelectDataCommand())
			{ // retrieve all numbers from the table:
				sqlCommand.TableName = tableName;
				sqlCommand.AddField(fieldName);
				// Soft-deleted rows are left out, judged by the "<table>IsDeleted" column.
				sqlCommand.Where.AddWhere(tableName + "IsDeleted", false);
				// Single quotes in the pattern are doubled because the LIKE text is built into the
				// SQL string.
				sqlCommand.Where.AddWhere($"{fieldName} LIKE '{SqlPattern.Replace("'", "''")}'");
				sqlCommand.Execute();

				while (sqlCommand.Read())
				{
					var number = sqlCommand.GetString(fieldName);
					Dictionary<string, string> result;
					if (GetValuesFromNumber(ref settings, number, out result))
					{
						string group = CreateGroupString(settings, result);

						// NUMBER was already checked by int.TryParse in GetValuesFromNumber, so
						// this parse does not fail.
						int nr = int.Parse(result["NUMBER"]);

						int current_highest;
						// Keeps the maximum per group: numbers 7, 12 and 9 in one group leave 12.
						if (registeredNumbers.TryGetValue(group, out current_highest))
						{
							if (nr > current_highest)
							{
								registeredNumbers[group] = nr;
							}
						}
						else
						{
							registeredNumbers.Add(group, nr);
						}
					}
				}
			}
			foreach (var kvp in registeredNumbers)
			{ // and write them to NumberGenerator table:
				using (IDbInsertCommand sqlCommand = DataCommandFactory.Instance.GetInsertDataCommand())
				{
					sqlCommand.TableName = _tableName;
					sqlCommand.AddValue(_fieldName, patternName);
					sqlCommand.AddValue(_fieldGroup, kvp.Key);
					sqlCommand.AddValue(_fieldNumber, kvp.Value);
					sqlCommand.Execute();
					// After each insert, the same insert may be run a second time with the old
					// separator form; see that method.
					InsertWithOldFormatForBackwardCompatibility(sqlCommand);
				}
			}
		}

		/// <summary>
		/// Serialises the read and the write of RegisterNumber and ResetRegisteredNumbers within
		/// this instance.
		/// </summary>
		private readonly object _registerNumberLock = new object();
		/// <summary>
		/// Moves the counter of the number's group up to the number's counter. It parses the number
		/// against the current pattern and returns without writing when the pattern is unset, the
		/// number does not fit, or the counter is lower than the one recorded.
		/// </summary>
		public void RegisterNumber(string patternName, string number)
		{
			var config = GetNumberSettings(patternName);
			if (config.Pattern == null) return; // Number was not generated from a number pattern -> can't register

			Dictionary<string, string> variables;
			// A number that does not fit the pattern, for example one typed by hand, leaves the
			// counter unchanged.
			if (!GetValuesFromNumber(ref config, number, out variables)) return; // Number doesn't match the format -> (typed by user?) can't register

			string group = CreateGroupString(config, variables);
			// The read and the write happen inside the lock, so two registrations in this instance
			// cannot both see zero and both insert.
			lock(_registerNumberLock)
			{
				int latestNr = GetLatestRegisteredNumber(patternName, group);

				int nr = int.Parse(variables["NUMBER"]);
				// An equal number goes on to the update, which writes back the same value.
				if (latestNr > nr) return;  // Number was not generated -> no need to register

				// A zero counter is never stored, because a stored zero would look the same as a
				// missing row on the next read.
				if (nr == 0) return;

				IDbInsertOrUpdateCommand sqlCommand;
				// GetLatestRegisteredNumber returns 0 when no row exists, which is why zero picks
				// the insert path.
				if (latestNr == 0)
				{ // No registered number yet for this pattern/group
					sqlCommand = DataCommandFactory.Instance.GetInsertDataCommand();
					sqlCommand.AddValue(_fieldName, patternName);
					sqlCommand.AddValue(_fieldGroup, group);
				}
				else
				{ // update latest number
					sqlCommand = DataCommandFactory.Instance.GetUpdateDataCommand();
					((IDbUpdateCommand)sqlCommand).Where.AddWhere(_fieldName, patternName);
					AddWhereGroupClause((IDbUpdateCommand)sqlCommand, group);
				}
				sqlCommand.TableName = _tableName;
				sqlCommand.AddValue(_fieldNumber, nr);
				sqlCommand.Execute();

				// The old-format copy is made only for new rows; updates match both forms through
				// AddWhereGroupClause.
				if (sqlCommand is IDbInsertCommand)
				{
					InsertWithOldFormatForBackwardCompatibility(sqlCommand as IDbInsertCommand);
				}

				// The command is disposed by hand because it is typed as the shared
				// insert-or-update interface instead of being held in a using block.
				sqlCommand.Dispose();
				sqlCommand = null;
			}
		}

		/// <summary>
		/// Returns the (exclusive! not the lock) latest registered number for a number pattern in a group.
		/// </summary>
		/// <param name="patternName">Name of the pattern, eg CaseNumber, ClientNumber, ArchiveNumber, InvoiceNumber</param>
		/// <param name="group"></param>
		/// <returns></returns>
		private static int GetLatestRegisteredNumber(string patternName, string group)
		{
			// Filters on both the group and the pattern name, so each pattern keeps its own
			// counters even where group strings match.
			using (IDbSelectCommand sqlCommand = DataCommandFactory.Instance.GetSelectDataCommand())
			{
				sqlCommand.TableName = _tableName;
				sqlCommand.AddField(_fieldNumber);
				AddWhereGroupClause(sqlCommand, group);
				sqlCommand.Where.AddWhere(_fieldName, patternName);
				sqlCommand.Execute();

				// Returns the highest value among the matching rows, or 0 when there are none.
				int top = 0;
				while (sqlCommand.Read())
				{ // this loop would only be relevant if many records are found with the same Name-Group combination
					int cur = sqlCommand.GetInteger(0);
					if (cur > top) top = cur;
				}
				return top;
			}
		}

		/// <summary>
		/// Adds a filter that matches the group in either of two stored forms: the literal text
		/// with doubled quotes, or the value as ConvertToSqlValue renders it.
		/// </summary>
		private static void AddWhereGroupClause(IDbWhereClause sqlCommand, string group)
		{
			string fieldName = _fieldGroup;
			// On SQL Server the column name is put in brackets, since Group is a reserved word
			// there.
			if (DataCommandFactory.Instance.IsMicrosoftSQL)
			{
				fieldName = $"[{fieldName}]";
			}
			// Backwards compatibility with previous version where ';' is replaced with '\u003b' because Json.Net defaults to that:
			sqlCommand.Where.AddWhere(fieldName + "='" + group.Replace("'", "''") + "' OR " + fieldName + "=" + DataCommandFactory.Instance.ConvertToSqlValue(group, true));
		}

		private static void InsertWithOldFormatForBackwardCompatibility(IDbInsertCommand insertCmd)
		{
			string cmdText = insertCmd.CommandText;
			string cmdTextOut = cmdText.Replace(@"\\u003b", ";").Replace(@"\u003b", ";");
			if (!cmdTextOut.Equals(cmdText))
			{
				DataCommandFactory.Instance.ExecuteCommand(cmdTextOut, true);
			}
		}

		/// <summary>
		/// Builds the group key from the values parsed out of a number, in the order company,
		/// lawyer, category, then period. For example, lawyer and month grouping give the lawyer
		/// code, ";", the year, "-" and the month. Throws when grouping needs a code the pattern
		/// lacks.
		/// </summary>
		private static string CreateGroupString(NumberSettings numberSettings, Dictionary<string, string> variables)
		{
			string group = "";
			if (numberSettings.GroupByCompany)
			{
				string companyShortName;
				if (!variables.TryGetValue("OND", out companyShortName))
					throw new IxmemexException("Missing OND variable in number pattern.", Internationalization.I.T("Kan geen nummer genereren, verplicht argument OND onderneming ontbreekt."));
				group += companyShortName + ";";
			}
			if (numberSettings.GroupByLawyer)
			{
				string lawyerShortName;
				if (!variables.TryGetValue("ADV", out lawyerShortName))
					throw new IxmemexException("Missing ADV variable in number pattern.", Internationalization.I.T("Kan geen nummer genereren, verplicht argument ADV advocaat ontbreekt."));
				group += lawyerShortName + ";";
			}
			if (numberSettings.GroupByCategory)
			{
				string categoryCode;
				if (!variables.TryGetValue("CAT", out categoryCode))
					throw new IxmemexException("Missing CAT variable in number pattern.", Internationalization.I.T("Kan geen nummer genereren, verplicht argument CAT categorie ontbreekt."));
				group += categoryCode + ";";
			}
			// Any period grouping needs a year; JJJJ is preferred, and with only JJ the century is
			// guessed below.
			if (numberSettings.GroupByPeriod != PeriodEnumeration.None)
			{
				string year;
				if (!variables.TryGetValue("JJJJ", out year))
				{
					if (!variables.TryGetValue("JJ", out year))
						throw new IxmemexException("Missing JJ or JJJJ variable in number pattern.", Internationalization.I.T("Kan geen nummer genereren, verplicht argument JJ of JJJJ jaar ontbreekt."));
					// A two-digit year starting with 8 or 9 is read as 19xx and anything else as
					// 20xx, so "95" becomes 1995 and "07" becomes 2007.
					if (year[0] == '9' || year[0] == '8')
						year = "19" + year;
					else
						year = "20" + year;
				}

				group += year;
				// Quarter and week groups end here with "Q" plus K or "W" plus WW, matching the
				// date-based overload.
				if (numberSettings.GroupByPeriod == PeriodEnumeration.Quarter)
				{
					string quarter;
					if (!variables.TryGetValue("K", out quarter))
						throw new IxmemexException("Missing K variable in number pattern.", Internationalization.I.T("Kan geen nummer genereren, verplicht argument K kwartaal ontbreekt."));
					group += "Q" + quarter;
					return group; // special case where month has no meaning anymore
				}
				if (numberSettings.GroupByPeriod == PeriodEnumeration.Week)
				{
					string current;
					if (!variables.TryGetValue("WW", out current))
						throw new IxmemexException("Missing WW variable in number pattern.", Internationalization.I.T("Kan geen nummer genereren, verplicht argument WW weeknummer ontbreekt."));
					group += "W" + current;
					return group; // special case where month has no meaning anymore
				}
				// Day grouping needs the month as well, so both Month and Day add "-MM", and Day
				// then adds "-DD".
				if (numberSettings.GroupByPeriod == PeriodEnumeration.Month || numberSettings.GroupByPeriod == PeriodEnumeration.Day)
				{
					string month;
					if (!variables.TryGetValue("MM", out month))
						throw new IxmemexException("Missing MM variable in number pattern.", Internationalization.I.T("Kan geen nummer genereren, verplicht argument MM maand ontbreekt."));
					group += "-" + month;
				}
				if (numberSettings.GroupByPeriod == PeriodEnumeration.Day)
				{
					string day;
					if (!variables.TryGetValue("DD", out day))
						throw new IxmemexException("Missing DD variable in number pattern.", Internationalization.I.T("Kan geen nummer genereren, verplicht argument DD dag ontbreekt."));
					group += "-" + day;
				}
			}
			return group;
		}

		/// <summary>
		/// Splits a number into its code values by walking the pattern and taking each code's fixed
		/// width. For example, "[JJJJ]-[NNN]" with "2024-017" gives JJJJ "2024", NNN "017" and
		/// NUMBER "017". Literal characters are skipped without being compared, and any trailing
		/// text past the pattern is ignored.
		/// </summary>
		private bool GetValuesFromNumber(ref NumberSettings numberSettings, string number, out Dictionary<string, string> result)
		{
			// An empty number or pattern cannot be parsed, and the result is then null.
			if (number == null || number.Length == 0 || numberSettings.Pattern == null || numberSettings.Pattern.Length == 0)
			{
				result = null;
				return false;
			}

			result = new Dictionary<string, string>();
			int position = 0;
			var patternCharacters = numberSettings.Pattern.GetEnumerator();
			patternCharacters.Reset();
			while (patternCharacters.MoveNext())
			{
				if (patternCharacters.Current == '[')
				{
					string variableName = "";
					while (patternCharacters.MoveNext() && patternCharacters.Current != ']')
						variableName += patternCharacters.Current;

					// GetVariableLength throws for an unknown code or one whose width is zero, so
					// parsing can raise ArgumentException as well as return false.
					int length = GetVariableLength(variableName);

					// Stops before Substring would read past the end of the number.
					if (position + length > number.Length)
					{
						result = null;
						return false;
					}

					var value = number.Substring(position, length);
					// For "[YY-base]" only the full year is stored, under JJJJ: "25" with base
					// 1990 gives 2015.
					if (variableName.StartsWith("YY-") || variableName.StartsWith("JJ-"))
					{
						// for pattern [YY-xx]:
						int base20 = 0;
						int.TryParse(value, out base20);
						int startYear = 2000;
						// length is 2 for these codes, so the substring from index 3 is the base
						// year written after the dash.
						int.TryParse(variableName.Substring(length + 1), out startYear);
						int year = base20 + startYear;
						result.Add("JJJJ", year.ToString());
					}
					else
					{
						// Values are stored under the canonical name, so CreateGroupString finds
						// company codes under OND whichever alias the pattern used. Dictionary.Add
						// throws if a pattern repeats a code.
						result.Add(CanonicalVariableName(variableName), value);
					}

					// The counter is stored twice, under its own name and under NUMBER, and it
					// must be an integer or the whole parse fails.
					if (variableName.StartsWith("N") && variableName.EndsWith("N"))
					{
						int nr;
						if (!int.TryParse(value, out nr))
						{
							result = null;
							return false;
						}
						result.Add("NUMBER", value);
					}

					position += length;
				}
				else
				{
					// A literal takes one character of the number.
					position++; // just skip other characters, they'll always fit because length was checked
				}
			}
			// A pattern without a counter code cannot be registered; result is then non-null but
			// the method still returns false.
			if (!result.ContainsKey("NUMBER")) return false;
			return true;
		}

		/// <summary>
		/// Builds the group key from a date and ids, in the same order and form as the parsed-value
		/// overload. An empty id simply leaves its part out, where the other overload throws.
		/// </summary>
		private static string CreateGroupString(NumberSettings numberSettings, DateTime date, Guid employeeId, Guid companyId, Guid categoryId)
		{
			string group = "";
			if (numberSettings.GroupByCompany && companyId != Guid.Empty)
			{
				string shortName = new Entities.Company(companyId).ShortName;
				group += shortName + ";";
			}
			if (numberSettings.GroupByLawyer && employeeId != Guid.Empty)
			{
				string shortName = new Entities.Employee(employeeId).ShortName;
				group += shortName + ";";
			}
			if (numberSettings.GroupByCategory && categoryId != Guid.Empty)
			{
				string code = new Entities.CaseCategory(categoryId).Code;
				group += code + ";";
			}
			switch (numberSettings.GroupByPeriod)
			{
				case PeriodEnumeration.Year:
					group += date.Year.ToString("0000");
					break;
				case PeriodEnumeration.Quarter:
					group += date.Year.ToString("0000");
					group += "Q";
					// (Month + 2) / 3 maps months 1–3 to 1, 4–6 to 2 and 12 to 4.
					group += ((date.Month + 2) / 3).ToString("0");
					break;
				case PeriodEnumeration.Month:
					group += date.ToString("yyyy-MM");
					break;
				case PeriodEnumeration.Week:
					group += date.Year.ToString("0000");
					group += "W";
					// The week uses ISO-style rules: weeks start on Monday and week 1 is the first
					// with four days in the new year. It is padded to two digits, as WW is when
					// written.
					group += CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday ).ToString("00");
					break;
				case PeriodEnumeration.Day:
					group += date.ToString("yyyy-MM-dd");
					break;
				case PeriodEnumeration.None:
					break;
			}
			return group;
		}

		/// <summary>
		/// Turns CalculateVariableLength's result into a width: a positive value is returned, 0
		/// means no codes are defined for that kind, and -1 means the name is not a known code.
		/// Each failure throws a translated ArgumentException.
		/// </summary>
		private byte GetVariableLength(string variableName)
		{
			int length = CalculateVariableLength(variableName);
			if (length > 0) return (byte)length;
			if (length == 0) throw new ArgumentException(Internationalization.I.T("Geen waarde bekend voor code '{0}'. Controleer in het instellingenscherm of er codes zijn ingevoerd voor de advocaat/onderneming/categorie.", variableName));
			throw new ArgumentException(Internationalization.I.T("Ongeldige code '{0}' in nummerpatroon. Verwacht een geldige code zoals bijvoorbeeld JJJJ, JJ, MM, ... Controleer in het instellingenscherm het nummerpatroon.", variableName));
		}

		/// <summary>
		/// The name under which a code is measured and grouped: the English and long names that
		/// GetVariableValue accepts map to JJJJ, JJ, K, OND, ADV and CAT.
		/// </summary>
		private static string CanonicalVariableName(string variableName)
		{
			switch (variableName)
			{
				case "YYYY": return "JJJJ";
				case "YY": return "JJ";
				case "Q": return "K";
				case "COM": case "ONDERNEMING": case "COMPANY": return "OND";
				case "LAW": case "ADVOCAAT": case "LAWYER": return "ADV";
				case "CATEGORIE": case "CATEGORY": return "CAT";
				default: return variableName;
			}
		}

		/// <summary>
		/// Accepts the name with or without brackets, and the other names of a code.
		/// </summary>
		private int CalculateVariableLength(string variableName)
		{
			// Returns -1 for an unknown or empty name, 0 for a code kind whose width is not known,
			// and the width otherwise.
			if (string.IsNullOrEmpty(variableName)) return -1; // invalid

			// eg '[OND]' => 'OND'
			if (variableName.StartsWith("[")) variableName = variableName.Trim(new char[] { '[', ']' });
			variableName = CanonicalVariableName(variableName);

			if (variableName.Equals("JJJJ")) return 4;
			if (variableName.Equals("JJ")) return 2;
			if (variableName.Equals("K")) return 1;
			if (variableName.Equals("MM")) return 2;
			if (variableName.Equals("WW")) return 2;
			if (variableName.Equals("DD")) return 2;
			// The base-year codes always take two characters, whatever base follows the dash.
			if (variableName.StartsWith("JJ-")) return 2;
			if (variableName.StartsWith("YY-")) return 2;
			// These widths come from SetCodeLengths, so they change when Init runs again.
			if (variableName.Equals("OND")) return _lengthCompanyCode;
			if (variableName.Equals("ADV")) return _lengthLawyerCode;
			if (variableName.Equals("CAT")) return _lengthCategoryCode;
			// A counter's width is the length of its run of characters, so "NNNN" is 4 wide.
			if (variableName.StartsWith("N") && variableName.EndsWith("N")) return variableName.Length;
			return -1;
		}

		/// <summary>
		/// Only unknown names count as invalid; a known code whose width is zero passes this check.
		/// </summary>
		public bool IsInvalidNumberCode(string variableName)
		{
			return CalculateVariableLength(variableName) < 0;
		}

		public NumberSettings GetClientNumberSettings()
		{
			return GetNumberSettings(_clientNumberPatternName);
		}

		/// <summary>
		/// Returns a copy of the stored struct, since NumberSettings is a value type; changes to
		/// the result do not reach the generator. An unknown name throws.
		/// </summary>
		private NumberSettings GetNumberSettings(string patternName)
		{
			NumberSettings config;
			if (_caseNumberPatternName.Equals(patternName)) config = _caseNumberSettings;
			else if (_invoiceNumberPatternName.Equals(patternName)) config = _invoiceNumberSettings;
			else if (_archiveNumberPatternName.Equals(patternName)) config = _archiveNumberSettings;
			else if (_clientNumberPatternName.Equals(patternName)) config = _clientNumberSettings;
			else throw new InvalidOperationException("Number pattern '" + patternName + "' unknown.");
			return config;
		}

		/// <summary>
		/// Return values for method sp_ClaimClientNumber
		/// </summary>
		private enum ClaimClientNumberResult : int
		{
			/// <summary>
			/// Starting value of ClaimClientNumber before the procedure result is read.
			/// </summary>
			NoResult = -1, // called no sp_ClaimClientNumber
			UpdateClientNumberNotNeededNumberWasAlreadyClaimedForThisClient = 0,	// requested number was already assigned to this client
			UpdateClientNumberFailedNumberIsInUse = 1,								// requested number was not available, no need to update old number, this update procedure failed				
			UpdateClientNumberSucceeded = 2,										// requested number was not available, but update of old number succeeded
			ClaimNumberForNewClientFailedNumberIsInUse = 3,							// requested number was not available, ClaimNumberForNewClient test was not executed, claiming number failed
			ClaimNumberForNewClientSucceeded = 4									// no clients have requested number, requested number was claimed
		};

		/// <summary>
		/// Return values for methods sp_ClaimCaseNumber, sp_ClaimCaseArchiveNumber and sp_ClaimInvoiceNumber
		/// </summary>
		private enum ClaimResult : int
		{
			/// <summary>
			/// Codes 2 and 4 advance the registered counter in the case and invoice claims; 0
			/// counts as success without registering.
			/// </summary>
			UpdateNumberNotNeededNumberWasAlreadyClaimedForThisEntity = 0,	// requested number was already assigned to this entity
			UpdateNumberFailedNumberIsInUse = 1,								// requested number was not available, this update failed
			UpdateNumberSucceeded = 2,											// requested number was not available, but update of old number succeeded
			ClaimNumberForNewEntityFailedNumberIsInUse = 3,						// requested number was not available, claiming number failed
			ClaimNumberForNewEntitySucceeded = 4								// no entity has requested number, requested number was claimed
		};
	}
}

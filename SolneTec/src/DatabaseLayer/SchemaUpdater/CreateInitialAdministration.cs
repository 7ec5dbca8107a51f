/*
 * Seeds default lookup data: activity, disbursement and agenda abbreviations, plus numbered
 * time-writing groups. Both public methods open a transaction on DataCommandFactory and commit it
 * in a finally block, so the commit also runs when the try block returns early or an exception
 * leaves it. Abbreviation tables are filled only when they are empty. SetTimeWritingGroups also
 * upgrades an existing group set by renumbering one group and adding the missing number ranges.
 */
using System.Linq;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.SchemaUpdater
{
	public static class CreateInitialAdministration
	{
		/// <summary>
		/// Each of the three tables is checked on its own with a row count, so a table that already
		/// has any row is left untouched and a rerun adds nothing to it. Agenda abbreviations are
		/// stored in the DeadlineAbbreviations table.
		/// </summary>
		public static void AddDefaultAbbreviations()
		{
			DataCommandFactory.Instance.BeginTransaction();
			try
			{
				bool addAbbreviations;

				using (IDbSelectCommand selectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
				{
					selectCommand.TableName = "ActivityAbbreviations";
					selectCommand.AddCount("ActivityAbbreviationsGUID");
					addAbbreviations = (selectCommand.ReadScalarAsInteger() == 0);
				}

				if (addAbbreviations)
				{
					AddActivityAbbreviation("bc", "bespreking cliënt");
					AddActivityAbbreviation("bd", "bespreking derde");
					AddActivityAbbreviation("bs", "bestuderen stukken");
					AddActivityAbbreviation("bw", "bespreking wederpartij");
					AddActivityAbbreviation("cc", "brief cliënt");
					AddActivityAbbreviation("cd", "brief derde");
					AddActivityAbbreviation("cg", "brief gerecht");
					AddActivityAbbreviation("co", "collegiaal overleg");
					AddActivityAbbreviation("cs", "concipiëren stukken");
					AddActivityAbbreviation("cw", "brief wederpartij");
					AddActivityAbbreviation("dv", "diversen");
					AddActivityAbbreviation("rt", "reistijd");
					AddActivityAbbreviation("s", "studie");
					AddActivityAbbreviation("tc", "telefoon cliënt");
					AddActivityAbbreviation("td", "telefoon derde");
					AddActivityAbbreviation("tg", "telefoon gerecht");
					AddActivityAbbreviation("tw", "telefoon wederpartij");
					AddActivityAbbreviation("zt", "zitting");
				}

				using (IDbSelectCommand selectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
				{
					selectCommand.TableName = "DisbursementAbbreviations";
					selectCommand.AddCount("DisbursementAbbreviationsGUID");
					addAbbreviations = (selectCommand.ReadScalarAsInteger() == 0);
				}

				if (addAbbreviations)
				{
					AddDisbursementAbbreviation("u", "uittreksels");
					AddDisbursementAbbreviation("g", "griffierecht");
					AddDisbursementAbbreviation("l", "leges");
					AddDisbursementAbbreviation("d", "deurwaarder");
					AddDisbursementAbbreviation("p", "procesadvocaat");
				}

				using (IDbSelectCommand selectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
				{
					selectCommand.TableName = "DeadlineAbbreviations";
					selectCommand.AddCount("DeadlineAbbreviationsGUID");
					addAbbreviations = (selectCommand.ReadScalarAsInteger() == 0);
				}

				if (addAbbreviations)
				{
					AddAgendaAbbreviation("zt", "zitting", AgendaType.Assembly);
					AddAgendaAbbreviation("co", "collegiaal overleg", AgendaType.Appointment);
					AddAgendaAbbreviation("bc", "bespreking cliënt", AgendaType.Appointment);
					AddAgendaAbbreviation("pk", "piket", AgendaType.Appointment);
					AddAgendaAbbreviation("vg", "voorgeleiding", AgendaType.Appointment);
					AddAgendaAbbreviation("vw", "verweer", AgendaType.Appointment);
				}
			}
			finally
			{
				DataCommandFactory.Instance.CommitTransaction();
			}
		}

		/// <summary>
		/// Writes the complete set: groups 1 to 10, 101 to 108 and 201 to 208. SetTimeWritingGroups
		/// calls this only when no group exists yet.
		/// </summary>
		private static void AddTimeWritingGroups()
		{
			AddTimeWritingGroupsBasic();
			AddTimeWritingGroupsPart1();
			AddTimeWritingGroupsPart2();
		}

		/// <summary>
		/// The three ranges act as markers: SetTimeWritingGroups compares the highest existing
		/// number with 100 and 200 to decide which ranges still need adding.
		/// </summary>
		private static void AddTimeWritingGroupsBasic()
		{
			AddTijdschrijfgroep(1, "Inventarisatie");
			AddTijdschrijfgroep(2, "Personeel");
			AddTijdschrijfgroep(3, "Activa");
			AddTijdschrijfgroep(4, "Debiteuren");
			AddTijdschrijfgroep(5, "Bank/zekerheden");
			AddTijdschrijfgroep(6, "Doorstart/voortzetten");
			AddTijdschrijfgroep(7, "Rechtmatigheid");
			AddTijdschrijfgroep(8, "Crediteuren");
			AddTijdschrijfgroep(9, "Procedures");
			AddTijdschrijfgroep(10, "Overig");
		}

		private static void AddTimeWritingGroupsPart1()
		{
			AddTijdschrijfgroep(101, "Persoonlijke omstandigheden");
			AddTijdschrijfgroep(102, "Eerste maatregelen");
			AddTijdschrijfgroep(103, "De schulden / passiva");
			AddTijdschrijfgroep(104, "De bezittingen / activa");
			AddTijdschrijfgroep(105, "Huidige inkomen(s)");
			AddTijdschrijfgroep(106, "Bedrag levensonderhoud");
			AddTijdschrijfgroep(107, "Vooruitzichten (voor crediteuren)");
			AddTijdschrijfgroep(108, "Plan van aanpak / te verrichten werkzaamheden");
		}

		private static void AddTimeWritingGroupsPart2()
		{
			AddTijdschrijfgroep(201, "Inventarisatie");
			AddTijdschrijfgroep(202, "Personeel");
			AddTijdschrijfgroep(203, "Activa");
			AddTijdschrijfgroep(204, "Debiteuren");
			AddTijdschrijfgroep(205, "Bank/zekerheden");
			AddTijdschrijfgroep(206, "Voortzetten/doorstart onderneming");
			AddTijdschrijfgroep(207, "Rechtmatigheid");
			AddTijdschrijfgroep(208, "Plan van aanpak / te verrichten werkzaamheden npo");
		}

		/// <summary>
		/// The record id comes from Tools.Instance.GuidFromString applied to the abbreviation, not
		/// from a fresh id. The codes zt, co and bc are also used as agenda abbreviations, but
		/// those are written to another table. Factor is 1 for every default.
		/// </summary>
		private static void AddActivityAbbreviation(string abbr, string description)
		{
			ActivityAbbreviationData activityAbbreviationData = ActivityAbbreviationCrud.Instance.Create();
			activityAbbreviationData.RecordInformation.Id = Tools.Instance.GuidFromString(abbr);
			activityAbbreviationData.Abbreviation.Value = abbr;
			activityAbbreviationData.Description.Value = description;
			activityAbbreviationData.Factor.Value = 1;
			ActivityAbbreviationCrud.Instance.Write(activityAbbreviationData);
		}

		private static void AddDisbursementAbbreviation(string abbr, string description)
		{
			DisbursementAbbreviationData disbursementAbbreviationData = DisbursementAbbreviationCrud.Instance.Create();
			disbursementAbbreviationData.RecordInformation.Id = Tools.Instance.GuidFromString(abbr);
			disbursementAbbreviationData.Abbreviation.Value = abbr;
			disbursementAbbreviationData.Description.Value = description;

			DisbursementAbbreviationCrud.Instance.Write(disbursementAbbreviationData);
		}

		/// <summary>
		/// The AgendaType sets the kind of entry: among the defaults only zt is an Assembly, and
		/// the others are Appointment.
		/// </summary>
		private static void AddAgendaAbbreviation(string abbr, string description, AgendaType type)
		{
			DeadlineAbbreviationData deadlineAbbreviationData = DeadlineAbbreviationCrud.Instance.Create();
			deadlineAbbreviationData.RecordInformation.Id = Tools.Instance.GuidFromString(abbr);
			deadlineAbbreviationData.Abbreviation.Value = abbr;
			deadlineAbbreviationData.Description.Value = description;
			deadlineAbbreviationData.Type.Value = type;

			DeadlineAbbreviationCrud.Instance.Write(deadlineAbbreviationData);
		}

		/// <summary>
		/// Number is a byte, so group numbers range from 0 to 255; the highest default, 208, fits.
		/// </summary>
		private static void AddTijdschrijfgroep(byte number, string name)
		{
			Tijdschrijfgroep tijdschrijfgroep = new Tijdschrijfgroep { Number = number, Name = name };
			tijdschrijfgroep.Save();
		}

		/// <summary>
		/// Returns true only when activity abbreviations, disbursement abbreviations and
		/// time-writing groups are all empty; deadline abbreviations are not checked.
		/// </summary>
		private static bool CheckTablesAreEmpty()
		{
			ActivityAbbreviationList activityAbbreviationList = new ActivityAbbreviationList();
			activityAbbreviationList.ReadAll();

			DisbursementAbbreviationList disbursementAbbreviationList = new DisbursementAbbreviationList();
			disbursementAbbreviationList.ReadAll();

			TijdschrijfgroepList tijdschrijfgroepList = new TijdschrijfgroepList();
			tijdschrijfgroepList.ReadAll();

			return activityAbbreviationList.Count == 0 &&
				   disbursementAbbreviationList.Count == 0 &&
				   tijdschrijfgroepList.Count == 0;
		}
		
		/// <summary>
		/// Brings the time-writing groups up to the current set. An empty table gets all groups.
		/// Otherwise, the old layout with Overig at number 9 is shifted, and the missing number
		/// ranges are appended.
		/// </summary>
		public static void SetTimeWritingGroups()
		{
			DataCommandFactory.Instance.BeginTransaction();

			try
			{
				TijdschrijfgroepList existingList = new TijdschrijfgroepList();
				existingList.ReadAll();

				if (existingList.Count == 0)
				{
					AddTimeWritingGroups();
					// Returning inside try still runs the finally block, so the freshly written
					// groups are committed.
					return;
				}

				if (existingList.Any(groep => groep.Number == 9 && groep.Name == "Overig"))
				{
					// Single throws when more than one group is numbered 9 and named Overig. The
					// renumbered object is an element of existingList, so the Max checks below see
					// it as 10, while the new Procedures group is not in that list.
					Tijdschrijfgroep tmp = existingList.Single(groep => groep.Number == 9 && groep.Name == "Overig");
					tmp.Number = 10;
					tmp.Save();

					Tijdschrijfgroep newGroep = new Tijdschrijfgroep { Number = 9, Name = "Procedures" };
					newGroep.Save();
				}

				// Max is taken over the list read at the start. Example: groups 1 to 10 give 10,
				// which is below both 100 and 200, so both ranges are added. Groups 1 to 10 and
				// 101 to 108 give 108, so only 201 to 208 is added. Any group numbered 200 or
				// higher means nothing is added.
				if (existingList.Max(groep => groep.Number) < 100)
				{
					AddTimeWritingGroupsPart1();
				}

				if (existingList.Max(groep => groep.Number) < 200)
				{
					AddTimeWritingGroupsPart2();
				}
			}
			finally
			{
				DataCommandFactory.Instance.CommitTransaction();
			}
		}
	}
}

/*
 * Creates the database objects inside an existing database. It shows a progress window, runs an
 * embedded SQL script chosen for the current database type, refreshes the views, applies the
 * schema updates, and then stores default invoice and reminder heading texts in four languages as
 * office settings. The progress window is closed in the finally block even if a step throws.
 */
using System;
using System.Windows.Forms;
using Norlania.DataAccess.DataCommands;
using Norlania.GUI;
using Internationalization;
using SolneTec.BusinessLayer;

namespace SolneTec.DatabaseLayer.SchemaUpdater
{
	public static class CreateInitialEmptyDatabase
	{
		public static void CreateObjectsInExistingDatabase()
		{
			var form = new OnTopProgressMessage();
			try
			{
				form.Text = I.T("Bezig met maken van tabellen . . .");
				form.Show();
				// Refresh paints the window now, because the script below runs on this thread and
				// blocks normal painting.
				form.Refresh();
				DataCommandFactory.Instance.ExecuteStream(GetEmbeddedCreateDb());
				// The views are refreshed only after the script has created the tables they depend
				// on.
				DatabaseUpdater.RefreshAllViews();
				DatabaseUpdater.UpdateSchema(form);
				// The default texts are written last, once the tables exist.
				AddDefaultValues();
			}
			finally
			{
				form.Close();
			}

		}

		private static void AddDefaultValues()
		{
			AddText("InvoiceHeadDebet", "Declaratie", "Invoice", "Rechnung", "Facture");
			AddText("InvoiceHeadCredit", "Creditnota", "Credit note", "Gutschriftanzeige", "Note de crédit");
			AddText("ReminderHeadFirst", "Herinnering", "Reminder", "Ermahnung", "Avertissement");
			AddText("ReminderHeadSecond", "LAATSTE HERINNERING", "FINAL REMINDER", "ERMAHNUNG", "AVERTISSEMENT");
			AddText("ReminderHeadLast", "AANMANING", "URGENT REQUEST", "DRINGENDER ERMAHNUNG", "SOMMATION DE PAYER");
		}

		private static void AddText(string configurationKey, string textDutch, string textEnglish, string textGerman, string textFrench)
		{
			// Each setting key is the base key followed by the RFC 4646 language tag, so one key
			// produces four separate settings.
			Configuration.Instance.SetOfficeSetting(configurationKey + Norlania.Library.DataTypes.LanguageTools.Instance.GetRFC4646(Norlania.Library.DataTypes.Language.Dutch), textDutch);
			Configuration.Instance.SetOfficeSetting(configurationKey + Norlania.Library.DataTypes.LanguageTools.Instance.GetRFC4646(Norlania.Library.DataTypes.Language.English), textEnglish);
			Configuration.Instance.SetOfficeSetting(configurationKey + Norlania.Library.DataTypes.LanguageTools.Instance.GetRFC4646(Norlania.Library.DataTypes.Language.German), textGerman);
			Configuration.Instance.SetOfficeSetting(configurationKey + Norlania.Library.DataTypes.LanguageTools.Instance.GetRFC4646(Norlania.Library.DataTypes.Language.French), textFrench);
		}

		private static System.IO.Stream GetEmbeddedCreateDb()
		{
			string embeddedResource = String.Empty;
			// The resource name matches the provider: the MySQL script is under the MySql
			// namespace folder.
			if (DataCommandFactory.Instance.IsMicrosoftSQL)
			{
				embeddedResource = "SolneTec.DatabaseLayer.SchemaUpdater.create_db.sql";
			}
			else if (DataCommandFactory.Instance.IsMySQL)
			{
				embeddedResource = "SolneTec.DatabaseLayer.SchemaUpdater.MySql.create_db.sql";
			}
			return Tools.StreamFromEmbeddedResource(embeddedResource);
		}
	}
}

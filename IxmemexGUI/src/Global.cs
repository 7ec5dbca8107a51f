using System.Linq;

namespace Ixmemex.GUI
{
	/// <summary>
	/// A class for retrieving Dpi settings.
	/// </summary>
	public class Dpi
	{
		/// <summary>
		/// Singleton instance of the Dpi class.
		/// </summary>
		public static readonly Dpi Instance = new Dpi();

		private float _dpiX   = -1.0f;
		private float _dpiY   = -1.0f;

		/// <summary>
		/// Default constructor. Hide this one.
		/// </summary>
		private Dpi()
		{
			this.Initialize();
		}

		private void Initialize()
		{
			if ((this._dpiX > 0) && (this._dpiY > 0))
				return;

			// The screen's DPI: a null window handle stands for the whole screen.
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
			{
				this._dpiX = g.DpiX;
				this._dpiY = g.DpiY;
			}
		}

		/// <summary>
		/// Calculates an x axis size based on the dpi settings of the client. 
		/// This can be usefull when working with large resolution desktops and 
		/// being able to have your program retain it's scale.
		/// </summary>
		/// <param name="x">An x axis pixel amount based on a 96 dpi size.</param>
		/// <returns>The source size compensated for the clients dpi settings.</returns>
		public int DpiAwareX(int x)
		{
			return (int)(x * (this._dpiX / 96.0f));
		}

		/// <summary>
		/// Calculates an y axis size based on the dpi settings of the client. 
		/// This can be usefull when working with large resolution desktops and 
		/// being able to have your program retain it's scale.
		/// </summary>
		/// <param name="y">An y axis pixel amount based on a 96 dpi size.</param>
		/// <returns>The source size compensated for the clients dpi settings.</returns>
		public int DpiAwareY(int y)
		{
			return (int)(y * (this._dpiY / 96.0f));
		}
		
		/// <summary>
		/// Gets the size of the dpi on the x axis.
		/// </summary>
		public float DpiX
		{
			get { return this._dpiX; }
		}

		/// <summary>
		/// Gets the size of the dpi on the y axis.
		/// </summary>
		public float DpiY
		{
			get { return this._dpiY; }
		}
	}

	/// <summary>
	/// Contains several global variables to be used accross the *whole* application.
	/// </summary>
	public static class Global
	{
		/// <summary>
		/// Gets the color used with warning effects.
		/// </summary>
		public static System.Drawing.Color WarningColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("WarningColor", System.Drawing.Color.Yellow); }
		}

		/// <summary>
		/// Gets the color used for highlighting search results.
		/// </summary>
		public static System.Drawing.Color SearchColor
		{
			get { return System.Drawing.Color.FloralWhite; }
		}

		public static System.Drawing.Color LightVariant(System.Drawing.Color color)
		{
			return System.Windows.Forms.ControlPaint.Light(color, 1.5f);
		}


		/// <summary>
		/// Gets the color for Client related objects.
		/// </summary>
		public static System.Drawing.Color ClientColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("ClientColor", LightVariant(ClientDarkColor)); }
		}

		public static System.Drawing.Color ClientDarkColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("ClientDarkColor", System.Drawing.Color.FromArgb(255, 187, 145)); }
		}

		/// <summary>
		/// Gets the color for Case related objects.
		/// </summary>
		public static System.Drawing.Color CaseColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("CaseColor", LightVariant(CaseDarkColor)); }
		}

		public static System.Drawing.Color CaseDarkColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("CaseDarkColor", System.Drawing.Color.FromArgb(255, 225, 98)); }
		}

		/// <summary>
		/// Gets the color for Activity related objects.
		/// </summary>
		public static System.Drawing.Color ActivityColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("ActivityColor", LightVariant(ActivityDarkColor)); }
		}

		public static System.Drawing.Color ActivityDarkColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("ActivityDarkColor", System.Drawing.Color.FromArgb(98, 207, 255)); }
		}

		/// <summary>
		/// Gets the color for Disbursement related objects.
		/// </summary>
		public static System.Drawing.Color DisbursementColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("DisbursementColor", LightVariant(DisbursementDarkColor)); }
		}

		public static System.Drawing.Color DisbursementDarkColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("DisbursementDarkColor", System.Drawing.Color.FromArgb(98, 255, 146)); }
		}

		/// <summary>
		/// Gets the color for Invoice related objects.
		/// </summary>
		public static System.Drawing.Color InvoiceColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("InvoiceColor", LightVariant(InvoiceDarkColor)); }
		}

		public static System.Drawing.Color InvoiceDarkColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("InvoiceDarkColor", System.Drawing.Color.FromArgb(255, 195, 98)); }
		}

		/// <summary>
		/// Gets the color for Deadline reminder objects.
		/// </summary>
		public static System.Drawing.Color ReminderColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("ReminderColor", System.Drawing.ColorTranslator.FromHtml("#f9ecf2")); }
		}

		public static System.Drawing.Color ReminderDarkColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("ReminderDarkColor", System.Drawing.ColorTranslator.FromHtml("#d98cb3")); }
		}

		/// <summary>
		/// Gets the color for Deadline objects.
		/// </summary>
		public static System.Drawing.Color DeadlineColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("DeadlineColor", System.Drawing.ColorTranslator.FromHtml("#ebfafa")); }
		}

		public static System.Drawing.Color DeadlineDarkColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("DeadlineDarkColor", System.Drawing.ColorTranslator.FromHtml("#5cd6d6")); }
		}

		/// <summary>
		/// Gets the color for Deadline objects that fall on the current day.
		/// </summary>
		public static System.Drawing.Color TodayColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("TodayColor", System.Drawing.ColorTranslator.FromHtml("#ebfafa")); }
		}

		public static System.Drawing.Color TodayDarkColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("TodayDarkColor", System.Drawing.ColorTranslator.FromHtml("#5cd6d6")); }
		}
		
		/// <summary>
		/// Gets the color for payment agreements objects.
		/// </summary>
		public static System.Drawing.Color ThirdPartyPaymentColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("ThirdPartyPaymentColor", LightVariant(ThirdPartyPaymentDarkColor));}
		}

		public static System.Drawing.Color ThirdPartyPaymentDarkColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("ThirdPartyPaymentDarkColor", System.Drawing.ColorTranslator.FromHtml("#00cc00")); }
		}

		/// <summary>
		/// Gets the color for agenda deadline objects.
		/// </summary>
		public static System.Drawing.Color WeekAgendaColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("WeekAgendaColor", System.Drawing.ColorTranslator.FromHtml("#ebfafa"));}
		}

		public static System.Drawing.Color WeekAgendaDarkColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("WeekAgendaDarkColor", System.Drawing.ColorTranslator.FromHtml("#5cd6d6")); }
		}

		/// <summary>
		/// Gets the color for management report objects.
		/// </summary>
		public static System.Drawing.Color ManagementReportColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("ManagementReportColor", LightVariant(ManagementReportDarkColor)); }
		}

		public static System.Drawing.Color ManagementReportDarkColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("ManagementReportDarkColor", System.Drawing.Color.FromArgb(189, 168, 255)); }
		}
		
		/// <summary>
		/// Gets the neutral color.
		/// </summary>
		public static System.Drawing.Color NeutralColor
		{
			get { return SolneTec.LocalConfig.Instance.GetColor("NeutralColor", System.Drawing.Color.LightGray); }
		}

		/// <summary>
		/// Gets the character used to seperate the parts of a string.
		/// </summary>
		public static char StringSeparator
		{
			get { return ';'; }
		}

		/// <summary>
		/// The path to where the application is located.
		/// </summary>
		public static string ApplicationPath
		{
			get {
				return System.IO.Path.GetDirectoryName (
					System.Reflection.Assembly.GetExecutingAssembly().Location
					);
			}
		}

		/// <summary>
		/// The path to where the insolvency document files are located.
		/// </summary>
		public static string InsolvencyTemplatePath
		{
			get {
				return System.IO.Path.Combine (
					ApplicationPath, "Templates", "Insolvency"
					);
			}
		}

		/// <summary>
		/// The path to where the legal aid form document files are located.
		/// </summary>
		public static string LegalAidFormTemplatePath
		{
			get
			{
				return System.IO.Path.Combine(
					ApplicationPath, "Templates", "RvR"
					);
			}
		}

		/// <summary>
		/// The path to where the letter template files are located.
		/// </summary>
		public static string LetterTemplatePath
		{
			get
			{
				return System.IO.Path.Combine(
					ApplicationPath, "Templates", "Letter"
					);
			}
		}
		
		/// <summary>
		/// Gets the Downloads folder as configured in the Registry.
		/// </summary>
		/// <returns>The path to the Downloads folder.</returns>
		public static string GetDownloadsFolder()
		{
			return Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "{374DE290-123F-4565-9164-39C4925E467B}", string.Empty).ToString();
		}

		/// <summary>
		/// Gets the default start date for a new fee policy.
		/// </summary>
		public static System.DateTime DefaultStartDateFeePolicy {
			get { return new System.DateTime(1970, 1, 1); }
		}

		/// <summary>
		/// Sets the name of the user that is set as default on a search textbox.
		/// </summary>
		/// <param name="textBox"></param>
		public static void SetDefaultUser(Norlania.GUI.FlatTextBox textBox)
		{
			SolneTec.BusinessLayer.Configuration config = SolneTec.BusinessLayer.Configuration.Instance;

			System.Guid id = new System.Guid(config.GetSettingAsString("DefEmployee", System.Guid.Empty.ToString()));
			if (id != System.Guid.Empty)
			{
				SolneTec.BusinessLayer.Entities.Employee employee = new SolneTec.BusinessLayer.Entities.Employee(id);
				textBox.Tag = employee.Id;
				textBox.Text = employee.ToString();
			}
		}

		public static readonly System.Drawing.Color IxmemexPink = System.Drawing.Color.FromArgb(199, 31, 112);
		public static readonly System.Drawing.Color IxmemexPurple = System.Drawing.Color.FromArgb(139, 27, 90);
		public static readonly System.Drawing.Color IxmemexRed = System.Drawing.Color.FromArgb(182, 7, 75);

		/// <summary>
		/// Perform all sorts of automatic checks if the e-mail settings in Ixmemex are correct.
		/// </summary>
		/// <returns>Null if everything appears to be ok, or a message telling the user what is not ok.</returns>
		public static string CheckMailSettings()
		{
			// this code finds out which e-mail settings should be checked.

			System.Collections.Generic.Dictionary<string, SolneTec.Modules.EmailSettingsLegalEntity> mailSettingsList = new System.Collections.Generic.Dictionary<string, SolneTec.Modules.EmailSettingsLegalEntity>();

			SolneTec.BusinessLayer.Configuration.CompanyStructure structure = SolneTec.BusinessLayer.Configuration.Instance.GetCompanyStructure();
			bool isSettingPerEntity = SolneTec.BusinessLayer.Configuration.Instance.IsSettingPerLegalEntity("EmailSettings");

			// not used per legal entity
			bool mailSettingsEqual = structure == SolneTec.BusinessLayer.Configuration.CompanyStructure.OneCompany || !isSettingPerEntity;
			if (mailSettingsEqual)  // Also includes the case where all entities share the same e-mail sender 
			{
				// one object for all
				SolneTec.Modules.EmailSettingsLegalEntity singleMailSettings = new SolneTec.Modules.EmailSettingsLegalEntity();
				singleMailSettings.LoadEmailSettingsForLegalEntity(System.Guid.Empty);
				mailSettingsList.Add(string.Empty, singleMailSettings);  // empty string as key to prevent prepending entity description strings in final error message
			}
			else if (structure == SolneTec.BusinessLayer.Configuration.CompanyStructure.CompanyPerLawyer)
			{
				// per user
				SolneTec.BusinessLayer.Entities.Lists.EmployeeList users = new SolneTec.BusinessLayer.Entities.Lists.EmployeeList();
				users.ReadActiveEmployees();

				foreach (SolneTec.BusinessLayer.Entities.Employee e in users.OrderBy(e => e.FullName))
				{
					SolneTec.Modules.EmailSettingsLegalEntity mailSettings = new SolneTec.Modules.EmailSettingsLegalEntity();
					mailSettings.LoadEmailSettingsForLegalEntity(e.Id);
					mailSettingsList.Add(e.FullName, mailSettings);
				}
			}
			else if (structure == SolneTec.BusinessLayer.Configuration.CompanyStructure.CompanyList)
			{
				// per company
				SolneTec.BusinessLayer.Entities.Lists.CompanyList companies = new SolneTec.BusinessLayer.Entities.Lists.CompanyList();
				companies.ReadAll();

				foreach (SolneTec.BusinessLayer.Entities.Company comp in companies.OrderBy(c => c.FullName))
				{
					SolneTec.Modules.EmailSettingsLegalEntity mailSettings = new SolneTec.Modules.EmailSettingsLegalEntity();
					mailSettings.LoadEmailSettingsForLegalEntity(comp.Id);
					mailSettingsList.Add(comp.FullName, mailSettings);
				}
			}

			// here we check if mail settings are OK. Start by initializing error message
			string errorMessage = string.Empty;
			
			foreach (System.Collections.Generic.KeyValuePair<string, SolneTec.Modules.EmailSettingsLegalEntity> kvp in mailSettingsList)
			{
				bool useSmtp = kvp.Value.Client == SolneTec.EmailClient.MicrosoftNet || kvp.Value.Client == SolneTec.EmailClient.MailKit;
				string smtpServer = kvp.Value.SmtpServer;
				string emailFrom = kvp.Value.EmailFrom;
				string clientDescription = mailSettingsEqual
					? ""  // if all entities share one e-mail sender, do not prepend anything to the error message
					: kvp.Key + ": ";  // if different e-mail senders, prepend entity name to error message

				// check: smtp server if required
				if (useSmtp && string.IsNullOrEmpty(smtpServer))
					errorMessage += System.Environment.NewLine + clientDescription + Internationalization.I.T("Geen uitgaande SMTP-server voor uitgaande e-mail.");

				// check email from
				if (string.IsNullOrEmpty(emailFrom))
					errorMessage += System.Environment.NewLine + clientDescription + Internationalization.I.T("Geen afzender (van-adres) opgegeven.");

				// check thunderbird
				if (kvp.Value.Client == SolneTec.EmailClient.Thunderbird && !new SolneTec.Modules.ThunderbirdApp().IsInstalled())
					errorMessage += System.Environment.NewLine + clientDescription + Internationalization.I.T("Thunderbird is niet geïnstalleerd.");
			}

			// final message to the user:
			if (string.IsNullOrWhiteSpace(errorMessage))
				return null;  // null to indicate there are no problems

			// beginning
			errorMessage = Internationalization.I.T("Uw e-mailinstellingen zijn niet in orde. Controleer de instellingen in het instellingenscherm Geavanceerd > E-mail.") + System.Environment.NewLine + errorMessage;
			// closing
			errorMessage += System.Environment.NewLine + System.Environment.NewLine + Internationalization.I.T("Weet u zeker dat u door wilt gaan?") + " ";
			if (mailSettingsEqual)
				errorMessage += Internationalization.I.T("E-mails zullen niet verstuurd worden.");
			else
				errorMessage += Internationalization.I.T("E-mails zullen niet verstuurd worden voor boven vermelde advocaten/ondernemingen.");

			return errorMessage;
		}

		/// <summary>
		/// Shows a message box to the user, telling that they should install Word to open the generated documents.
		/// </summary>
		public static void ShowWordErrorMessage()
		{
			System.Windows.Forms.MessageBox.Show (
				Internationalization.I.T("Ixmemex genereert .docx bestanden, deze bestanden kunt u openen met:") + System.Environment.NewLine
				+ System.Environment.NewLine
				+ Internationalization.I.T("* Microsoft Word 2007 of nieuwer;") + System.Environment.NewLine
				+ Internationalization.I.T("* OpenOffice.org Writer 3.0 of nieuwer.") + System.Environment.NewLine
				+ System.Environment.NewLine
				+ Internationalization.I.T("U heeft een van bovenstaande pakketten nodig om deze functie optimaal te kunnen gebruiken.")
				);
		}
	}
}

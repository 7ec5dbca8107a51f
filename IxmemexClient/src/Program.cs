using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Internationalization;
using Ixmemex.GUI;
using Ixmemex.GUI.Forms;
using Norlania.DataAccess.DataCommands;
using Norlania.GUI;
using SolneTec;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.CommandLineArguments;
using SolneTec.DatabaseLayer.SchemaUpdater;
using SolneTec.License;

namespace IxmemexClient
{
    /// <summary>
    /// The client's start: language, config file and database, schema, a licence file given as
    /// argument, then the job the options name. There is no main window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var arguments = new IxmemexClientCommandLineArguments(args);

            Translator.SetLanguage(arguments.Language);
            if (arguments.IsPoFileSet)
            {
                Translator.ReadPoFile(arguments.PoFile);
            }

            LocalConfig.Instance.ConfigFile = arguments.PathConfigFile;
            if (!LocalConfig.Instance.ConfigFileExists())
            {
                MessageBox.Show(I.T("Configuratiebestand '{0}' is niet gevonden.", LocalConfig.Instance.ConfigFile), I.T("Configuratiebestand niet gevonden"));
                return;
            }
            LocalConfig.Instance.Init(DataCommandFactory.Instance);
            UpdateDatabase();

            if (arguments.ReadLicenseFile)
            {
                AddLicenseFile(arguments.PathLicenseFile);
            }

            if (arguments.EnterNewActivity)
            {
                SaveNewActivity(arguments);
            }
        }

        /// <summary>
        /// An empty database gets the whole schema; otherwise the update scripts that are left run.
        /// </summary>
        private static void UpdateDatabase()
        {
            if (Tools.IsDatabaseEmpty())
            {
                CreateInitialEmptyDatabase.CreateObjectsInExistingDatabase();
            }

            var form = new OnTopProgressMessage();
            try
            {
                form.Show();
                DatabaseUpdater.UpdateSchema(form);
                DatabaseUpdater.UpdateValues(form);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// LicenseManager stores only a file signed with the vendor's key; its message tells why not.
        /// </summary>
        private static void AddLicenseFile(string path)
        {
            var doc = new XmlDocument();
            try
            {
                doc.Load(path);
                LicenseManager.Instance.AddLicenseFile(doc);
            }
            catch (Exception exception) when (exception is XmlException || exception is IOException)
            {
                MessageBox.Show(I.T("Licentiebestand '{0}' is niet gevonden of is geen geldig XML-bestand.", path), I.T("Licentie"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (IxmemexException exception)
            {
                MessageBox.Show(exception.UserMessage, I.T("Licentie"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// The options prefill the new-activity window, in which the user completes the activity;
        /// its Save validates it and keeps the window open on a refusal. The lawyer is the default
        /// employee of the settings. The memo comes with its newlines as the two characters \n
        /// (GlobalMethods.StartSaveActivity).
        /// </summary>
        private static void SaveNewActivity(IxmemexClientCommandLineArguments arguments)
        {
            var activity = new Activity
            {
                Date = arguments.IsActivityDateSet ? arguments.ActivityDate.Date : DateTime.Today,
                CaseId = arguments.IsCaseIdSet ? arguments.CaseId : Guid.Empty,
                Description = arguments.IsDescriptionSet ? arguments.Description : string.Empty,
                Duration = arguments.IsDurationSet ? arguments.Duration : 0,
                EmployeeId = Configuration.Instance.GetSettingAsGUID(Configuration.DEFAULT_EMPLOYEE, Guid.Empty)
            };
            if (arguments.IsMemoSet)
            {
                activity.Memo = arguments.Memo.Replace("\\n", Environment.NewLine);
            }
            if (arguments.IsTijdschrijfgroepSet)
            {
                activity.TijdschrijfgroepId = arguments.TijdschrijfgroepId;
            }

            var window = new OnePanelForm(new NewActivityPanel(activity))
            {
                Caption = I.T("Nieuwe tijdregel"),
                CaptionColor = Global.ActivityDarkColor
            };
            if (window.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            activity.Save();

            HourAlarmForm.ShowHourAlarmIfApplicable(activity.CaseId);
        }
    }
}

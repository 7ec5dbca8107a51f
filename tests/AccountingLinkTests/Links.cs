using System;
using System.Collections.Generic;
using ConfigurationManager = System.Configuration.ConfigurationManager;
using ConfigurationUserLevel = System.Configuration.ConfigurationUserLevel;
using ExeConfigurationFileMap = System.Configuration.ExeConfigurationFileMap;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using AccountingServices;
using BusinessLayerTests;
using InvoicingTests;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export.Invoices;
using Xunit;

// The product's caches (Configuration, FeePolicyCache, NumberGenerator) are filled by one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AccountingLinkTests
{
    /// <summary>
    /// A database of its own and the stand-ins of the online services (stubs/AccountingServices) on a free port of
    /// 127.0.0.1; the program's settings and its config file point at them.
    /// </summary>
    public sealed class Links : IDisposable
    {
        public readonly SolneTecDatabase Database;
        public readonly StandInServer Services;

        public Links()
        {
            Services = new StandInServer(StandInServer.FreePort());
            PointEndpointsAt(Services.Url);
            Database = new SolneTecDatabase();
        }

        /// <summary>
        /// The Yuki and e-Connect clients find their address by endpoint name in the config file (App.config).
        /// With a name, only that endpoint moves, as when its service is down or moved.
        /// </summary>
        public static void PointEndpointsAt(string url, string name = null)
        {
            string path = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            if (!path.EndsWith(typeof(Links).Assembly.GetName().Name + ".dll.config", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("The tests need their own config file; run xunit with app domains (-noshadow, not -noappdomain).");
            XDocument config = XDocument.Load(path);
            foreach (XElement endpoint in config.Descendants("endpoint").Where(e => name == null || (string)e.Attribute("name") == name))
                endpoint.SetAttributeValue("address", url + new Uri((string)endpoint.Attribute("address")).AbsolutePath);
            config.Save(path);
            ReadConfigFile();
        }

        /// <summary>
        /// Has the clients read the config file as it is now. Mono's RefreshSection does nothing: its cached
        /// configuration is replaced by the file.
        /// </summary>
        private static void ReadConfigFile()
        {
            ConfigurationManager.RefreshSection("system.serviceModel/client");
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
            system?.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(system,
                ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None));
        }

        public void Dispose()
        {
            Services.Dispose();
            Database.Dispose();
        }
    }

    [CollectionDefinition("links")]
    public class LinksCollection : ICollectionFixture<Links>
    {
    }

    /// <summary>
    /// Closes every window the code opens (the links show a message box when a step fails) and keeps its text, so a
    /// test reports it instead of hanging.
    /// </summary>
    internal sealed class Windows : IDisposable
    {
        public readonly List<string> Shown = new List<string>();
        private readonly Timer _timer = new Timer { Interval = 300 };

        public Windows()
        {
            _timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    Shown.Add(form.Text + ": " + string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
                    form.Close();
                }
            };
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }

    internal static class Invoices
    {
        /// <summary>
        /// A numbered final invoice of 1.5 h at 200 (300 plus VAT) for a new client, made as an invoicing user makes it.
        /// </summary>
        public static FinalInvoice New(Client client)
        {
            Configuration.Instance.SetOfficeSetting("InvoiceNumberPattern", "[JJJJ]-[NNNN]");
            Case @case = Billing.NewCase(client, 200m);
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = DateTime.Today.AddDays(-3), Duration = 90, Factor = 1, Description = "Zitting" }.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = DateTime.Today.AddDays(-1) };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, DateTime.Today.AddYears(-1), DateTime.Today, out _));
            return Billing.Finalize(concept);
        }

        public static void UseLink(Configuration.AccountingIntegrationType type)
        {
            Configuration.Instance.SetOfficeSetting("AccountingIntegration", ((int)Configuration.AccountingIntegrationOption.Office).ToString());
            Configuration.Instance.SetOfficeSetting("AccountingIntegrationType", ((int)type).ToString());
            // The debtors ledger account, as the accounting settings page fills it in.
            Configuration.Instance.SetOfficeSetting(AccountingBook.Debtors.ConfigurationKey, AccountingBook.Debtors.DefaultValue);
        }
    }
}

/*
 * Keeps a Twinfield connection for one legal entity and uses it to upload invoices and their
 * clients and to read payments back. The session (cluster URL, access and refresh tokens, expiry
 * and office) lives in a field and is mirrored into legal-entity settings, so another instance for
 * the same entity can pick it up. Every public operation first calls LoginIfNeeded, which reuses
 * the stored session, refreshes an expired access token or opens the browser login and waits for
 * tokens. Uploaded invoices store the Twinfield transaction number they receive, and payment
 * download later matches transactions against invoices by that number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Norlania.DataAccess.DataCommands;
using Norlania.Library;
using Norlania.Library.DataTypes;
using Internationalization;
using Newtonsoft.Json.Linq;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export.Debtors;
using SolneTec.BusinessLayer.Export.Invoices;
using SolneTec.BusinessLayer.Import.Payments;
using SolneTec.Modules.OAuth;
using SolneTec.Modules.Twinfield.Services;
using SolneTec.Modules.Twinfield.Services.Browse;
using SolneTec.Modules.Twinfield.Services.Browse.Data;
using SolneTec.Modules.Twinfield.Services.Browse.Query;

namespace SolneTec.Modules.Twinfield
{
	/// <summary>
	/// One instance serves one legal entity; the session is loaded as soon as the instance is
	/// constructed.
	/// </summary>
	public class TwinfieldService : AbstractAccountingService
	{
		/// <summary>
		/// Client identifier and redirect address sent in the authorization request;
		/// AddAuthorizationHeader writes the same identifier text into its Basic credentials.
		/// </summary>
		private const string _clientId    = "YOUR_CLIENT_ID";
		private const string _redirectUrl = "https://oauth-hub.example/twinfield/";

		/// <summary>
		/// The office setting TwinfieldLoginUrl may point at another Twinfield login address.
		/// </summary>
		private static string ConnectUrl => Configuration.Instance.GetSettingAsString("TwinfieldLoginUrl", "https://login.twinfield.com").TrimEnd('/') + "/auth/authentication/connect/";

		/// <summary>
		/// For extra security we send a state parameter along in the Oauth Authorization Code Flow to Twinfield.
		/// </summary>
		private string _oAuthState;

		/// <summary>
		/// In an OpenID Connect authorization flow, we send along a nonce parameter so we can prevent replay attacks.
		/// </summary>
		private string _openIdNonce;

		/// <summary>
		/// Encapsulates the data needed to perform Twinfield API requests.
		/// </summary>
		private Session _session;

		/// <summary>
		/// These overrides supply the setting keys and the log component used for this accounting
		/// service.
		/// </summary>
		public override string ImportIsRunningConfigurationKey
		{
			get { return "TwinfieldImportIsRunning"; }
		}

		public override string LastImportConfigurationKey
		{
			get { return "LastImportFromTwinfieldTime"; }
		}

		public override string DownloadPaymentsTimeConfigurationKey
		{
			get { return "TwinfieldReadingPaymentsTime"; }
		}

		public override string DownloadPaymentsForInvoicesFromConfigurationKey
		{
			get { return "TwinfieldReadingPaymentsInvoicesFromDate"; }
		}

		public override LogLogic.Component LogLogicComponent
		{
			get { return LogLogic.Component.TwinfieldService; }
		}

		/// <summary>
		/// Initializes and configures an instance of TwinfieldService.
		/// </summary>
		/// <param name="legalEntityId">The legal entity that belongs to the session.</param>
		public TwinfieldService(Guid legalEntityId)
		{
			LegalEntityId = legalEntityId;
			// Loading here means a session stored by an earlier instance is reused without a new
			// login.
			ReadSessionFromDatabase();
		}

		public void Logout()
		{
			// With the session null, StoreSessionInDatabase writes empty strings, so a later
			// ReadSessionFromDatabase sees a blank access token and leaves the session null.
			_session = null;
			StoreSessionInDatabase();
		}

		/// <summary>
		/// Tries to login at Twinfield using Oauth Authorization Code Grant.
		/// </summary>
		/// <returns>true when the login was succesful, false otherwise.</returns>
		private bool Login()
		{
			// Clearing first means that a timeout below leaves LoginSuccesfull reporting
			// NotConnected rather than the old session.
			_session = null;

			// A fresh state and nonce are needed before the page opens, because the same state is
			// later used to collect the tokens for this attempt.
			InitializeStateAndNonce();
			OpenTwinfieldLoginPage();
			// Waits up to 15 minutes for the user to finish logging in; the return value is
			// ignored by LoginIfNeeded, whose callers check LoginSuccesfull instead.
			if (!TryGetTokens(out var accessToken, out var refreshToken, TimeSpan.FromMinutes(15)))
			{
				return false;
			}
			
			// The cluster URL comes from validating the new access token, and the office comes
			// from the legal-entity setting, not from the login itself.
			_session = new Session
			           {
				           ClusterUrl   = GetClusterUrl(accessToken),
				           AccessToken  = accessToken,
				           RefreshToken = refreshToken,
				           CompanyCode  = GetOffice()
			           };
			// The lifetime is fixed at one hour (3600 seconds) here, whereas RefreshAccessToken
			// uses the expires_in value that the token endpoint returns.
			var secondsOfAccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds;
			_session.SetExpiresAtBasedOnSeconds( secondsOfAccessTokenLifetime );
			StoreSessionInDatabase();
			return true;
		}

		private bool TryGetTokens(out string accessToken, out string refreshToken, TimeSpan maxWaitingTime)
		{
			// The service name and the state sent with the authorization request are passed on,
			// tying the returned tokens to this login attempt.
			var getTokens = new IxmemexHubGetTokens("twinfield", _oAuthState);
			return getTokens.TryGetTokens(out accessToken, out refreshToken, maxWaitingTime);
		}

		private string GetClusterUrl(string accessToken)
		{
			// Request cluster URL
			var getRequest = new HttpRequestMessage(HttpMethod.Get, ConnectUrl + "accesstokenvalidation?token=" + accessToken);
			var httpClient = GlobalMethods.HttpClient;
			var httpResponse = httpClient.SendAsync(getRequest).Result;
			httpResponse.EnsureSuccessStatusCode();
			var responseString = httpResponse.Content.ReadAsStringAsync().Result;
			// Returns null if the response lacks the twf.clusterUrl property.
			var clusterUrl = JObject.Parse(responseString).Value<string>("twf.clusterUrl");
			return clusterUrl;
		}

		/// <summary>
		/// Stores login credentials from the current session in the Ixmemex database.
		/// </summary>
		private void StoreSessionInDatabase()
		{
			// A null session is stored as empty strings, which is the same blank value that
			// ReadSessionFromDatabase treats as "no session".
			Configuration.Instance.SetLegalEntitySetting(LegalEntityId, "TwinfieldApiAccessToken", _session?.AccessToken ?? string.Empty);
			Configuration.Instance.SetLegalEntitySetting(LegalEntityId, "TwinfieldApiAccessTokenExpiresAtUtc", _session != null
				                                                                                                  ? DateTools.ToIso8601String(_session.AccessTokenExpiresAtUtc)
				                                                                                                  : string.Empty);
			Configuration.Instance.SetLegalEntitySetting(LegalEntityId, "TwinfieldApiRefreshToken", _session?.RefreshToken ?? string.Empty);
			Configuration.Instance.SetLegalEntitySetting(LegalEntityId, "TwinfieldApiClusterUrl", _session?.ClusterUrl ?? string.Empty);
		}

		/// <summary>
		/// Reads login credentials from the Ixmemex database and stores them in the current session.
		/// </summary>
		public void ReadSessionFromDatabase()
		{
			// A blank access token alone decides that there is no session; the other settings are
			// not checked.
			var accessToken = Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, "TwinfieldApiAccessToken", "");
			if (string.IsNullOrWhiteSpace(accessToken))
			{
				_session = null;
				return;
			}

			// The parse result is ignored, so a missing or unreadable expiry leaves expiresAtUtc
			// at its default value.
			DateTools.TryParseIso8601String(Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, "TwinfieldApiAccessTokenExpiresAtUtc", ""), out var expiresAtUtc);
			var refreshToken = Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, "TwinfieldApiRefreshToken", "");
			var clusterUrl   = Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, "TwinfieldApiClusterUrl", "");
			var office       = Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, "TwinfieldApiOffice", "");
			// The office is read from TwinfieldApiOffice, a setting that StoreSessionInDatabase
			// never writes.
			_session = new Session {AccessToken = accessToken, AccessTokenExpiresAtUtc = expiresAtUtc, RefreshToken = refreshToken, ClusterUrl = clusterUrl, CompanyCode = office};
		}
		/// <summary>
		/// Launches the Twinfield login page in a web browser.
		/// </summary>
		private void OpenTwinfieldLoginPage()
		{
			// The browser is opened through the shell with the authorize URL plus the query built
			// below, and the method returns at once without waiting.
			var uriWithQuery = new UriBuilder(ConnectUrl + "authorize");
			uriWithQuery.Query = UriQueryForAuthorizationCodeFlow();
			Process.Start(uriWithQuery.Uri.ToString());
		}

		private void InitializeStateAndNonce()
		{
			// Called on every Login, so a state or nonce from an earlier attempt is never reused.
			_oAuthState   = StringTools.RandomAlfaNumericString();
			_openIdNonce = StringTools.RandomAlfaNumericString();
		}

		/// <summary>
		/// The Url and query string that we need in order to request an authorization token using the Oauth 2.0 Authorization Code Flow.
		/// </summary>
		/// <remarks>
		/// The response type is set to code which specifies that response should be an Authorization code in accordance with the
		/// Oauth 2.0 Authorization Code Flow.
		/// </remarks>
		/// <returns>The Url with query string for the first request in the Oauth 2.0 Authorization Code Flow.</returns>
		private string UriQueryForAuthorizationCodeFlow()
		{
			// offline_access is requested so that a refresh token is returned, which
			// RefreshAccessToken needs later.
			var queryParameters = new Dictionary<string, string>
			                      {
				                      {"client_id", _clientId},
				                      {"redirect_uri", _redirectUrl},
				                      {"response_type", "code"},
				                      {"scope", "openid twf.user twf.organisation twf.organisationUser offline_access"},
				                      {"state", _oAuthState},
				                      {"nonce", _openIdNonce},
			                      };
			return HttpTools.CreateUriQueryString(queryParameters);
		}

		public string GetOffice()
		{
			return Configuration.Instance.GetLegalEntitySettingAsString(LegalEntityId, "TwinfieldApiOffice", "");
		}

		public override void UploadInvoice(FinalInvoice invoice)
		{
			// Without a session or an office the call returns silently, with no message or log
			// entry.
			if (!ValidSettings())
				return;

			try
			{
				// UploadThisInvoice logs its own reasons and returns false, so a single generic
				// message box covers every failure case.
				if (!UploadThisInvoice(invoice))
				{
					MessageBox.Show(I.T("Kan declaratie {0} niet uploaden naar Twinfield.", invoice.Number) + Environment.NewLine +
					                I.T("Zie het logboek in het instellingenscherm voor meer details."),
					                I.T("Kan declaratie niet uploaden naar Twinfield."),
					                MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch (Exception e)
			{
				// This catch handles exceptions thrown outside UploadThisInvoice's own try blocks,
				// such as a failed token refresh inside LoginIfNeeded.
				LogLogic.LogError(LogLogic.Component.TwinfieldService,
				                  string.Join(
					                  Environment.NewLine,
					                  $"Kan declaratie {invoice.Number} niet uploaden naar Twinfield.",
					                  $"Foutmelding: {e.Message}"
				                  )
				);
				MessageBox.Show(I.T("Kan declaratie {0} niet uploaden naar Twinfield.", invoice.Number) + Environment.NewLine +
				                I.T("Zie het logboek in het instellingenscherm voor meer details."),
				                I.T("Kan declaratie niet uploaden naar Twinfield."),
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private bool UploadThisInvoice(FinalInvoice invoice)
		{
			// The checks run in order: login, invoice lines, client present, client upload; the
			// first failure logs a reason and stops the upload.
			LoginIfNeeded();
			if (LoginSuccesfull != OAuthLoginState.Connected)
			{
				LogLogic.LogError(LogLogic.Component.TwinfieldService,
				                  string.Join(
					                  Environment.NewLine,
					                  I.T("Kan declaratie {0} niet uploaden naar Twinfield.", invoice.Number),
					                  I.T("Inloggen op Twinfield mislukt.")
				                  )
				);
				return false;
			}

			// An invoice with no lines is rejected before anything is sent to Twinfield.
			if (!invoice.GetAllLines().Any())
			{
				LogLogic.LogError(LogLogic.Component.TwinfieldService,
				                  string.Join(
					                  Environment.NewLine,
					                  I.T("Kan declaratie {0} niet uploaden naar Twinfield.", invoice.Number),
					                  I.T("Deze declaratie heeft geen factuurregels.")
				                  )
				);
				return false;
			}

			if (invoice.Client == null)
			{
				LogLogic.LogError(LogLogic.Component.TwinfieldService,
				                  string.Join(
					                  Environment.NewLine,
					                  I.T("Kan declaratie {0} niet uploaden naar Twinfield.", invoice.Number),
					                  I.T("Deze declaratie heeft geen relatie.")
				                  )
				);
				return false;
			}

			// The client is sent to Twinfield before the invoice, and if the client upload fails
			// the invoice is not posted.
			if (!UploadClientToTwinfield(invoice.Client))
			{
				LogLogic.LogError(LogLogic.Component.TwinfieldService,
				                  string.Join(
					                  Environment.NewLine,
					                  I.T("Kan declaratie {0} niet uploaden naar Twinfield.", invoice.Number),
					                  I.T("Probleem met uploaden van de relatie {0}.", invoice.Client.CompanyOrPersonFullName)
				                  )
				);
				return false;
			}

			// Post invoice to Twinfield
			XmlElement xmlResult;
			try
			{
				// The invoice is exported as a single-item list into an XML document, and the
				// processor returns the XML element that Twinfield sends back.
				var exportInvoices = new ExportInvoicesToTwinfield(_session);
				var document       = exportInvoices.PrepareXmlDocument(new List<FinalInvoice> {invoice});
				var processor      = new ProcessXmlService(_session);
				xmlResult = processor.Process(document);
			}
			catch (Exception e)
			{
				// Repeated sentences in the error text are collapsed before it is logged.
				var error = RemoveDuplicatedErrorMessages(e.Message);
				LogLogic.LogError(LogLogic.Component.TwinfieldService,
				                  string.Join(
					                  Environment.NewLine,
					                  I.T("Kan declaratie {0} niet uploaden naar Twinfield.", invoice.Number),
					                  error
				                  )
				);
				return false;
			}

			// Store transaction number
			try
			{
				// The number is read from transaction/header/number; if any of these elements is
				// missing, the resulting exception lands in the catch below and the invoice keeps
				// an empty transaction number.
				invoice.TwinfieldTransactionNumber = xmlResult.ToXElement().Element("transaction").Element("header").Element("number").Value;
				invoice.Save();
			}
			catch (Exception e)
			{
				LogLogic.LogError(LogLogic.Component.TwinfieldService,
				                  string.Join(
					                  Environment.NewLine,
					                  I.T("Declaratie {0} is geüpload naar Twinfield. Maar het transactienummer kon niet worden opgeslagen bij de declaratie.", invoice.Number),
					                  e.Message
				                  )
				);
				return false;
			}

			LogLogic.LogInfo(LogLogic.Component.TwinfieldService,
			                 string.Join(
				                 Environment.NewLine,
				                 I.T("Declaratie {0} is geüpload naar Twinfield. Het transactienummer is {1}.", invoice.Number, invoice.TwinfieldTransactionNumber)
			                 )
			);

			return true;
		}

		/// <summary>
		/// Splits the message into ". "-separated sentences, keeps the first occurrence of each and
		/// joins them again with one final period.
		/// </summary>
		private string RemoveDuplicatedErrorMessages(string errorMessage)
		{
			if (string.IsNullOrEmpty(errorMessage))
			{
				return errorMessage;
			}

			// Example: "Bad code. Bad code." is trimmed to "Bad code. Bad code", split into two
			// equal parts, reduced to "Bad code" and returned as "Bad code.".
			errorMessage = errorMessage.Trim(". ".ToCharArray());
			// ". ".Trim() is just "." and is appended after the joined text; null or empty input
			// is returned unchanged by the check above.
			return StringTools.JoinSkipEmpty(                       // Put the unique parts back together again
					                  errorMessage.Split(new[] {". "}, StringSplitOptions.RemoveEmptyEntries).Distinct(), // Split the string on periods, and remove duplicates
					                  ". ")                                // Add periods after sentence end
			                         + ". ".Trim();
		}

		/// <summary>
		/// Finds final invoices from the given date on that have no transaction number, asks the
		/// user to confirm, then uploads them one by one and reports how many failed.
		/// </summary>
		public void UploadMissingInvoices(DateTime since, IInformUser progressMessage = null)
		{
			// Find in-Ixmemex invoices that are not in Twinfield
			if (progressMessage != null)
			{
				progressMessage.Text = I.T("Zoeken naar declaraties om te uploaden . . . ");
				progressMessage.Show();
			}

			var ids = new List<Guid>();
			using (var command = DataCommandFactory.Instance.GetSelectDataCommand())
			{
				command.TableName = "Invoices";
				command.AddField("InvoicesGUID");
				command.AddField("InvoicesNumber");
				// Date, concept, deleted and legal-entity filters are combined with the
				// empty-transaction-number filter, so only invoices never confirmed by Twinfield
				// are selected.
				command.Where.AddWhere("InvoicesDate>=" + DataCommandFactory.Instance.ConvertToSqlValue(since, true));
				command.Where.AddWhere("InvoicesIsConcept", false);
				command.Where.AddWhere("InvoicesIsDeleted", false);
				command.Where.AddWhereIsNullOrStringEmpty("InvoicesTwinfieldTransactionNumber");
				SetWhereInvoiceBelongsToLegalEntity(command);
				command.Execute();
				while (command.Read())
				{
					ids.Add(command.GetGuid("InvoicesGUID"));
				}
			}

			if (progressMessage != null)
			{
				progressMessage.Hide();
			}

			// When nothing is found the user is told so and no confirmation is asked.
			if (ids.Count == 0)
			{
				MessageBox.Show(I.T("Alle declaraties zijn ook in Twinfield gevonden. Er is niets bij te werken."));
				return;
			}

			// Ask to upload
			if (MessageBox.Show(
				    I.T("In totaal {0} declaratie(s) gevonden vanaf {1} die niet in Twinfield staan.", ids.Count, since.ToLongDutchDate()) + Environment.NewLine +
				    I.T("Wilt u deze declaraties opnieuw uploaden naar Twinfield?"),
				    I.T("Declaraties uploaden naar Twinfield?"),
				    MessageBoxButtons.YesNo) == DialogResult.No)
			{
				return;
			}

			if (progressMessage != null)
			{
				progressMessage.Text = I.T("Bezig met uploaden van declaraties naar Twinfield . . . ");
				progressMessage.Show();
			}

			// Upload invoices
			var processed = 0;
			var total     = ids.Count;
			var failed    = 0;
			foreach (var id in ids)
			{
				if (progressMessage != null)
				{
					// processed is incremented before it is shown, so the text reads "1 van 10"
					// for the first invoice of ten.
					progressMessage.Text = I.T("Bezig met uploaden van declaraties naar Twinfield . . . ")
					                       + Environment.NewLine
					                       + I.T("{0} van {1}", ++processed, total);
				}

				// Each invoice is loaded by its id and sent through UploadThisInvoice, so a
				// failure is logged per invoice and the loop goes on.
				var invoice = new FinalInvoice(id);
				if (!UploadThisInvoice(invoice))
				{
					failed++;
				}
			}

			// Show ready/fail message
			string message;
			if (failed > 0)
			{
				message = I.T("Kon {0} van de {1} declaraties niet uploaden. Controleer de foutmeldingen in het logboek.", failed, total);
			}
			else
			{
				message = I.T("Alle {0} declaraties zijn geupload naar Twinfield.", total);
			}

			if (progressMessage != null)
			{
				progressMessage.Hide();
			}

			MessageBox.Show(message);
		}

		public override void DownloadPayments()
		{
			// The start date is computed before login so that the same date bounds both the
			// invoice query and the transaction query.
			var startDate = GetStartDateOfSynchronization();

			// Unlike the upload methods, a failed login here is logged and then thrown as a
			// TwinfieldException.
			LoginIfNeeded();
			if (LoginSuccesfull != OAuthLoginState.Connected)
			{
				var text = I.T("Betaling inlezen mislukt. U moet eerst in Twinfield inloggen.");
				LogLogic.LogError(LogLogic.Component.TwinfieldService, text);
				throw new TwinfieldException("You have to login first.");
 			}

			// Find invoices
			var invoicesToSync = GetUploadedInvoicesSince(startDate);
			// With no invoices to check, no browse request is sent to Twinfield.
			if (!invoicesToSync.Any())
				return;

			// Find Twinfield transactions
			var transactions = GetTwinfieldTransactionsSince(invoicesToSync.Min(inv => inv.InvoiceDate)).ToList();

			// Import payments
			foreach (var invoice in invoicesToSync)
			{
				// A transaction matches when its number equals the stored number, its debtor code
				// matches, and the totals differ by less than 0.05; for example, 121.00 against
				// 121.04 matches, but 121.00 against 121.05 does not.
				var transaction = transactions.FirstOrDefault(t =>
				                                              t.TransactionNumber == invoice.TwinfieldTransactionNumber &&
				                                              TwinfieldTools.MatchingDebtorCodes(t.DebtorCode, invoice.DebtorCode) &&
				                                              Math.Abs(t.InvoiceTotalAmount - invoice.TotalAmount) < 0.05m
				                                             );
				MatchInvoiceAndTransaction(invoice, transaction);

				// Sleeping briefly and pumping messages keeps the window responsive while many
				// invoices are processed on the UI thread.
				Thread.Sleep(1); // Give .NET (and the user) some time to process stuff
				Application.DoEvents();
			}
		}

		private bool MatchInvoiceAndTransaction(UploadedInvoice invoice, TransactionItem transaction)
		{
			try
			{
				// A null transaction means no match was found; it is logged, and the remaining
				// invoices are still processed.
				if (transaction == null)
				{
					LogLogic.LogError(LogLogic.Component.TwinfieldService,
					                  I.T("Betaling inlezen voor factuur '{0}' mislukt.", invoice.InvoiceNumber) + Environment.NewLine +
					                  I.T("Kan transactienummer '{0}' met klantnummer '{1}' niet vinden in Twinfield.", invoice.TwinfieldTransactionNumber, invoice.DebtorCode)
					                 );
					return false;
				}

				// The import reports back what it changed on the invoice, and that text is added
				// to the log entry.
				ImportPaymentsFromTwinfield.ImportPayments(invoice, transaction, out var invoiceUpdateData);
				LogLogic.LogInfo(LogLogic.Component.TwinfieldService,
				                 I.T("Betaling inlezen voor factuur '{0}'.", invoice.InvoiceNumber) + Environment.NewLine +
				                 invoiceUpdateData
				                );
				return true;
			}
			catch (Exception exception)
			{
				LogLogic.LogError(LogLogic.Component.TwinfieldService, I.T("Betaling inlezen voor factuur '{0}' mislukt.", invoice.InvoiceNumber) + Environment.NewLine +
				                                                       exception.Message);
				return false;
			}
		}

		private IEnumerable<TransactionItem> GetTwinfieldTransactionsSince(DateTime since)
		{
			var service = new BrowseService(_session);
			// The query is built from the browse definition with code "100", as read from
			// Twinfield for this session.
			var query = BrowseService.CreateBrowseQuery(service.ReadBrowseDefinition("100"));
			// The year/period filter is cleared so that only the last-modified range below limits
			// the result, from since up to today.
			query.ClearYearPeriodFilter();
			query.SetLastModifiedDateFilter(since, DateTime.Today);
			query.RemoveUnnecessaryColumns();
			query.SetAskAndVisibleTrueForNecessaryColumns();
			var transactions = service.Read(query).ExtractTransactionsList();
			return transactions;
		}

		private List<UploadedInvoice> GetUploadedInvoicesSince(DateTime since)
		{
			var result = new List<UploadedInvoice>();
			using (var command = DataCommandFactory.Instance.GetSelectDataCommand())
			{
				command.TableName = "Invoices";
				// The inner join supplies the client's number, which is used as the debtor code
				// when matching transactions.
				command.AddInnerJoin("Clients", "InvoicesClientGUID", "ClientsGUID", true);
				command.AddField("InvoicesGUID");
				command.AddField("InvoicesDate");
				command.AddField("InvoicesNumber");
				command.AddField("InvoicesTwinfieldTransactionNumber");
				command.AddField("InvoicesTotal");
				command.AddField("InvoicesAmountPaid");
				command.AddField("ClientsNumber");
				command.Where.AddWhereIsNotNullOrStringEmpty("InvoicesTwinfieldTransactionNumber");
				command.Where.AddWhere("InvoicesIsConcept", false);
				command.Where.AddWhere("InvoicesIsDeleted", false);
				// Invoices with a zero total are left out, since there is nothing to pay on them.
				command.Where.AddWhere("InvoicesTotal", decimal.Zero, DbFieldComparer.NotEqualTo);
				// An invoice qualifies if it is not yet paid or had a payment in the last month;
				// for example, a paid invoice whose last payment was five weeks ago is skipped.
				var invoiceSyncCriteria = new List<string>();
				invoiceSyncCriteria.Add("InvoicesLastPaymentDate>=" + DataCommandFactory.Instance.ConvertToSqlValue(DateTime.Today.AddMonths(-1), true));
				invoiceSyncCriteria.Add("InvoicesIsPaid<>1");
				command.Where.AddWhereOr(invoiceSyncCriteria.ToArray());
				// An invalid since date drops the date filter, so all qualifying invoices are
				// returned.
				if (since.ValidDate())
				{
					command.Where.AddWhere("InvoicesDate", since, DbFieldComparer.NotSmallerThan);
				}

				SetWhereInvoiceBelongsToLegalEntity(command);
				command.Execute();
				while (command.Read())
				{
					result.Add
					(
					 new UploadedInvoice()
					 {
						 Id = command.GetGuid("InvoicesGUID"),
						 InvoiceDate = command.GetDateTime("InvoicesDate"),
						 InvoiceNumber = command.GetString("InvoicesNumber"),
						 TotalAmount = command.GetDecimal("InvoicesTotal"),
						 AmountPaid = command.GetDecimal("InvoicesAmountPaid"),
						 TwinfieldTransactionNumber = command.GetString("InvoicesTwinfieldTransactionNumber"),
						 DebtorCode = command.GetString("ClientsNumber"),
					 }
					);
				}
			}
			return result;
		}

		public override bool ValidSettings()
		{
			// A session alone is not enough, because uploads also need the office code from the
			// legal-entity setting.
			return _session != null && !string.IsNullOrEmpty(GetOffice());
		}

		public IEnumerable<string> GetAdministrationCodes()
		{
			try
			{
				LoginIfNeededThrowExceptionIfLoginFailed();
				var document = new XmlDocument();
				// Asks Twinfield for the list of offices; the value of each returned office
				// element is collected into a list.
				document.LoadXml("<list><type>offices</type></list>");
				//process XML document
				return _session.CreateClientFactory().CreateProcessXmlClient().ProcessXmlDocument(_session.CreateSoapHeader(), document).ToXElement().Elements("office").Select(s => s.Value).ToList();
			}
			catch(Exception exception)
			{
				// Any failure, including a failed login, is rethrown as a TwinfieldException with
				// the original as inner exception.
				throw new TwinfieldException(I.T("Fout bij ophalen van administratienummers uit Twinfield:") + " " + exception.Message, exception);
			}
		}

		public void LoginIfNeeded()
		{
			// An empty or expired session is first reloaded from the settings, so tokens stored
			// there replace the ones held in memory.
			if (_session == null || _session.SessionIsExpired)
			{
				ReadSessionFromDatabase();
			}

			// No stored session at all starts the interactive browser login.
			if (_session == null)
			{
				Login();
			}
			else if (_session.SessionIsExpired)
			{
				// A stored but expired session is renewed with its refresh token instead of a new
				// login.
				RefreshAccessToken();
			}

			if (_session != null)
			{
				// The office is reapplied on every call, so a changed TwinfieldApiOffice setting
				// takes effect without logging in again.
				_session.CompanyCode = GetOffice();
			}
		}

		private void RefreshAccessToken()
		{
			// Reachable only through LoginIfNeeded after a session was found; the guards make a
			// misuse fail loudly.
			if (_session == null)
				throw new NullReferenceException("TwinfieldService.RefreshAccessToken: _session should not be null.");

			if (string.IsNullOrWhiteSpace(_session.RefreshToken))
				throw new InvalidOperationException("TwinfieldService.RefreshAccessToken: RefreshToken should be set.");

			// A standard OAuth refresh_token grant, sent as a form-encoded POST to the token
			// endpoint.
			var body = new Dictionary<string, string>
			           {
				           {"grant_type", "refresh_token"}, {"refresh_token", _session.RefreshToken}
			           };
			var httpRequest  = HttpPostRequestWithAuthorization(body);
			var httpClient   = GlobalMethods.HttpClient;
			var httpResponse = httpClient.SendAsync(httpRequest).Result;
			httpResponse.EnsureSuccessStatusCode();

			var jsonObject = JObject.Parse(httpResponse.Content.ReadAsStringAsync().Result);
			// The refresh token is replaced as well, and the new pair is written to the settings
			// below.
			_session.AccessToken  = jsonObject.GetValue("access_token").ToString();
			_session.RefreshToken = jsonObject.GetValue("refresh_token").ToString();
			// expires_in is in seconds; for example, 3600 sets the expiry one hour ahead.
			var expiresIn = int.Parse(jsonObject.GetValue("expires_in").ToString());
			_session.SetExpiresAtBasedOnSeconds(expiresIn);
			StoreSessionInDatabase();
		}

		private HttpRequestMessage HttpPostRequestWithAuthorization(Dictionary<string, string> body)
		{
			// Targets the token endpoint under the configured connect URL and carries HTTP Basic
			// client credentials.
			var postRequest = new HttpRequestMessage(HttpMethod.Post, ConnectUrl + "token");
			AddAuthorizationHeader(postRequest);
			postRequest.Content = new FormUrlEncodedContent(body);
			return postRequest;
		}

		private void AddAuthorizationHeader(HttpRequestMessage request)
		{
			// HTTP Basic credentials: "clientid:secret" is ASCII-encoded and then Base64-encoded.
			var mapEncoded    = "YOUR_CLIENT_ID:" + IxmemexHub.GetTwinfieldSecret();
			var base64Encoded = Convert.ToBase64String(Encoding.ASCII.GetBytes(mapEncoded));
			request.Headers.Add("Authorization", "Basic " + base64Encoded);
		}

		public OAuthLoginState LoginSuccesfull
		{
			get
			{
				// Expired is distinct from NotConnected, so callers that require Connected also
				// reject an expired session.
				if (_session == null)
					return OAuthLoginState.NotConnected;

				return _session.SessionIsExpired
					       ? OAuthLoginState.Expired
					       : OAuthLoginState.Connected;
			}
		}

		private void LoginIfNeededThrowExceptionIfLoginFailed()
		{
			LoginIfNeeded();
			// Relies on the Failed member of OAuthLoginState to decide whether to throw.
			if (LoginSuccesfull.Failed)
			{
				throw new TwinfieldException(I.T("Kan niet inloggen in Twinfield."));
			}
		}

		public bool UploadClientToTwinfield( Client client )
		{
			try
			{
				LoginIfNeeded();
				if (LoginSuccesfull != OAuthLoginState.Connected)
				{
					LogLogic.LogError(LogLogic.Component.TwinfieldService,
					                  string.Join(
						                  Environment.NewLine,
						                  I.T("Kan relatie {0} niet uploaden naar Twinfield.", client.CompanyOrPersonFullName),
						                  I.T("Inloggen op Twinfield mislukt.")
					                  )
					);
					return false;
				}

				// A client without a number is not uploaded, because the number serves as its
				// debtor code in Twinfield.
				if (string.IsNullOrEmpty(client.Number))
				{
					LogLogic.LogError(LogLogic.Component.TwinfieldService,
					                  string.Join(
						                  Environment.NewLine,
						                  I.T("Kan relatie {0} niet uploaden naar Twinfield.", client.CompanyOrPersonFullName),
						                  I.T("De relatie heeft geen debiteurnummer.")
					                  )
					);
					return false;
				}

				// The client is exported as a single-item list; the processor's result is not
				// read, and only an exception marks a failure.
				var exportDebtors = new ExportDebtorsToTwinfield(_session);
				var document      = exportDebtors.PrepareXmlDocument(new List<Client> {client});
				var processor     = new ProcessXmlService(_session);
				processor.Process(document);

				LogLogic.LogInfo(LogLogic.Component.TwinfieldService, I.T("Relatie {0} toegevoegd aan of bijgewerkt in Twinfield.", client.Number));
				return true;
			}
			catch (Exception e)
			{
				// The failure message uses the client number, while the earlier checks use the
				// full name.
				LogLogic.LogError(LogLogic.Component.TwinfieldService,
				                  string.Join(
					                  Environment.NewLine,
					                  I.T("Kan relatie {0} niet uploaden naar Twinfield.", client.Number),
					                  e.Message
				                  )
				);
				return false;
			}
		}
	}
}

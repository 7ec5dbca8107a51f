/*
 * Connects the application to a remote time-tracking web API over JSON. It logs in for a bearer
 * token, reads users, activity descriptions and projects, pushes cases and activity descriptions,
 * and imports time bookings as Activity records. Each public call that reaches the API logs in
 * first, which clears and refills the tokens kept on the instance, and then goes through Request,
 * which attaches the access token and parses the JSON reply. Public methods catch exceptions and
 * log them in Dutch instead of throwing. SyncTimeEntries reads bookings changed since the office
 * setting TiqTimeLastSync and reports each outcome back to the service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Norlania.Library.DataTypes;
using Internationalization;
using Newtonsoft.Json.Linq;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.Modules
{
    /// <summary>
    /// Holds the credentials and the current tokens as mutable instance state. Every API call logs
    /// in again and replaces the tokens, so overlapping calls on one instance share and overwrite
    /// that state.
    /// </summary>
    public class TiqTime
    {
        /// <summary>
        /// The interval is in milliseconds: 900000 / 1000 / 60 = 15.
        /// </summary>
        public const int TimeEntriesSyncInterval = 900000; // 15 minutes

        /// <summary>
        /// Set from the login reply by TryLogin and null whenever no login has succeeded. Request
        /// sends it as a Bearer header only when it is non-null.
        /// </summary>
        private string _accessToken;
        /// <summary>
        /// Stored and cleared together with the access token.
        /// </summary>
        private string _refreshToken;

        /// <summary>
        /// Sent as the ExternalService field of every failure report in
        /// ReportBookingErrorToTiqTime.
        /// </summary>
        static int ExternalServiceId = 3;

        // The office setting TiqTimeUrl may point at another TIQ Time address.
        private static string ServiceUrl => Configuration.Instance.GetSettingAsString("TiqTimeUrl", "https://tiqexternalapi2.azurewebsites.net").TrimEnd('/');
        /// <summary>
        /// Every endpoint below is built by appending to this. Because ServiceUrl trims trailing
        /// slashes, a setting that ends in '/' still gives a single slash before "api".
        /// </summary>
        private static string ApiUrl => ServiceUrl + "/api";
        private static string AuthLoginUrl => ApiUrl + "/auth/login";
        private static string RefreshTokenUrl => ApiUrl + "/auth/refreshtoken";
        private static string GetUsersUrl => ApiUrl + "/users/get";
        private static string UpdateUserUrl(long tiqId) => ApiUrl + $"/users?userId={tiqId}";
        private static string GetActivityDescriptionsUrl => ApiUrl + "/globalwbsitems/get";
        private static string AddActivityDescriptionUrl => ApiUrl + "/globalwbsitems";
        private static string AddActivityDescriptionsUrl => ApiUrl + "/globalwbsitems/PostList";
        private static string UpdateActivityDescriptionUrl(long tiqId) => ApiUrl + $"/globalwbsitems?wbsItemGlobalId={tiqId}";
        private static string UpdateActivityDescriptionsUrl => ApiUrl + "/globalwbsitems/PutList";
        /// <summary>
        /// GetCases uses 1-based page numbers. For example, GetProjectsUrl(2) ends in
        /// "/api/projects?pageSize=250&amp;pageNo=2".
        /// </summary>
        private static string GetProjectsUrl(int pageNo, int pageSize = 250) => ApiUrl + $"/projects?pageSize={pageSize}&pageNo={pageNo}";
        private static string AddProjectUrl => ApiUrl + "/projects";
        private static string AddProjectsUrl => ApiUrl + "/projects/PostList";
        private static string UpdateProjectUrl(long tiqId) => ApiUrl + $"/projects?projectId={tiqId}";
        /// <summary>
        /// SyncTimeEntries passes the stored last-sync moment, so the server returns only bookings
        /// updated since then.
        /// </summary>
        private static string GetTimeEntries(DateTime since) => ApiUrl + "/hours/?lastUpdateDate=" + DateTools.ToIso8601String(since);
        /// <summary>
        /// Target of ReportBookingErrorToTiqTime, which records why a booking could not be
        /// imported.
        /// </summary>
        private static string PostFailedTimeEntry => ApiUrl + "/bookingsexportdata/";
        /// <summary>
        /// Target of ReportSuccesfulBookingImport, which links a booking to the id of the saved
        /// activity.
        /// </summary>
        private static string PostSuccessfullTimeEntry => ApiUrl + "/BookingsExportData/externalreference";
        /// <summary>
        /// Used for user links. A null ExternalId clears the link.
        /// </summary>
        private static string UpdateExternalId => ApiUrl + "/externalreferences/";

        /// <summary>
        /// TryLogin reads UserName and Password on every login, so they must be set before any
        /// method that calls the API.
        /// </summary>
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Returns true only when the reply's IsSuccess is true and both tokens could be read from
        /// Result. Network errors, HTTP error statuses thrown by the request, and unreadable
        /// replies are logged and return false.
        /// </summary>
        public bool TryLogin()
        {
            try
            {
                // Request adds the Authorization header whenever _accessToken is non-null.
                // Clearing first sends the login request without an old token and leaves the
                // instance logged out if the call throws.
                CleanTokens();

                JObject requestBody = new JObject();
                requestBody.Add("UserName", new JValue(UserName));
                requestBody.Add("Password", new JValue(Password));
                JObject response = Request(HttpMethod.Post, AuthLoginUrl, requestBody);
                bool success = response.Value<bool>("IsSuccess");

                if (success)
                {
                    // The access token is nested one level deeper (Result.AccessToken.Token) than
                    // the refresh token (Result.RefreshToken).
                    _accessToken = response.SelectToken("Result.AccessToken.Token").ToObject<string>();
                    _refreshToken = response.SelectToken("Result.RefreshToken").ToObject<string>();
                }
                else
                {
                    _accessToken = null;
                    _refreshToken = null;
                }

                return success;
            }
            catch (Exception e)
            {
                LogLogic.LogError(LogLogic.Component.TiqTime, "Kan niet inloggen op TIQ Time." + Environment.NewLine + e.AllMessages(Environment.NewLine));
                return false;
            }
        }

        /// <summary>
        /// Turns a false TryLogin into an exception. Every caller runs this inside its own try, so
        /// a failed login ends in the caller's catch, with its error log and fallback return value.
        /// </summary>
        private void Login()
        {
            if (!TryLogin())
            {
                throw new CouldNotLoginException();
            }
        }

        /// <summary>
        /// Logs in, fetches all users and maps each element of Result. Failures return an empty
        /// list, so an empty result means either no users or a failed call.
        /// </summary>
        public IList<TiqTimeUser> GetUsers()
        {
            try
            {
                Login();

                var response = Request(HttpMethod.Get, GetUsersUrl);

                var list = new List<TiqTimeUser>();
                // If Result is missing, Value returns null and the foreach throws, which ends in
                // the catch below.
                foreach (var token in response.Value<JArray>("Result"))
                {
                    list.Add(new TiqTimeUser()
                    {
                        UserId = token.Value<long>("UserId"),
                        Email = token.Value<string>("Email"),
                        FirstName = token.Value<string>("FirstName"),
                        LastName = token.Value<string>("LastName"),
                        ExternalId = token.Value<string>("ExternalId")
                    });
                }

                return list;
            }
            catch (Exception e)
            {
                LogLogic.LogError(LogLogic.Component.TiqTime, "Kan lijst van TIQ Time gebruikers niet ophalen." + Environment.NewLine + e.AllMessages(Environment.NewLine));
                return new List<TiqTimeUser>();
            }
        }

        /// <summary>
        /// Posts, in one batch request, only those abbreviations whose Name is not already among
        /// the remote descriptions. It returns the reply's IsSuccess, and true without any request
        /// when nothing is new. The existing descriptions are read with FetchActivityDescriptions,
        /// which throws on failure. An unreadable remote list therefore aborts the upload instead
        /// of looking empty and re-posting every abbreviation.
        /// </summary>
        public bool UploadActivityDescriptions(IEnumerable<IAbbreviation> activityAbbreviations)
        {
            try
            {
                var existingActivityDescriptions = FetchActivityDescriptions();
                // Matching is by exact Name only, so a description that was renamed in Ixmemex is
                // uploaded again as a new item.
                var newActivityDescriptions = activityAbbreviations.Where(abbr => !existingActivityDescriptions.Any(activity => activity.Name == abbr.Name));

                if (!newActivityDescriptions.Any())
                {
                    return true;
                }

                JArray requestBody = new JArray();

                foreach (var activityDescription in newActivityDescriptions)
                {
                    JObject item = new JObject();
                    item.Add("Name", activityDescription.Name);
                    item.Add("IsClosed", false);
                    // The local id travels as text in ExternalId, so a remote item can be traced
                    // back to its abbreviation.
                    item.Add("ExternalId", activityDescription.Id.ToString());
                    requestBody.Add(item);
                }

                var response = Request(HttpMethod.Post, AddActivityDescriptionsUrl, requestBody);

                bool success = response.Value<bool>("IsSuccess");

                return success;
            }
            catch (Exception e)
            {
                LogLogic.LogError(LogLogic.Component.TiqTime, "Kan tijdregelomschrijvingen niet uploaden naar TIQ Time." + Environment.NewLine + e.AllMessages(Environment.NewLine));
                return false;
            }
        }

        /// <summary>
        /// Wraps FetchActivityDescriptions so that errors are logged and turned into an empty list
        /// for outside callers.
        /// </summary>
        public IEnumerable<TiqTimeActivityDescription> GetActivityDescriptions()
        {
            try
            {
                return FetchActivityDescriptions();
            }
            catch (Exception e)
            {
                LogLogic.LogError(LogLogic.Component.TiqTime, "Kan lijst van TIQ Time tijdregelomschrijvingen niet ophalen." + Environment.NewLine + e.AllMessages(Environment.NewLine));
                return new List<TiqTimeActivityDescription>();
            }
        }

        /// <summary>
        /// Logs in, fetches the descriptions, and throws on any failure so that callers decide how
        /// to handle it. The mapped list is materialized before returning.
        /// </summary>
        private List<TiqTimeActivityDescription> FetchActivityDescriptions()
        {
            Login();

            var response = Request(HttpMethod.Get, GetActivityDescriptionsUrl);

            return response
                .Value<JArray>("Result")
                .Select(token => new TiqTimeActivityDescription()
                {
                    TiqTimeId = token.Value<long>("WbsItemGlobalId"),
                    Name = token.Value<string>("Name"),
                    IsClosed = token.Value<bool>("IsClosed"),
                    ExternalId = token.Value<string>("ExternalId")
                })
                .ToList();
        }

        /// <summary>
        /// Requests pages 1, 2, 3 and so on until one comes back empty. With 600 projects and page
        /// size 250, the pages hold 250, 250, 100 and 0 items, so four requests are made. An
        /// exception on any page discards the pages already collected and returns an empty list.
        /// </summary>
        public List<TiqTimeCase> GetCases()
        {
            try
            {
                Login();

                List<TiqTimeCase> cases = new List<TiqTimeCase>();

                IEnumerable<TiqTimeCase> page;
                int pageNo = 0;
                do
                {
                    pageNo++;

                    var response = Request(HttpMethod.Get, GetProjectsUrl(pageNo));

                    // page is a deferred Select: AddRange and the Any check below each enumerate
                    // it. The loop condition only tests whether the page had any element.
                    page = response
                        .Value<JArray>("Result")
                        .Select(token => TiqTimeCaseFromJToken(token));

                    cases.AddRange(page);
                }
                while (page.Any()); // If returned page is empty, then it must mean we have reached the last

                return cases;
            }
            catch (Exception e)
            {
                LogLogic.LogError(LogLogic.Component.TiqTime, "Kan lijst van TIQ Time dossiers niet ophalen." + Environment.NewLine + e.AllMessages(Environment.NewLine));
                return new List<TiqTimeCase>();
            }
        }

        /// <summary>
        /// Creates the project remotely and copies the returned ProjectId into c.TiqTimeId. It
        /// saves c only when writeNewTiqTimeIdToDatabase is true, so callers passing false must
        /// persist the id themselves. If Save throws, the method returns false, although the
        /// project already exists remotely and c already holds its id.
        /// </summary>
        public bool UploadNewCase(Case c, bool writeNewTiqTimeIdToDatabase = true)
        {
            try
            {
                Login();

                var requestBody = CaseToJObject(c);
                var response = Request(HttpMethod.Post, AddProjectUrl, requestBody);
                bool success = response.Value<bool>("IsSuccess");
                if (success)
                {
                    var token = response.SelectToken("Result");
                    var tiqTimeCase = TiqTimeCaseFromJToken(token);

                    // Save to Ixmemex
                    c.TiqTimeId = tiqTimeCase.TiqTimeId;
                    if (writeNewTiqTimeIdToDatabase)
                    {
                        c.Save();
                    }
                }

                if (success)
                {
                    LogLogic.LogInfo(LogLogic.Component.TiqTime, I.T("Nieuw dossier '{0}' succesvol geüpload naar TIQ Time.", c.NameAndNumber));
                }
                else
                {
                    LogLogic.LogError(LogLogic.Component.TiqTime, I.T("Nieuw dossier '{0}' geweigerd TIQ Time.", c.NameAndNumber));
                }

                return success;
            }
            catch (Exception e)
            {
                LogLogic.LogError(LogLogic.Component.TiqTime, "Kan nieuw dossier '" + c.NameAndNumber + "' niet uploaden naar TIQ Time." + Environment.NewLine + e.AllMessages(Environment.NewLine));
                return false;
            }
        }
        /// <summary>
        /// A case without a positive TiqTimeId returns false immediately, with no login and no log
        /// entry. Otherwise the same body as for creation is sent with PUT to that project id.
        /// </summary>
        public bool UpdateExistingCase(Case c)
        {
            try
            {
                if (c.TiqTimeId <= 0)
                {
                    return false;
                }

                Login();

                var requestBody = CaseToJObject(c);
                var response = Request(HttpMethod.Put, UpdateProjectUrl(c.TiqTimeId), requestBody);
                bool success = response.Value<bool>("IsSuccess");

                if (success)
                {
                    LogLogic.LogInfo(LogLogic.Component.TiqTime, I.T("Gewijzigd dossier '{0}' succesvol geüpload naar TIQ Time.", c.NameAndNumber));
                }
                else
                {
                    LogLogic.LogError(LogLogic.Component.TiqTime, I.T("Gewijzigd dossier '{0}' geweigerd TIQ Time.", c.NameAndNumber));
                }

                return success;
            }
            catch (Exception e)
            {
                LogLogic.LogError(LogLogic.Component.TiqTime, "Kan bijgewerkt dossier '" + c.NameAndNumber + "' niet uploaden naar TIQ Time." + Environment.NewLine + e.AllMessages(Environment.NewLine));
                return false;
            }
        }
        /// <summary>
        /// ExternalId carries the Ixmemex case id; bookings return it as ExternalProjectId, which the
        /// import parses back into a Guid.
        /// </summary>
        private JObject CaseToJObject(Case c)
        {
            // Create and update send the same five fields. IsInternal is true only for
            // CaseType.Internal, and IsRecofa only for CaseType.Insolvency.
            return new JObject
            {
                { "ProjectName", c.NameAndNumber },
                { "IsArchived", CaseIsClosedForActivities(c) },
                { "IsInternal", c.CaseType == CaseType.Internal },
                { "ExternalId", c.Id.ToString() },
                { "IsRecofa", c.CaseType == CaseType.Insolvency}
            };
        }
        /// <summary>
        /// Maps a project object. Used both for each element of a GetCases page and for the Result
        /// of a successful create.
        /// </summary>
        private TiqTimeCase TiqTimeCaseFromJToken(JToken token)
        {
            return new TiqTimeCase()
            {
                TiqTimeId = token.Value<long>("ProjectId"),
                Name = token.Value<string>("ProjectName"),
                ExternalId = token.Value<string>("ExternalId"),
                IsArchived = token.Value<bool>("IsArchived"),
                IsInternal = token.Value<bool>("IsInternal"),
                RoundHoursTo = token.Value<int>("RoundHoursTo"),
                IsRecofa = token.Value<bool>("IsRecofa")
            };
        }

        /// <summary>
        /// Maps one element of the hours reply. SyncTimeEntries relies on ExternalId to skip
        /// bookings that are already linked.
        /// </summary>
        private TiqTimeBooking TiqTimeBookingFromJToken(JToken token)
        {
            return new TiqTimeBooking()
            {
                BookingId = token.Value<long>("BookingId"),
                Date = token.Value<DateTime>("Date"),
                Description = token.Value<string>("Description"),
                Amount = token.Value<decimal>("Amount"),
                UserId = token.Value<long>("UserId"),
                ProjectId = token.Value<long>("ProjectId"),
                WbsItemGlobalId = token.Value<long>("WbsItemGlobalId"),
                WbsItemGlobalName = token.Value<string>("WbsItemGlobalName"),
                ExternalId = token.Value<string>("ExternalId"),
                ExternalProjectId = token.Value<string>("ExternalProjectId"),
                ExternalUserId = token.Value<string>("ExternalUserId"),
                ExternalWbsItemGlobalId = token.Value<string>("ExternalWbsItemGlobalId"),
                IsDone = token.Value<bool>("IsDone"),
                IsExported = token.Value<bool>("IsExported"),
                ExportDate = token.Value<DateTime>("ExportDate"),
                IsExportFailed = token.Value<bool>("IsExportFailed")
            };
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure sets errorMessage and returns false
        /// with activity null. Only when every check passes is an unsaved Activity built. The
        /// caller saves it.
        /// </summary>
        private bool TryActivityFromTiqTimeBooking(TiqTimeBooking booking, out Activity activity, out string errorMessage)
        {
            activity = null;
            errorMessage = null;

            // Guid.Empty is taken as the sign that the text did not hold a usable id. The check
            // below rejects it.
            Guid caseId = GuidTools.StringToGuid(booking.ExternalProjectId);
            Guid employeeId = GuidTools.StringToGuid(booking.ExternalUserId);
            // Only a blank joined result is rejected, so a booking with either a WBS name or a
            // description passes.
            string description = StringTools.JoinSkipEmpty(" ", booking.WbsItemGlobalName, booking.Description);
            // Amount is in hours and becomes whole minutes. For example, 1.25 × 60 = 75. 0.01 × 60
            // = 0.6 rounds to 1, while 0.005 × 60 = 0.3 rounds to 0 and is rejected. Decimal
            // Math.Round rounds midpoints to even, so 0.175 × 60 = 10.5 gives 10.
            int duration = (int)Math.Round(booking.Amount * 60);
            DateTime date = booking.Date;

            if (caseId == Guid.Empty)
            {
                errorMessage = "ExternalProjectId '" + booking.ExternalProjectId + "' incorrect format for Ixmemex.";
                return false;
            }
            if (employeeId == Guid.Empty)
            {
                errorMessage = "ExternalUserId '" + booking.ExternalUserId + "' incorrect format for Ixmemex.";
                return false;
            }
            if (string.IsNullOrWhiteSpace(description))
            {
                errorMessage = "WbsItemGlobalName and Description are both empty.";
                return false;
            }
            if (duration <= 0)
            {
                errorMessage = $"Invalid Amount '{booking.Amount}'. Should be at least 0.01.";
                return false;
            }
            // Both bounds are inclusive years. This rejects values such as DateTime.MinValue (year
            // 1).
            if (date.Year < 2000 || date.Year > 2100)
            {
                errorMessage = $"Unexpected date '{booking.Date}'.";
                return false;
            }

            activity = new Activity()
            {
                Date = date,
                CaseId = caseId,
                EmployeeId = employeeId,
                Description = description,
                Duration = duration
            };

            return true;
        }

        /// <summary>
        /// Decides the IsArchived flag sent in CaseToJObject.
        /// </summary>
        private bool CaseIsClosedForActivities(Case c)
        {
            return c.IsClosedOrArchived;
        }

        private void CleanTokens()
        {
            _accessToken = null;
            _refreshToken = null;
        }

        /// <summary>
        /// Matches remote users to active employees by email address. Only addresses that are
        /// non-blank among the employees, and kept by GetUniqueValuesOnly, become dictionary keys.
        /// A match with a different ExternalId is updated to the employee id. An unmatched user
        /// that still has an ExternalId has it cleared. If two employees share an address, neither
        /// is a key, so a remote user with that address gets its link cleared. Matching uses the
        /// dictionary's default ordinal, case-sensitive comparison.
        /// </summary>
        public void SyncUsers()
        {
            try
            {
                Login();

                // GetUsers logs in again and returns an empty list on failure. In that case the
                // loop does nothing and no error reaches this catch.
                IList<TiqTimeUser> users = GetUsers();

                var lawyers = new EmployeeList();
                lawyers.ReadActiveEmployees();
                var uniqueEmailAddress = CollectionTools<string>.GetUniqueValuesOnly(lawyers
                    .Select(lawyer => lawyer.Email)
                    .Where(email => !string.IsNullOrWhiteSpace(email)));
                // ToDictionary throws on a duplicate key. That would end the whole sync in the
                // catch, so this step relies on the uniqueness filter above.
                var dictionary = lawyers
                    .Where(lawyer => uniqueEmailAddress.Contains(lawyer.Email) ) // Only unique
                    .ToDictionary(lawyer => lawyer.Email); // Email as key

                foreach (TiqTimeUser user in users)
                {
                    // A remote user with a null Email makes ContainsKey throw. That stops the loop
                    // and leaves later users unsynced.
                    if (dictionary.ContainsKey(user.Email))
                    {
                        // Found existing entry in Ixmemex
                        Employee employee = dictionary[user.Email];
                        if (user.ExternalId != employee.Id.ToString())
                        {
                            // Sync
                            UpdateExternalUserId(user.UserId, employee.Id);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(user.ExternalId))
                    {
                        // Not found but ExternalId filled in, clean TIQ Time ExternalId
                        CleanExternalUserId(user.UserId);
                    }
                }
            }
            catch (Exception e)
            {
                LogLogic.LogError(LogLogic.Component.TiqTime, "Kan lijst van Ixmemex en TIQ Time gebruikers niet synchronizeren." + Environment.NewLine + e.AllMessages(Environment.NewLine));
            }
        }

        private void UpdateExternalUserId(long tiqTimeId, Guid lawyerId)
        {
            UpdateExternalUserId(tiqTimeId, new JValue(lawyerId.ToString()));
        }

        private void CleanExternalUserId(long tiqTimeId)
        {
            UpdateExternalUserId(tiqTimeId, JValue.CreateNull());
        }

        /// <summary>
        /// The reply is not inspected, so a rejected update goes unnoticed. An HTTP error status
        /// throws from Request and ends the caller's loop.
        /// </summary>
        private void UpdateExternalUserId(long tiqTimeId, JValue externalId)
        {
            JObject requestBody = new JObject();
            requestBody.Add("InternalId", new JValue(tiqTimeId));
            requestBody.Add("ExternalId", externalId);
            requestBody.Add("TableName", new JValue("User"));
            var response = Request(HttpMethod.Post, UpdateExternalId, requestBody);
        }

        /// <summary>
        /// Returns success false with zero counts only when an exception escapes: login, fetching,
        /// parsing, or a failure report that throws. Per-booking problems are counted in errorCount
        /// instead. Activities saved before such an exception stay saved.
        /// </summary>
        public (bool success, int updatedCount, int errorCount) SyncTimeEntries()
        {
            try
            {
                int updatedCount = 0;
                int errorCount = 0;

                // Captured before fetching, so bookings changed while this run is in progress are
                // still newer than the next lastSync.
                DateTime syncMoment = DateTime.UtcNow;
                // When the setting is absent, a fixed early moment is used, so the first run
                // fetches all history from then on.
                DateTime lastSync = Configuration.Instance.GetSettingAsDateTime("TiqTimeLastSync", new DateTime(2020, 1, 1));

                Login();

                var response = Request(HttpMethod.Get, GetTimeEntries(lastSync));
                var bookings = new List<TiqTimeBooking>();
                foreach (var token in response.Value<JArray>("Result"))
                {
                    bookings.Add(TiqTimeBookingFromJToken(token));
                }

                // Bookings that already carry an ExternalId have been linked to an Ixmemex activity
                // by ReportSuccesfulBookingImport, so importing them again would create duplicate
                // activities.
                foreach (var booking in bookings.Where(b => string.IsNullOrWhiteSpace(b.ExternalId))) // Only sync non Ixmemex entries, using ExternalId is a bit hackey but works
                {
                    string errorMessage = null;

                    if (TryActivityFromTiqTimeBooking(booking, out Activity ixmemex, out errorMessage))
                    {
                        try
                        {
                            ixmemex.Save();
                        }
                        catch (Exception e)
                        {
                            errorMessage = "Could not save activity into database. Error: " + e.Message;
                        }
                    }

                    // Reached with errorMessage set either by validation or by a failed Save;
                    // ixmemex is null only when validation failed, so both checks are needed to
                    // reach the success path.
                    if (errorMessage == null && ixmemex != null)
                    {
                        try
                        {
                            // If this report throws, the booking keeps an empty ExternalId, and
                            // the next run that fetches it imports it again.
                            ReportSuccesfulBookingImport(booking.BookingId, ixmemex.Id);
                        }
                        catch (Exception e)
                        {
                            LogLogic.LogError(LogLogic.Component.TiqTime, "Kan geïmporteerde tijdregel niet koppelen in TIQ Time." + Environment.NewLine + e.AllMessages(Environment.NewLine));
                        }
                        // The count includes bookings whose link report failed, because the
                        // activity itself was saved.
                        updatedCount++;
                    }
                    else
                    {
                        LogLogic.LogError(LogLogic.Component.TiqTime, I.T("Kan tijdregel niet opslaan in Ixmemex.") + Environment.NewLine + I.T("Het betreft tijdregel van {0} met omschrijving '{1}'.", booking.Date.ToShortDateString(), StringTools.JoinSkipEmpty(" ", booking.WbsItemGlobalName, booking.Description)) + Environment.NewLine + I.T("Foutmelding: " + errorMessage));
                        // Each failed booking is also reported remotely with the same message used
                        // in the log.
                        ReportBookingErrorToTiqTime(booking.BookingId, errorMessage);
                        errorCount++;
                    }
                }

                // The last-sync moment only advances when every booking succeeded. After any
                // error, the next run fetches the same window again and relies on the ExternalId
                // filter to skip bookings already linked.
                if (errorCount == 0)
                {
                    Configuration.Instance.SetOfficeSetting("TiqTimeLastSync", syncMoment);
                    LogLogic.LogInfo(LogLogic.Component.TiqTime, I.T("Ophalen van tijdregels uit TIQ Time voltooid.") + " " + I.P("{0} tijdregel succesvol opgeslagen in Ixmemex.", "{0} tijdregels succesvol opgeslagen in Ixmemex.", updatedCount));
                }
                else
                {
                    LogLogic.LogError(LogLogic.Component.TiqTime, I.T("Ophalen van tijdregels uit TIQ Time voltooid.") + " " + I.P("Kon {0} tijdregel niet opslaan in Ixmemex.", "Kon {0} tijdregels niet opslaan in Ixmemex.", errorCount) + " " + I.P("{0} tijdregel succesvol opgeslagen in Ixmemex.", "{0} tijdregels succesvol opgeslagen in Ixmemex.", updatedCount));
                }

                return (true, updatedCount, errorCount);
            }
            catch (Exception e)
            {
                LogLogic.LogError(LogLogic.Component.TiqTime, "Kan tijdregels van TIQ Time niet ophalen of opslaan in Ixmemex." + Environment.NewLine + e.AllMessages(Environment.NewLine));
                return (false, 0, 0);
            }
        }

        /// <summary>
        /// Sends the booking id, the validation or save message, and ExternalServiceId. The reply
        /// is ignored, and HTTP errors propagate to SyncTimeEntries.
        /// </summary>
        private void ReportBookingErrorToTiqTime(long bookingId, string errorMessage)
        {
            JObject requestBody = new JObject();
            requestBody.Add("BookingId", new JValue(bookingId));
            requestBody.Add("FailedReason", new JValue(errorMessage));
            requestBody.Add("ExternalService", new JValue(ExternalServiceId));
            var response = Request(HttpMethod.Post, PostFailedTimeEntry, requestBody);
        }
        /// <summary>
        /// Posts the booking id together with the saved activity's Guid as text, with TableName
        /// "Booking". The reply is ignored.
        /// </summary>
        private void ReportSuccesfulBookingImport(long tiqTimeBookingId, Guid ixmemexActivityId)
        {
            JObject requestBody = new JObject();
            requestBody.Add("InternalId", new JValue(tiqTimeBookingId));
            requestBody.Add("ExternalId", new JValue(ixmemexActivityId.ToString()));
            requestBody.Add("TableName", new JValue("Booking"));
            var response = Request(HttpMethod.Post, PostSuccessfullTimeEntry, requestBody);
        }

        /// <summary>
        /// Sends one JSON request and returns the parsed reply. The body is written as UTF-8
        /// through a StreamWriter, and the bearer header is added only while an access token is
        /// held. HttpWebRequest.GetResponse throws a WebException for error status codes.
        /// JObject.Parse throws when the reply is not a single JSON object. Callers therefore only
        /// check IsSuccess on replies that arrived with a success status.
        /// </summary>
        private JObject Request(HttpMethod method, string url, JContainer body = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method.Method;
            request.ContentType = "application/json";
            request.Accept = "application/json";

            if (_accessToken != null)
            {
                request.Headers.Add("Authorization", "Bearer " + _accessToken);
            }

            if (body != null)
            {
                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    streamWriter.Write(body.ToString());
                }
            }

            var response = (HttpWebResponse)request.GetResponse();
            using (var streamReader = new StreamReader(response.GetResponseStream()))
            {
                var result = streamReader.ReadToEnd();
                return JObject.Parse(result);
            }
        }
    }

    /// <summary>
    /// Filled by GetUsers. ExternalId holds an employee Guid as text, or null once cleared.
    /// </summary>
    public class TiqTimeUser
    {
        public long UserId;
        public string Email;
        public string FirstName;
        public string LastName;
        public string ExternalId;
    }

    /// <summary>
    /// Filled by FetchActivityDescriptions. Name is the key used to decide what is already
    /// uploaded.
    /// </summary>
    public class TiqTimeActivityDescription
    {
        public long TiqTimeId;
        public string Name;
        public bool IsClosed;
        public string ExternalId;
    }

    /// <summary>
    /// Filled from project objects. TiqTimeId is the ProjectId that UploadNewCase stores on the
    /// case.
    /// </summary>
    public class TiqTimeCase
    {
        public long TiqTimeId;
        public string Name;
        public bool IsArchived;
        public bool IsInternal;
        public string ExternalId;
        public int RoundHoursTo;
        public bool IsRecofa;
    }

    /// <summary>
    /// Filled by TiqTimeBookingFromJToken. An empty ExternalId marks a booking not yet imported.
    /// </summary>
    public class TiqTimeBooking
    {
        public long BookingId;
        public DateTime Date;
        public string Description;
        public decimal Amount;
        public long UserId;
        public long ProjectId;
        public long WbsItemGlobalId;
        public string WbsItemGlobalName;
        public string ExternalId;
        public string ExternalProjectId;
        public string ExternalUserId;
        public string ExternalWbsItemGlobalId;
        public bool IsDone;
        public bool IsExported;
        public DateTime ExportDate;
        public bool IsExportFailed;
        public bool IsBillable;
    }

    /// <summary>
    /// Thrown by Login without a message. The callers' catch blocks log it together with their own
    /// error text.
    /// </summary>
    public class CouldNotLoginException : Exception
    {
    }
}

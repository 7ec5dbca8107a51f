/*
 * Gathers client business rules for a Windows Forms program: cached lookups of extra fields, tags
 * and categories, debtor-number checks, client searches by phone number or by words in a name,
 * route links, a fixed legal aid board record, a citizen service number check and two exports. The
 * caches are static fields filled on first read, so every caller shares one copy until Invalidate
 * or the category-changed event clears it. Searches build select commands through the data command
 * factory and turn rows into Client objects. The exports read clients with their contact
 * information, write to a file chosen in a save dialog and may open it afterwards.
 */
using Norlania.DataAccess.DataCommands;
using static Norlania.DataAccess.DataCommands.WhereClause;
using Norlania.GUI;
using Norlania.Library;
using Norlania.Library.DataTypes;
using Internationalization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.BusinessLayer.Export;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataQueryReaders;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer
{
    public static class ClientLogic
    {
        /// <summary>
        /// Cached extra-field definitions for the client table; null means not loaded yet, and
        /// Invalidate sets it back to null.
        /// </summary>
        private static List<ExtraField> _extraFields;
        private static TagList _tagList;
        private static ClientCategoryList _categoryList;

        /// <summary>
        /// Runs once, before the first use of the class, so the category cache is hooked to data
        /// changes before anything can fill it.
        /// </summary>
        static ClientLogic()
        {
            // Dropping the list here makes the next ClientCategories read load the categories
            // again instead of serving stale ones.
            DataChangedEventListener.Instance.ClientCategoryChanged += (sender, args) =>
            {
                _categoryList = null;
            };
        }


        public static ICollection<ExtraField> ExtraFields
        {
            get
            {
                if (_extraFields == null)
                {
                    _extraFields = new List<ExtraField>();

                    // Only extra fields made available for the client table are read, matched by
                    // the table name of the client CRUD.
                    var filter = new ExtraFieldFilter { AvailableFor = ClientCrud.Instance.TableName };
                    foreach (var ef in ExtraFieldCrud.Instance.ReadList(filter))
                        _extraFields.Add(new ExtraField(ef));
                }

                return _extraFields;
            }
        }

        public static TagList ClientTags
        {
            get
            {
                // Filled on the first read of this property, after which the same list is
                // returned.
                if (_tagList == null)
                    _tagList = TagList.GetAvailableTagsForObject("Client");

                return _tagList;
            }
        }

        public static ClientCategoryList ClientCategories
        {
            get
            {
                if (_categoryList == null)
                {
                    // The new list is stored before ReadAll runs, so a call that reaches this
                    // getter during the read sees the list being filled rather than starting a
                    // second load.
                    _categoryList = new ClientCategoryList();
                    _categoryList.ReadAll();
                }

                return _categoryList;
            }
        }

        public static bool CategoriesExists
        {
            // Reading this property loads the categories on first use; the same holds for the two
            // checks below.
            get { return ClientLogic.ClientCategories.Any(); }
        }

        public static bool ExtraFieldsExists
        {
            get { return ClientLogic.ExtraFields.Count > 0; }
        }

        public static bool TagsExist
        {
            get { return ClientLogic.ClientTags.Count > 0; }
        }

        /// <summary>
        /// Clears the cached extra fields, so the next request will trigger a new query to the database
        /// </summary>
        public static void Invalidate()
        {
            _extraFields = null;
        }

        /// <summary>
        /// Controleer en genereer debiteurnummer op basis van vrije nummers.
        /// </summary>
        /// <returns></returns>
        public static bool CheckDebtorCode(Client client)
        {
            if (String.IsNullOrWhiteSpace(client.Number))
            {
                // A blank number is replaced by a newly generated one based on today's date.
                client.Number = NumberGenerator.Instance.GenerateNewClientNumber(DateTime.Today);
            }

            // If the generator also gives nothing, the client stays without a number and the check
            // passes.
            if (String.IsNullOrWhiteSpace(client.Number)) return true;

            // A successful claim for this client's id means no other client blocks the number, so
            // no question is needed.
            if (NumberGenerator.Instance.ClaimClientNumber(client.Number, client.Id)) return true;

            // The claim failed, so the names of the other clients holding this number are
            // collected for the warning text.
            string wieHeeftAl = GetClientNamesWithFollowingNumber(client.Number, client.Id);


            // Returns true only when the user answers Yes and accepts a shared debtor number; No
            // gives false.
            return (DialogResult.Yes == MessageBox.Show(I.T("Het debiteurnummer '{0}' is reeds in gebruik. Weet u zeker dat u deze nieuwe relatie hetzelfde nummer wilt geven als {1}?", client.Number, wieHeeftAl), I.T("Debiteurnummer reeds in gebruik"), MessageBoxButtons.YesNo));
        }

        /// <summary>
        /// Returns possible clients that match this phone number as client phone number or contactpersoon phone number
        /// phone numbers are sanitized before comparing
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public static List<Client> GetClientsByPhoneNumber(string phoneNumber)
        {
            List<Client> result = new List<Client>();
            // The search number is sanitized once here, and each stored number is sanitized in the
            // loop, so both sides are compared in the same form.
            phoneNumber = StringTools.SanitizePhoneNumber(phoneNumber);

            using (var dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dataCommand.TableName = "ContactInformation";
                dataCommand.AddField("ContactInformationClientGUID");
                dataCommand.AddField("ContactInformationData");
                // Deleted contact information is excluded; phone and mobile entries of the client
                // and of its contact persons are both read.
                dataCommand.Where.AddWhere("ContactInformationIsDeleted", false);

                // Telefoonnummer bij klant of contactpersoon van klant
                dataCommand.Where.AddWhere("ContactInformationType", new List<ContactInformationTypeEnumeration> { ContactInformationTypeEnumeration.Phone, ContactInformationTypeEnumeration.Mobile }, DbFieldComparer.EqualTo);

                dataCommand.Execute();

                while (dataCommand.Read())
                {
                    string data = dataCommand.GetString("ContactInformationData");
                    // The match is done in memory after sanitizing, since the stored text may be
                    // formatted differently; a row with null data never matches.
                    if (phoneNumber.Equals(data == null ? null : StringTools.SanitizePhoneNumber(data)))
                    {
                        Guid clientId = dataCommand.GetGuid("ContactInformationClientGUID");
                        // Each matching row adds an entry, so a client with two matching numbers
                        // appears twice in the result.
                        result.Add(new Client(clientId));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Haal alle namen op van clienten zonder een gegeven id, die een gegeven nummer hebben.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="exceptId"></param>
        /// <returns></returns>
        public static string GetClientNamesWithFollowingNumber(string number, Guid exceptId)
        {
            // Reads every client carrying the number and then drops the one with the given id, so
            // the client being checked is not named against itself.
            ClientList allClients = new ClientList();

            var filter = new ClientFilter()
            {
                Number = number
            };

            allClients.ReadList(filter);

            var allNames = allClients.Where(client => (client.Id != exceptId)).Select(x => x.CompanyOrPersonFullName).ToList();
            // The remaining names are joined into one readable list with the translated word "en";
            // with no other clients the list is empty.
            return StringTools.CreateEnumerationText(allNames, I.T("en"));
        }

        public static IEnumerable<Client> FindRelationsByFamilyName(string familyName, int? roleNumber = null)
        {
            // The name is cleaned first, so hyphens and the filler words listed in CleanName do
            // not take part in the search.
            return FindRelationsByStringInColumn(ClientLogic.CleanName(familyName), "ClientsLastname", roleNumber);
        }

        public static IEnumerable<Client> FindRelationsByCompanyName(string companyName, int? roleNumber = null)
        {
            return FindRelationsByStringInColumn(ClientLogic.CleanName(companyName), "ClientsCompanyName", roleNumber);
        }

        /// <summary>
        /// An iterator: the command is only built when the caller starts enumerating, and it is
        /// disposed when enumeration ends or the enumerator is disposed.
        /// </summary>
        public static IEnumerable<Client> FindRelationsByStringInColumn(string searchFor, string inColumn, int? roleNumber = null)
        {
            // A null or blank search ends the sequence at once, without querying the database.
            if (string.IsNullOrWhiteSpace(searchFor)) yield break;

            using (IDbSelectCommand selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                selectCmd.TableName = "Clients";

                // The record information and data fields are selected as the client CRUD defines
                // them, so ReadFromSelectCommand below can fill ClientData from the row.
                ClientCrud.Instance.SetRecordInformationFields(selectCmd);
                ClientCrud.Instance.SetDataFields(selectCmd);

                selectCmd.Where.AddWhere("ClientsIsDeleted", false);
                // With a role number, only clients that appear in CaseForClient with that role are
                // kept.
                if (roleNumber != null)
                    selectCmd.Where.AddWhereIn("ClientsGUID", "CaseForClient", "CaseForClientClientGUID", new Condition { FieldName = "CaseForClientRole", Value = roleNumber.Value });

                // Each space-separated word adds its own contains-word condition on the column.
                foreach (string word in searchFor.Split(' '))
                {
                    selectCmd.Where.AddWhereContainsWord(inColumn, word);
                }

                selectCmd.Execute();

                // Reads one row per pass and yields it straight away, so rows are streamed to the
                // caller.
                while (ClientCrud.Instance.ReadFromSelectCommand(selectCmd, out var clientData))
                {
                    yield return new Client(clientData);
                }
            }
        }

        /// <summary>
        /// The name must not be null, because Replace is called on it directly.
        /// </summary>
        public static string CleanName(string name)
        {
            // vervang streepjes door spatie en verwijder de bekende woorden, hoofdletters worden gelaten
            return StringTools.RemoveWords(name.Replace('-', ' '), new string[] { "van", "de", "'t", "'s", "bv", "b.v.", "vof", "v.o.f.", "nv", "n.v.", "ua", "het", "von", "der" }).Trim();
        }


        public static string GetUrlForRouteFromCurrentLocation(string streetName, string streetNumber, string city)
        {
            // Parts are joined with '+', and spaces inside them are turned into '+' below; for
            // example "Main St", "5", "Town" gives "Main+St+5+Town".
            string adress = streetName + "+" + streetNumber + "+" + city;

            // Only a destination is given, so the route starts from the user's current location.
            return ("https://maps.apple.com/?daddr=" + adress + "&t=m")
                    .Replace(' ', '+');
        }

        public static string GetUrlForRouteFromOffice(string streetName, string streetNumber, string city)
        {
            // Without an office town setting the office cannot be used as start point, so a route
            // from the current location is returned instead.
            if (string.IsNullOrWhiteSpace(Configuration.Instance.GetSetting("OfficeTown")))
                return GetUrlForRouteFromCurrentLocation(streetName, streetNumber, city);

            // The start address is the configured office address and town joined with '+'.
            string officeAdress = Configuration.Instance.GetSetting("OfficeAddress") + "+" + Configuration.Instance.GetSetting("OfficeTown");
            string toAdress = streetName + "+" + streetNumber + "+" + city;

            return ("http://maps.apple.com/?saddr=" + officeAdress + "&daddr=" + toAdress + "&t=m")
                    .Replace(' ', '+');
        }






        /// <summary>
        /// Cached legal aid board client; once set, the getter returns it without going to the
        /// database again.
        /// </summary>
        private static Client _legalAidBoard;

        /// <summary>
        /// returns a client to link to the Raad van Rechtsbijstand, used to link to betalingenregelingen and toevoegingen
        /// </summary>
        public static Client LegalAidBoard
        {
            get
            {
                // Cached after the first successful load or creation.
                if (_legalAidBoard != null) return _legalAidBoard;

                try
                {
                    // First tries to load the record stored under the fixed id.
                    _legalAidBoard = new Client(LegalAidBoardId);
                }
                catch (Norlania.DataAccess.DataNotFoundException)
                {
                    // When no record exists under the fixed id, one is built with that id and
                    // fixed address data, and its debtor number comes from configuration.
                    _legalAidBoard = new Client(new ClientData()
                    {
                        RecordInformation = {Id = LegalAidBoardId},
                        CompanyName = {Value = "Raad voor Rechtsbijstand"},
                        Street = {Value = "Postbus"},
                        HouseNumber = {Value = "70503"},
                        PostalCode = {Value = "5201 CD"},
                        City = {Value = "'s-HERTOGENBOSCH"},
                        Country = {Value = "NL"},
                        Number = {Value=Configuration.Instance.GetSettingAsString("AccountingDefaultDebtorCodeCouncilLegalAid")}
                    });
                    // Saving under the fixed id means later loads find this record and do not
                    // create it again; any exception other than not-found is passed to the caller.
                    _legalAidBoard.Save();
                }

                return _legalAidBoard;
            }
        }

        /// <summary>
        /// Fixed id under which the legal aid board client is stored and looked up.
        /// </summary>
        public static readonly Guid LegalAidBoardId = new Guid("babb26a1-cd9d-42fd-93aa-dcc73f137c84");

        /// <summary>
        /// BSN nummer check - 9 cijfers en de elfproef
        /// </summary>
        /// <param name="bsn"></param>
        /// <returns></returns>
        public static bool CheckBsnNumber(string bsn)
        {
            if (bsn == null) return false;

            // Spaces and dots are removed first, so formatted input is accepted.
            bsn = bsn.Replace(" ", String.Empty).Replace(".", String.Empty);

            // An eight-digit number is padded with one leading zero, so it is checked as nine
            // digits.
            if (bsn.Length == 8) //zeker wijn voorvullen met 0 
                bsn = "0" + bsn;

            // After removing separators and padding, only nine characters that IsNumber accepts
            // get to the digit check.
            if (bsn.Length != 9 || !bsn.IsNumber()) return false;

            int check = 0;
            // The first eight digits get weights 9 down to 2; for "111222333" this gives
            // 9+8+7+12+10+8+9+6 = 69.
            for (int i = 0; i < 8; i++)
            {
                // elke cijfers vanaf links vermenigvuldigen met doorlopend aantal (9- positie)
                check += (9 - i) * bsn[i].ToNumber();
            }

            // het laatste cijfer aftrekken
            check -= bsn[8].ToNumber();

            // is de totaal deelbaar door 11
            return (check % 11 == 0);

        }



        /// <summary>
        /// Writes the selected clients to a spreadsheet with one header row and one row per client,
        /// in a column layout meant for a mail merge.
        /// </summary>
        public static void ExportToXlsxForMicrosoftWordMailMerge(Control controlForDialog, IEnumerable<Guid> clientIds)
        {
            var (success, fileName) = Tools.GetFileNameFromSaveFileDialog(controlForDialog, new DialogFilterBuilder { Excel = true });
            if (!success) return;
            // If an existing file at that path cannot be deleted, the export stops before anything
            // is generated.
            if (!PathTools.DeleteFile(fileName)) return;

            OnTopProgressMessage msg = new OnTopProgressMessage();
            msg.Text = I.T("Bezig met genereren van Excel-bestand . . .");
            msg.Show();
            // Lets the progress message paint before the export blocks the UI thread.
            Application.DoEvents();

            bool mustOpen = false;

            try
            {
                SolneTec.BusinessLayer.Export.XLSXExport.ExcelWorkbook excel = new Export.XLSXExport.ExcelWorkbook();
                // Keyed by column index; each list begins with the column's header and then gets
                // one entry per client, so all lists stay the same length.
                Dictionary<int, List<string>> allData = new Dictionary<int, List<string>>();
                string[] columnNames = { "Bedrijfsnaam", "Aanhef", "MwDhr", "Naam", "Straat", "Nummer", "Postcode", "Plaats", "Staat", "Land", "Email" };

                for (int index = 0; index < columnNames.Length; index++)
                {
                    allData.Add(index, new List<string> { columnNames[index] });
                }

                var filter = new ClientFilter
                {
                    ClientIds = clientIds,
                };
                foreach (var client in ClientWithContactInformationReader.ReadQuery(filter))
                {
                    allData[0].Add(client.CompanyFullName);
                    allData[1].Add(client.SalutationFemaleMale);
                    // The gender's salutation short form is given a capital first letter.
                    allData[2].Add(StringTools.CapitalizeFirstLetter(client.Gender.DhrMw));
                    allData[3].Add(client.FormalName);

                    // Address columns come from the client's mailing address rather than from a
                    // fixed address type.
                    var address = client.GetMailingAddress();
                    allData[4].Add(address.StreetName);
                    allData[5].Add(address.HouseNumber);
                    allData[6].Add(address.PostalCode);
                    allData[7].Add(address.City);
                    allData[8].Add(address.State);
                    allData[9].Add(address.Country);
                    allData[10].Add(client.GetFirstEmailAddress());
                }

                // vullen vanuit dictionary
                for (int i = 0; i < allData.Count; i++)
                {
                    for (int j = 0; j < allData[i].Count; j++)
                    {
                        string veld = allData[i][j];
                        excel.WriteCell(j, i, veld);
                    }
                }

                // Save takes the file name by reference, so the message and the open step below
                // use the name returned by Save.
                excel.Save(ref fileName);

                if (MessageBox.Show(I.T("Het bestand {0} is gegenereerd. Wilt u het bestand nu openen?", fileName), I.T("Exportbestand openen?"), MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The file is not opened here; it is opened only after the progress message is
                    // closed in the finally block.
                    mustOpen = true;
                }
            }
            catch (Exception exc)
            {
                // Walks down to the innermost exception, so the user sees the root error message
                // rather than a wrapper.
                while (exc.InnerException != null)
                {
                    exc = exc.InnerException;
                }
                MessageBox.Show(exc.Message, I.T("Fout bij maken van exportbestand"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The progress message is always hidden, closed and disposed, whether the export
                // worked or failed.
                msg.Hide();
                msg.Close();
                msg.Dispose();
            }

            // Set only when the save worked and the user chose Yes, so a failed export never tries
            // to open a file.
            if (mustOpen)
                PathTools.OpenFileWithDefaultApplication(fileName);
        }

        /// <summary>
        /// Writes one comma-separated line per email address, with quoted values and a header row,
        /// for import into a mailing list.
        /// </summary>
        public static void ExportToCsvForMailchimp(Control controlForDialog, IEnumerable<Guid> clientIds)
        {
            var (success, fileName) = Tools.GetFileNameFromSaveFileDialog(controlForDialog, new DialogFilterBuilder { Csv = true });
            if (!success) return;
            if (!PathTools.DeleteFile(fileName)) return;

            OnTopProgressMessage msg = new OnTopProgressMessage();
            msg.Text = I.T("Bezig met genereren van csv-bestand . . .");
            msg.Show();
            Application.DoEvents();

            bool mustOpen = false;

            try
            {
                CSVExporter csv = new CSVExporter(fileName);
                csv.Delimiter = ",";
                csv.WrapValuesAndHeadersWithQuotes = true;
                csv.ShowColumnNames = true;

                csv.AddCSVField("Email Address");
                csv.AddCSVField("First Name");
                csv.AddCSVField("Last Name");

                var filter = new ClientFilter
                {
                    ClientIds = clientIds,
                };

                foreach (var client in ClientWithContactInformationReader.ReadQuery(filter))
                {
                    // Falls back to the company name when the client has no last name; a client
                    // without email addresses adds no lines.
                    var lastName = String.IsNullOrEmpty(client.LastName) ? client.CompanyName : client.LastName;

                    // eerst alle mailadressen van de client
                    foreach (string emailAddress in client.GetEmailAddresses())
                    {
                        csv.AddCSVLine(new List<string> { emailAddress, client.FirstName, lastName });
                    }

                    // dan van alle contactpersonen
                    foreach (var contactPerson in client.ContactPersons)
                    {
                        // Each contact person gets its own last name, with the client's company
                        // name as the fallback.
                        lastName = String.IsNullOrEmpty(contactPerson.LastName) ? client.CompanyName : contactPerson.LastName;

                        foreach (var emailAddress in contactPerson.GetAllEmailAddresses())
                        {
                            csv.AddCSVLine(new List<string> { emailAddress, contactPerson.FirstName, lastName });
                        }
                    }
                }

                // The file is only written here, after all lines have been added.
                csv.SaveCSVFile();

                if (MessageBox.Show(I.T("Het bestand {0} is gegenereerd. Wilt u het bestand nu openen?", fileName), I.T("Exportbestand openen?"), MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    mustOpen = true;
                }
            }
            catch (Exception exc)
            {
                // As in the spreadsheet export, only the innermost error message is shown.
                while (exc.InnerException != null)
                {
                    exc = exc.InnerException;
                }
                MessageBox.Show(exc.Message, I.T("Fout bij maken van exportbestand"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                msg.Hide();
                msg.Close();
                msg.Dispose();
            }

            // Opens the file only after the progress message is gone, and only after a successful
            // save and a Yes answer.
            if (mustOpen)
                PathTools.OpenFileWithDefaultApplication(fileName);
        }
    }
}

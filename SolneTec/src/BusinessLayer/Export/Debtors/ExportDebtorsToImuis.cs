/*
 * Writes debtors as a tab-separated file in code page 1252 with no header row, plus a settings
 * file beside it with the .msk extension that names the data file and lists its columns.
 * CreateExportFile configures the exporter, adds one line per client from GetClientList, saves the
 * data file and then writes the settings file. Each line from CreateCsvLine holds 20 values,
 * matching the count given to the exporter and the 20 column names in the settings file, so adding
 * or removing a value means changing all three.
 */
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public class ExportDebtorsToImuis : ExportDebtorsToAccountingSystem
    {
        /// <summary>
        /// Shared by the data file and the settings file, so both use the same encoding.
        /// </summary>
        private readonly Encoding _encoding = Encoding.GetEncoding(1252);

        public override void CreateExportFile()
        {
            var csvExporter = new CSVExporter(_fileName);
            csvExporter.CharacterEncoding = _encoding;
            csvExporter.Delimiter = "\t";
            csvExporter.ShowColumnNames = false;
            csvExporter.SetExporterFields(20);
            CreateLines(csvExporter);
            csvExporter.SaveCSVFile();
            SaveSettingFile();
        }

        private void SaveSettingFile()
        {
            // Same path as the data file with only the extension swapped, e.g. debtors.txt becomes
            // debtors.msk.
            var msk = Path.ChangeExtension(_fileName, ".msk");
            var sb = new StringBuilder();

            sb.AppendLine("[SETTINGS]");
            sb.AppendLine("FILETYPE=TAB");
            sb.AppendLine("MAXWARNINGS=5000");
            sb.AppendLine("MAXERRORS=5000");
            sb.AppendLine("BOOLEANTRUE=J");
            sb.AppendLine("BOOLEANFALSE=N");
            sb.AppendLine("FORMATDATE=5");
            sb.AppendLine("FORMATFLOAT=5");
            sb.AppendLine("IMPORTPATH=<IMPORTPATH>");
            sb.AppendLine("EXPORTPATH=<EXPORTPATH>");
            sb.AppendLine("IMPORTDLLFILE=");
            sb.AppendLine("EXPORTDLLFILE=");
            sb.AppendLine("MESSAGES=1");
            sb.AppendLine("ESCAPEDSTRINGS=0");
            sb.AppendLine("QUOTEDSTRINGS=0");
            sb.AppendLine("BACKUP=0");
            sb.AppendLine("REMOVEFILE=0");
            sb.AppendLine("TIMELOG=0");
            sb.AppendLine("READONLY=0");
            sb.AppendLine("HEADER=0");
            sb.AppendLine("IGNOREHEADER=0");
            sb.AppendLine("CUSTOM=1");
            sb.AppendLine("[FILES]");

            // Only the data file's name, without its folder, goes into this mapping line, and the
            // column order listed here must match the order of values built in CreateCsvLine.
            sb.AppendFormat("5={0},DEB,Debiteuren,INSERTORUPDATE,NOBUF,NR,ZKSL,NAAM,NAAM2,ADRES,POSTCD,PLAATS,LAND -r\"ZKSL\",TEL,FAX,MOBIEL,EMAIL,BNKIBAN,BNKBNKREK,GIROIBAN,BNKGIRO,BETCOND -r\"NR\",SLUITREK -r\"NR\",BTWPL,BTWNR", Path.GetFileName(_fileName));
            using (var writer = new StreamWriter(msk, false, _encoding))
            {
                writer.Write(sb.ToString());
                writer.Close();
            }
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            var clientList = GetClientList();
            foreach (var client in clientList)
            {
                csvExporter.AddCSVLine(CreateCsvLine(client));
            }
        }

        private List<string> CreateCsvLine(Client client)
        {
            var csvLine = new List<string>();

            #region Basic data
            //now it is a string!
            csvLine.Add(client.Number.StripAllNonDigits());

            // For a private person the formal name is used; for a company, the company full name
            // with the last name appended after a comma when present, e.g. 'Acme BV' and 'Jansen'
            // give 'Acme BV, Jansen', handed to CreateValidString with a limit of 20.
            if (string.IsNullOrEmpty(client.CompanyName))
            {
                csvLine.Add(CreateValidString(client.FormalName, 20));
            }
            else
            {
                if (string.IsNullOrEmpty(client.LastName))
                {
                    csvLine.Add(CreateValidString(client.CompanyFullName, 20));
                }
                else
                {
                    csvLine.Add(CreateValidString(client.CompanyFullName + ", " + client.LastName, 20));
                }
            }

            // The address head is split on carriage returns, and only the first two parts are
            // used, e.g. 'Sales\rFloor 2\rRoom 5' yields 'Sales' and 'Floor 2'. A missing second
            // part or an empty head still adds empty values, so the line stays at 20 columns.
            if (!string.IsNullOrEmpty(client.AddressHead))
            {
                var adresses = client.AddressHead.Split('\r');
                csvLine.Add(CreateValidString(adresses[0], 50));
                if (adresses.Length > 1)
                {
                    csvLine.Add(CreateValidString(adresses[1], 50));
                }
                else
                {
                    csvLine.Add(string.Empty);
                }
            }
            else
            {
                csvLine.Add(string.Empty);
                csvLine.Add(string.Empty);
            }

            csvLine.Add(CreateValidString(client.StreetName + " " + client.HouseNumber, 50));
            csvLine.Add(CreateValidString(client.PostalCode.StripAllSpaces().ToUpperInvariant(), 8));
            csvLine.Add(CreateValidString(client.City, 24));
            var country = client.CountryClass.Code;
            csvLine.Add(country);
            #endregion Basic data

            #region Contact data
            csvLine.Add(client.GetFirstPhoneNumber());
            csvLine.Add(client.GetFirstFaxNumber());
            csvLine.Add(client.GetFirstMobileNumber());
            csvLine.Add(client.GetFirstEmailAddress());
            #endregion Contact data

            #region Bankdata
            // The four bank columns and two payment columns are sent empty but must remain so that
            // the VAT values land in the last two positions.
            csvLine.Add(string.Empty);
            csvLine.Add(string.Empty);
            csvLine.Add(string.Empty);
            csvLine.Add(string.Empty);
            #endregion Bankdata

            #region Payment Data
            csvLine.Add(string.Empty);
            csvLine.Add(string.Empty);
            #endregion Payment Data

            #region Vat Data
            // The VAT code is 'U' when the client is outside the EU and pays no VAT, 'I' for no
            // VAT otherwise, and 'B' in every other case; OutsideEU alone without NoVat still
            // gives 'B'.
            if (client.OutsideEU && client.NoVat)
            {
                csvLine.Add("U");
            }
            else if (client.NoVat)
            {
                csvLine.Add("I");
            }
            else
            {
                csvLine.Add("B");
            }
            var vat = client.VatNumber;
            // The country code is prefixed unless the number already starts with it, e.g. country
            // 'NL' and '123456789B01' give 'NL123456789B01'; an empty VAT number stays empty.
            if (!string.IsNullOrEmpty(vat) && !vat.StartsWith(country))
            {
                vat = country + vat;
            }
            csvLine.Add(CreateValidString(vat, 15));
            #endregion Vat Data

            return csvLine;
        }
    }
}

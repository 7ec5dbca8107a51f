/*
 * Writes the client list as a comma-separated file with every value quoted and no header row, in a
 * fixed 53-column layout. CreateExportFile declares 53 unnamed fields and then adds one line per
 * client. CreateCsvLine copies client data into a FmutaLine, and FmutaLine.ToList turns it into
 * the positional value list, capping each text field at its column's maximum length. Columns with
 * no source data are sent as null entries so that later values, such as the VAT number in the last
 * column, keep their positions.
 */
using Norlania.Library.DataTypes;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.Enumerations;
using Client = SolneTec.BusinessLayer.Entities.Client;

namespace SolneTec.BusinessLayer.Export.Debtors
{
    public class ExportDebtorsToFmuta : ExportDebtorsToAccountingSystem
    {
        /// <summary>
        /// Must equal the number of entries FmutaLine.ToList returns, since the declared fields and
        /// the line values are matched by position.
        /// </summary>
        private const int _columnCount = 53;

        public override void CreateExportFile()
        {
            CSVExporter csvExporter = new(_fileName);
            csvExporter.Delimiter = ",";
            csvExporter.ShowColumnNames = false;
            csvExporter.WrapValuesAndHeadersWithQuotes = true;

            SetExporterFields(csvExporter);
            CreateLines(csvExporter);

            csvExporter.SaveCSVFile();
        }

        protected void SetExporterFields(CSVExporter csvExporter)
        {
            // The field names are empty because the header row is switched off. The loop only sets
            // how many columns each line has.
            for (var i = 0; i < _columnCount; i++)
                csvExporter.AddCSVField(string.Empty);
        }

        protected void CreateLines(CSVExporter csvExporter)
        {
            foreach (Client client in GetClientList())
                csvExporter.AddCSVLine(CreateCsvLine(client));
        }

        private List<string> CreateCsvLine(Client client)
        {
            var line = new FmutaLine();
            line.Debiteur = client.Number;
            // For a company, the company's full name is the main name, the person's full name is
            // the contact, and the company name is the search code. For a person, only the full
            // name and, as search code, the last name are filled.
            if (client.IsCompany)
            {
                line.Naam = client.CompanyFullName;
                line.Contactpersoon = client.FullName;
                line.Zoekcode = client.CompanyName;
            }
            else
            {
                line.Naam = client.FullName;
                line.Zoekcode = client.LastName;
            }
            line.ManVrouwOnbekend = client.Gender;
            // The trim drops the trailing space when the house number is empty.
            line.Adresregel1 = (client.StreetName + " " + client.HouseNumber).Trim();
            line.Postcode = client.PostalCode;
            line.Plaats = client.City;
            line.Land = client.CountryClass.Code;
            line.BtwNummer = client.VatNumber;
            return line.ToList();
        }

        /// <summary>
        /// Holds one Fmuta debtor line by field name. ToList fixes each field's column position and
        /// maximum length.
        /// </summary>
        private class FmutaLine
        {
            public string Debiteur;
            public string Naam;
            public string Adresregel1;
            public string Adresregel2;
            public string Postcode;
            public string Plaats;
            public string Land;
            public string Zoekcode;
            public string Telefoonnummer;
            public string Contactpersoon;
            public Gender ManVrouwOnbekend;
            public string Predicaatcode;
            public string Initialen;
            public string BtwNummer;

            public List<string> ToList()
            {
                // Entries are positional: 15 leading values, 37 null placeholders, then the VAT
                // number as the 53rd and last column.
                return new()
                {
                    Debiteur.CutStringOnMaxLength(20),
                    Naam.CutStringOnMaxLength(50),
                    Adresregel1.CutStringOnMaxLength(30),
                    Adresregel2.CutStringOnMaxLength(30),
                    Postcode.CutStringOnMaxLength(8),
                    Plaats.CutStringOnMaxLength(30),
                    Land.CutStringOnMaxLength(3)
                ,
                    Zoekcode.CutStringOnMaxLength(6),
                    null
                ,
                    Telefoonnummer.CutStringOnMaxLength(15)
                ,
                    null
                ,
                    Contactpersoon.CutStringOnMaxLength(30),
                    ManVrouwOnbekend?.MVO ?? "O",
                    Predicaatcode.CutStringOnMaxLength(4),
                    Initialen.CutStringOnMaxLength(10)
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    null
                ,
                    BtwNummer.CutStringOnMaxLength(20)
                };
            }
        }
    }
}

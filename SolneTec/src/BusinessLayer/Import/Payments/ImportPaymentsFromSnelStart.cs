/*
 * Imports payments from a SnelStart CSV export. The raw first line is compared with the header
 * line of each known layout, and the matching processor reads the data rows into its own record
 * type. The processor then saves a payment for each row that has a date and a positive credit,
 * against every final invoice with that row's invoice number. A payment is skipped if one with the
 * same invoice, amount and date already exists. An unrecognised header shows the accepted header
 * lines and imports nothing.
 */
using CsvHelper.Configuration;
using CsvHelper;
using CsvHelper.TypeConversion;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using Internationalization;

namespace SolneTec.BusinessLayer.Import.Payments
{
    public class ImportPaymentsFromSnelStart : IImportPayments
    {
        public string Filename { get; set; }
        public int CountSuccesfulImportedPayments { get; private set; }

        public void ImportPayments()
        {
            // Reset so an early return for an unknown header leaves the count at 0.
            CountSuccesfulImportedPayments = 0;

            using (var reader = new StreamReader(Filename))
            {
            // The raw first line is kept for choosing the layout. The stream is then rewound, and
            // the reader's buffer discarded, so CsvReader starts again at the header instead of at
            // text that was already buffered.
            var headerLine = reader.ReadLine();
            reader.BaseStream.Position = 0;
            reader.DiscardBufferedData();
            // en-US governs default conversions, such as the 2014 layout's decimal Debet and
            // Credit. The 2018 and 2019 amounts stay text and are parsed later with Dutch
            // formatting.
            var csvReader = new CsvReader(reader, new CultureInfo("en-US"));
            csvReader.Configuration.Delimiter = ",";
            var cache = csvReader.Configuration.TypeConverterOptionsCache;

            // Nullable dates use a day-month-year pattern, so "5-3-2019" becomes 5 March 2019.
            cache.AddOptions<DateTime?>(new TypeConverterOptions()
            {
                Formats = new[] { "d-M-yyyy" }
            });
            // The renames let these columns bind to the properties Btw and BtwControle.
            // "Btw-controle" does not contain "Btw-%", so the two replacements do not interfere.
            csvReader.Configuration.PrepareHeaderForMatch = (header, index) => header.Replace("Btw-%", "Btw").Replace("Btw-controle", "BtwControle"); // the % sign gives rise to an error;

            // Read followed by ReadHeader consumes the header row, so each later Read in
            // ReadRecords returns a data row.
            csvReader.Read();
            csvReader.ReadHeader();

            var snelStartProcessors = new List<ISnelStartProcessor>()
            {
                new SnelStart2014Processor(),
                new SnelStart2018Processor(),
                new SnelStart2019Processor()
            };

            // string.Equals is an exact ordinal comparison, so extra spaces, another column order
            // or another letter case give no match.
            var snelStartProcessor = snelStartProcessors.SingleOrDefault(p => p.HeaderLine.Equals(headerLine));
            if (snelStartProcessor == null)
            {
                MessageBox.Show(
                    I.T("Onverwacht CSV-formaat. De eerste regel moet overeenkomen met een van onderstaande kopregels:")
                    + Environment.NewLine + string.Join(Environment.NewLine, snelStartProcessors.Select(p => p.HeaderLine)),
                    I.T("Onverwacht CSV-formaat."));
                return;
            }

            // All rows are read before any is processed, so a conversion error while reading stops
            // the import before any payment is saved.
            snelStartProcessor.ProcessRecords(snelStartProcessor.ReadRecords(csvReader));

            CountSuccesfulImportedPayments = snelStartProcessor.CountSuccesfulImportedPayments;
            }
        }

        /// <summary>
        /// Properties bind to columns by header name. Debet and Credit are decimals converted under
        /// en-US.
        /// </summary>
        public class CsvRecord2014
        {
            public string Omschrijving { get; set; }
            public string NummerOmschrijving { get; set; }
            public string Dagboek { get; set; }
            public System.DateTime? Datum { get; set; }
            public string Boekstuk { get; set; }
            public string OmschrijvingSub { get; set; }
            public decimal Debet { get; set; }
            public decimal Credit { get; set; }
            public string Factuurnummer { get; set; }

        }

        /// <summary>
        /// Amounts are kept as text and parsed with Dutch number formatting during processing. Btw
        /// receives the renamed "Btw-%" column.
        /// </summary>
        public class CsvRecord2019
        {
            public string Dagboek { get; set; }
            public string Dagboeknaam { get; set; }
            public System.DateTime? Datum { get; set; }
            public string Omschrijving { get; set; }
            public string Factuurnummer { get; set; }
            public string Debet { get; set; }
            public string Credit { get; set; }
            public string Saldo { get; set; }
            public string Cumulatief { get; set; }
            public string Btw { get; set; }
        }

        /// <summary>
        /// Derives from CsvRecord2019 so the shared processing can cast records of both layouts to
        /// CsvRecord2019. It adds the two extra 2018 columns.
        /// </summary>
        public class CsvRecord2018 : CsvRecord2019
        {
            public bool BtwControle { get; set; }
            public bool Gemarkeerd { get; set; }
        }

        /// <summary>
        /// HeaderLine selects the processor, ReadRecords must run before ProcessRecords, and the
        /// count is meaningful only after ProcessRecords.
        /// </summary>
        interface ISnelStartProcessor
        {
            string HeaderLine { get; }
            IList<object> ReadRecords(CsvReader reader);
            void ProcessRecords(IList<object> records);
            int CountSuccesfulImportedPayments { get; }
        }

        abstract private class SnelStartProcessor {
            /// <summary>
            /// Reads rows until the end of the file and boxes each one as object, so the interface
            /// can stay non-generic while each processor picks its record type.
            /// </summary>
            public IList<object> ReadRecords<R>(CsvReader reader)
            {
                var records = new List<object>();
                while (reader.Read())
                {
                    records.Add(reader.GetRecord<R>());
                }
                return records;
            }

            public int CountSuccesfulImportedPayments { get; protected set; } 
        }

        private class SnelStart2014Processor : SnelStartProcessor, ISnelStartProcessor
        {
            public string HeaderLine
            {
                get => "Omschrijving,NummerOmschrijving,Dagboek,Datum,Boekstuk,OmschrijvingSub,Debet,Credit,Factuurnummer";
            }

            public IList<object> ReadRecords(CsvReader reader)
            {
                return ReadRecords<CsvRecord2014>(reader);
            }


            /// <summary>
            /// The Credit column is the payment amount; rows with a Debet only have a Credit of 0
            /// and are filtered out.
            /// </summary>
            public void ProcessRecords(IList<object> records)
            {
                CountSuccesfulImportedPayments = 0;

                // filter regels zonder datum of met een creditbedrag 0 weg
                foreach (CsvRecord2014 record in records.Cast<CsvRecord2014>().Where(record => record.Datum != null && record.Credit > 0))
                {
                    var invoiceFilter = new InvoiceFilter()
                    {
                        Number = record.Factuurnummer
                    };

                    var invoices = new FinalInvoiceList();
                    invoices.ReadList(invoiceFilter);

                    foreach (var invoice in invoices)
                    {
                        var payment = new Payment();
                        payment.Amount = record.Credit;
                        // The cast cannot fail here because rows with a null Datum were filtered
                        // out above.
                        payment.Date = (DateTime)record.Datum;
                        payment.Memo = record.Dagboek + " " + record.OmschrijvingSub;
                        payment.InvoiceId = invoice.Id;

                        // Same invoice, same amount, same single day: a match means the payment is
                        // already recorded and is not saved again.
                        var filter = new PaymentFilter()
                        {
                            InvoiceId = invoice.Id,
                            Amount = payment.Amount,
                            FromDate = payment.Date,
                            ToDate = payment.Date
                        };

                        var list = new PaymentList();
                        list.ReadList(filter);
                        if (list.Count == 0)
                        {
                            payment.Save(); // only save if there is not yet exactly te same payment.
                            CountSuccesfulImportedPayments++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Differs from the 2019 processor only in header line and record type. The processing
        /// itself is inherited.
        /// </summary>
        private class SnelStart2018Processor : SnelStart2018and2019Processor, ISnelStartProcessor
        {
            public string HeaderLine
            {
                get => "Dagboek,Dagboeknaam,Datum,Omschrijving,Factuurnummer,Debet,Credit,Saldo,Cumulatief,Btw-%,Btw-controle,Gemarkeerd";
            }

            public IList<object> ReadRecords(CsvReader reader)
            {
                return ReadRecords<CsvRecord2018>(reader);
            }
        }

        private class SnelStart2019Processor : SnelStart2018and2019Processor, ISnelStartProcessor
        {
            public string HeaderLine
            {
                get => "Dagboek,Dagboeknaam,Datum,Omschrijving,Factuurnummer,Debet,Credit,Saldo,Cumulatief,Btw-%";
            }

            public IList<object> ReadRecords(CsvReader reader)
            {
                return ReadRecords<CsvRecord2019>(reader);
            }
        }

        /// <summary>
        /// Shared processing for the 2018 and 2019 layouts, which both arrive as CsvRecord2019
        /// instances.
        /// </summary>
        private class SnelStart2018and2019Processor : SnelStartProcessor
        {
            public void ProcessRecords(IList<object> records)
            {
                CountSuccesfulImportedPayments = 0;

                // nl-NL uses a comma for decimals and a period for thousands, so "1.234,56" parses
                // as 1234.56.
                System.Globalization.NumberFormatInfo dutchNumberFormat = new System.Globalization.CultureInfo(
                "nl-NL", false).NumberFormat;

                // filter regels zonder datum of met een creditbedrag 0 weg
                foreach (CsvRecord2019 record in records.Cast<CsvRecord2019>().Where(x => x.Datum != null && !string.IsNullOrEmpty(x.Credit) && decimal.Parse(x.Credit, dutchNumberFormat) > 0))
                {

                    // Only rows with a date and a non-empty Credit above zero reach here. A Credit
                    // that cannot be parsed makes decimal.Parse throw, which ends the import
                    // partway, with earlier rows already saved.
                    var invoiceFilter = new InvoiceFilter()
                    {
                        Number = record.Factuurnummer
                    };

                    var invoices = new FinalInvoiceList();
                    invoices.ReadList(invoiceFilter);

                    foreach (var invoice in invoices)
                    {
                        var payment = new Payment();
                        payment.Amount = decimal.Parse(record.Credit, dutchNumberFormat);
                        payment.Date = (DateTime)record.Datum;
                        // The memo joins the journal code, journal name and description, separated
                        // by spaces.
                        payment.Memo = record.Dagboek + " " + record.Dagboeknaam + " " + record.Omschrijving;
                        payment.InvoiceId = invoice.Id;

                        var filter = new PaymentFilter()
                        {
                            InvoiceId = invoice.Id,
                            Amount = payment.Amount,
                            FromDate = payment.Date,
                            ToDate = payment.Date
                        };

                        var list = new PaymentList();
                        list.ReadList(filter);
                        // No existing payment for this invoice with this amount on this date, so
                        // this row is new and gets saved.
                        if (list.Count == 0)
                        {
                            payment.Save(); // only save if there is not yet exactly te same payment.
                            CountSuccesfulImportedPayments++;
                        }
                    }
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Import
{
    /// <summary>
    /// Reads a fixed-width payment file. A line that is too short or malformed is skipped; a file
    /// that cannot be read yields an empty list.
    /// </summary>
    public sealed class ADFImporter
    {
        private List<PaymentRow> _rows;
        public ADFImporter(string path)
        {
            try
            {
                _rows = new List<PaymentRow>();
                using (System.IO.StreamReader rd = new System.IO.StreamReader(path))
                {
                    while (rd.Peek() >= 0)
                    {
                        string row = rd.ReadLine();
                        if (row != null)
                        {
                          try
                          {
                            var item = new PaymentRow();
                            // Fixed column positions: the date is at 165–174, the invoice
                            // reference at 175–189, the amount at 301–316 and the memo at 0–49. A
                            // shorter line throws and is skipped.
                            string date = row.Substring(165, 10).Trim();

                            try
                            {
                                item.PaymentDate = DateTime.ParseExact(date, "ddMMyyyy", CultureInfo.InvariantCulture);
                            }
                            catch (FormatException)
                            {
                                // Second date format, tried when the compact form fails; a failure
                                // here skips the line.
                                item.PaymentDate = DateTime.ParseExact(date, "d-M-yyyy", CultureInfo.InvariantCulture);
                            }

                            // The amount is in cents with all non-digits removed, so any sign is
                            // lost; "001234" becomes 12.34. Values above int.MaxValue cents throw.
                            item.PaymentAmount = 
                                int.Parse(StringTools.StripAllNonDigits(row.Substring(301, 16).Trim()))
                                / (decimal)100;
                            // Zero-amount lines are skipped.
                            if (item.PaymentAmount == decimal.Zero)
                            {
                                continue;
                            }

                            string paymentInvoiceNumber = row.Substring(175, 15).Trim();
                            // Keeps the part before the first '/', or the whole reference without one.
                            int slash = paymentInvoiceNumber.IndexOf('/');
                            item.PaymentInvoiceNumber = slash < 0 ? paymentInvoiceNumber : paymentInvoiceNumber.Substring(0, slash);
                            item.PaymentMemo = row.Substring(0, 20).Trim() + "," + row.Substring(20, 30).Trim();

                            _rows.Add(item);
                          }
                          catch (Exception)
                          {
                            // A short or malformed line is skipped; the other lines still count.
                          }
                        }
                    }
                }
            }
            catch (Exception)
            {
                _rows.Clear();
            }
        }

        public ReadOnlyCollection<PaymentRow> Rows => _rows.AsReadOnly();
    }
}

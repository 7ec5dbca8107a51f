/*
 * Abstract base that holds the settings shared by accounting-system exports. These are the date
 * range, employee and company IDs, invoice IDs, output file name and the anonymisation flag, plus
 * currency and office structure read from configuration when an instance is created. Subclasses
 * implement CreateExportFile and use the protected helpers to format values and build file names.
 * GeneratedFiles reports the output: the _generatedFiles list when it has been set, otherwise the
 * single file name, otherwise nothing.
 */
using SolneTec.BusinessLayer.Export.Invoices;
using Norlania.Library;
using Norlania.Library.DataTypes;
using System.Collections.Generic;
using System;
using System.IO;

namespace SolneTec.BusinessLayer.Export
{
    public abstract class ExportToAccountingSystem
    {
        protected DateTime _startDate;
        protected DateTime _endDate;
        protected IEnumerable<Guid> _invoiceIds;
        protected string _fileName;
        protected List<string> _generatedFiles;
        /// <summary>
        /// Field initializers run on construction, so the currency and structure are read once per
        /// instance.
        /// </summary>
        protected readonly DatabaseLayer.Enumerations.Currency _currency = Configuration.Instance.GetSettingAsCurrency("InvoiceCurrency");
        /// <summary>
        /// Falls back to 0 when the setting is absent, then cast to CompanyStructure.
        /// </summary>
        protected Configuration.CompanyStructure _structure = (Configuration.CompanyStructure)Configuration.Instance.GetSettingAsByte("OfficeStructure", 0);

        protected bool _anonimizeData;

        /// <summary>
        /// Stays Guid.Empty until a caller sets EmployeeId or CompanyId.
        /// </summary>
        protected Guid _employeeId = Guid.Empty;
        protected Guid _companyId = Guid.Empty;

        #region abstract methods
        public abstract void CreateExportFile();
        #endregion

        #region properties
        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }
        public Guid EmployeeId
        {
            get { return _employeeId; }
            set { _employeeId = value; }
        }
        public Guid CompanyId
        {
            get { return _companyId; }
            set { _companyId = value; }
        }
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        public bool AnonimizeData
        {
            get { return _anonimizeData; }
            set { _anonimizeData = value; }
        }
        public IEnumerable<string> GeneratedFiles
        {
            get
            {
                // A non-null list wins even when empty; otherwise a set _fileName gives a
                // one-element sequence.
                if (_generatedFiles != null)
                    return _generatedFiles;

                if (!string.IsNullOrEmpty(_fileName))
                    return new string[] { _fileName };

                return new string[] { };
            }
        }
        public IEnumerable<Guid> InvoiceIds
        {
            get
            {
                return _invoiceIds;
            }
            set
            {
                _invoiceIds = value;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Removes every double quote, shortens the text with StringTools.CutStringOnMaxLength,
        /// then wraps it in quotes, so the result can be two characters longer than maxLenght. Null
        /// or empty gives a pair of quotes. Because the result starts and ends with a quote,
        /// CSVExporter does not wrap it again.
        /// </summary>
        protected string CreateValidString(string str, int maxLenght)
        {
            if (!string.IsNullOrEmpty(str))
            {
                var csvString = str.Replace("\"", string.Empty);
                csvString = StringTools.CutStringOnMaxLength(csvString, maxLenght);
                return "\"" + csvString + "\"";
            }
            return "\"\"";
        }
        protected string AddSufixToFileName(string sufix, string filename)
        {
            var trimmed = Path.GetFileNameWithoutExtension(filename).Trim();

            // The suffix is added only once; calling this twice with "_2" on inv.csv still gives
            // inv_2.csv.
            if (!trimmed.EndsWith(sufix))
                trimmed += sufix;

            // Keeps the directory and the extension, using ".xml" when there is none; C:\out\inv
            // with "_2" becomes C:\out\inv_2.xml.
            return Path.ChangeExtension(Path.Combine(Path.GetDirectoryName(filename), trimmed), string.IsNullOrWhiteSpace(Path.GetExtension(filename)) ? ".xml" : Path.GetExtension(filename));
        }
        #endregion
    }
}

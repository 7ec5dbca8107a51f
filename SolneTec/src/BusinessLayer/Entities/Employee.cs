using System;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.DatabaseLayer.DataQueryReaders;
using Norlania.BusinessLogic;
using SolneTec.BusinessLayer.Entities.Lists;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Internationalization;

using System.Drawing;
using System.IO;
using Norlania.DataAccess.DataCommands;
using Norlania.DataAccess.AbstractClasses;
using System.Drawing.Imaging;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// Represents a jurist, advocaat or lid.
    /// </summary>
    public class Employee : User, IBusinessObject, IDeletableBusinessObject, ILetterSender
    {
        /// <summary>
        /// Shared sentinel for "no signature"; WriteSignature checks it by reference, so it must
        /// never be replaced or edited.
        /// </summary>
        private static Bitmap _emptySignature = new Bitmap(100, 50);

        private EmployeeData _data;

        private Image _signature;
        private Image _originalSignature;

        /// <summary>
        /// Irregular experience factors for this employee, loaded lazily and reset when the
        /// factors-changed event fires.
        /// </summary>
        private ICollection<RecofaEmployeeFactorsData> _recofaFactors;
        /// <summary>
        /// Cached for name checks in Validate and Save; not reloaded during this instance's life.
        /// </summary>
        private EmployeeList _allEmployees;

        /// <summary>
        /// Instantiates a new instance.
        /// </summary>
        public Employee() { _data = new EmployeeData(); _data.IsActive.Value = true; }
        /// <summary>
        /// Instantiates an existing employee.
        /// </summary>
        /// <param name="id">The emloyee Id</param>
        public Employee(Guid id)
        {
            _data = EmployeeCrud.Instance.Read(id);
        }

        /// <summary>
        /// Instantiates an employee from the given data.
        /// </summary>
        /// <param name="data">The data backing.</param>
        public Employee(EmployeeData data)
        {
            _data = data;
        }

        /// <summary>
        /// The data of this business object.
        /// </summary>
        protected override IUserData Data { get => (IUserData)_data; set => _data = (EmployeeData)value; }

        /// <summary>
        /// Always true for this object.
        /// </summary>
        public override bool IsBillableUser => true;

        /// <summary>
        /// Returns validation for deleting.
        /// </summary>
        public DataValidation DeleteValidation()
        {
            DataValidation validation = new DataValidation();
            CaseFilter filter = new CaseFilter();
            filter.EmployeeId = this.Id;
            filter.CasePhase = SolneTec.DatabaseLayer.Enumerations.CasePhase.PhaseOpen;
            CaseList cases = new CaseList();
            cases.ReadList(filter);
            // Open cases give a question rather than an error, so an employee with cases can still
            // be deactivated.
            if (cases.Count > 0)
            {
                validation.AddMessage(I.T("Er staan nog {0} open dossiers op naam van {1}.", cases.Count, FullName),
                    DataValidationEnumeration.DataWarning);
            }
            

            // A warning is accepted here too, so the confirmation is added after the open-cases
            // warning.
            if (validation.Validation == DataValidationEnumeration.DataOK || validation.Validation == DataValidationEnumeration.DataWarning)
            {
                validation.AddMessage(I.T("Weet u zeker dat u deze advocaat/medewerker '{0}' wilt verwijderen?", this.FullName),
                    DataValidationEnumeration.DataWarning);
            }
            return validation;
        }

        /// <summary>
        /// Soft delete: only marks the record inactive, and goes through Save with its name check.
        /// </summary>
        public void Delete()
        {
            _data.IsActive.Value = false;

            Save();
        }


        /// <summary>
        /// Reactivate inactive Employee
        /// </summary>
        public void Reactivate()
        {
            _data.IsActive.Value = true;

            Save();
        }
        /// <summary>
        /// Saves this Employee to the database.
        /// </summary>
        public void Save()
        {
            // Saving a new employee whose full name matches an inactive one reactivates that
            // record instead of writing a duplicate; the new data and signature are then not
            // written.
            Employee inactiveEmployeeWithSameName = GetInactiveEmployeeWithSameName();

            if (_data.RecordInformation.NewData && inactiveEmployeeWithSameName != null)
            {
                inactiveEmployeeWithSameName.Reactivate();
            }
            else
            {
                EmployeeCrud.Instance.Write(_data);
                WriteSignature();
            }
            //alle gecachede rapportages worden leeggemaakt, daar staan verjaringen in die worden herberekend
            DatabaseLayer.DataQueryReaders.CaseWithClientReader.CleanCache();
        }

        private Employee GetInactiveEmployeeWithSameName()
        {
            // Name match is exact and case-sensitive via String.Equals.
            return GetAllEmployees().FirstOrDefault(employee =>
                employee.Id != Id &&
                employee.FullName.Equals(FullName) &&
                employee.IsActive == false
            );
        }

        /// <summary>
        /// Reads an employee from database.
        /// </summary>
        /// <param name="id">The unique person Id.</param>
        public void Open(Guid id)
        {
            _data = EmployeeCrud.Instance.Read(id);
        }
        /// <summary>
        /// Validates this object.
        /// </summary>
        /// <returns>A <see cref="DataValidation">DataValidation</see> instance</returns>
        public DataValidation Validate()
        {
            DataValidation dataValidation = new DataValidation();
            if (String.IsNullOrEmpty(_data.Name.Value))
            {
                dataValidation.AddMessage(I.T("U heeft geen naam ingevuld."), DataValidationEnumeration.DataMissing);
            }
            if (!String.IsNullOrEmpty(_data.Email.Value) && !MailTools.IsValidEmailAddress(_data.Email.Value))
            {
                dataValidation.AddMessage(I.T("Het door u ingevoerde e-mailadres {0} is geen geldig e-mailadres.",
                    _data.Email.Value), DataValidationEnumeration.DataInvalid);
            }
            // Only active employees count as duplicates; inactive ones are handled by reactivation
            // in Save.
            if (GetAllEmployees().Any(employee =>
                employee.Id != Id &&
                employee.FullName.Equals(FullName) &&
                employee.IsActive == true
            ))
            {
                dataValidation.AddMessage(I.T("Advocaat en/of medewerker {0} is al ingevoerd.", FullName),
                    DataValidationEnumeration.DataInvalid);
            }

            dataValidation.ValidateMaxLength(EmployeeCrud.Instance, _data);
            return dataValidation;
        }

        /// <summary>
        /// Sets the data for this object.
        /// </summary>
        /// <param name="data">Must be a <see cref="EmployeeData">EmployeeData</see> type.</param>
        /// <exception cref="InvalidCastException">Thrown when a not valid type is given as data.</exception>
        public void SetData(Norlania.DataAccess.AbstractClasses.IData data)
        {
            _data = (EmployeeData)data;
        }
        /// <summary>
        /// Vat number.
        /// </summary>
        public string VatNumber { get => _data.VatNumber.Value; set => _data.VatNumber.Value = value; }
        /// <summary>
        /// The first bank account.
        /// </summary>
        public string BankAccount1 { get => _data.BankAccount1.Value; set => _data.BankAccount1.Value = value; }
        /// <summary>
        /// The second bank account.
        /// </summary>
        public string BankAccount2 { get => _data.BankAccount2.Value; set => _data.BankAccount2.Value = value; }
        /// <summary>
        /// The first bic.
        /// </summary>
        public string Bic1 { get => _data.Bic1.Value; set => _data.Bic1.Value = value; }
        /// <summary>
        /// The second bic.
        /// </summary>
        public string Bic2 { get => _data.Bic2.Value; set => _data.Bic2.Value = value; }
        /// <summary>
        /// The first iban.
        /// </summary>
        public string Iban1 { get => _data.Iban1.Value; set => _data.Iban1.Value = value; }
        /// <summary>
        /// The second iban.
        /// </summary>
        public string Iban2 { get => _data.Iban2.Value; set => _data.Iban2.Value = value; }
        /// <summary>
        /// The date of the first oath taken.
        /// </summary>
        public DateTime DateFirstOath { get => _data.DateFirstOath.Value; set => _data.DateFirstOath.Value = value; }
        /// <summary>
        /// If true this employee can be selected as
        /// a faillissementsmedewerker
        /// </summary>
        public bool IsFaillissementsmedewerker { get => _data.IsFaillissementsmedewerker.Value; set => _data.IsFaillissementsmedewerker.Value = value; }

        /// <summary>
        /// The trade register number.
        /// </summary>
        public string TradeRegisterNumber { get => _data.TradeRegisterNumber.Value; set => _data.TradeRegisterNumber.Value = value; }

        /// <summary>
        /// Name shown in the letters as sender.
        /// </summary>
        public string SenderName
        {
            get
            {
                if (String.IsNullOrEmpty(CompanyName))
                {
                    return FullName;
                }
                return CompanyName;
            }
        }

        /// <summary>
        /// Gets or sets the A-code.
        /// </summary>
        public string ACode { get => _data.ACode.Value; set => _data.ACode.Value = value; }
        /// <summary>
        /// Gets or sets the K-code.
        /// </summary>
        public string KCode { get => _data.KCode.Value; set => _data.KCode.Value = value; }

        /// <summary>
        /// Gets or sets the company name.
        /// </summary>
        public string CompanyName
        {
            get => _data.CompanyName.Value; set => _data.CompanyName.Value = value;
        }

        /// <summary>
        /// Gets or sets the web app users.
        /// </summary>
        public string WebAppUser
        {
            get => _data.WebAppUser.Value; set => _data.WebAppUser.Value = value;
        }

        /// <summary>
        /// Gets or sets the signature image.
        /// </summary>
        public Image Signature {
            get {
                // Reads lazily once; afterwards the cached image, or the empty sentinel, is
                // returned.
                if (_signature == null)
                {
                    ReadSignature();
                }
                return _signature;
            }
            set {
                // when given null image, set to empty signature entityimage
                _signature = value ?? _emptySignature;
            }
        }

        /// <summary>
        /// One Files row per employee, keyed by Id; a new employee's Id must be set before this key
        /// is used.
        /// </summary>
        private string SignatureFileKey => string.Format("Signature_{0}", Id);

        /// <summary>
        /// Read the signature image of this employee from the Files table
        /// </summary>
        private void ReadSignature()
        {
            if (ReadFileContent(out byte[] content))
            {
                using (MemoryStream stream = new MemoryStream(content))
                using (Image image = Image.FromStream(stream))
                {
                    _signature = new Bitmap(image);
                }
            }
            else
            {
                _signature = _emptySignature;
            }
            // Remembered as the loaded image so WriteSignature can detect an unchanged signature
            // by reference.
            _originalSignature = _signature;
        }

        /// <summary>
        /// Write the signature image of this employee to the Files table
        /// </summary>
        private void WriteSignature()
        {
            // Null means the signature was never read or set, so nothing is written.
            if (_signature == null) // no previous or new signature; nothing to do
            {
                return;
            }
            // Branches run in this order: unchanged, cleared, first insert, update. Reordering
            // would insert rows for cleared signatures or update missing ones.
            if (ReferenceEquals(_originalSignature, _signature)) // signature not changed, nothing to do.
            {
                return;
            }
            if (_signature == _emptySignature) // clear signature in database
            {
                DeleteSignatureFromFilesTable();
                _originalSignature = _signature;
                return;
            }
            // Original is the sentinel when no row was found, so the row must be inserted rather
            // than updated.
            if (_originalSignature == _emptySignature) // new signature, not yet present in database
            {
                InsertSignatureIntoFilesTable();
                _originalSignature = _signature;
                return;
            }
            UpdateSignatureInFilesTable();
            _originalSignature = _signature;
        }

        private bool ReadFileContent(out byte[] content)
        {
            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                command.TableName = "Files";
                command.AddField("FilesContent");
                // Soft-deleted rows are skipped; after a clear the next save inserts a fresh row.
                command.Where.AddWhere("FilesIsDeleted", false);
                command.Where.AddWhere("FilesKey", SignatureFileKey);
                command.Execute();

                if (command.Read())
                {
                    content = command.GetByteArray("FilesContent");
                    return true;
                }
                content = null;
                return false;
            }
        }

        private void InsertSignatureIntoFilesTable()
        {
            using (IDbInsertCommand command = DataCommandFactory.Instance.GetInsertDataCommand())
            {
                command.TableName = "Files";
                command.AddValue("FilesGUID", Guid.NewGuid());
                command.AddValue("FilesIsDeleted", false);
                command.AddValue("FilesKey", SignatureFileKey);
                command.AddValue("FilesContent", SignatureImageToByteArray());
                command.Execute();
            }
        }
        private void UpdateSignatureInFilesTable()
        {
            using (IDbUpdateCommand command = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                command.TableName = "Files";
                command.Where.AddWhere("FilesIsDeleted", false);
                command.Where.AddWhere("FilesKey", SignatureFileKey);
                command.AddValue("FilesContent", SignatureImageToByteArray());
                command.Execute();
            }
        }

        private void DeleteSignatureFromFilesTable()
        {
            using (IDbUpdateCommand command = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                command.TableName = "Files";
                // Marks every row with this key deleted, including ones already deleted.
                command.Where.AddWhere("FilesKey", SignatureFileKey);
                command.AddValue("FilesIsDeleted", true);
                command.Execute();
            }
        }

        private byte[] SignatureImageToByteArray()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Stored as PNG whatever the source format was.
                Signature.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private void InitializeRecofaFactors()
        {
            if (_recofaFactors != null)
            {
                return;
            }
            RecofaEmployeeFactorsFilter filter = new RecofaEmployeeFactorsFilter();
            filter.EmployeeId = Id;
            _recofaFactors = RecofaEmployeeFactorsCrud.Instance.ReadList( filter );
            // Unsubscribe before subscribing so a reload after a cache reset does not attach the
            // handler twice.
            DataChangedEventListener.Instance.RecofaFactorsChanged -= OnRecofaFactorsChanged;
            DataChangedEventListener.Instance.RecofaFactorsChanged += OnRecofaFactorsChanged;
        }

        private void OnRecofaFactorsChanged(object sender, Norlania.DataAccess.AbstractClasses.DataChangedEventArgs e)
        {
            CleanRecofaFactorCache();
        }

        /// <summary>
        /// Forces a reload of the underlaying database records.
        /// </summary>
        public void CleanRecofaFactorCache()
        {
            _recofaFactors = null;
        }

        /// <summary>
        /// Calculates the recofa experience factor for the specified date
        /// </summary>
        public decimal CalculateExperienceFactor(DateTime date)
        {
            // Zero ticks means no oath date is set; the factor is then 0 without looking at
            // irregular entries.
            if ( _data.DateFirstOath.Value.Ticks == 0 )
            {
                return 0.0M;
            }
            if ( GetIrregularExperienceFactor(date, out decimal result) )
            {
                return result;
            }
            return GetDefaultExperienceFactor(date);
        }

        private decimal GetDefaultExperienceFactor(DateTime date)
        {
            return RecofaTools.GetExperienceFactor(date, _data.IsFaillissementsmedewerker.Value, _data.DateFirstOath.Value);
        }

        private bool GetIrregularExperienceFactor(DateTime date, out decimal result)
        {
            InitializeRecofaFactors();
            // -1 marks "none found"; stored factors are assumed non-negative, or a negative one
            // would be treated as absent.
            result = -1;
            DateTime mostRecentStartDate = DateTime.MinValue;
            foreach ( RecofaEmployeeFactorsData data in _recofaFactors )
            {
                // Picks the entry with the latest start on or before the date; e.g. starts Jan and
                // Jun with a date in Aug gives the Jun factor.
                if ( date >= data.StartDate.Value && data.StartDate.Value > mostRecentStartDate )
                {
                    result = data.Factor.Value;
                    mostRecentStartDate = data.StartDate.Value;
                }
            }
            return result > -1;
        }

        /// <summary>
        /// Retrieves all dates in the interval between startDate and endDate where
        /// the recofa level of this employee changes.
        /// </summary>
        public List<DateTime> GetDatesChangeExperience(DateTime startDate, DateTime endDate)
        {
            List<DateTime> result = new List<DateTime>();
            // eerst de wettelijke data berekenen
            DateTime dateFirstOath = _data.DateFirstOath.Value;
            // No oath date means no change dates at all, irregular ones included.
            if ( dateFirstOath == DateTime.MinValue ) { return result; }
            InitializeRecofaFactors();
            DateTime endOfValidity = DateTime.MaxValue;
            if (_recofaFactors.Count > 0)
            {
                // The earliest irregular start ends the statutory schedule; from then on only the
                // stored factors apply.
                endOfValidity = _recofaFactors
                    .OrderBy(factor => factor.StartDate.Value)
                    .First().StartDate.Value;
            }

            List<DateTime> possibleDates = new List<DateTime>();
            // Candidates are oath anniversaries; the loop bound covers the end year, and later
            // dates are cut off inside.
            for (int i = 0; i <= endDate.Year - dateFirstOath.Year; i++)
            {
                DateTime date = dateFirstOath.AddYears(i);
                if (date > endOfValidity)
                {
                    break;
                }
                if (date < startDate)
                {
                    continue;
                }
                if (date > endDate)
                { break; }
                possibleDates.Add(date);

            }
            //1-1-2019 toevoegen als datum in het jaar dat de graad wijzigt
            DateTime changeDate = new DateTime(2019, 1, 1);
            // Strict comparisons: the fixed date is left out when it equals startDate or endDate.
            if (changeDate > startDate && changeDate < endDate && changeDate < endOfValidity)
            {
                possibleDates.Add(changeDate);
            }

            possibleDates.Sort();

            // Only candidates where the statutory factor really differs from the previous one are
            // kept.
            decimal lastFactor = GetDefaultExperienceFactor(startDate);
            foreach (DateTime foreachDate in possibleDates)
            {
                decimal currentFactor = GetDefaultExperienceFactor(foreachDate);
                if (currentFactor != lastFactor)
                {
                    lastFactor = currentFactor;
                    result.Add(foreachDate);
                }
            }
            // nu de uitzonderlijke data
            foreach ( RecofaEmployeeFactorsData data in _recofaFactors )
            {
                DateTime date = data.StartDate.Value;
                // Irregular starts are appended unsorted and without dedup, so the result may be
                // out of order or hold a date twice.
                if ( date > startDate && date < endDate )
                {
                    result.Add(date);
                }
            }
            return result;
        }
        /// <summary>
        /// Gets the list of all recofa factors this object contains.
        /// </summary>
        public ICollection<RecofaFactor> RecofaFactors
        {
            get
            {
                InitializeRecofaFactors();
                Collection<RecofaFactor> result = new Collection<RecofaFactor>();
                foreach ( RecofaEmployeeFactorsData data in _recofaFactors )
                {
                    RecofaFactor factor = new RecofaFactor(data);
                    result.Add(factor);
                }
                return result;
            }
        }

        /// <summary>
        /// Calculates the total time spent on the day using SumQueries.
        /// </summary>
        public static int CalculateDayTime(Guid employeeId, DateTime date)
        {
            return SumQueries.CalculateDayTimeOfEmployee(date, employeeId);
        }
        /// <summary>
        /// Calculates the total time spent on the day using SumQueries.
        /// </summary>
        public int CalculateDayTime(DateTime date)
        {
            return SumQueries.CalculateDayTimeOfEmployee(date, this.Id);
        }

        private IEnumerable<Employee> GetAllEmployees()
        {
            if (_allEmployees == null)
            {
                _allEmployees = new EmployeeList();
                _allEmployees.ReadAll();
            }
            return _allEmployees;
        }

    }
}

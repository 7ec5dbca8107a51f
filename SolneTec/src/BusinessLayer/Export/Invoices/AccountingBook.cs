/*
 * Defines the accounting books an export can post to: ledger account numbers, VAT codes, a cash
 * code and a cost centre. Each static property builds a new descriptor holding a display label,
 * the configuration key under which the chosen value is stored, a default value, whether the value
 * is an integer, and whether it may be set per employee. ListOfBooks gathers every one of these
 * properties into a new list on each call. The descriptors hold no configured values;
 * AccountingBookTools turns a book's ConfigurationKey into a setting key and reads the value.
 */
using System.Collections.Generic;

namespace SolneTec.BusinessLayer.Export.Invoices
{
	/// <summary>
	/// Instances cannot change once built, because every setter is private and only the static
	/// properties below create them, through object initializers.
	/// </summary>
	public class AccountingBook
	{
		/// <summary>
		/// Prepended to every book's configuration key, so every book setting name starts with it.
		/// </summary>
		public const string ConfigurationKeyPrefix = "AccountingBookNumber_";

		/// <summary>
		/// Holds only the short name given in the initializer, such as "Debet"; the prefix is added
		/// when the key is read.
		/// </summary>
		private string _configurationName;
		
		public string LabelText { get; private set; }
        /// <summary>
        /// Writing and reading differ: the initializer sets "Debet" while the getter returns
        /// "AccountingBookNumber_Debet". All forty-five books use distinct short names, which
        /// matters because IsVatBook and the settings lookups identify a book only by this key.
        /// </summary>
        public string ConfigurationKey 
        { 
        	get { return ConfigurationKeyPrefix + _configurationName; }
        	private set { _configurationName = value; }
        }
        /// <summary>
        /// Defaults need not be unique; many books share 8002 or 8010.
        /// </summary>
        public string DefaultValue { get; private set; }
        /// <summary>
        /// Defaults to true through the initializer; only the cash code, the cost centre and the
        /// seven VAT code books set it to false, and they are also the only books whose defaults
        /// are not numbers.
        /// </summary>
        public bool IsInteger { get; private set; } = true;
        /// <summary>
        /// Consulted by AccountingBookTools.GetConfigurationKey only under the OneCompany
        /// structure, where it allows a per-employee key suffix; it is set on the salary, client
        /// contribution, succession fee and legal aid books.
        /// </summary>
        public bool SpecifiableByEmployee { get; private set; }

        /// <summary>
        /// Private so that books come only from the static properties of this class.
        /// </summary>
        private AccountingBook()
		{
		}
        
        /// <summary>
        /// Builds a new list of new instances on every access, so changing the returned list does
        /// not affect later calls, and comparing entries by reference against the static properties
        /// never matches; compare ConfigurationKey instead. It holds all forty-five book
        /// properties, so a new book property must also be added here to appear in the list.
        /// </summary>
        public static List<AccountingBook> ListOfBooks
        {
            get
            {
                return new List<AccountingBook>() { DefaultCashCode, VatCodeZero, VatCodeLow, VatCodeOldHigh, VatCodeHigh, VatCodeOther, VatCodeInsideEu, VatCodeOutsideEu,
                	Debtors, VatHighPayable, VatOldHighPayable, VatLowPayable, VatOtherPayable, VatZeroPayable,
                    SalaryVatHigh, SalaryVatOldHigh, SalaryVatShiftedInsideEU, SalaryNoVatOutsideEU, ClientContribution, RvRTotaalVergoeding,
                    DisbursementsVatHigh, DisbursementsVatOldHigh, DisbursementsVatLow, DisbursementsNotTaxable, DisbursementsVatShiftedInsideEU, DisbursementsOther, DisbursementsNoVatOutsideEU,
                    OfficeExpensesVatHigh, OfficeExpensesVatOldHigh, OfficeExpensesVatShiftedInsideEU, OfficeExpensesNoVatOutsideEU,
                    RetainerNoTax, RetainerVatHigh, RetainerVatOldHigh,
                    SubtractedClientContribution, AfVergoedingKostenRechtsbijstand, ProceskostenveroordelingDoorRechtbank, RvRBasisBedrag, RvRReistijdvergoeding, RvRReiskostenvergoeding, RvRVasteKostenvergoeding,
                    SuccessionFee, InsolvencyVatHigh, InsolvencyVatOldHigh, CostCenter };
            }
        }

        #region Cash codes

        /// <summary>
        /// The only book with a non-empty text default, "VER"; its stored key is "CashCode" rather
        /// than the property name.
        /// </summary>
        public static AccountingBook DefaultCashCode
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Verkoopboek"), ConfigurationKey = "CashCode", DefaultValue = "VER", IsInteger = false }; }
        }
        /// <summary>
        /// Unlike every other book, its label is a literal and is not passed through
        /// Internationalization.I.T.
        /// </summary>
        public static AccountingBook CostCenter
        {
			get { return new AccountingBook { LabelText = "Kostenplaats (Twinfield)", ConfigurationKey = "CostCenter", DefaultValue = string.Empty, IsInteger = false }; }
        }

        #region Vat Code

        /// <summary>
        /// The seven VAT code books are non-integer and all default to the empty string.
        /// </summary>
        public static AccountingBook VatCodeZero
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Btw-code voor 0%/vrij"), ConfigurationKey = "VatCodeZero", DefaultValue = string.Empty, IsInteger = false }; }
        }
        public static AccountingBook VatCodeLow
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Btw-code voor 6% en 9%"), ConfigurationKey = "VatCodeLow", DefaultValue = string.Empty, IsInteger = false }; }
        }
        public static AccountingBook VatCodeOldHigh
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Btw-code voor 19%"), ConfigurationKey = "VatCodeOldHigh", DefaultValue = string.Empty, IsInteger = false }; }
        }
        public static AccountingBook VatCodeHigh
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Btw-code voor 21%"), ConfigurationKey = "VatCodeHigh", DefaultValue = string.Empty, IsInteger = false }; }
        }
        public static AccountingBook VatCodeOther
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Btw-code voor andere percentages"), ConfigurationKey = "VatCodeOther", DefaultValue = string.Empty, IsInteger = false }; }
        }
        public static AccountingBook VatCodeInsideEu
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Btw-code voor verlegde btw binnen EU"), ConfigurationKey = "VatCodeInsideEu", DefaultValue = string.Empty, IsInteger = false }; }
        }
        public static AccountingBook VatCodeOutsideEu
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Btw-code voor facturen naar buiten de EU"), ConfigurationKey = "VatCodeOutsideEu", DefaultValue = string.Empty, IsInteger = false }; }
        }

        #endregion

        #endregion

        #region Debet

        /// <summary>
        /// Default 1300; the tab-delimited debtor export reads this book as an integer to prefix
        /// each client's account. Its key "Debet" is also the stem of the payable VAT keys below.
        /// </summary>
        public static AccountingBook Debtors
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Debiteuren"), ConfigurationKey = "Debet", DefaultValue = "1300" }; }
        }
        
        /// <summary>
        /// The five payable VAT books are exactly the ones IsVatBook recognises; their keys start
        /// with "Debet".
        /// </summary>
        public static AccountingBook VatHighPayable
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Af te dragen btw 21%"), ConfigurationKey = "DebetVatHigh", DefaultValue = "1602" }; }
        }
        public static AccountingBook VatOldHighPayable
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Af te dragen btw 19%"), ConfigurationKey = "DebetVatOldHigh", DefaultValue = "1603" }; }
        }
        public static AccountingBook VatLowPayable
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Af te dragen btw 6% en 9%"), ConfigurationKey = "DebetVatLow", DefaultValue = "1601" }; }
        }
        public static AccountingBook VatZeroPayable
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Af te dragen btw 0%/vrij/verlegd (UNIT4)"), ConfigurationKey = "DebetVatZero", DefaultValue = "1600" }; }
        }
        /// <summary>
        /// Its key is "DebetOther", not "DebetVatOther", so settings for it are stored under that
        /// name.
        /// </summary>
        public static AccountingBook VatOtherPayable
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Af te dragen btw overig"), ConfigurationKey = "DebetOther", DefaultValue = "1603" }; }
        }

		#endregion

        #region Credit

		#region Salary

        /// <summary>
        /// Salary books are SpecifiableByEmployee, so under OneCompany with
        /// AccountingFeeSalesPerLawyer enabled each lawyer can have a separate revenue account.
        /// </summary>
        public static AccountingBook SalaryVatHigh
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet honorarium (btw 21%)"), ConfigurationKey = "SalaryVatHigh", DefaultValue = "8002", SpecifiableByEmployee = true }; }
        }
        public static AccountingBook SalaryVatOldHigh
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet honorarium (btw 19%)"), ConfigurationKey = "SalaryVatOldHigh", DefaultValue = "8002", SpecifiableByEmployee = true }; }
        }
        /// <summary>
        /// The insolvency books sit with the salary books but are not SpecifiableByEmployee, so
        /// their key never gets an employee suffix under OneCompany.
        /// </summary>
        public static AccountingBook InsolvencyVatHigh
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet insolventies (btw 21%)"), ConfigurationKey = "InsolvencyVatHigh", DefaultValue = "8002" }; }
        }
        public static AccountingBook InsolvencyVatOldHigh
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet insolventies (btw 19%)"), ConfigurationKey = "InsolvencyVatOldHigh", DefaultValue = "8002" }; }
        }
        /// <summary>
        /// Chosen for zero-rate fee lines on invoices inside the EU; its stored key is
        /// "SalaryVatZero", and only that string, not the property name, ties it to existing
        /// settings.
        /// </summary>
        public static AccountingBook SalaryVatShiftedInsideEU
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet honorarium (btw verlegd, binnen EU)"), ConfigurationKey = "SalaryVatZero", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }
        public static AccountingBook SalaryNoVatOutsideEU
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet honorarium (zonder btw, buiten EU)"), ConfigurationKey = "SalaryNoVatOutsideEU", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }

        #endregion

        #region Disbursments

        /// <summary>
        /// Disbursement books are never SpecifiableByEmployee; GetAccountingBookFromInvoiceLineData
        /// picks among them by line type and VAT rate.
        /// </summary>
        public static AccountingBook DisbursementsVatHigh
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet verschotten (btw 21%)"), ConfigurationKey = "DisbursementsVatHigh", DefaultValue = "8002" }; }
        }
        public static AccountingBook DisbursementsVatOldHigh
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet verschotten (btw 19%)"), ConfigurationKey = "DisbursementsVatOldHigh", DefaultValue = "8002" }; }
        }
        public static AccountingBook DisbursementsVatLow
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet verschotten (btw 6% en 9%)"), ConfigurationKey = "DisbursementsVatLow", DefaultValue = "8001" }; }
        }
        /// <summary>
        /// Stored under "DisbursementsOnBelast" with default 8000, and chosen for the no-tax
        /// disbursement line type whatever the rate.
        /// </summary>
        public static AccountingBook DisbursementsNotTaxable
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet verschotten (onbelast)"), ConfigurationKey = "DisbursementsOnBelast", DefaultValue = "8000" }; }
        }
        /// <summary>
        /// Stored under "DisbursementsVatZero"; chosen for zero-rate taxable disbursements on
        /// invoices inside the EU.
        /// </summary>
        public static AccountingBook DisbursementsVatShiftedInsideEU
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet verschotten (btw verlegd, binnen EU)"), ConfigurationKey = "DisbursementsVatZero", DefaultValue = "8010" }; }
        }
        public static AccountingBook DisbursementsNoVatOutsideEU
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet verschotten (zonder btw, buiten EU)"), ConfigurationKey = "DisbursementsNoVatOutsideEU", DefaultValue = "8010" }; }
        }
        /// <summary>
        /// Catch-all for taxable disbursements whose rate is not zero, reduced, current default or
        /// old default.
        /// </summary>
        public static AccountingBook DisbursementsOther
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Omzet verschotten (overig)"), ConfigurationKey = "DisbursementsOther", DefaultValue = "8003" }; }
        }

        #endregion

        #region OfficeExpenses

        /// <summary>
        /// All four office expense books default to 8002 and are never employee-specific.
        /// </summary>
        public static AccountingBook OfficeExpensesVatHigh
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Kantoorkosten (btw 21%)"), ConfigurationKey = "OfficeExpensesVatHigh", DefaultValue = "8002" }; }
        }
        public static AccountingBook OfficeExpensesVatOldHigh
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Kantoorkosten (btw 19%)"), ConfigurationKey = "OfficeExpensesVatOldHigh", DefaultValue = "8002" }; }
        }
        /// <summary>
        /// Stored under "OfficeExpensesVatZero"; chosen for zero-rate office costs on invoices
        /// inside the EU.
        /// </summary>
        public static AccountingBook OfficeExpensesVatShiftedInsideEU
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Kantoorkosten (btw verlegd, binnen EU)"), ConfigurationKey = "OfficeExpensesVatZero", DefaultValue = "8002" }; }
        }
        public static AccountingBook OfficeExpensesNoVatOutsideEU
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Kantoorkosten (zonder btw, buiten EU)"), ConfigurationKey = "OfficeExpensesNoVatOutsideEU", DefaultValue = "8002" }; }
        }

		#endregion

		#region Legal Aid

        /// <summary>
        /// Used for ClientContribution lines unless their description equals the legal-cost marker,
        /// in which case ProceskostenveroordelingDoorRechtbank is used.
        /// </summary>
        public static AccountingBook ClientContribution
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Eigen bijdrage cliënt"), ConfigurationKey = "ClientContribution", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }
        public static AccountingBook RvRTotaalVergoeding
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("RvR Totaal vergoeding"), ConfigurationKey = "RvRTotaalVergoeding", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }

        #endregion

        #region Retainer

        /// <summary>
        /// Used for zero-rate retainer and deducted-retainer lines, whether or not the invoice is
        /// outside the EU.
        /// </summary>
        public static AccountingBook RetainerNoTax
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Voorschot (onbelast/verlegd)"), ConfigurationKey = "RetainerNoTax", DefaultValue = "8002" }; }
        }
        public static AccountingBook RetainerVatHigh
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("Voorschot (btw 21%)"), ConfigurationKey = "RetainerVatHigh", DefaultValue = "8002" }; }
        }
        public static AccountingBook RetainerVatOldHigh
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Voorschot (btw 19%)"), ConfigurationKey = "RetainerVatOldHigh", DefaultValue = "8002" }; }
        }

        #endregion

        #region Succession

        /// <summary>
        /// Chosen for every SuccessionFee line regardless of VAT rate.
        /// </summary>
        public static AccountingBook SuccessionFee
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Opvolgingsvergoeding"), ConfigurationKey = "SuccessionFee", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }

        #endregion

        #region LegalAid

        /// <summary>
        /// The legal aid books from here on all default to 8010 and are SpecifiableByEmployee;
        /// GetLegalAidBook maps each from its own line type.
        /// </summary>
        public static AccountingBook SubtractedClientContribution
        {
            get { return new AccountingBook { LabelText = Internationalization.I.T("RvR Af: eigen bijdrage"), ConfigurationKey = "SubtractedClientContribution", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }

        public static AccountingBook AfVergoedingKostenRechtsbijstand
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T(""), ConfigurationKey = "AfVergoedingKostenRechtsbijstand", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }

		/// <summary>
		/// Besides its own line type, also receives ClientContribution lines whose description is
		/// the legal-cost marker.
		/// </summary>
		public static AccountingBook ProceskostenveroordelingDoorRechtbank
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("Proceskostenveroordeling"), ConfigurationKey = "ProceskostenveroordelingDoorRechtbank", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }
        public static AccountingBook RvRBasisBedrag
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("RvR Basisbedrag"), ConfigurationKey = "RvRBasisBedrag", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }
        public static AccountingBook RvRReistijdvergoeding
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("RvR Reistijdvergoeding"), ConfigurationKey = "RvRReistijdvergoeding", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }
        public static AccountingBook RvRReiskostenvergoeding
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("RvR Reiskostenvergoeding"), ConfigurationKey = "RvRReiskostenvergoeding", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }
        public static AccountingBook RvRVasteKostenvergoeding
        {
			get { return new AccountingBook { LabelText = Internationalization.I.T("RvR Vaste Kostenvergoeding"), ConfigurationKey = "RvRVasteKostenvergoeding", DefaultValue = "8010", SpecifiableByEmployee = true }; }
        }

        #endregion

        #endregion
	}
}

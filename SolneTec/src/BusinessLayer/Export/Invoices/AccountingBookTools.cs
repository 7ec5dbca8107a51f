/*
 * Resolves accounting book descriptors to configured account numbers or codes, and picks the book
 * an invoice line is posted to. Lookups go through GetConfigurationKey, which extends the book's
 * key with an employee or company id according to the configured company structure, and then read
 * the setting as an integer or a string. GetAllBookNumbersAsString gathers the distinct non-empty
 * values of one book across all companies or lawyers. GetAccountingBookFromInvoiceLineData
 * branches on line type and VAT percentage, handing legal aid line types to GetLegalAidBook.
 */
using System;
using System.Collections.Generic;
using Norlania.Library.DataTypes;
using Norlania.Library.DataStructure;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;

namespace SolneTec.BusinessLayer.Export.Invoices
{
	public class AccountingBookTools
	{
        private AccountingBookTools()
		{
		}

        #region Instance

        private static AccountingBookTools _instance;

        /// <summary>
        /// Creates the instance on first access and returns that same instance afterwards; the
        /// constructor is private, so this is the only way to obtain one.
        /// </summary>
        public static AccountingBookTools Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AccountingBookTools();
                }

                return _instance;
            }
        }

		#endregion
		
		/// <summary>
		/// The key is resolved per company structure first, so the same book can yield different
		/// numbers for different employees or companies; -1 is the fallback argument passed to the
		/// lookup.
		/// </summary>
		public int GetBookNumberAsInteger(AccountingBook book, Guid employeeId, Guid companyId)
		{
			return Configuration.Instance.GetSettingAsInteger(GetConfigurationKey(book, employeeId, companyId), -1);
		}

        public string GetBookNumberAsString(AccountingBook book, Guid employeeId, Guid companyId)
        {
            return Configuration.Instance.GetSettingAsString(GetConfigurationKey(book, employeeId, companyId), string.Empty);
        }
        
        /// <summary>
        /// Starts with the value looked up with empty ids, then adds one lookup per company under
        /// CompanyList or per employee under CompanyPerLawyer; under OneCompany only the first
        /// lookup is made. The set drops duplicates, so ten companies sharing 8002 contribute one
        /// entry, and the empty string, which is the string lookup's fallback argument, is removed
        /// before returning.
        /// </summary>
        public IEnumerable<string> GetAllBookNumbersAsString(AccountingBook book)
        {
        	Set<string> numbers = new Set<string>();
        	numbers.Add(GetBookNumberAsString(book, Guid.Empty, Guid.Empty));
        	
        	switch (Configuration.Instance.GetCompanyStructure())
        	{
        		case Configuration.CompanyStructure.CompanyList:
        			CompanyList companies = new CompanyList();
        			companies.ReadAll();
        			foreach (Company company in companies)
        			{
        				numbers.Add(GetBookNumberAsString(book, Guid.Empty, company.Id));
        			}
        			break;
        		case Configuration.CompanyStructure.CompanyPerLawyer:
        			EmployeeList employeeList = new EmployeeList();
        			employeeList.ReadAll();
        			foreach (Employee lawyer in employeeList)
        			{
        				numbers.Add(GetBookNumberAsString(book, lawyer.Id, Guid.Empty));
        			}
        			break;
        	}
        	
        	numbers.Remove(string.Empty);
        	return numbers;
        }
		
		/// <summary>
		/// Inside each case the checks run in order and the first match wins: zero rate with an
		/// OutsideEU invoice must be tested before the plain zero-rate check, or it would land in
		/// the shifted-inside-EU book. For example, a fee line at 0% on an OutsideEU invoice gives
		/// SalaryNoVatOutsideEU, at 0% otherwise SalaryVatShiftedInsideEU, at an old default rate
		/// SalaryVatOldHigh, and at any other rate SalaryVatHigh.
		/// </summary>
		internal AccountingBook GetAccountingBookFromInvoiceLineData(InvoiceLineData lineData, FinalInvoice invoice)
		{
            switch (lineData.Type.Value)
            {
                case LineType.Undefined:
                case LineType.Fee:
				case LineType.SalaryTrialLawyer:
                    if (lineData.VatPercentage.Value == decimal.Zero && invoice.OutsideEU)
                    {
                        return AccountingBook.SalaryNoVatOutsideEU;
                    }
                    
                    if (lineData.VatPercentage.Value == decimal.Zero)
                    {
                        return AccountingBook.SalaryVatShiftedInsideEU;
                    }

                    if (Vat.IsOldDefaultRate(lineData.VatPercentage.Value))
                    {
                        return AccountingBook.SalaryVatOldHigh;
                    }

                    return AccountingBook.SalaryVatHigh;
                // Insolvency lines have no zero-rate branch; any rate that is not an old default
                // rate goes to InsolvencyVatHigh.
                case LineType.Insolvency:
                    if (Vat.IsOldDefaultRate(lineData.VatPercentage.Value))
                    {
                        return AccountingBook.InsolvencyVatOldHigh;
                    }

                    return AccountingBook.InsolvencyVatHigh;
                case LineType.SuccessionFee:
                    return AccountingBook.SuccessionFee;

                case LineType.DisbursementsNoTax:
                    return AccountingBook.DisbursementsNotTaxable;
                case LineType.DisbursementsOutsideEU:
                    return AccountingBook.DisbursementsNoVatOutsideEU;
				case LineType.DisbursementsTaxable:
                    if (lineData.VatPercentage.Value == decimal.Zero && invoice.OutsideEU)
                    {
                        return AccountingBook.DisbursementsNoVatOutsideEU;
                    }

                    if (lineData.VatPercentage.Value == decimal.Zero)
                    {
                        return AccountingBook.DisbursementsVatShiftedInsideEU;
                    }
                    // Taxable disbursements are the only type tested for reduced and current
                    // default rates; a rate matching none of the rate checks goes to
                    // DisbursementsOther.
                    if (Vat.IsReducedRate(lineData.VatPercentage.Value))
                    {
                        return AccountingBook.DisbursementsVatLow;
                    }
                    if (Vat.IsCurrentDefaultRate(lineData.VatPercentage.Value))
                    {
                        return AccountingBook.DisbursementsVatHigh;
                    }
                    if (Vat.IsOldDefaultRate(lineData.VatPercentage.Value))
                    {
                        return AccountingBook.DisbursementsVatOldHigh;
                    }

                    return AccountingBook.DisbursementsOther;

                case LineType.OfficeCosts:
                    if (lineData.VatPercentage.Value == decimal.Zero && invoice.OutsideEU)
                    {
                        return AccountingBook.OfficeExpensesNoVatOutsideEU;
                    }

                    if (lineData.VatPercentage.Value == decimal.Zero)
                    {
                        return AccountingBook.OfficeExpensesVatShiftedInsideEU;
                    }

                    if (Vat.IsOldDefaultRate(lineData.VatPercentage.Value))
                    {
                        return AccountingBook.OfficeExpensesVatOldHigh;
                    }

                    return AccountingBook.OfficeExpensesVatHigh;

                // Retainers and deducted retainers share books; a zero rate goes to RetainerNoTax
                // regardless of whether the invoice is outside the EU.
                case LineType.Retainer:
                case LineType.DeductedRetainer:
                    if (lineData.VatPercentage.Value == decimal.Zero)
                    {
                        return AccountingBook.RetainerNoTax;
                    }

                    if (Vat.IsOldDefaultRate(lineData.VatPercentage.Value))
                    {
                        return AccountingBook.RetainerVatOldHigh;
                    }

                    return AccountingBook.RetainerVatHigh;
                case LineType.ClientContribution:
				case LineType.RvRTotaalVergoeding:
				case LineType.SubtractedClientContribution:
				case LineType.AfVergoedingKostenRechtsbijstand:
				case LineType.ProceskostenveroordelingDoorRechtbank:
				case LineType.RvRBasisBedrag:
				case LineType.RvRReistijdvergoeding:
				case LineType.RvRReiskostenvergoeding:
				case LineType.RvRVasteKostenvergoeding:
                    return GetLegalAidBook(lineData);

                // Any line type not listed throws, so a new LineType value needs a case here and a
                // book in AccountingBook.
                default:
                    throw new NotImplementedException("AccountingBookTools.GetAccountingBookFromInvoiceLineData: Cannot convert LineType into AccountingBook.");
            }
		}

		/// <summary>
		/// Books are compared by ConfigurationKey because each AccountingBook property returns a
		/// new instance, so a reference comparison would never match. Only the five payable VAT
		/// books count; the VAT code books return false.
		/// </summary>
		public static bool IsVatBook(AccountingBook book)
        {
            if (book.ConfigurationKey == AccountingBook.VatHighPayable.ConfigurationKey ||
                book.ConfigurationKey == AccountingBook.VatOldHighPayable.ConfigurationKey ||
                book.ConfigurationKey == AccountingBook.VatLowPayable.ConfigurationKey ||
                book.ConfigurationKey == AccountingBook.VatZeroPayable.ConfigurationKey ||
            	book.ConfigurationKey == AccountingBook.VatOtherPayable.ConfigurationKey)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Under OneCompany the key gets an employee suffix only when an employee id is given, the
        /// book is SpecifiableByEmployee and the AccountingFeeSalesPerLawyer setting is true;
        /// CompanyPerLawyer always appends the employee id and CompanyList always the company id.
        /// For example, Debtors under CompanyList gives "AccountingBookNumber_Debet_" followed by
        /// the company's Guid.
        /// </summary>
        private string GetConfigurationKey(AccountingBook book, Guid employeeId, Guid companyId)
        {
            string key = book.ConfigurationKey;

            switch (Configuration.Instance.GetCompanyStructure())
            {
                case Configuration.CompanyStructure.OneCompany:
                    if (!GuidTools.IsNullOrEmpty(employeeId) &&
                        book.SpecifiableByEmployee &&
                        Configuration.Instance.GetSettingAsBoolean("AccountingFeeSalesPerLawyer", false))
                    {
                        key += "_" + employeeId;
                    }
                    break;
                case Configuration.CompanyStructure.CompanyPerLawyer:
                    key += "_" + employeeId;
                    break;
                case Configuration.CompanyStructure.CompanyList:
                    key += "_" + companyId;
                    break;
            }

            return key;
        }
        
        private AccountingBook GetLegalAidBook(InvoiceLineData lineData)
        {
            switch (lineData.Type.Value)
            {
                case LineType.RvRTotaalVergoeding:
					return AccountingBook.RvRTotaalVergoeding;
				case LineType.ClientContribution:
					// A ClientContribution line whose description equals this exact marker string
					// goes to the ProceskostenveroordelingDoorRechtbank book; string == compares
					// ordinally and case-sensitively.
					if (lineData.Description.Value == "[%t.+legalcost%]")
					{
						return AccountingBook.ProceskostenveroordelingDoorRechtbank;
					}
                    return AccountingBook.ClientContribution;
                case LineType.SubtractedClientContribution:
                    return AccountingBook.SubtractedClientContribution;
                case LineType.AfVergoedingKostenRechtsbijstand:
                    return AccountingBook.AfVergoedingKostenRechtsbijstand;
				case LineType.ProceskostenveroordelingDoorRechtbank:
                    return AccountingBook.ProceskostenveroordelingDoorRechtbank;
                case LineType.RvRBasisBedrag:
                    return AccountingBook.RvRBasisBedrag;
                case LineType.RvRReistijdvergoeding:
                    return AccountingBook.RvRReistijdvergoeding;
                case LineType.RvRReiskostenvergoeding:
                    return AccountingBook.RvRReiskostenvergoeding;
                case LineType.RvRVasteKostenvergoeding:
                    return AccountingBook.RvRVasteKostenvergoeding;
                default:
                    throw new NotImplementedException("AccountingBookTools.GetAccountingBookFromInvoiceLineData: Cannot convert LineType into AccountingBook.");
            }
        }
	}
}

/*
 * Holds one client's grid row: columns and child lists filled by ClientsGridReader, plus read-only
 * properties that turn them into display text. Every calculated property is recomputed on each
 * read from the current values, except CountryClass, which keeps the Country object resolved on
 * its first read. Collections start as empty lists so the reader can add to them without null
 * checks. BillingMethod derives the billing method from three flags, and BillingMethodString
 * builds its text from that result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.GUI.DataGrid;
using Norlania.Library;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using static SolneTec.BusinessLayer.CountryLogic;
using SolneTec.DatabaseLayer.DataGridReaders.Dto;
using SolneTec.DatabaseLayer.DataGridReaders.Infrastructure;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataGridReaders.RowData
{
    public class ClientRowData : IRowData
    {
        /// <summary>
        /// Backing cache for CountryClass, filled by its first read.
        /// </summary>
        private Country _countryClass;

        #region BASE
        public Guid Id { get; set; }
        /// <summary>
        /// Set by the reader: Delete only for a deleted client returned on an update run, otherwise
        /// AddOrUpdate.
        /// </summary>
        public RowStatus RowStatus { get; set; }
        #endregion

        #region Identification in grid
        public ClientType ClientType { get; set; }

        public string CompanyNamePrefix { get; set; }
        public string CompanyName { get; set; }

        public string Initials { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string LastNamePrefix { get; set; }
        #endregion

        #region Identification in the detail page
        public bool SendPdfInvoice { get; set; }
        public bool UseEconnect { get; set; }
        public bool UseLedes { get; set; }
        #endregion

        #region Billing addresses
        public string BillingEmailAddress { get; set; }
        public string BillingCCEmailAddress { get; set; }
        public string BillingBCCEmailAddress { get; set; }
        #endregion

        public string EconnectRecipient { get; set; }

        public string Street { get; set; }
        public string HouseNumber { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// Resolved through the statically imported CountryLogic.GetCountry on first access, then
        /// reused.
        /// </summary>
        public Country CountryClass => _countryClass ?? (_countryClass = GetCountry(Country)); // might cause lag

        /// <summary>
        /// Phone and Mobile entries are joined, one per line, in list order. Email entries go only
        /// to EmailAddresses.
        /// </summary>
        public string PhoneNumbers => StringTools.JoinSkipEmpty(ClientContactInformation.Where(x => x.ContactInformationType == ContactInformationTypeEnumeration.Phone || x.ContactInformationType == ContactInformationTypeEnumeration.Mobile).Select(x => x.Data), Environment.NewLine);
        public string EmailAddresses => StringTools.JoinSkipEmpty(ClientContactInformation.Where(x => x.ContactInformationType == ContactInformationTypeEnumeration.Email).Select(x => x.Data), Environment.NewLine);

        public IDictionary<Guid, string> ExtraFieldValues { get; set; } = new Dictionary<Guid, string>();

        public IList<string> Tags { get; set; } = new List<string>();

        #region Numbers
        public string DebtorNumber { get; set; }
        public string SocialSecurityNumber { get; set; }
        public string AlienNumber { get; set; }
        #endregion

        #region Memo
        public bool HasMemo { get; set; }

        /// <summary>
        /// The memo icon code when HasMemo is true, otherwise an empty string, so the cell shows an
        /// icon rather than the memo text.
        /// </summary>
        public string Memo => HasMemo ? FontAwesomeFactory.MemoCode : string.Empty;
        #endregion

        public IList<ContactInformationDto> ClientContactInformation { get; set; } = new List<ContactInformationDto>();

        public IList<ContactPersonDto> ContactPersons { get; set; } = new List<ContactPersonDto>();

        public IList<ExtraAddressDto> ExtraAddresses { get; set; } = new List<ExtraAddressDto>();

        #region Calculated fields

        /// <summary>
        /// Duplicates are removed and the rest sorted. For example, tags VIP, B2B, VIP give "B2B,
        /// VIP".
        /// </summary>
        public string TagsString => string.Join(", ", Tags.Distinct().OrderBy(tag => tag));

        /// <summary>
        /// Tab-separated, and a null number becomes an empty slot. For example, debtor 1001, no
        /// social security number and alien number X give "1001", tab, tab, "X".
        /// </summary>
        public string Numbers => string.Join("\t", DebtorNumber, SocialSecurityNumber, AlienNumber);

        /// <summary>
        /// Starts from the method's name. Email and Econnect add the billing address line, Email
        /// also adds non-blank cc and bcc lines, and Econnect adds the recipient if it is set.
        /// </summary>
        public string BillingMethodString
        {
            get
            {
                var method = BillingMethod.Name;
                // Compared by reference. This works because BillingMethod returns the shared
                // static instances.
                if (ReferenceEquals(BillingMethod, BillingMethod.Email) || ReferenceEquals(BillingMethod, BillingMethod.Econnect))
                {
                    method += Environment.NewLine + BillingEmailAddress;
                }

                if (ReferenceEquals(BillingMethod, BillingMethod.Email))
                {
                    if (!string.IsNullOrWhiteSpace(BillingCCEmailAddress))
                    {
                        method += Environment.NewLine + "cc: " + BillingCCEmailAddress;
                    }

                    if (!string.IsNullOrWhiteSpace(BillingBCCEmailAddress))
                    {
                        method += Environment.NewLine + "bcc: " + BillingBCCEmailAddress;
                    }
                }

                if (ReferenceEquals(BillingMethod, BillingMethod.Econnect))
                {
                    if (!string.IsNullOrEmpty(EconnectRecipient))
                    {
                        method += Environment.NewLine + EconnectRecipient;
                    }
                }


                return method;
            }
        }


        /// <summary>
        /// The CompanyManyContacts type lists the company followed by one " - " line per contact
        /// person. Other types give an optional company line and then "LastName, FirstName
        /// LastNamePrefix".
        /// </summary>
        public string CompanyWithManyContacts
        {
            get
            {
                var companyName = string.Empty;

                // companies with many contacts should list each contact
                // also for companies, CompanyName + CompanyNamePrefix is used

                if (ClientType == ClientType.CompanyManyContacts)
                {
                    companyName += CompanyName;
                    if (!string.IsNullOrEmpty(CompanyNamePrefix))
                    {
                        companyName += ", " + CompanyNamePrefix;
                    }

                    foreach (var item in ContactPersons)
                    {
                        var lastNameFirstName = item.GetLastNameFirstName();
                        companyName += string.IsNullOrEmpty(lastNameFirstName) ? "" : Environment.NewLine + " - " + lastNameFirstName;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(CompanyName))
                    {
                        companyName += CompanyName;
                        if (!string.IsNullOrEmpty(CompanyNamePrefix))
                        {
                            companyName += ", " + CompanyNamePrefix;
                        }

                        // A line break is added only when a person part follows, so a company
                        // without names has no trailing empty line.
                        if (!string.IsNullOrEmpty(LastName) || !string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(Initials))
                        {
                            companyName += Environment.NewLine;
                        }
                    }

                    var start = string.Empty;
                    if (!string.IsNullOrEmpty(LastName))
                    {
                        companyName += LastName;
                        start = ", ";
                    }

                    // The first name is preferred, and initials are used only when there is no
                    // first name. For example, Doe, J, prefix van gives "Doe, J van".
                    if (!string.IsNullOrEmpty(FirstName))
                    {
                        companyName += start + FirstName;
                    }
                    else if (!string.IsNullOrEmpty(Initials))
                    {
                        companyName += start + Initials;
                    }

                    if (!string.IsNullOrEmpty(LastNamePrefix))
                    {
                        companyName += " " + LastNamePrefix;
                    }
                }

                return companyName;
            }
        }


        /// <summary>
        /// A null postal code or city is replaced with an empty string, and State is always empty.
        /// Country rules do the formatting.
        /// </summary>
        public string FormattedAddress => CountryClass.FormatAddress(new ExtraAddressDto { StreetName = Street, HouseNumber = HouseNumber, PostalCode = PostalCode ?? string.Empty, City = City ?? string.Empty, State = string.Empty, Country = Country });

        /// <summary>
        /// limit 1, or having no extra addresses, gives just the formatted main address. Otherwise
        /// the lines are numbered from "1." for the main address. Any limit other than 1, or above
        /// 1, means no limit.
        /// </summary>
        public string GetAllAddresses(int limit = -1)
        {
            var output = string.Empty;

            if (ExtraAddresses.Count == 0 || limit == 1)
            {
                output += FormattedAddress;
            }
            else
            {
                var counter = 2;
                // The country is shown by its short code only when it is not the default country.
                output += "1. " + StringTools.JoinSkipEmpty(", ", $"{Street} {HouseNumber}".Trim(), PostalCode, City, CountryClass.IsDefaultCountry ? string.Empty : CountryClass.Short);
                foreach (var item in ExtraAddresses)
                {
                    output += Environment.NewLine + counter + ". " + StringTools.JoinSkipEmpty(", ", $"{item.StreetName} {item.HouseNumber}".Trim(), item.PostalCode, item.City, item.CountryClass.IsDefaultCountry ? string.Empty : item.CountryClass.Short);
                    counter++;
                    // With limit 3 and five extra addresses: "2." is written and counter becomes
                    // 3, then "3." is written and counter becomes 4, which is more than 3, so the
                    // loop stops after three lines.
                    if (limit > 1 && counter > limit)
                    {
                        break;
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Checked in priority order: PDF invoice means Email, then Econnect, then Ledes. Post is
        /// used when none of the three flags is set.
        /// </summary>
        public BillingMethod BillingMethod
        {
            get
            {
                if (SendPdfInvoice)
                {
                    return Enumerations.BillingMethod.Email;
                }

                if (UseEconnect)
                {
                    return Enumerations.BillingMethod.Econnect;
                }

                if (UseLedes)
                {
                    return Enumerations.BillingMethod.Ledes;
                }

                return Enumerations.BillingMethod.Post;
            }
        }

        #endregion
    }
}

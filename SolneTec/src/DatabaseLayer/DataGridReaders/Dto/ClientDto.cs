/*
 * Carries a client's name parts and company parts as settable strings, and builds display strings
 * from them. CallName falls back to the first name when no call name is set. FullName,
 * GetLastNameFirstName and the private LastName all build on CallName, Initials, SurnamePrefix and
 * SurName, so changing any of these four changes every derived name. IsCompany switches
 * GetLastNameFirstName into a company-first format.
 */
using System;
using SolneTec.DatabaseLayer.Enumerations;

using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.DataGridReaders.Dto
{
    public class ClientDto  
    {
        #region declaratie van start eigenschappen

        /// <summary>
        /// Starts empty, so CallName falls back to FirstName until a non-blank value is set;
        /// setting null or whitespace brings the fallback back.
        /// </summary>
        private string _callName = "";

        #endregion

        #region eigenschappen

        public ClientType ClientType
        {
            get; 
            set;
        }

        public string Number { get; set; }

        public string CallName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_callName))
                {
                    return _callName;
                }
                else
                {
                    // The result depends on FirstName through the TillFirstSpace extension, and
                    // FullName and GetLastNameFirstName treat this fallback exactly like a set
                    // call name.
                    return FirstName.TillFirstSpace();
                }

            }
            set { _callName = value; }
        }
 
        public string FirstName { get; set; }
        
        public string Initials { get; set; }
                
        public string SurName { get; set; }

        public string SurnamePrefix { get; set; }

        public string CompanyName{ get; set; }
        
        public string CompanyPrefix { get; set;}

        #endregion

        #region overige eigenschappen

        public bool IsCompany
        {
            get
            {
                // A company is any client with a non-empty CompanyName; a CompanyPrefix on its own
                // does not count.
                return !String.IsNullOrEmpty(this.CompanyName);
            }
        }

        public string CompanyFullName
        {
            get
            {
                // A null CompanyName becomes empty, so prefix "Y" with no name gives "Y ", and
                // name "X" with prefix "Y" gives "Y X".
                string retValue = this.CompanyName ?? String.Empty;
                if (!string.IsNullOrWhiteSpace(this.CompanyPrefix))
                {
                    retValue = this.CompanyPrefix + " " + retValue;
                }
                return retValue;
            }
        }

        public string FullName
        {
            get
            {
                // With neither a call name nor initials, returns the LastName form, whose prefix
                // starts with a capital letter.
                if (String.IsNullOrEmpty(this.CallName) && String.IsNullOrEmpty(this.Initials))
                {
                    return this.LastName;
                }

                string retValue = String.Empty;

                if (!String.IsNullOrEmpty(this.CallName))
                {
                    retValue += this.CallName + " ";
                }
                else if (!String.IsNullOrEmpty(this.Initials))
                {
                    retValue += this.Initials + " ";
                }
                
                if (!String.IsNullOrEmpty(this.SurnamePrefix))
                {
                    retValue += this.SurnamePrefix;
                    // A prefix ending in an apostrophe is joined to the surname without a space:
                    // CallName "A", prefix "van" and SurName "B" give "A van B", while prefix "d'"
                    // gives "A d'B".
                    if (!this.SurnamePrefix.EndsWith("'"))
                    {
                        retValue += " ";
                    }
                }

                retValue += this.SurName;

                return retValue;
            }
        }

        public string GetLastNameFirstName
        {
            get
            {
                string retValue = string.Empty;

                // The company part comes first as CompanyName, then ", " and the prefix, e.g. "X,
                // Y"; it stops there when no person part is set, and otherwise adds " / " before
                // the person part.
                if (this.IsCompany)
                {
                    retValue += this.CompanyName;
                    if (!string.IsNullOrEmpty(this.CompanyPrefix))
                    {
                        retValue += ", " + this.CompanyPrefix;
                    }

                    if (string.IsNullOrEmpty(this.SurName) && string.IsNullOrEmpty(this.CallName) && string.IsNullOrEmpty(this.Initials) && string.IsNullOrEmpty(this.SurnamePrefix))
                    {
                        return retValue;
                    }
                    else
                    {
                        retValue += " / ";
                    }
                }

                string buffer = string.Empty;

                // The comma separator is only added after a surname, so a lone call name "A" is
                // not preceded by ", ".
                if (!string.IsNullOrEmpty(this.SurName)) 
                {
                    retValue += this.SurName;
                    buffer = ", ";
                }

                if (!string.IsNullOrEmpty(this.CallName))
                {
                    retValue += buffer + this.CallName;
                }
                else if (!String.IsNullOrEmpty(this.Initials))
                {
                    retValue += buffer + this.Initials ;
                }

                // The prefix goes last: SurName "B", CallName "A" and prefix "van" give "B, A
                // van", and with company "X" this becomes "X / B, A van".
                if (!String.IsNullOrEmpty(this.SurnamePrefix))
                {
                    retValue += " " + this.SurnamePrefix;
                }
                

                return retValue;
            }
        }


        /// <summary>
        /// Used only by FullName, when there is neither a call name nor initials.
        /// </summary>
        private string LastName
        {
            get
            {
                string retValue = string.Empty;

                //
                // Front case on the prefix
                //
                if (String.IsNullOrEmpty(this.SurnamePrefix) == false)
                {
                    // Upper-cases the first character of the prefix, so "van" with SurName "B"
                    // gives "Van B".
                    retValue = this.SurnamePrefix.Substring(0, 1).ToUpper();
                    retValue += this.SurnamePrefix.Substring(1);
                    if (!this.SurnamePrefix.EndsWith("'"))
                    {
                        retValue += " ";
                    }
                }

                retValue += this.SurName;

                // Trim drops the trailing space that is left when SurName is null or empty.
                return retValue.Trim();
            }
        }
        #endregion
    }
}

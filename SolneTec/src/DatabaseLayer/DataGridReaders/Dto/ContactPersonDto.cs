/*
 * Carries a contact person's name parts and business unit for grid display and builds two display
 * strings from them. GetLastNameFirstName puts the surname first and FullName puts the given name
 * first. Both end with the business unit in parentheses when it has non-blank text.
 */
namespace SolneTec.DatabaseLayer.DataGridReaders.Dto
{
    public class ContactPersonDto
    {
        public System.Guid Id { get; set; }
        public string BusinessUnit { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string LastNamePrefix { get; set; }
        public string Initials { get; set; }

        /// <summary>
        /// With LastName "Last", FirstName "First", LastNamePrefix "de" and BusinessUnit "Sales",
        /// this yields "Last, First de (Sales)". Initials are used only when FirstName is empty. An
        /// empty LastName returns BusinessUnit as it is, possibly null or blank, without brackets.
        /// </summary>
        public string GetLastNameFirstName()
        {
            if (string.IsNullOrEmpty(LastName))
                return BusinessUnit;
            var result = LastName;
            const string comma = ", ";
            if (!string.IsNullOrEmpty(FirstName))
                result += comma + FirstName;
            else if (!string.IsNullOrEmpty(Initials))
                result += comma + Initials;
            if (!string.IsNullOrEmpty(LastNamePrefix))
                result += " " + LastNamePrefix;
            if (!string.IsNullOrWhiteSpace(BusinessUnit))
                result += " (" + BusinessUnit + ")";
            return result;
        }

        public string FullName
        {
            get
            {
                var fullName = FullNameWithoutBusinessUnit;
                if (!string.IsNullOrWhiteSpace(BusinessUnit))
                    fullName += string.Format(" ({0})", BusinessUnit);
                return fullName;
            }
        }

        /// <summary>
        /// The Property got private, as we decided that for DTO classes, we don't need all the different
        /// Helper properties that the Main Class has.
        /// </summary>
        private string FullNameWithoutBusinessUnit
        {
            get
            {
                var fullName = string.Empty;
                // Without a first name or initials, the surname form is used, so prefix "de" and
                // "Last" give "De Last" with the prefix capitalised. Otherwise the result is
                // "First de Last".
                if (string.IsNullOrEmpty(FirstName) && string.IsNullOrEmpty(Initials))
                    fullName = Surname;
                else
                {
                    if (!string.IsNullOrEmpty(FirstName))
                        fullName += FirstName + " ";
                    else if (!string.IsNullOrEmpty(Initials))
                        fullName += Initials + " ";
                    if (!string.IsNullOrEmpty(LastNamePrefix))
                    {
                        fullName += LastNamePrefix;
                        // A prefix ending in an apostrophe joins the last name directly, so "d'"
                        // and "Last" give "d'Last".
                        if (!LastNamePrefix.EndsWith("'"))
                            fullName += " ";
                    }
                    fullName += LastName;
                }
                return fullName;
            }
        }

        /// <summary>
        /// The Property got private, as we decided that for DTO classes, we don't need all the different
        /// Helper properties that the Main Class has.
        /// </summary>
        private string Surname
        {
            get
            {
                var surname = string.Empty;
                if (!string.IsNullOrEmpty(LastNamePrefix))
                {
                    surname = LastNamePrefix.Substring(0, 1).ToUpper();
                    surname += LastNamePrefix.Substring(1);
                    if (!LastNamePrefix.EndsWith("'"))
                        surname += " ";
                }
                surname += LastName;
                // Trim removes the trailing space left when the prefix is set but LastName is
                // empty.
                return surname.Trim();
            }
        }
    }
}

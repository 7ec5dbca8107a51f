/*
 * Base for DTOs listed alphabetically, deriving a grouping letter from Name.
 */
using System;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.DTOs
{
    public class NamedDTO
    {
        public Guid Id { get; set; }
        public string Name { get; set; }

        public string LetterGroup
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return "*";
                }
                var firstLetter = Name.Substring(0, 1).ToUpperInvariant();
                firstLetter = StringTools.RemoveDiacritics(firstLetter);
                // Example: "élan" gives "E" after upper-casing and diacritic removal, while "3M"
                // or an empty name gives "*".
                return char.IsLetter(firstLetter, 0) ? firstLetter : "*";
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.Enumerations
{
    /// <summary>
    /// Gender of a client, contact person or user, stored as an integer (Sex or Gender column),
    /// with the Dutch words that letters and exports print for it.
    /// </summary>
    public class Gender : DataValue<int>
    {
        public string ManVrouw { get; private set; }
        public string DhrMevr { get; private set; }
        public string DhrMw { get; private set; }
        public string MV { get; private set; }
        public string MVO { get; private set; }
        public string HijZij { get; private set; }
        public string HemHaar { get; private set; }
        public string ZijnHaar { get; private set; }
        public string DeHeerMevrouw { get; private set; }
        public string Weledelgestrenge { get; private set; }

        private string[] _honorificEnglishGermanFrench;

        public static Gender
            Unknown = new Gender { _dbValue = 0, ManVrouw = "onbekend", DhrMevr = "dhr./mevr.", DhrMw = "dhr./mw.", MV = "", MVO = "O", HijZij = "hij/zij", HemHaar = "hem/haar", ZijnHaar = "zijn/haar", DeHeerMevrouw = "de heer/mevrouw", Weledelgestrenge = "De weledelgestrenge heer/vrouwe", _honorificEnglishGermanFrench = new[] { "Mr./Ms.", "Herr/Frau", "M./Mme" } },
            Male = new Gender { _dbValue = 1, ManVrouw = "man", DhrMevr = "dhr.", DhrMw = "dhr.", MV = "M", MVO = "M", HijZij = "hij", HemHaar = "hem", ZijnHaar = "zijn", DeHeerMevrouw = "de heer", Weledelgestrenge = "De weledelgestrenge heer", _honorificEnglishGermanFrench = new[] { "Mr.", "Herr", "M." } },
            Female = new Gender { _dbValue = 2, ManVrouw = "vrouw", DhrMevr = "mevr.", DhrMw = "mw.", MV = "V", MVO = "V", HijZij = "zij", HemHaar = "haar", ZijnHaar = "haar", DeHeerMevrouw = "mevrouw", Weledelgestrenge = "De weledelgestrenge vrouwe", _honorificEnglishGermanFrench = new[] { "Ms.", "Frau", "Mme" } },
            NonBinary = new Gender { _dbValue = 3, ManVrouw = "non-binair", DhrMevr = "", DhrMw = "", MV = "", MVO = "O", HijZij = "die", HemHaar = "hen", ZijnHaar = "hun", DeHeerMevrouw = "", Weledelgestrenge = "De weledelgestrenge", _honorificEnglishGermanFrench = new[] { "Mx.", "", "" } };

        /// <summary>
        /// DataObjectField gives an unset field the static named Undefined; for a gender that is
        /// Unknown itself.
        /// </summary>
        public static Gender Undefined = Unknown;

        /// <summary>
        /// Lists the genders in the order of the radio buttons.
        /// </summary>
        public static IEnumerable<Gender> GetAll()
        {
            yield return Male;
            yield return Female;
            yield return NonBinary;
            yield return Unknown;
        }

        /// <summary>
        /// An integer matching no gender maps to Unknown.
        /// </summary>
        public static Gender GetByDbValue(int value)
        {
            return GetByDbValue(value, GetAll(), Unknown);
        }

        /// <summary>
        /// Finds the gender whose ManVrouw word is given ("man", "vrouw", ...), ignoring case; any
        /// other text gives Unknown.
        /// </summary>
        public static Gender GetByManVrouwString(string manVrouw)
        {
            return GetAll().FirstOrDefault(gender => string.Equals(gender.ManVrouw, manVrouw?.Trim(), StringComparison.OrdinalIgnoreCase)) ?? Unknown;
        }

        /// <summary>
        /// The short form of address in the given language ("Mr.", "Herr", "M."); Dutch and any
        /// other language give DhrMevr.
        /// </summary>
        public string Honorific(Language language)
        {
            switch (language)
            {
                case Language.English:
                    return _honorificEnglishGermanFrench[0];
                case Language.German:
                    return _honorificEnglishGermanFrench[1];
                case Language.French:
                    return _honorificEnglishGermanFrench[2];
                default:
                    return DhrMevr;
            }
        }

        public override string ToString()
        {
            return ManVrouw;
        }
    }
}

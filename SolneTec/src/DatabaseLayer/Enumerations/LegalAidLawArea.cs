/*
 * Defines the fixed set of legal aid law areas, each pairing an int database value from -1 to 8
 * with a Dutch display name and at most one form reference, and maps a stored number back to its
 * instance. GetAll yields the ten instances in database value order, and GetByDbValue searches
 * them through the inherited overload with Undefined as the default.
 */
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.Enumerations
{
    public class LegalAidLawArea : DataValue<int>
    {
        public string Name { get; private set; }
        /// <summary>
        /// MijnRvRXmlRoot, WordTemplate and PdfForm are each set by only some areas: four areas set
        /// MijnRvRXmlRoot, Environmental alone sets WordTemplate, four set PdfForm, and Undefined
        /// sets none; unset ones stay null.
        /// </summary>
        public string MijnRvRXmlRoot { get; private set; }
        public string WordTemplate { get; private set; }
        public string PdfForm { get; private set; }

        public static LegalAidLawArea
            Undefined = new LegalAidLawArea { _dbValue = -1, Name = "(onbepaald)" },
            Civilian = new LegalAidLawArea { _dbValue = 0, Name = "civiel / bestuur", MijnRvRXmlRoot = "AanvraagToevoegingCiviel" },
            Asylum = new LegalAidLawArea { _dbValue = 1, Name = "asiel", MijnRvRXmlRoot = "AanvraagToevoegingAsiel" },
            Punishment = new LegalAidLawArea { _dbValue = 2, Name = "straf", MijnRvRXmlRoot = "AanvraagToevoegingStraf" },
            Foreigners = new LegalAidLawArea { _dbValue = 3, Name = "vreemdelingen", MijnRvRXmlRoot = "AanvraagToevoegingVreemd" },
            Environmental = new LegalAidLawArea { _dbValue = 4, Name = "milieurecht", WordTemplate = "Aanvraag toevoeging milieurechtsbijstand rechtspersonen.docx" },
            ProcedureAaVa = new LegalAidLawArea { _dbValue = 5, Name = "AA-/VA-procedure", PdfForm = "aanvraag_toevoeging_aa_va.pdf" },
			InternationalChildAbduction = new LegalAidLawArea { _dbValue = 6, Name = "internationale kinderontvoering", PdfForm = "aanvraag_toevoeging_internationale_kinderontvoering.pdf" },
			TemporaryHouseBan = new LegalAidLawArea { _dbValue = 7, Name = "tijdelijk huisverbod", PdfForm = "aanvraag_toevoeging_tijdelijk_huisverbod.pdf" },
			LichteAdviesToevoeging
				= new LegalAidLawArea { _dbValue = 8, Name = "lichte advies toevoeging (LAT)", PdfForm = "lichte_advies_toevoeging_aanvraag.pdf" };

        public static System.Collections.Generic.IEnumerable<LegalAidLawArea> GetAll()
        {
            yield return Undefined;
            yield return Civilian;
            yield return Asylum;
            yield return Punishment;
            yield return Foreigners;
            yield return Environmental;
            yield return ProcedureAaVa;
            yield return InternationalChildAbduction;
            yield return TemporaryHouseBan;
            yield return LichteAdviesToevoeging;
        }

        public static LegalAidLawArea GetByDbValue(int value)
        {
            // For example, 6 is the _dbValue of InternationalChildAbduction; Undefined is passed
            // as the default.
            return GetByDbValue(value, GetAll(), Undefined);
        }

        public override string ToString()
        {
            // Returns the Dutch display name, so a list of areas shows that text.
            return Name;
        }
    }
}

/*
 * Two switch mappers turn a case phase or a case type into a Dutch word handed to I.T, and the
 * caller gets back whatever I.T returns for it; nothing is cached or shared between calls.
 */
using Internationalization;

namespace SolneTec.DatabaseLayer.Enumerations
{
    /// <summary>
    /// Supplies the display texts for case phases and case types.
    /// </summary>
    public static class CaseEnums
    {
        public static string CasePhaseToString(CasePhase casePhase)
        {
            switch (casePhase)
            {
                case CasePhase.PhaseOpen:
                    return I.T("open");
                case CasePhase.PhaseClosed:
                    return I.T("gesloten");
                case CasePhase.PhaseArchive:
                    return I.T("gearchiveerd");
                case CasePhase.NotArchived:
                    return I.T("niet gearchiveerd");
                case CasePhase.NotClosedOrArchived:
                    return I.T("niet gesloten of gearchiveerd");
                // Any phase not matched above, such as an integer cast to CasePhase outside the
                // listed members, falls through to the "n.v.t." word instead of throwing.
                default:
                    return I.T("n.v.t.");
            }
        }

        public static string CaseTypeToString(CaseType caseType)
        {
            switch (caseType)
            {
                case CaseType.Default:
                    return I.T("standaard");
                case CaseType.Procuraat:
                    return I.T("procuraat");
                case CaseType.Insolvency:
                    return I.T("insolventie");
                case CaseType.Internal:
                    return I.T("intern");
                case CaseType.Incasso:
                    return I.T("incasso");
                // Same fallback as for phases, so an unlisted case type shows "n.v.t." rather than
                // failing.
                default:
                    return I.T("n.v.t.");
            }
        }
    }
}

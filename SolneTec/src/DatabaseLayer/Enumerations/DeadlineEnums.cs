/*
 * One switch maps each agenda item type to a Dutch word handed to I.T, returning whatever I.T
 * gives back.
 */
using Internationalization;

namespace SolneTec.DatabaseLayer.Enumerations
{
    /// <summary>
    /// Supplies the display texts for agenda item types.
    /// </summary>
    public static class DeadlineEnums
    {
        public static string DeadlineTypeToString(AgendaType agendaType)
        {
            switch (agendaType)
            {
                case AgendaType.Deadline:
                    return I.T("termijn");
                case AgendaType.ToDo:
                    return I.T("taak");
                case AgendaType.Appointment:
                    return I.T("afspraak");
                case AgendaType.Assembly:
                    return I.T("vergadering");
                // Any AgendaType not named above, such as a cast unlisted integer, gets "n.v.t."
                // instead of throwing.
                default:
                    return I.T("n.v.t.");
            }
        }
    }
}

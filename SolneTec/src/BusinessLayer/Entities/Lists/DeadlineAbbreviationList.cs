/*
 * Gives a typed list of deadline abbreviations, loaded and saved through DeadlineAbbreviationCrud,
 * with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class DeadlineAbbreviationList : GenericEntityList<DeadlineAbbreviation>
    {
        public DeadlineAbbreviationList()
        {
            SetCrud(DeadlineAbbreviationCrud.Instance);
        }
    }
}

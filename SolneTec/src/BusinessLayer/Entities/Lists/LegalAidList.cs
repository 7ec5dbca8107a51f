/*
 * Gives a typed list of legal aid records, bound to LegalAidCrud, with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class LegalAidList : GenericEntityList<LegalAid>
    {
        public LegalAidList()
        {
            SetCrud(LegalAidCrud.Instance);
        }
    }
}

/*
 * Gives a typed list of emails, bound to EmailCrud, with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class EmailList : GenericEntityList<Email>
    {
        public EmailList()
        {
            SetCrud(EmailCrud.Instance);
        }
    }
}

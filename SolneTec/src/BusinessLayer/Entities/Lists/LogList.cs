/*
 * Gives a typed list of log entries, loaded and saved through LogCrud, with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class LogList : GenericEntityList<Log>
    {
        public LogList()
        {
            SetCrud(LogCrud.Instance);
        }
    }
}

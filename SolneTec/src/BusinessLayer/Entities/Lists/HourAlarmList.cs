/*
 * Gives a typed list of hour alarms, loaded and saved through HourAlarmCrud, with no added
 * members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class HourAlarmList : GenericEntityList<HourAlarm>
    {
        public HourAlarmList()
        {
            SetCrud(HourAlarmCrud.Instance);
        }
    }
}

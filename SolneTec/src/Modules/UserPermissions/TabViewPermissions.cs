/*
 * Decides whether a main tab is shown: the tab's module must be enabled, and the user's View
 * whitelist for the tab's data type must not be None. The && operator skips the whitelist lookup
 * when the module is off.
 */
using System;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;
using CommonConfiguration = SolneTec.BusinessLayer.Configuration;

namespace SolneTec.Modules.UserPermissions
{
    public class TabViewPermissions
    {
        private User _user;

        public TabViewPermissions(User user)
        {
            _user = user;
        }

        public bool MayView(IMainTab tab)
        {
            return ModuleNeededIsEnabled(tab)
                && AllowedByUserPermissions(tab);
        }

        private bool ModuleNeededIsEnabled(IMainTab tab)
        {
            // Matches the runtime class name as a string, so a tab class with any other name,
            // including a renamed class or a subclass, falls through to true.
            switch (tab.GetType().Name)
            {
                case "TodayTab":
                    return CommonConfiguration.Instance.ModuleIxmemexToday;
                case "ThirdPartyPaymentTab":
                    return CommonConfiguration.Instance.ModuleThirdPartyPaymentAdministration;
                case "AgendaTab":
                case "WeekAgendaTab":
                    return CommonConfiguration.Instance.ModuleDeadlines;
                case "SearchTab":
                    return CommonConfiguration.Instance.ApacheSolrEnabled;
            }

            return true;
        }

        private bool AllowedByUserPermissions(IMainTab tab)
        {
            UserPermissionDataType dataType = tab.DataType;
            // Tabs with no data type need no view permission.
            if (dataType == null)
                return true;

            return !(_user.GetWhiteList(dataType, UserPermissionAction.View).Type == WhiteList.WhiteListType.None);
        }
    }
}

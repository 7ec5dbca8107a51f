using System;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;
using CommonConfiguration = SolneTec.BusinessLayer.Configuration;

namespace SolneTec.Modules.UserPermissions
{
    /// <summary>
    /// Settings access depends only on the LawyerPermission level.
    /// </summary>
    public class SettingsPermissions
    {
        private LawyerPermission _permissions;
        private User _user;
        private WhiteList _whiteList = new WhiteList() { Type = WhiteList.WhiteListType.All };

        public SettingsPermissions(User user, LawyerPermission legacyPermissions)
        {
            _user = user;
            _permissions = legacyPermissions;
            // AllRights allows every page; any other level gets a List selection, and since no ids
            // are added here, whether any page passes depends on WhiteList.
            _whiteList.Type = (_permissions == LawyerPermission.AllRights) ? WhiteList.WhiteListType.All : WhiteList.WhiteListType.List;
        }

        public bool MayEdit(ISettings settingsPage)
        {
            return MayEdit(settingsPage.Identifier);
        }

        /// <summary>
        /// Matching is by page Id only.
        /// </summary>
        public bool MayEdit(SettingsPageIdentifier settingsPage)
        {
            return _whiteList.IsWhiteListed(settingsPage.Id);
        }
    }
}

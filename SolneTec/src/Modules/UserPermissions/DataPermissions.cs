/*
 * Answers whether the given user may add, edit or view data. The type-level checks, MayEdit and
 * MayAdd on a UserPermissionDataType, first require the type's module to be switched on and then
 * consult the user's whitelist for that type and action. The record-level checks, MayEdit and
 * MayView on an object, use the legacy LawyerPermission level and only restrict activities and
 * invoices.
 */
using System;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;
using Norlania.BusinessLogic;
using CommonConfiguration = SolneTec.BusinessLayer.Configuration;

namespace SolneTec.Modules.UserPermissions
{
    public class DataPermissions
    {
        private User _user;
        private LawyerPermission _permissions;

        public DataPermissions(User user, LawyerPermission legacyPermissions)
        {
            _user = user;
            _permissions = legacyPermissions;
        }

        public bool MayEdit(UserPermissionDataType dataType)
        {
            if (!ModuleNeededIsEnabled(dataType))
                return false;

            // Any whitelist type other than None allows the edit, so a List whitelist counts as
            // edit rights for the whole type.
            return !(_user.GetWhiteList(dataType, UserPermissionAction.Edit).Type == WhiteList.WhiteListType.None);
        }

        public bool MayEdit(IBusinessObject data)
        {
            if (data is Activity)
                return MayEditActivity((Activity)data);

            // Objects other than activities are not checked here, neither against whitelists nor
            // against modules.
            return true;
        }

        /// <summary>
        /// Determines whether a new/add record may be created for the specified user permission data type.
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="forLawyerId">Specify this if a "lawyer"-related record is to be created.</param>
        /// <returns></returns>
        public bool MayAdd(UserPermissionDataType dataType, Guid? forLawyerId = null)
        {
            if (!ModuleNeededIsEnabled(dataType))
                return false;

            WhiteList whiteList = _user.GetWhiteList(dataType, UserPermissionAction.Add);
            // When a lawyer id is given, the whitelist's own membership test decides; without one,
            // only a None whitelist denies.
            if (forLawyerId.HasValue)
                return whiteList.IsWhiteListed(forLawyerId.Value);

            return !(whiteList.Type == WhiteList.WhiteListType.None);
        }

        public bool MayView(IBusinessObject data)
        {
            if (data is Invoice)
                return MayViewInvoice((Invoice)data);

            return true;
        }

        private bool MayEditActivity(Activity activity)
        {
            if (_permissions == LawyerPermission.AllRights ||
                _permissions == LawyerPermission.AllRightsOwnInvoicesReminders)
                return true;

            // Lower permission levels may edit only their own activities, that is, those whose
            // EmployeeId equals the user's Id.
            return _user.Id == activity.EmployeeId;
        }

        private bool MayViewInvoice(Invoice invoice)
        {
            if (_permissions == LawyerPermission.AllRights)
                return true;

            // Any level other than these two gets false for every invoice, even the user's own.
            return ((_permissions == LawyerPermission.AllRightsOwnInvoicesReminders) && (invoice.EmployeeId == _user.Id));
        }

        private bool ModuleNeededIsEnabled(UserPermissionDataType dataType)
        {
            if (dataType == UserPermissionDataType.EscrowAccount)
                return CommonConfiguration.Instance.ModuleThirdPartyPaymentAdministration;
            if (dataType == UserPermissionDataType.Agenda)
                return CommonConfiguration.Instance.ModuleDeadlines;

            return true;
        }
    }
}

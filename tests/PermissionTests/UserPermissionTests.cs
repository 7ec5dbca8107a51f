/*
 * Checks how a user's rights are worked out from four sources: white lists stored per data type
 * and action, a named profile, the older LawyerPermission level, and module gates that stay closed
 * without a licence. Each test saves fresh employees and permission rows in the shared database.
 * It then asks DataPermissions, TabViewPermissions, SettingsPermissions or the employee's
 * GetWhiteList for answers. One test sets GlobalMethods.CurrentUser, which stays set for the rest
 * of the process. Tests in the assembly do not run in parallel.
 */
using System;
using System.Linq;
using BusinessLayerTests;
using SolneTec;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.Modules.UserPermissions;
using SolneTec.Modules.UserPermissions.UserProfiles;
using Xunit;

namespace PermissionTests
{
    /// <summary>
    /// What a user made here may see and do: the white lists stored per data type and action, a named profile,
    /// the older rights level, and the module gates (closed: no licence).
    /// </summary>
    [Collection(Office.Database)]
    public class UserPermissionTests
    {
        public UserPermissionTests(SolneTecDatabase db)
        {
            db.Connect();
        }

        /// <summary>
        /// TabViewPermissions reads only ObjectName and DataType from a tab, so these small classes
        /// are enough to stand for the main tabs.
        /// </summary>
        private class CasesTab : IMainTab
        {
            public string ObjectName => "Dossiers";
            public UserPermissionDataType DataType => UserPermissionDataType.Cases;
        }

        private class RemindersTab : IMainTab
        {
            public string ObjectName => "Herinneringen";
            public UserPermissionDataType DataType => UserPermissionDataType.Reminders;
        }

        private class AgendaTab : IMainTab
        {
            public string ObjectName => "Agenda";
            public UserPermissionDataType DataType => UserPermissionDataType.Agenda;
        }

        /// <summary>
        /// ShortName takes the first two letters in upper case, so "Mr. C. Advocaat" gives "MR". A
        /// name shorter than two characters would make Substring throw. Employees get AllRights
        /// unless a level is passed.
        /// </summary>
        private static Employee NewEmployee(string name, LawyerPermission rights = LawyerPermission.AllRights)
        {
            var employee = new Employee { FullName = name, ShortName = name.Substring(0, 2).ToUpper(), UserRights = rights };
            employee.Save();
            return employee;
        }

        /// <summary>
        /// Saves one permission row. The white list text may be an employee Guid, "NONE", "ALL" or
        /// "OWN", parsed by FromDatabaseValue.
        /// </summary>
        private static void Allow(User user, UserPermissionDataType dataType, UserPermissionAction action, string whiteList)
        {
            new UserPermissions { UserId = user.Id, DataType = dataType, Action = action, WhiteList = WhiteList.FromDatabaseValue(whiteList) }.Save();
        }

        [Fact]
        public void StoredWhiteListsDecideForTheUser()
        {
            // Both lawyers keep the default AllRights level. The secretary gets the narrower
            // OwnActivitiesAndOwnAgenda level.
            Employee lawyer = NewEmployee("Mr. C. Advocaat"), other = NewEmployee("Mr. D. Advocaat");
            Employee user = NewEmployee("Mw. E. Secretaresse", LawyerPermission.OwnActivitiesAndOwnAgenda);
            Allow(user, UserPermissionDataType.Invoices, UserPermissionAction.Add, lawyer.Id.ToString());
            Allow(user, UserPermissionDataType.Activities, UserPermissionAction.AddEditDelete, "NONE");
            Allow(user, UserPermissionDataType.Reminders, UserPermissionAction.View, "NONE");

            var data = new DataPermissions(user, user.UserRights);
            // The Invoices Add row names only the first lawyer, so adding for the other lawyer is
            // refused.
            Assert.True(data.MayAdd(UserPermissionDataType.Invoices, lawyer.Id));
            Assert.False(data.MayAdd(UserPermissionDataType.Invoices, other.Id));
            // The NONE row for Activities closes editing of that data type. Cases has no row and
            // stays editable.
            Assert.False(data.MayEdit(UserPermissionDataType.Activities));
            Assert.True(data.MayEdit(UserPermissionDataType.Cases));
            // Adding to the Agenda is refused although no row names it.
            Assert.False(data.MayAdd(UserPermissionDataType.Agenda));
            // Editing a single activity depends on whose it is: the user's own is allowed, another
            // employee's is not.
            Assert.True(data.MayEdit(new Activity { EmployeeId = user.Id }));
            Assert.False(data.MayEdit(new Activity { EmployeeId = lawyer.Id }));
            // Viewing an own invoice follows the level given to the constructor. It is refused at
            // the user's stored level and allowed with AllRightsOwnInvoicesReminders.
            Assert.False(data.MayView(new FinalInvoice { EmployeeId = user.Id }));
            Assert.True(new DataPermissions(user, LawyerPermission.AllRightsOwnInvoicesReminders).MayView(new FinalInvoice { EmployeeId = user.Id }));

            var tabs = new TabViewPermissions(user);
            Assert.True(tabs.MayView(new CasesTab()));
            // The Reminders tab is closed by the View NONE row. The Agenda tab is closed without a
            // row of its own.
            Assert.False(tabs.MayView(new RemindersTab()));
            Assert.False(tabs.MayView(new AgendaTab()));

            // Only the lawyer with AllRights may edit the Users settings page.
            Assert.False(new SettingsPermissions(user, user.UserRights).MayEdit(SettingsPageIdentifier.Users));
            Assert.True(new SettingsPermissions(lawyer, lawyer.UserRights).MayEdit(SettingsPageIdentifier.Users));
        }

        [Fact]
        public void ANamedProfileDecidesWhereTheUserHasNoOwnRow()
        {
            Employee lawyer = NewEmployee("Mr. F. Advocaat");
            // OpenProfile returns an IUserProfile. It is cast to UserProfile here to reach
            // SetWhiteList and Save.
            var profile = (UserProfile)UserProfile.OpenProfile("Secretariaat");
            profile.SetWhiteList(UserPermissionDataType.Invoices, UserPermissionAction.View, new WhiteList { Type = WhiteList.WhiteListType.None });
            profile.SetWhiteList(UserPermissionDataType.Cases, UserPermissionAction.Edit, WhiteList.FromDatabaseValue(lawyer.Id.ToString()));
            profile.Save();
            Employee user = NewEmployee("Mw. G. Secretaresse", LawyerPermission.ReadOnly);
            // A row carrying only a Profile name links the user to that profile.
            new UserPermissions { UserId = user.Id, Profile = "Secretariaat" }.Save();
            Allow(user, UserPermissionDataType.Invoices, UserPermissionAction.Add, "ALL");

            // The profile's Invoices View entry comes through as None. The user's own Invoices Add
            // row comes through as All.
            Assert.Equal(WhiteList.WhiteListType.None, user.GetWhiteList(UserPermissionDataType.Invoices, UserPermissionAction.View).Type);
            Assert.Equal(WhiteList.WhiteListType.All, user.GetWhiteList(UserPermissionDataType.Invoices, UserPermissionAction.Add).Type);
            WhiteList cases = user.GetWhiteList(UserPermissionDataType.Cases, UserPermissionAction.Edit);
            Assert.True(cases.IsWhiteListed(lawyer.Id));
            // The Cases Edit list names only the lawyer, so the user's own id is not on it.
            Assert.False(cases.IsWhiteListed(user.Id));
            // No row and no profile entry names Relations Edit, and that pair resolves to All.
            Assert.Equal(WhiteList.WhiteListType.All, user.GetWhiteList(UserPermissionDataType.Relations, UserPermissionAction.Edit).Type);

            Assert.Contains("Secretariaat", UserProfile.GetAllProfileNames());
            // The built-in profile is opened by the Name of a new AllRights instance. It comes
            // back as that type and gives All for Agenda View.
            IUserProfile allRights = UserProfile.OpenProfile(new AllRights().Name);
            Assert.IsType<AllRights>(allRights);
            Assert.Equal(WhiteList.WhiteListType.All, allRights.GetWhiteList(UserPermissionDataType.Agenda, UserPermissionAction.View).Type);
        }

        [Fact]
        public void OwnMeansTheUserSignedIn()
        {
            Employee lawyer = NewEmployee("Mr. H. Advocaat");
            Employee user = NewEmployee("Mr. I. Advocaat", LawyerPermission.OwnActivitiesAndOwnAgenda);
            Allow(user, UserPermissionDataType.Invoices, UserPermissionAction.Add, "OWN");
            // OWN is resolved against GlobalMethods.CurrentUser. This global stays set for later
            // tests in the same process.
            GlobalMethods.CurrentUser = user;

            WhiteList own = user.GetWhiteList(UserPermissionDataType.Invoices, UserPermissionAction.Add);
            // Filter works on sender objects and on plain ids. Either way it keeps only the
            // signed-in user.
            Assert.Equal(new Guid[] { user.Id }, own.Filter(new ILetterSender[] { lawyer, user }).Select(sender => sender.Id));
            Assert.Equal(new[] { user.Id }, own.Filter(new[] { lawyer.Id, user.Id }));
            var data = new DataPermissions(user, user.UserRights);
            Assert.True(data.MayAdd(UserPermissionDataType.Invoices, user.Id));
            Assert.False(data.MayAdd(UserPermissionDataType.Invoices, lawyer.Id));
        }
    }
}

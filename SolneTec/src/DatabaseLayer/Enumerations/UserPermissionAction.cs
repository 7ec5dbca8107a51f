/*
 * Models permission actions as a closed set of static instances, each with a display name and the
 * string stored in the database. All() lists them, and FromDatabaseValue scans that list to turn a
 * stored string back into an instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneTec.DatabaseLayer.Enumerations
{
    public class UserPermissionAction
    {
        public string ActionName { get; private set; }
        public string DatabaseValue { get; private set; }

        /// <summary>
        /// The constructor is private, so the fields below are the only instances and callers can
        /// compare them by reference.
        /// </summary>
        private UserPermissionAction() { }

        public static readonly UserPermissionAction Add = new UserPermissionAction() { ActionName = "invoeren/aanmaken", DatabaseValue = "add" };
        public static readonly UserPermissionAction View = new UserPermissionAction() { ActionName = "bekijken", DatabaseValue = "view" };
        public static readonly UserPermissionAction Edit = new UserPermissionAction() { ActionName = "bewerken", DatabaseValue = "edit" };
        public static readonly UserPermissionAction Delete = new UserPermissionAction() { ActionName = "verwijderen", DatabaseValue = "delete" };
        public static readonly UserPermissionAction Archive = new UserPermissionAction() { ActionName = "archiveren/sluiten", DatabaseValue = "archive" };
        public static readonly UserPermissionAction Identify = new UserPermissionAction() { ActionName = "identificeren", DatabaseValue = "identify" };
        /// <summary>
        /// Its stored value is the whole string "add,edit,delete". FromDatabaseValue only matches
        /// that exact string, so "add" resolves to Add and never to this instance.
        /// </summary>
        public static readonly UserPermissionAction AddEditDelete = new UserPermissionAction() { ActionName = "invoeren/bew./verw.", DatabaseValue = "add,edit,delete" };
        public static readonly UserPermissionAction CaseFilter = new UserPermissionAction() { ActionName = "dossierfilter", DatabaseValue = "case_filter" };

        public static IEnumerable<UserPermissionAction> All()
        {
            yield return AddEditDelete;
            yield return Add;
            yield return View;
            yield return Edit;
            yield return Delete;
            yield return Archive;
            yield return Identify;
            yield return CaseFilter;
        }

        public static UserPermissionAction FromDatabaseValue(string value)
        {
            // Returns null when nothing matches. That includes null input and input with different
            // casing, since string == is an exact, case-sensitive comparison.
            return All().FirstOrDefault((dataType) => dataType.DatabaseValue == value);
        }
    }
}

/*
 * Defines the fixed set of data types that user permissions are granted on. Each type pairs a
 * display name, the string stored in the database and the actions that may be granted for it. The
 * instances are static readonly fields created through a private constructor, so each type exists
 * once and callers such as DataPermissions and TabViewPermissions compare them with ==. All()
 * yields them in a fixed order, FromDatabaseValue maps a stored string back to an instance, and
 * FromBusinessObject maps an entity to the type that governs it.
 */
using System.Collections.Generic;
using System.Linq;
using Norlania.BusinessLogic;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.DatabaseLayer.Enumerations
{
    public class UserPermissionDataType
    {
        public string DataTypeName { get; private set; }
        public string DatabaseValue { get; private set; }
        /// <summary>
        /// These are the actions this type offers, not what a user holds. Activities,
        /// Disbursements, EscrowAccount, Payments and Agenda list the combined AddEditDelete, while
        /// Relations, Cases, Invoices and Reminders list separate Add, Edit or Delete entries.
        /// </summary>
        public IEnumerable<UserPermissionAction> Actions { get; private set; }

        /// <summary>
        /// The constructor is private, so the static fields here are the only instances, and
        /// reference equality identifies a type.
        /// </summary>
        private UserPermissionDataType() { }

        public static readonly UserPermissionDataType Relations = new UserPermissionDataType()
        {
            DataTypeName = "relaties",
            DatabaseValue = "relations",
            Actions = new List<UserPermissionAction>()
            {
                UserPermissionAction.Add,
                UserPermissionAction.Edit,
                UserPermissionAction.Identify,
                UserPermissionAction.Delete,
                UserPermissionAction.View
            }
        };

        public static readonly UserPermissionDataType Cases = new UserPermissionDataType()
        {
            DataTypeName = "dossiers",
            DatabaseValue = "cases",
            Actions = new List<UserPermissionAction>()
            {
                UserPermissionAction.Add,
                UserPermissionAction.Edit,
                UserPermissionAction.Archive,
                UserPermissionAction.Delete,
                UserPermissionAction.View
            }
        };

        public static readonly UserPermissionDataType Activities = new UserPermissionDataType()
        {
            DataTypeName = "tijdregels",
            DatabaseValue = "activities",
            Actions = new List<UserPermissionAction>()
            {
                UserPermissionAction.AddEditDelete,
                UserPermissionAction.View,
                UserPermissionAction.CaseFilter
            }
        };

        public static readonly UserPermissionDataType Disbursements = new UserPermissionDataType()
        {
            DataTypeName = "verschotten",
            DatabaseValue = "disbursements",
            Actions = new List<UserPermissionAction>()
            {
                UserPermissionAction.AddEditDelete,
                UserPermissionAction.View
            }
        };

        public static readonly UserPermissionDataType EscrowAccount = new UserPermissionDataType()
        {
            DataTypeName = "derdengeldadministratie",
            DatabaseValue = "escrowaccount",
            Actions = new List<UserPermissionAction>()
            {
                UserPermissionAction.AddEditDelete,
                UserPermissionAction.View
            }
        };

        public static readonly UserPermissionDataType Invoices = new UserPermissionDataType()
        {
            DataTypeName = "declaraties",
            DatabaseValue = "invoices",
            Actions = new List<UserPermissionAction>()
            {
                UserPermissionAction.Add,
                UserPermissionAction.View
            }
        };

        public static readonly UserPermissionDataType Payments = new UserPermissionDataType()
        {
            DataTypeName = "betalingen",
            DatabaseValue = "payments",
            Actions = new List<UserPermissionAction>()
            {
                UserPermissionAction.AddEditDelete
            }
        };

        public static readonly UserPermissionDataType Reminders = new UserPermissionDataType()
        {
            DataTypeName = "herinnneringen",
            DatabaseValue = "reminders",
            Actions = new List<UserPermissionAction>()
            {
                UserPermissionAction.Add,
                UserPermissionAction.View,
                UserPermissionAction.Delete
            }
        };

        public static readonly UserPermissionDataType Agenda = new UserPermissionDataType()
        {
            DataTypeName = "agenda",
            DatabaseValue = "agenda",
            Actions = new List<UserPermissionAction>()
            {
                UserPermissionAction.AddEditDelete,
                UserPermissionAction.View
            }
        };

        /// <summary>
        /// FromDatabaseValue scans this sequence. Every DatabaseValue differs, so the order only
        /// matters to callers that enumerate the types.
        /// </summary>
        public static IEnumerable<UserPermissionDataType> All()
        {
            yield return Relations;
            yield return Cases;
            yield return Activities;
            yield return Disbursements;
            yield return EscrowAccount;
            yield return Invoices;
            yield return Payments;
            yield return Reminders;
            yield return Agenda;
        }

        /// <summary>
        /// Uses an exact, case-sensitive match. For example, "cases" gives Cases, while "Cases",
        /// null or an unknown string gives null, so callers must handle null.
        /// </summary>
        public static UserPermissionDataType FromDatabaseValue(string value)
        {
            return All().FirstOrDefault((dataType) => dataType.DatabaseValue == value);
        }

        /// <summary>
        /// The tests run in order, and `is` also matches subclasses, so an instance of a class
        /// derived from one of these entities maps to that entity's type. A null argument fails
        /// every test.
        /// </summary>
        public static UserPermissionDataType FromBusinessObject(IBusinessObject data)
        {
            if (data is Client)
                return Relations;
            if (data is Case)
                return Cases;
            if (data is Activity)
                return Activities;
            if (data is Disbursement)
                return Disbursements;
            if (data is ThirdPartyPayment)
                return EscrowAccount;
            if (data is Invoice)
                return Invoices;
            if (data is Payment)
                return Payments;
            if (data is Reminder)
                return Reminders;
            if (data is Deadline)
                return Agenda;

            // Entities not listed above, and null, end here.
            return null;
        }
    }
}

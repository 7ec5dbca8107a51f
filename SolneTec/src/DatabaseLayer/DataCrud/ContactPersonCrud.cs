/*
 * Provides one shared Crud for ContactPersonData, created on the first read of Instance; the
 * private constructor blocks other copies, and TableName points inherited operations at
 * ContactPersons.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class ContactPersonCrud : Crud<ContactPersonData>
    {
        private static ContactPersonCrud _instance;

        private ContactPersonCrud() { }

        public static ContactPersonCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ContactPersonCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "ContactPersons"; }
        }

    }
}

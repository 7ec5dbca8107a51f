/*
 * Provides one Crud for EmailData on the Emails table; Instance creates it on the first read
 * through a null check and reuses it afterwards.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class EmailCrud : Crud<EmailData>
    {
        private static EmailCrud _instance;

        private EmailCrud() { }

        public static EmailCrud Instance => _instance ?? (_instance = new EmailCrud());

        public override string TableName => "Emails";
    }
}

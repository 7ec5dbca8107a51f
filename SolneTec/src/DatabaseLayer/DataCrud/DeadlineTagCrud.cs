/*
 * Exposes one eagerly created Crud for DeadlineTagData; Instance is the only way to reach it, and
 * TableName points the inherited operations at DeadlineTags.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class DeadlineTagCrud : Crud<DeadlineTagData>
    {
        private DeadlineTagCrud() { }

        private static DeadlineTagCrud _instance = new DeadlineTagCrud();

        public static DeadlineTagCrud Instance
        {
            get { return _instance; }
        }

        public override string TableName => "DeadlineTags";
    }
}

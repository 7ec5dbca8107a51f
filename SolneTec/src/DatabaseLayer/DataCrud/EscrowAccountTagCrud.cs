/*
 * Exposes one eagerly created Crud for EscrowAccountTagData, reachable only through Instance, with
 * TableName pointing the inherited operations at the EscrowAccountTags table.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class EscrowAccountTagCrud : Crud<EscrowAccountTagData>
    {
        private EscrowAccountTagCrud() { }

        private static EscrowAccountTagCrud _instance = new EscrowAccountTagCrud();

        public static EscrowAccountTagCrud Instance
        {
            get { return _instance; }
        }

        public override string TableName => "EscrowAccountTags";
    }
}

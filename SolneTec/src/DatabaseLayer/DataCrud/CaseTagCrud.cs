/*
 * Exposes one eagerly created Crud for CaseTagData, reachable only through Instance, with
 * TableName set to CaseTags for the inherited operations.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class CaseTagCrud : Crud<CaseTagData>
    {
        private CaseTagCrud() { }

        private static CaseTagCrud _instance = new CaseTagCrud();

        public static CaseTagCrud Instance
        {
            get { return _instance; }
        }

        public override string TableName => "CaseTags";
    }
}

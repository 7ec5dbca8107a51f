/*
 * Gives access to one shared data-access object for the CaseForClient table. All record operations
 * come from the generic Crud base; this class only supplies the table name and the instance.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{

    internal class CaseClientRelationshipCrud : Crud<CaseClientRelationship> {
        private static CaseClientRelationshipCrud _instance;

        public static CaseClientRelationshipCrud Instance{
            get{
                if (_instance == null){
                    _instance = new CaseClientRelationshipCrud();
                }
                return _instance;
            }
        }

        public override string TableName => "CaseForClient";

        private CaseClientRelationshipCrud() {
        }
    }
}

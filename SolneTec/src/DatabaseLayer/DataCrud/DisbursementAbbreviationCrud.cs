/*
 * Gives one shared data-access object for the DisbursementAbbreviations table, created on the
 * first read of Instance and reused afterwards. The record operations all come from the generic
 * Crud base class.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{
    internal class DisbursementAbbreviationCrud : Crud<DisbursementAbbreviationData> {
        private static DisbursementAbbreviationCrud _instance;

        public static DisbursementAbbreviationCrud Instance{
            get{
                if (_instance == null){
                    _instance = new DisbursementAbbreviationCrud();
                }
                return _instance;
            }
        }

        public override string TableName{
            get { return "DisbursementAbbreviations"; }
        }

        private DisbursementAbbreviationCrud() {
        }
    }
}

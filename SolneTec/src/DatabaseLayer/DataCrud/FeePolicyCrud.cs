/*
 * Gives one shared data-access object for the FeePolicies table, created on the first read of
 * Instance. The generic Crud base supplies all record operations.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{
    internal class FeePolicyCrud : Crud<FeePolicyData> {
        private static FeePolicyCrud _instance;

        public static FeePolicyCrud Instance{
            get{
                if (_instance == null){
                    _instance = new FeePolicyCrud();
                }
                return _instance;
            }
        }

        public override string TableName => "FeePolicies";

        private FeePolicyCrud() {
        }
    }
}

/*
 * Gives one shared data-access object for the HourRates table, created on the first read of
 * Instance. The generic Crud base supplies all record operations.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{
    internal class HourRateCrud : Crud<HourRateData> {
        private static HourRateCrud _instance;

        private HourRateCrud() {
        }

        public static HourRateCrud Instance{
            get{
                if (_instance == null){
                    _instance = new HourRateCrud();
                }
                return _instance;
            }
        }

        public override string TableName => "HourRates";
    }
}

/*
 * Gives one shared data-access object for the Payments table, created on the first read of
 * Instance. The generic Crud base supplies all record operations.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{

    internal class PaymentCrud : Crud<PaymentData> {
        private static PaymentCrud _instance;

        private PaymentCrud() {
        }

        public static PaymentCrud Instance{
            get{
                if (_instance == null){
                    _instance = new PaymentCrud();
                }
                return _instance;
            }
        }

        public override string TableName => "Payments";
    }
}

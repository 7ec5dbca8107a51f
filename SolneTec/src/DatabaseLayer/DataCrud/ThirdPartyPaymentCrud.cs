/*
 * Binds ThirdPartyPaymentData to the EscrowAccount table through the generic Crud base and exposes
 * one shared public instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
	public class ThirdPartyPaymentCrud : Crud<ThirdPartyPaymentData>
    {
	    private static ThirdPartyPaymentCrud _instance;

	    private ThirdPartyPaymentCrud() { }

	    public static ThirdPartyPaymentCrud Instance
	    {
		    // The null-coalescing assignment creates the object on first use and then returns the
		    // stored one.
		    get { return _instance ?? ( _instance = new ThirdPartyPaymentCrud() ); }
	    }

        public override string TableName
        {
	        get { return "EscrowAccount"; }
        }
	}
}

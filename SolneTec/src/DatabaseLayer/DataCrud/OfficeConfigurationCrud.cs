/*
 * Gives one shared data-access object for the OfficeConfiguration table, holding ConfigurationData
 * records. It is created on the first read of Instance, and the generic Crud base supplies the
 * operations.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{
    internal class OfficeConfigurationCrud : Crud<ConfigurationData> {
        private static OfficeConfigurationCrud _instance = null;

        public static OfficeConfigurationCrud Instance{
            get{
                if (_instance == null){
                    _instance = new OfficeConfigurationCrud();
                }
                return _instance;
            }
        }

        public override string TableName{
            get{ return "OfficeConfiguration"; }
        }

        private OfficeConfigurationCrud() {
        }
    }
}

/*
 * Data-access singleton for the MobileDevices table, created once in a static field. Its private
 * constructor prevents any other instances.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class MobileDeviceCrud : Crud<MobileDeviceData>
    {
        private static MobileDeviceCrud _instance = new MobileDeviceCrud();
        public static MobileDeviceCrud Instance => _instance;
        private MobileDeviceCrud() : base()
        {
        }
        /// <summary>
        /// MobileDeviceFilter puts this name in front of column names when it builds its
        /// where-clauses.
        /// </summary>
        public override string TableName => "MobileDevices";
    }
}

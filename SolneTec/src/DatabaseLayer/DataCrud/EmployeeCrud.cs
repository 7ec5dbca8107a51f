/*
 * Gives one shared data-access object for employee records, which are stored in the Lawyers table.
 * The generic Crud base supplies the operations, and this class is public.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud {
    public class EmployeeCrud : Crud<EmployeeData> {
        private static EmployeeCrud _instance = null;

        public static EmployeeCrud Instance {
            get {
                if (_instance == null) {
                    _instance = new EmployeeCrud();
                }
                return _instance;
            }
        }

        public override string TableName {
            get { return "Lawyers"; }
        }

        private EmployeeCrud() {
        }
    }
}

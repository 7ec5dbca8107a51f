/*
 * Exposes one lazily created data-access object for the ContactInformation table. The private
 * constructor forces callers through Instance, and the generic Crud base supplies the record
 * operations.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{

    internal class ContactInformationCrud : Crud<ContactInformationData> {

        private static ContactInformationCrud _instance = null;

        private ContactInformationCrud() {
        }

        public static ContactInformationCrud Instance{
            get{
                if (_instance == null){
                    _instance = new ContactInformationCrud();
                }
                return _instance;
            }
        }

        public override string TableName => "ContactInformation";
    }
}

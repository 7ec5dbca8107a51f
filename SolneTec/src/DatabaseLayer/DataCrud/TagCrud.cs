/*
 * Binds TagData to the Tags table through the generic Crud base and exposes one shared instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class TagCrud : Crud<TagData>
    {
        private TagCrud() { }

        /// <summary>
        /// Built during type initialisation, so Instance needs no null check.
        /// </summary>
        private static TagCrud _instance = new TagCrud();
        public static TagCrud Instance
        {
            get { return _instance; }
        }

        public override string TableName
        {
            get { return "Tags"; }
        }
    }
}

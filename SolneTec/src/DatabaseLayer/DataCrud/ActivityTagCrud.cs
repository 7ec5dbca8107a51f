/*
 * Exposes one eagerly created Crud for ActivityTagData; the private constructor leaves Instance as
 * the only way in, and TableName points the inherited operations at ActivityTags.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
    internal class ActivityTagCrud : Crud<ActivityTagData>
    {
        private ActivityTagCrud() { }

        private static ActivityTagCrud _instance = new ActivityTagCrud();

        public static ActivityTagCrud Instance
        {
            get { return _instance; }
        }

        public override string TableName => "ActivityTags";
    }
}

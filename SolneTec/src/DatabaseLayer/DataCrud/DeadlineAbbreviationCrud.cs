/*
 * Gives the generic Crud base the table name for DeadlineAbbreviationData records and exposes one
 * shared instance through Instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class DeadlineAbbreviationCrud : Crud<DeadlineAbbreviationData>
    {
        private static DeadlineAbbreviationCrud _instance;
        /// <summary>
        /// Private, so Instance is the only way to get an object from outside the class.
        /// </summary>
        private DeadlineAbbreviationCrud() { }
        public static DeadlineAbbreviationCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeadlineAbbreviationCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "DeadlineAbbreviations"; }
        }
    }
}

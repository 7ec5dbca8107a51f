/*
 * Gives the generic Crud base the table name for ActivityAbbreviationData records and hands out
 * one shared instance, so callers reach all inherited data operations through Instance.
 */
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    /// <summary>
    /// The crud for the ActivityAbbreviationData
    /// </summary>
    class ActivityAbbreviationCrud : Crud<ActivityAbbreviationData>
    {
        private static ActivityAbbreviationCrud _instance;
		/// <summary>
		/// Private, so code outside the class can only get the object through Instance.
		/// </summary>
		private ActivityAbbreviationCrud() { }
        public static ActivityAbbreviationCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActivityAbbreviationCrud();
                }
                return _instance;
            } 
        }

        public override string TableName
        {
            get { return "ActivityAbbreviations"; }
        }
    }
}

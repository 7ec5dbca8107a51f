/*
 * Gives one shared, lazily created access object for company records kept in the Companies table.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
	class CompanyCrud : Crud<CompanyData>
	{
		private static CompanyCrud _instance;

		private CompanyCrud ()
		{
		}

		public static CompanyCrud Instance
		{
			get
			{
				if (_instance == null)
					_instance = new CompanyCrud();
				return _instance;
			}
		}


		public override string TableName
		{
			get { return "Companies"; }
		}
	}
}

/*
 * Gives one shared, lazily created access object for configuration rows stored in the
 * LocalConfiguration table.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
	class LocalConfigurationCrud : Crud<ConfigurationData>
	{
		private static LocalConfigurationCrud _instance;

		private LocalConfigurationCrud ()
		{
		}

		public static LocalConfigurationCrud Instance
		{
			get
			{
				if (_instance == null)
					_instance = new LocalConfigurationCrud();
				return _instance;
			}
		}

		public override string TableName
		{
			get
			{
				return "LocalConfiguration";
			}
		}
	}
}

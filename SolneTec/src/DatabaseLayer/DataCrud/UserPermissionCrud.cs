/*
 * Supplies the Crud base with the table name "UserPermissions" for UserPermissionData, through one
 * shared instance that is created lazily.
 */
namespace SolneTec.DatabaseLayer.DataCrud
{
	using Norlania.DataAccess.AbstractClasses;
	using SolneTec.DatabaseLayer.DataTypes;

	internal class UserPermissionCrud : Crud<UserPermissionData>
	{
		private static UserPermissionCrud _instance;

		private UserPermissionCrud() { }

		/// <summary>
		/// Built on first access; every later call returns that same object.
		/// </summary>
		public static UserPermissionCrud Instance => _instance ?? (_instance = new UserPermissionCrud());

		public override string TableName => "UserPermissions";
	}
}

/*
 * Describes a tab by its object name and permission data type.
 */
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.Modules.UserPermissions
{
	public interface IMainTab
	{
		string ObjectName { get; }
		UserPermissionDataType DataType { get; }
	}
}

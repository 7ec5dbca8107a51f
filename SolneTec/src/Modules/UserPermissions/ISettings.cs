/*
 * Gives the settings page identifier of the implementing object.
 */
namespace SolneTec.Modules.UserPermissions
{
	public interface ISettings
	{
		SettingsPageIdentifier Identifier { get; }
	}
}

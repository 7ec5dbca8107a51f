/*
 * The kinds of entity that extra fields can be defined for.
 */
namespace SolneTec.BusinessLayer
{
	public enum ExtraFieldFor
	{
		Client,
		Case,
		User
	}
}

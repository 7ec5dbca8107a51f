using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
	/// <summary>
	/// Interface for user data with a gender
	/// </summary>
	public interface IGenderUserData : IData
	{
		/// <summary>
		/// Gender of the person
		/// </summary>
		DataObjectField<Gender, int> Gender { get; }
	}
}

/*
 * Base for entities whose gender lives in a subclass-supplied IGenderUserData; Gender and every Is
 * flag read through it, so GenderData must be set before any of them is used.
 */
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities
{
	public abstract class WithGenderData
	{
		protected virtual IGenderUserData GenderData { get; set; }

		public virtual Gender Gender
		{
			get => GenderData.Gender.Value;
			set => GenderData.Gender.Value = value;
		}

		public bool IsMale => Gender == Gender.Male;

		public bool IsFemale => Gender == Gender.Female;

		public bool IsNonBinary => Gender == Gender.NonBinary;

		public bool UnknownGender => Gender == Gender.Unknown;
	}
}

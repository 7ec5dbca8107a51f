using Norlania.Library.Converters;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// Has a gender, sets tile and extracts if male or female
    /// </summary>
    public abstract class GenderUser
    {
        /// <summary>
        /// Subclasses supply the data source. All gender checks read through it.
        /// </summary>
        protected virtual IGenderUserData GenderData {get; set;}

        /// <summary>
        /// gender of the client
        /// </summary>
        public virtual Gender Gender
        {
            get
            {
                return GenderData.Gender.Value;
            }
            set
            {
                GenderData.Gender.Value = value;
            }
        }

        /// <summary>
        /// Is Male?
        /// </summary>
        public bool IsMale
        {
            get
            {
                return Gender == Gender.Male;
            }
        }

        /// <summary>
        /// Is female?
        /// </summary>
        public bool IsFemale
        {
            get
            {
                return Gender == Gender.Female;
            }
        }
        /// <summary>
        /// Is non binary?
        /// </summary>
        public bool IsNonBinary
        {
            get
            {
                return Gender == Gender.NonBinary;
            }
        }

        /// <summary>
        /// Is the gender unknown?
        /// </summary>
        public bool UnknownGender
        {
            get
            {
                return Gender == Gender.Unknown;
            }
        }
    }
}

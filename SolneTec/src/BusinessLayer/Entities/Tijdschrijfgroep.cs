using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.Converters;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
	/// <summary>
	/// A time-recording group; Number encodes both the part and the position within that part.
	/// </summary>
	public class Tijdschrijfgroep : IBusinessObject, IComparable
	{
		// Private fields
		private TijdschrijfgroepData _data;

		#region Constructors
		public Tijdschrijfgroep()
		{
			_data = TijdschrijfgroepCrud.Instance.Create();
		}




        /// <summary>
        /// Constructs an existing timerecords group
        /// </summary>
        /// <param name="id">The record's identifier</param>
        public Tijdschrijfgroep(Guid id)
        {
            _data = TijdschrijfgroepCrud.Instance.Read(id);
        }


		// Optioneel:
		internal Tijdschrijfgroep(TijdschrijfgroepData data)
		{
			_data = data;
		}
		#endregion

		#region Public properties
		public Int32 Number
		{
			get
			{
				return _data.Number.Value;
			}

			set
			{
				_data.Number.Value = value;
                // Writes the abbreviation derived from the new Number, so the stored column stays
                // in step with it.
                _data.Abbreviation.Value = this.Abbreviation;
			}
		}

		public String Abbreviation
		{
			get
			{
				// Protect against TimerecordsGroupsNumber = 0; Converts to default.
				// If non-default timerecordsgroups are in place properties Partx and Number must be checked to retrieve
				// the correct abbreviation.
				// Part1: 101, ... , ?
				// Part2: 201, ... , ?
				if (this.Part == 2)
				{
					// Example: Number 205 is part 2 and shows "II-5"; Number 103 shows "I-3".
					return String.Format("II-{0}", (this.Number - 200));
				}
				if (this.Part == 1)
				{
					return String.Format("I-{0}", (this.Number - 100));
				}
				return this.Number.ToString();
			}
		}

		public String Name
		{
			get
			{
				return _data.Name.Value;
			}

			set
			{
				_data.Name.Value = value;
			}
		}

		public Int32 Part
		{
			get
			{
				// Numbers 100, 200 and 300 or more fall in no range and throw.
				if (this.Number < 100)
				{
					return 0;
				}
				else if (this.Number > 100 && Number < 200)
				{
					return 1;
				}
				else if (this.Number > 200 && Number < 300)
				{
					return 2;
				}
				throw new System.IndexOutOfRangeException("Unexpected value in column TijdschrijfgroepenNumber.");
			}
		}
		#endregion

        #region Implementation of IBusinessObject
        /// <summary>
        /// Deletes the Timerecords group.
        /// </summary>
		public void Delete()
		{
			TijdschrijfgroepCrud.Instance.Delete(_data.RecordInformation.Id);
		}

        /// <summary>
        /// Deletes the Timerecords group.
        /// </summary>
		static public void Delete(Guid id)
		{
            TijdschrijfgroepCrud.Instance.Delete(id);
		}

		public Guid Id
		{
            get { return _data.RecordInformation.Id; }
			set { _data.RecordInformation.Id = value; }
		}

		public void Open(Guid id)
		{
			_data = TijdschrijfgroepCrud.Instance.Read(id);
		}

		public void Save()
		{
			TijdschrijfgroepCrud.Instance.Write(_data);
		}

		public void SetData(IData data)
		{
			_data = (TijdschrijfgroepData)data;
		}

		public DataValidation Validate()
		{
			DataValidation validation = new DataValidation();

            if (_data.Name.Value.Length == 0)
            {
                validation.AddMessage(I.T("U heeft geen naam ingevuld."), DataValidationEnumeration.DataInvalid);
            }
			

			validation.ValidateMaxLength(TijdschrijfgroepCrud.Instance, _data);

			return validation;
		}
		#endregion

		#region IComparable Members
		public int CompareTo(object obj)
		{
			Tijdschrijfgroep other = obj as Tijdschrijfgroep;
			// If the cast failed return 1 to indicate obj1 > obj2
			if (other == null)
			{
				return 1;
			}


			// Timerecordgroups are sorted per part
			int result = this.Part - other.Part;
			// Sorted by part first, so group 150 (part 1) comes before 201 (part 2).
			if (result != 0)
			{
				return result;
			}

			// Within one part they are sorted by tijdschrijfgroepnummer
			result = this.Number - other.Number;
			return result;
		}
		#endregion
	}
}

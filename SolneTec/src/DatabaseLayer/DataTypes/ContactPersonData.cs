/*
 * Holds one contact person row: six name and business unit strings, a gender and the Guid of the
 * client the person belongs to, with the table name from the contact person CRUD singleton. All
 * eight fields come from initializers, so InitializeFields has nothing to do; InitializeFieldList
 * registers them, CloneFields copies them, and the properties expose the field objects.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
	// Generated with dnt 3.2.38

	internal class ContactPersonData : RecordAbstract, IGenderUserData
	{
		// Field declarations
		private DataStringField
			_firstName = new DataStringField("FirstName"),
			_callName = new DataStringField("CallName"),
			_initials = new DataStringField("Initials"),
			_surnamePrefix = new DataStringField("LastnamePrefix"),
			_surname = new DataStringField("Lastname"),
			_businessUnit = new DataStringField("BusinessUnit");

		/// <summary>
		/// Typed by Gender and int and bound to the Sex column.
		/// </summary>
		private DataObjectField<Gender, int> _gender = new DataObjectField<Gender, int>("Sex");

		private DataField<Guid> _clientId = new DataField<Guid>("ClientGUID");

		public ContactPersonData()
		{
			RecordInformation.TableName = ContactPersonCrud.Instance.TableName;
		}

		protected override void InitializeFields()
		{
		}

		protected override void InitializeFieldList()
		{
			// Capacity matches the eight fields; the order here is the order of the list, with
			// gender between surname and business unit.
			_dataFields = new List<IDataField>(8);
			_dataFields.Add(_firstName);
			_dataFields.Add(_callName);
			_dataFields.Add(_initials);
			_dataFields.Add(_surnamePrefix);
			_dataFields.Add(_surname);
			_dataFields.Add(_gender);
			_dataFields.Add(_businessUnit);
			_dataFields.Add(_clientId);
		}

		// Copying
		protected override void CloneFields(IData that)
		{
			// Throws InvalidCastException when that is not a ContactPersonData.
			CloneFields((ContactPersonData)that);
		}

		protected void CloneFields(ContactPersonData that)
		{
			_firstName = that._firstName.Clone();
			_callName = that._callName.Clone();
			_initials = that._initials.Clone();
			_surname = that._surname.Clone();
			_surnamePrefix = that._surnamePrefix.Clone();
			_gender = that._gender.Clone();
			_businessUnit = that._businessUnit.Clone();
			_clientId = that._clientId.Clone();
		}

		// Property getters
		public DataStringField Surname => _surname;
		public DataStringField FirstName => _firstName;
		public DataStringField CallName => _callName;
		public DataStringField Initials => _initials;
		/// <summary>
		/// SurnamePrefix reads the LastnamePrefix column and Surname the Lastname column.
		/// </summary>
		public DataStringField SurnamePrefix => _surnamePrefix;
		public DataObjectField<Gender, int> Gender => _gender;
		public DataStringField BusinessUnit => _businessUnit;
		public DataField<Guid> ClientId => _clientId;
	}
}

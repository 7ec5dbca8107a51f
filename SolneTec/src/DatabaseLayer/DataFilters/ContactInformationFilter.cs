/*
 * Builds the WHERE conditions for contact information rows, filtering on the client they belong
 * to, the contact person, or both. Guid.Empty means unset for either; Reset restores that and the
 * constructor calls it, so a new filter adds no conditions.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataFilters
{
	internal class ContactInformationFilter: DataFilter
	{
		#region Declarations

		private Guid _clientId;
		private Guid _contactPersonId;

		#endregion //Declarations

		#region Constructor

		public ContactInformationFilter()
		{
			Reset();
		}

		#endregion //Constructor

		public override void Reset()
		{
			_clientId = Guid.Empty;
			_contactPersonId = Guid.Empty;
		}

		/// <summary>
		/// Each set ID adds an equality on its column, named as the table name followed by the
		/// field's column; with both IDs empty the select is left unrestricted.
		/// </summary>
		public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			ContactInformationData data = new ContactInformationData();
			string tableName = ContactInformationCrud.Instance.TableName;
			string contactPersonField = tableName + data.ContactPersonId.DatabaseField;
			if(_clientId != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName + data.ClientId.DatabaseField, _clientId);
			}
			if(_contactPersonId != Guid.Empty)
			{
				selectCmd.Where.AddWhere(contactPersonField, _contactPersonId);
			}
		}

		public Guid ClientId
		{
			get { return _clientId; }
			set { _clientId = value; }
		}

		public Guid ContactPersonId
		{
			get { return _contactPersonId; }
			set { _contactPersonId = value; }
		}
	}
}

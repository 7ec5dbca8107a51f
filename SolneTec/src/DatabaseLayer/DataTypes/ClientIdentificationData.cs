/*
 * Holds one client identification row: the client and user Guids, a date, an int type code and a
 * JsonFields string. InitializeFields creates the five fields, InitializeFieldList then lists them
 * in column order, CloneFields replaces each with a clone of the other record's field, and the
 * properties hand out the field objects themselves.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
	// Generated with dnt 3.2.38

	internal class ClientIdentificationData : RecordAbstract
	{
		// Field declarations
		private DataField<Guid> _clientId;
		private DataField<Guid> _userId;
		private DataField<DateTime> _date;
		private DataField<int> _type;
		private DataStringField _jsonFields;

		/// <summary>
		/// The table name comes from the client identification CRUD singleton.
		/// </summary>
		public ClientIdentificationData()
		{
			RecordInformation.TableName = ClientIdentificationCrud.Instance.TableName;
		}

		protected override void InitializeFields()
		{
			_clientId = new DataField<Guid>("ClientGUID");
			_userId = new DataField<Guid>("UserGUID");
			_date = new DataField<DateTime>("Date");
			_type = new DataField<int>("Type");
			_jsonFields = new DataStringField("JsonFields");
		}

		protected override void InitializeFieldList()
		{
			// Relies on InitializeFields having run first; otherwise the list holds five nulls.
			_dataFields = new List<IDataField> { _clientId, _userId, _date, _type, _jsonFields };
		}

		// Copying
		protected override void CloneFields(IData that)
		{
			// Throws InvalidCastException if that is not a ClientIdentificationData.
			CloneFields((ClientIdentificationData)that);
		}

		protected void CloneFields(ClientIdentificationData that)
		{
			_clientId = that._clientId.Clone();
			_userId = that._userId.Clone();
			_date = that._date.Clone();
			_type = that._type.Clone();
			_jsonFields = that._jsonFields.Clone();
		}

		// Property getters
		public DataField<Guid> ClientId => _clientId;
		public DataField<Guid> UserId => _userId;
		public DataField<DateTime> Date => _date;
		public DataField<int> Type => _type;
		public DataStringField JsonFields => _jsonFields;
	}
}

/*
 * Maps a row linking a tag to a client through the TagGUID and ClientGUID columns, with the table
 * name from the client tag CRUD singleton.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
	// Generated with dnt 3.2.38

	internal class ClientTagData : RecordAbstract, ITagRelationshipData
	{
		// Field declarations
		private DataField<Guid>
			_tagId = new DataField<Guid>("TagGUID"),
			_clientId = new DataField<Guid>("ClientGUID");

		public ClientTagData()
		{
			RecordInformation.TableName = ClientTagCrud.Instance.TableName;
		}

		/// <summary>
		/// Left empty because both fields come from their initializers, which run before any
		/// constructor code.
		/// </summary>
		protected override void InitializeFields()
		{
		}

		protected override void InitializeFieldList()
		{
			_dataFields = new List<IDataField> { _tagId, _clientId };
		}

		// Copying
		protected override void CloneFields(IData that)
		{
			CloneFields((ClientTagData)that);
		}

		protected void CloneFields(ClientTagData that)
		{
			_tagId = that._tagId.Clone();
			_clientId = that._clientId.Clone();
		}

		// Property getters
		public DataField<Guid> TagId => _tagId;
		public DataField<Guid> ClientId => _clientId;
		/// <summary>
		/// Same field object as ClientId, so both show one value.
		/// </summary>
		public DataField<Guid> ObjectId => _clientId;
	}
}

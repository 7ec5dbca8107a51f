/*
 * Maps a client category row with two string columns, its table name taken from the client
 * category CRUD singleton.
 */
using Norlania.DataAccess.AbstractClasses;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
	// Generated with dnt 3.2.38

	internal class ClientCategoryData : RecordAbstract
	{
		// Field declarations
		private DataStringField
			_code,
			_name;

		public ClientCategoryData()
		{
			RecordInformation.TableName = ClientCategoryCrud.Instance.TableName;
		}

		/// <summary>
		/// Must run before InitializeFieldList, which adds these two fields to the list; run the
		/// other way round, the list would hold nulls.
		/// </summary>
		protected override void InitializeFields()
		{
			// Code maps to the Name column and Name to Description.
			_code = new DataStringField("Name");
			_name = new DataStringField("Description");
		}

		protected override void InitializeFieldList()
		{
			_dataFields = new List<IDataField>(2);
			_dataFields.Add(_code);
			_dataFields.Add(_name);
		}

		// Copying
		protected override void CloneFields(IData that)
		{
			CloneFields((ClientCategoryData)that);
		}

		protected void CloneFields(ClientCategoryData that)
		{
			_code = that._code.Clone();
			_name = that._name.Clone();
		}

		// Property getters
		public DataStringField Code => _code;
		public DataStringField Name => _name;
	}
}

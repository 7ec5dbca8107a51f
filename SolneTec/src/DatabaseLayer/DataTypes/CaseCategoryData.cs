/*
 * Maps a category row with two string columns and takes its table name from the case category CRUD
 * singleton; InitializeFields must build the fields before InitializeFieldList adds them, or the
 * list would hold nulls.
 */
using Norlania.DataAccess.AbstractClasses;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
	// Generated with dnt 3.2.38

	internal class CaseCategoryData : RecordAbstract
	{
		// Field declarations
		private DataStringField
			_code,
			_name;

		public CaseCategoryData()
		{
			RecordInformation.TableName = CaseCategoryCrud.Instance.TableName;
		}

		protected override void InitializeFields()
		{
			// Code reads the Name column and Name reads the Description column.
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
			CloneFields((CaseCategoryData)that);
		}

		protected void CloneFields(CaseCategoryData that)
		{
			_code = that._code.Clone();
			_name = that._name.Clone();
		}

		// Property getters
		public DataStringField Code => _code;
		public DataStringField Name => _name;
	}
}

/*
 * Maps a row linking a tag to a case through the TagGUID and CaseGUID Guid columns, with the table
 * name taken from the case tag CRUD singleton.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
	// Generated with dnt 3.2.38

	internal class CaseTagData : RecordAbstract, ITagRelationshipData
	{
		// Field declarations
		private DataField<Guid>
			_tagId = new DataField<Guid>("TagGUID"),
			_caseId = new DataField<Guid>("CaseGUID");

		public CaseTagData()
		{
			RecordInformation.TableName = CaseTagCrud.Instance.TableName;
		}

		protected override void InitializeFields()
		{
		}

		protected override void InitializeFieldList()
		{
			_dataFields = new List<IDataField> { _tagId, _caseId };
		}

		// Copying
		protected override void CloneFields(IData that)
		{
			// The cast throws InvalidCastException when that is another record type, and a null
			// that fails on its first field access.
			CloneFields((CaseTagData)that);
		}

		protected void CloneFields(CaseTagData that)
		{
			_tagId = that._tagId.Clone();
			_caseId = that._caseId.Clone();
		}

		// Property getters
		public DataField<Guid> TagId => _tagId;
		public DataField<Guid> CaseId => _caseId;
		/// <summary>
		/// Same field object as CaseId, so both show one value.
		/// </summary>
		public DataField<Guid> ObjectId => _caseId;
	}
}

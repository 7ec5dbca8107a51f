/*
 * Maps a row linking a tag to a deadline through the TagGUID and DeadlineGUID Guid columns.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
	// Generated with dnt 3.2.38

	internal class DeadlineTagData : RecordAbstract, ITagRelationshipData
	{
		// Field declarations
		private DataField<Guid>
			_tagId = new DataField<Guid>("TagGUID"),
			_deadlineId = new DataField<Guid>("DeadlineGUID");

		/// <summary>
		/// The table name comes from the deadline tag CRUD singleton.
		/// </summary>
		public DeadlineTagData()
		{
			RecordInformation.TableName = DeadlineTagCrud.Instance.TableName;
		}

		/// <summary>
		/// Left empty since both fields come from their initializers, which run before the base
		/// constructor.
		/// </summary>
		protected override void InitializeFields()
		{
		}

		protected override void InitializeFieldList()
		{
			_dataFields = new List<IDataField> { _tagId, _deadlineId };
		}

		// Copying
		protected override void CloneFields(IData that)
		{
			// A that of another record type makes the cast throw InvalidCastException; a null that
			// fails at its first field access.
			CloneFields((DeadlineTagData)that);
		}

		protected void CloneFields(DeadlineTagData that)
		{
			_tagId = that._tagId.Clone();
			_deadlineId = that._deadlineId.Clone();
		}

		// Property getters
		public DataField<Guid> TagId => _tagId;
		public DataField<Guid> DeadlineId => _deadlineId;
		/// <summary>
		/// Same object as DeadlineId, so both show one value.
		/// </summary>
		public DataField<Guid> ObjectId => _deadlineId;
	}
}

/*
 * Maps a row linking a tag to an activity, with the TagGUID and ActivityGUID columns as Guid
 * fields and the table name taken from the activity tag CRUD singleton.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
	// Generated with dnt 3.2.38

	internal class ActivityTagData : RecordAbstract, ITagRelationshipData
	{
		// Field declarations
		private DataField<Guid>
			_tagId = new DataField<Guid>("TagGUID"),
			_activityId = new DataField<Guid>("ActivityGUID");

		public ActivityTagData()
		{
			RecordInformation.TableName = ActivityTagCrud.Instance.TableName;
		}

		/// <summary>
		/// Empty because field initializers run before any constructor, so both fields already
		/// exist when InitializeFieldList reads them.
		/// </summary>
		protected override void InitializeFields()
		{
		}

		protected override void InitializeFieldList()
		{
			_dataFields = new List<IDataField> { _tagId, _activityId };
		}

		// Copying
		protected override void CloneFields(IData that)
		{
			CloneFields((ActivityTagData)that);
		}

		protected void CloneFields(ActivityTagData that)
		{
			_tagId = that._tagId.Clone();
			_activityId = that._activityId.Clone();
		}

		// Property getters
		public DataField<Guid> TagId => _tagId;
		public DataField<Guid> ActivityId => _activityId;
		/// <summary>
		/// Same field object as ActivityId, so a value set through one shows through the other.
		/// </summary>
		public DataField<Guid> ObjectId => _activityId;
	}
}

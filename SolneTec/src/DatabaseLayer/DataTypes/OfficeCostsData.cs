/*
 * Holds one office-costs row: a policy GUID, a start date and a percentage, each bound to its
 * column. The constructor takes the table name from the CRUD singleton. The fields are created
 * first, then listed for the base class, and on clone each one is copied from the source record.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
	class OfficeCostsData: RecordAbstract
	{
		#region Fields
		
		private DataField<Guid> _feePolicyId;
		private DataField<DateTime> _start;
		private DataField<decimal> _percentage;

		#endregion Fields
		#region Constructor
		
		public OfficeCostsData()
		{
			RecordInformation.TableName = OfficeCostsCrud.Instance.TableName;
		}
		
		#endregion Constructor
		#region Initialization
		
		protected override void InitializeFields()
		{
			_feePolicyId = new DataField<Guid>("PolicyGUID");
			_start = new DataField<DateTime>("StartDate");
			_percentage = new DataField<decimal>("Percentage");
		}

		protected override void InitializeFieldList()
		{
			_dataFields = new List<IDataField>(4);

			_dataFields.Add(_feePolicyId);
			_dataFields.Add(_start);
			_dataFields.Add(_percentage);
		}

		protected override void CloneFields(IData that)
		{
			// Throws InvalidCastException for any IData that is not OfficeCostsData.
			CloneFields((OfficeCostsData)that);
		}

		protected void CloneFields(OfficeCostsData that)
		{

			_feePolicyId = that._feePolicyId.Clone();
			_start = that._start.Clone();
			_percentage = that._percentage.Clone();
		}
		#endregion Initialization
		
		#region Access to fields
	
		/// <summary>
		/// Backed by column PolicyGUID.
		/// </summary>
		public DataField<Guid> FeePolicyId
		{
			get { return _feePolicyId ; }
		}
		
		public DataField<DateTime> StartDate
		{
			get { return _start; }
		}
		
		public DataField<decimal> Percentage
		{
			get { return _percentage; }
		}
		#endregion Access to fields
		
	}
}

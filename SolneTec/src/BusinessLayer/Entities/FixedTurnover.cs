using System;
using System.Collections.Generic;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Newtonsoft.Json;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities
{
	public class FixedTurnover : IBusinessObject
	{
		private FixedTurnoverData _data;

		#region constructors

		/// <summary>
		/// Creates a new FixedTurnover
		/// </summary>
		public FixedTurnover()
		{
			_data = FixedTurnoverCrud.Instance.Create();
		}

		/// <summary>
		/// Creates a new FixedTurnover based on its Id
		/// </summary>
		/// <param name="id">Id of the fixed turnover</param>
		public FixedTurnover(Guid id)
		{
			_data = FixedTurnoverCrud.Instance.Read(id);
		}

		/// <summary>
		/// Creates a new FixedTurnover based on a FixedTurnoverData object.
		/// This contructor is made internal to ensure that other applications can't instantiate the FixedTurnover bypassing the CRUD
		/// </summary>
		/// <param name="data">The FixedTurnoverData object</param>
		internal FixedTurnover(FixedTurnoverData data)
		{
			_data = data;
		}

		#endregion

		#region interface properties

		/// <summary>
		/// Gets the data object
		/// </summary>
		internal FixedTurnoverData Data
		{
			get { return _data; }
		}

		/// <summary>
		/// Gets the unique id of the this item
		/// </summary>
		public Guid Id
		{
			get { return _data.RecordInformation.Id; }
		}
		
		public Guid RetainerId
		{
			// Read-only here, as are IsCredited and DebetId; they are only set through the data
			// object.
			get { return _data.RetainerId.Value; }
		}

		public Guid CaseId
		{
			get { return _data.CaseId.Value; }
			set { _data.CaseId.Value = value; }
		}

		public TurnoverType Type
		{
			get { return _data.Type.Value; }
			set { _data.Type.Value = value; }
		}

		public string Description
		{
			get { return _data.Description.Value; }
			set { _data.Description.Value = value; }
		}

		public decimal Amount
		{
			get { return _data.Amount.Value; }
			set { _data.Amount.Value = value; }
		}

		public decimal VatPercentage
		{
			get { return _data.VatPercentage.Value; }
			set { _data.VatPercentage.Value = value; }
		}

		public decimal OfficeCostsPercentage
		{
			get { return _data.OfficeCostPercentage.Value; }
			set { _data.OfficeCostPercentage.Value = value; }
		}
		
		public bool IsCredited
		{
			get { return _data.IsCredited.Value; }
		}

		public Guid DebetId
		{
			get { return _data.DebetId.Value; }
		}

		public Guid InvoiceId
		{
			get { return _data.InvoiceId.Value; }
			set { _data.InvoiceId.Value = value; }
		}

		public Guid DebetInvoiceId
		{
			get { return _data.DebetInvoiceId.Value; }
			set { _data.DebetInvoiceId.Value = value; }
		}

		public string Distribution
		{
			get { return _data.Distribution.Value; }
			set { _data.Distribution.Value = value; }
		}

		/// <summary>
		/// Returns the stored distribution, or when it is missing or empty, one entry giving the
		/// whole Amount to GetEmployeeId(). Example: Amount 500 with no distribution gives {
		/// employee: 500 }.
		/// </summary>
		public IDictionary<Guid, decimal> GetDistribution()
		{
			var dictionary = FixedTurnoverLogic.DistributionFromJsonToDictionary(Distribution);
			if (dictionary == null || dictionary.Count == 0)
			{
				return new Dictionary<Guid, decimal>{ { GetEmployeeId(), Amount } };
			}

			return dictionary;  
		}

		/// <summary>
		/// Replaces the whole distribution; it is stored as the JSON string in Distribution.
		/// </summary>
		public void SetDistribution(IDictionary<Guid, decimal> distributions)
		{
			Distribution = FixedTurnoverLogic.DistributionFromDictionaryToJson(distributions);
		}
		#endregion

		#region interface methods

		/// <summary>
		/// Saves the item within the database
		/// </summary>
		public void Save()
		{
			FixedTurnoverCrud.Instance.Write(_data);
		}


		private Guid? _employeeId = null;


		/// <summary>
		/// Lets a caller that already knows the employee fill the cache, so GetEmployeeId skips its
		/// query.
		/// </summary>
		internal void SetEmployeeId(Guid employeeId)
		{
			_employeeId = employeeId;
		}
		
		/// <summary>
		/// The result is cached in _employeeId after the first call, so later changes to the
		/// invoice or case are not seen by this instance.
		/// </summary>
		public Guid GetEmployeeId()
		{
			if (_employeeId != null)
			{
				return _employeeId.Value;
			}

			using (var crud = DataCommandFactory.Instance.GetSelectDataCommand())
			{
				// Prefers the invoice's employee when it is set and not the empty Guid, otherwise
				// the case's default lawyer, otherwise the empty Guid. The left joins mean a
				// turnover without a matching invoice still returns a row.
				var sql = string.Format(@"SELECT  
	                    CASE 
		                    WHEN InvoicesEmployeeGUID IS NOT NULL AND InvoicesEmployeeGUID<>'00000000-0000-0000-0000-000000000000' THEN InvoicesEmployeeGUID
		                    WHEN CasesDefaultLawyerGUID IS NULL THEN '00000000-0000-0000-0000-000000000000'
		                    ELSE CasesDefaultLawyerGUID
	                    END AS FixedTurnoverLawyerGUID
                     FROM FixedTurnover
	                    LEFT JOIN Invoices ON InvoicesGUID = FixedTurnoverInvoiceGUID
	                    LEFT JOIN Cases ON CasesGUID = FixedTurnoverCaseGUID
                     WHERE FixedTurnoverGUID = {0}",
					DataCommandFactory.Instance.ConvertToSqlValue(Id, true));

				crud.Execute(sql);
				if (crud.Read())
				{
					_employeeId = crud.GetGuid("FixedTurnoverLawyerGUID");
				}
				else
				{
					// No row means no stored turnover; the empty Guid is cached so the query is not
					// repeated.
					_employeeId = Guid.Empty;
				}
			}

			return _employeeId.Value;
		}

		public void Delete()
		{
			// Fixed turnovers cannot be deleted through this object.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Opens the item from the database
		/// </summary>
		/// <param name="id">The id of the item</param>
		public void Open(Guid id)
		{
			_data = FixedTurnoverCrud.Instance.Read(id);
		}

		public void SetData(IData data)
		{
			_data = (FixedTurnoverData) data;
		}

		public DataValidation Validate()
		{
			return new DataValidation();
		}
		#endregion
	}
}

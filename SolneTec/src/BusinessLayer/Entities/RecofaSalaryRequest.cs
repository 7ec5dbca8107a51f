/*
 * A salary request that wraps a RecofaSalaryRequestData row and hands it to the base class through
 * the Data override. Retainers are stored as JSON text and parsed into a cached list of
 * AlreadyBilled entries. The Retainers string property turns that list back into JSON.
 * TotalAmountMinusRetainers subtracts the sum of the retainers from TotalAmount.
 */
using System.Collections.Generic;
using System.Linq;

using Norlania.BusinessLogic;
using Norlania.Library.Printing;

using Newtonsoft.Json;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.Printing;

namespace SolneTec.BusinessLayer.Entities
{
	public class RecofaSalaryRequest : RecofaRequest, IBusinessObject
	{
		#region Member Variables

		private RecofaSalaryRequestData _data;

		/// <summary>
		/// Null means the stored JSON has not yet been parsed or replaced.
		/// </summary>
		private List<AlreadyBilled> _listRetainers = null;
		#endregion // Member Variables

		protected override IRecofaRequestData Data
		{
			get => _data;
			set => _data = (RecofaSalaryRequestData)value;
		}

		public List<AlreadyBilled> ListRetainers
		{
			get
			{
				if(_listRetainers == null)
				{
					// Json.NET returns null for an empty string, so a missing value ends up as an
					// empty list.
					_listRetainers = JsonConvert.DeserializeObject<List<AlreadyBilled>>(_data.Retainers.Value ?? string.Empty) ?? new List<AlreadyBilled>();
				}
				return _listRetainers;
			}
			// Replaces only the cache; _data.Retainers keeps its old text until Retainers is
			// assigned.
			set => _listRetainers = value;
		}

		#region Constructors

		public RecofaSalaryRequest()
		{
			_data = RecofaSalaryRequestCrud.Instance.Create();
			_crud = RecofaSalaryRequestCrud.Instance;
		}

		public RecofaSalaryRequest(System.Guid id)
		{
			_data = RecofaSalaryRequestCrud.Instance.Read(id);
			_crud = RecofaSalaryRequestCrud.Instance;
			FillCache();
		}

		internal RecofaSalaryRequest(RecofaSalaryRequestData data)
		{
			_data = data;
			_crud = RecofaSalaryRequestCrud.Instance;
			FillCache();
		}


		#endregion // Constructors

		public decimal BeschikbaarActief { get => _data.BeschikbaarActief.Value; set => _data.BeschikbaarActief.Value = value; }

		public override decimal ExtraHours { get => _data.ExtraHours.Value; set => _data.ExtraHours.Value = value; }

		public string Retainers
		{
			get
			{
				// Stored JSON is returned as is until the list has been loaded or assigned, so
				// edits made through ListRetainers are reflected here.
				if(_listRetainers == null && !string.IsNullOrEmpty(_data.Retainers.Value))
					return _data.Retainers.Value;
				// Reached once the list exists or nothing is stored; keeps only positive amounts,
				// e.g. amounts 100, 0 and 50 serialize two entries.
				return JsonConvert.SerializeObject((_listRetainers ?? new List<AlreadyBilled>()).Where(retainer => retainer.Amount > 0m));
			}
			set
			{
				// Parsing runs before storing, so malformed JSON throws and leaves _data
				// unchanged; an empty string leaves the cache null.
				_listRetainers = JsonConvert.DeserializeObject<List<AlreadyBilled>>(value);
				_data.Retainers.Value = value;
			}
		}

		/// <summary>
		/// For example, TotalAmount 1000 with retainers of 300 and 200 gives 500; reading this also
		/// loads the list.
		/// </summary>
		public decimal TotalAmountMinusRetainers => TotalAmount - ListRetainers.Sum(retainer => retainer.Amount);

		public override DocumentBody CreateDocumentBody() => new InsolvencySalaryRequestBody() { SalaryRequest = this };
		/// <summary>
		/// CourtAmsterdam true gives VerzoekVaststellingSalarisAmsterdam.xml, otherwise
		/// VerzoekVaststellingSalaris.xml.
		/// </summary>
		public override string TemplateFile => $"VerzoekVaststellingSalaris{(Configuration.Instance.CourtAmsterdam ? "Amsterdam" : string.Empty)}.xml";

	}
}

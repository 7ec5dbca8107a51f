using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;

using Internationalization;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
	public class ClientCategory : IBusinessObject, IDeletableBusinessObject, IAbbreviation
	{
		#region Fieldvariabelen

		private ClientCategoryData _data;

		#endregion

		#region Constructoren

		public ClientCategory()
		{
			_data = ClientCategoryCrud.Instance.Create();
		}

		public ClientCategory(System.Guid id)
		{
			_data = ClientCategoryCrud.Instance.Read(id);
		}

		internal ClientCategory(ClientCategoryData data) => _data = data;

		#endregion

		#region Properties

		/// <summary>
		/// Aanduiding die de ClientCategory representeert.
		/// </summary>
		public string Code { get => _data.Code.Value; set => _data.Code.Value = value; }

		/// <summary>
		/// Naam die de ClientCategory representeert.
		/// </summary>
		public string Name { get => _data.Name.Value; set => _data.Name.Value = value; }

		#endregion

		#region Methoden


		public override string ToString()
		{
			return Code + " - " + Name;
		}

		/// <summary>
		/// De DeleteValidation wordt gebruikt voordat we gaan verwijderen.
		/// Er is een mogelijkheid om met de DataValidation een Message mee te sturen. 
		/// We bouwen deze zelf een boodschap hierin om er voor te zorgen dat
		/// altijd het goede type wordt gebruikt voor een Message.
		/// </summary>
		/// <returns>De DataValidation met daarin het type Message om te verwijderen.</returns>
		public DataValidation DeleteValidation()
		{
			DataValidation result = new DataValidation();
			// A freshly constructed validation is checked before adding the question, so a
			// question is only asked when nothing has marked the deletion invalid.
			if (result.Validation == DataValidationEnumeration.DataOK)
				result.AddMessage(I.T("Weet u zeker dat u categorie '{0}' wilt verwijderen?", Name),
					DataValidationEnumeration.DataWarning);
			return result;
		}

		/// <summary>
		/// De Delete wordt gebruikt om te verwijderen.
		/// </summary>
		public void Delete() => ClientCategoryCrud.Instance.Delete(_data.RecordInformation.Id);

		/// <summary>
		/// De Delete wordt gebruikt om te verwijderen.
		/// </summary>
		/// <param name="id">
		/// De identifier wordt gebruikt om te weten wat verwijderd moet worden.
		/// </param>
		public static void Delete(System.Guid id) => ClientCategoryCrud.Instance.Delete(id);
		#endregion // Methoden

		#region Public Methoden

		/// <returns>Het id van de ClientCategory.</returns>
		public System.Guid Id => _data.RecordInformation.Id;

		/// <summary>
		/// Met de Open kunnen we de gegevens behorende bij de meegegeven id teruggeven.
		/// </summary>
		public void Open(System.Guid id) => _data = ClientCategoryCrud.Instance.Read(id);

		/// <summary>
		/// Met de save worden veranderingen of een nieuw object naar de database geschreven.
		/// </summary>
		public void Save() => ClientCategoryCrud.Instance.Write(_data);

		/// <summary>
		/// Met de SetData kan een specifieke ClientCategory instelling ingesteld worden.
		/// </summary>
		/// <param name="data">
		/// De nieuwe data die behoort bij deze ClientCategory.
		/// </param>
		public void SetData(IData data) => _data = (ClientCategoryData)data;

		/// <summary>
		/// De validatie wordt gebruikt om het object te controleren voordat het weggeschreven wordt.
		/// </summary>
		/// <returns>Een DataValidation object met daarin het type, default is geen validatie.</returns>
		public DataValidation Validate()
		{
			DataValidation result = new DataValidation();
			// Length is read directly, so a null Code or Name would throw instead of producing a
			// validation message; both checks run so all missing fields are reported together.
			if (_data.Code.Value.Length == 0)
				result.AddMessage(I.T("U heeft geen categorie ingevuld."), DataValidationEnumeration.DataInvalid);
			if (_data.Name.Value.Length == 0)
				result.AddMessage(I.T("U heeft geen omschrijving ingevuld."), DataValidationEnumeration.DataInvalid);
			// Length limits come from the crud's column definitions and are checked after the
			// required-field messages.
			result.ValidateMaxLength(ClientCategoryCrud.Instance, _data);
			return result;
		}

		#endregion // Public Methoden
	}
}

/*
 * Wraps one DeadlineAbbreviationData record, mapping Code to its Abbreviation field and Name to
 * its Description field, and routes every read, write and delete through DeadlineAbbreviationCrud.
 * Validate collects invalid messages for an empty abbreviation or description, a warning for a
 * space, and the Crud's max-length checks. Save writes the wrapped record as it stands and does
 * not call Validate itself.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities {
  /// <summary>
  /// Abbreviation that proposes a description and a default agenda type when creating deadlines.
  /// </summary>
  public class DeadlineAbbreviation : IDeletableBusinessObject, IAbbreviation, IBusinessObject, IDeadlineAbbreviation {
    /// <summary>
    /// The one record every property reads and writes. Open and SetData replace it whole, so
    /// unsaved edits on the previous record are dropped.
    /// </summary>
    private SolneTec.DatabaseLayer.DataTypes.DeadlineAbbreviationData _data;

    public DeadlineAbbreviation() {
      _data = DeadlineAbbreviationCrud.Instance.Create();
      // New abbreviations default to the Deadline agenda type.
      _data.Type.Value = AgendaType.Deadline;
    }
    public DeadlineAbbreviation(System.Guid id) {
      _data = DeadlineAbbreviationCrud.Instance.Read(id);
    }
    /// <summary>
    /// Wraps an already loaded record without another database read, for callers inside this
    /// assembly.
    /// </summary>
    internal DeadlineAbbreviation(SolneTec.DatabaseLayer.DataTypes.DeadlineAbbreviationData data) {
      _data = data;
    }
    /// <summary>
    /// Code maps to the stored Abbreviation field, while Name maps to Description.
    /// </summary>
    public string Code {
      get { return _data.Abbreviation.Value; }
      set { _data.Abbreviation.Value = value; }
    }
    public string Name {
      get { return _data.Description.Value; }
      set { _data.Description.Value = value; }
    }
    public SolneTec.DatabaseLayer.Enumerations.AgendaType DefaultType {
      get { return _data.Type.Value; }
      set { _data.Type.Value = value; }
    }
    public Norlania.BusinessLogic.DataValidation DeleteValidation() {
      DataValidation validation = new DataValidation();
      if (validation.Validation == DataValidationEnumeration.DataOK) {
        validation.AddMessage(I.T("Weet u zeker dat u deze afkorting '{0}' wilt verwijderen?", new object[] { Code }), DataValidationEnumeration.DataWarning);
      }
      return validation;
    }
    public void Delete() {
      DeadlineAbbreviationCrud.Instance.Delete(_data.RecordInformation.Id);
    }
    public static void Delete(System.Guid id) {
      DeadlineAbbreviationCrud.Instance.Delete(id);
    }
    public System.Guid Id {
      get { return _data.RecordInformation.Id; }
    }
    public void Open(System.Guid id) {
      _data = DeadlineAbbreviationCrud.Instance.Read(id);
    }
    public void Save() {
      DeadlineAbbreviationCrud.Instance.Write(_data);
    }
    /// <summary>
    /// The cast throws InvalidCastException for any IData that is not a DeadlineAbbreviationData.
    /// </summary>
    public void SetData(Norlania.DataAccess.AbstractClasses.IData data) {
      _data = (DeadlineAbbreviationData)data;
    }
    public Norlania.BusinessLogic.DataValidation Validate() {
      DataValidation validation = new DataValidation();
      // Abbreviation and Description are read without a null check, so they must be non-null here.
      if (_data.Abbreviation.Value.Length == 0) {
        validation.AddMessage(I.T("U heeft geen afkorting ingevuld."), DataValidationEnumeration.DataInvalid);
      }
      // A space only raises a warning, so saving is still allowed.
      if (_data.Abbreviation.Value.Contains(" ")) {
        // Contains matches only the space character, so "a b" raises the warning but "a\tb" with a
        // tab does not.
        validation.AddMessage(I.T("De afkorting mag geen spatie bevatten."), DataValidationEnumeration.DataWarning);
      }
      if (_data.Description.Value.Length == 0) {
        validation.AddMessage(I.T("U heeft geen omschrijving ingevuld."), DataValidationEnumeration.DataInvalid);
      }
      // No earlier check returns early, so one call reports every problem together, such as an
      // empty description alongside an overlong abbreviation.
      validation.ValidateMaxLength(DeadlineAbbreviationCrud.Instance, _data);
      return validation;
    }
    /// <summary>
    /// Shows the description, not the code. Code only appears in the delete confirmation.
    /// </summary>
    public override string ToString() {
      return _data.Description.Value;
    }
  }
}

/*
 * Wraps one case category record, reading and writing it through the shared CaseCategoryCrud
 * instance, and exposes its code and name for editing. Callers load a record by id, change Code or
 * Name, call Validate and then Save. Deletion is paired with DeleteValidation, which adds a
 * confirmation warning naming the category.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities {
  public class CaseCategory : IBusinessObject, IDeletableBusinessObject, IAbbreviation {
    /// <summary>
    /// Shared placeholder built on first access, with an empty Guid id and a fixed display name;
    /// the getter does not read from or write to the store.
    /// </summary>
    private static CaseCategory _noCategory;
    private SolneTec.DatabaseLayer.DataTypes.CaseCategoryData _data;
    public static SolneTec.BusinessLayer.Entities.CaseCategory NoCategory {
      get {
        if (_noCategory == null) {
          _noCategory = new CaseCategory(new CaseCategoryData() {
            RecordInformation = { Id = Guid.Empty },
            Name = { Value = "(geen categorie)" }
          });
        }
        return _noCategory;
      }
    }

    public CaseCategory() {
      // A new record comes from the CRUD's Create, not from a plain constructor as in Deadline and
      // LegalAid.
      _data = CaseCategoryCrud.Instance.Create();
    }
    public CaseCategory(System.Guid id) {
      _data = CaseCategoryCrud.Instance.Read(id);
    }
    internal CaseCategory(SolneTec.DatabaseLayer.DataTypes.CaseCategoryData data) {
      _data = data;
    }
    public string Code {
      get { return _data.Code.Value; }
      set { _data.Code.Value = value; }
    }
    public string Name {
      get { return _data.Name.Value; }
      set { _data.Name.Value = value; }
    }
    public override string ToString() {
      // With code AR and name Labour this gives "AR - Labour".
      return Code + " - " + Name;
    }
    public Norlania.BusinessLogic.DataValidation DeleteValidation() {
      DataValidation validation = new DataValidation();
      if (validation.Validation == DataValidationEnumeration.DataOK) {
        validation.AddMessage(I.T("Weet u zeker dat u categorie '{0}' wilt verwijderen?", new object[] { Name }), DataValidationEnumeration.DataWarning);
      }
      return validation;
    }
    /// <summary>
    /// Deletes by the id of the held record; the static overload below deletes by id without
    /// loading anything.
    /// </summary>
    public void Delete() {
      CaseCategoryCrud.Instance.Delete(_data.RecordInformation.Id);
    }
    public static void Delete(System.Guid id) {
      CaseCategoryCrud.Instance.Delete(id);
    }
    public System.Guid Id {
      get { return _data.RecordInformation.Id; }
    }
    public void Open(System.Guid id) {
      _data = CaseCategoryCrud.Instance.Read(id);
    }
    public void Save() {
      CaseCategoryCrud.Instance.Write(_data);
    }
    public void SetData(Norlania.DataAccess.AbstractClasses.IData data) {
      _data = (CaseCategoryData)data;
    }
    public Norlania.BusinessLogic.DataValidation Validate() {
      DataValidation validation = new DataValidation();
      // Length is read directly, so Code and Name must not be null here; each empty field adds its
      // own invalid message before the length check against the CRUD runs.
      if (_data.Code.Value.Length == 0) {
        validation.AddMessage(I.T("U heeft geen categorie ingevuld."), DataValidationEnumeration.DataInvalid);
      }
      if (_data.Name.Value.Length == 0) {
        validation.AddMessage(I.T("U heeft geen omschrijving ingevuld."), DataValidationEnumeration.DataInvalid);
      }
      validation.ValidateMaxLength(CaseCategoryCrud.Instance, _data);
      return validation;
    }
  }
}

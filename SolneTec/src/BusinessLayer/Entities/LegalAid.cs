/*
 * Wraps one legal aid record stored through LegalAidCrud, linking a case and a client to an
 * application number, two dates, a decision, a law area and a set of fee and compensation amounts.
 * Every property reads or writes the matching field of the held record directly, so edits reach
 * the store only when Save writes the whole record. Validate only runs ValidateMaxLength against
 * the CRUD, with no required fields.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities {
  public class LegalAid : IBusinessObject {
    private SolneTec.DatabaseLayer.DataTypes.LegalAidData _data;

    public LegalAid() {
      // Built without going through LegalAidCrud; it reaches the store through Save.
      _data = new LegalAidData();
    }
    public LegalAid(System.Guid id) {
      _data = LegalAidCrud.Instance.Read(id);
    }
    internal LegalAid(SolneTec.DatabaseLayer.DataTypes.LegalAidData data) {
      _data = data;
    }
    public System.Guid Id {
      get { return _data.RecordInformation.Id; }
    }
    public void Delete() {
      // Deletes by the id of the held record; the object keeps its data afterwards.
      LegalAidCrud.Instance.Delete(Id);
    }
    public void Save() {
      LegalAidCrud.Instance.Write(_data);
    }
    public void Open(System.Guid id) {
      // Replaces the whole held record, dropping any unsaved edits to the previous one.
      _data = LegalAidCrud.Instance.Read(id);
    }
    public Norlania.BusinessLogic.DataValidation Validate() {
      DataValidation validation = new DataValidation();
      validation.ValidateMaxLength(LegalAidCrud.Instance, _data);
      return validation;
    }
    public void SetData(Norlania.DataAccess.AbstractClasses.IData data) {
      // The cast throws InvalidCastException for any IData that is not a LegalAidData.
      _data = (LegalAidData)data;
    }
    public System.Guid CaseId {
      // CaseId and ClientId are plain ids; this class loads neither the case nor the client.
      get { return _data.CaseId.Value; }
      set { _data.CaseId.Value = value; }
    }
    public System.Guid ClientId {
      get { return _data.ClientId.Value; }
      set { _data.ClientId.Value = value; }
    }
    public string Number {
      get { return _data.Number.Value; }
      set { _data.Number.Value = value; }
    }
    public System.DateTime ApplicationDate {
      get { return _data.ApplicationDate.Value; }
      set { _data.ApplicationDate.Value = value; }
    }
    public System.DateTime DecisionsDate {
      get { return _data.DecisionsDate.Value; }
      set { _data.DecisionsDate.Value = value; }
    }
    public SolneTec.DatabaseLayer.Enumerations.LegalAidDecision Decision {
      get { return _data.Decision.Value; }
      set { _data.Decision.Value = value; }
    }
    public decimal TotalFee {
      // Each amount is stored as given, with no calculation between the amounts in this class.
      get { return _data.TotalFee.Value; }
      set { _data.TotalFee.Value = value; }
    }
    public decimal ClientsContribution {
      get { return _data.ClientsContribution.Value; }
      set { _data.ClientsContribution.Value = value; }
    }
    public SolneTec.DatabaseLayer.Enumerations.LegalAidLawArea LawArea {
      get { return _data.LawArea.Value; }
      set { _data.LawArea.Value = value; }
    }
    public decimal VergoedingKostenRechtsbijstandSubstractedByRvR {
      get { return _data.VergoedingKostenRechtsbijstandSubstractedByRvR.Value; }
      set { _data.VergoedingKostenRechtsbijstandSubstractedByRvR.Value = value; }
    }
    public decimal ProceskostenveroordelingImposedByCourt {
      get { return _data.ProceskostenveroordelingImposedByCourt.Value; }
      set { _data.ProceskostenveroordelingImposedByCourt.Value = value; }
    }
    public bool CopyIsSentToCourt {
      get { return _data.CopyIsSentToCourt.Value; }
      set { _data.CopyIsSentToCourt.Value = value; }
    }
    public decimal BasisBedrag {
      get { return _data.BasisBedrag.Value; }
      set { _data.BasisBedrag.Value = value; }
    }
    public decimal LegalRvRReistijdvergoeding {
      get { return _data.LegalRvRReistijdvergoeding.Value; }
      set { _data.LegalRvRReistijdvergoeding.Value = value; }
    }
    public decimal LegalRvRReiskostenvergoeding {
      get { return _data.LegalRvRReiskostenvergoeding.Value; }
      set { _data.LegalRvRReiskostenvergoeding.Value = value; }
    }
    public decimal LegalRvRVasteKostenvergoeding {
      get { return _data.LegalRvRVasteKostenvergoeding.Value; }
      set { _data.LegalRvRVasteKostenvergoeding.Value = value; }
    }
    public override string ToString() {
      // Shown by its Number, so the text is whatever number the record holds.
      return Number;
    }
  }
}

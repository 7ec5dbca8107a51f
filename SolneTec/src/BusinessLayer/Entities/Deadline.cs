/*
 * Represents one agenda item stored through DeadlineCrud: a date, a start time with an expected
 * duration in minutes, a required employee, an optional case, a description, a memo and a meeting
 * link. The linked Case and Employee are loaded lazily from their ids and cached, and SetCaseData
 * or SetEmployeeData can fill those caches from records already read, after checking that the ids
 * match. Tag links live in separate DeadlineTag records that AddTag and RemoveTag write or delete
 * at once, apart from Save, while GetAllTags reads them into a cached list.
 */
using System;
using System.Collections.Generic;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataTypes;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities {
  public class Deadline : IBusinessObject, IDeletableBusinessObject, ITaggable, IHasMemo {
    private SolneTec.DatabaseLayer.DataTypes.DeadlineData _data;
    private SolneTec.BusinessLayer.Entities.Case _case;
    private SolneTec.BusinessLayer.Entities.Employee _employee;
    /// <summary>
    /// Filled by the first GetAllTags call and then reused by every later call and by ContainsTag.
    /// </summary>
    private System.Collections.Generic.List<SolneTec.BusinessLayer.Entities.Tag> _tagsList;
    /// <summary>
    /// Held in memory only; nothing in this class reads it from or writes it to the record.
    /// </summary>
    private string _tags;

    public Deadline() {
      // Builds the record directly rather than through DeadlineCrud.
      _data = new DeadlineData();
    }
    public Deadline(System.Guid id) {
      _data = DeadlineCrud.Instance.Read(id);
    }
    internal Deadline(SolneTec.DatabaseLayer.DataTypes.DeadlineData data) {
      _data = data;
    }
    public System.Guid Id {
      get { return _data.RecordInformation.Id; }
    }
    public Norlania.BusinessLogic.DataValidation DeleteValidation() {
      DataValidation validation = new DataValidation();
      if (validation.Validation == DataValidationEnumeration.DataOK) {
        validation.AddMessage(I.T("Weet u zeker dat u agenda-item '{0}' wilt verwijderen?", new object[] { Description }), DataValidationEnumeration.DataWarning);
      }
      return validation;
    }
    public void Delete() {
      DeadlineCrud.Instance.Delete(Id);
    }
    public static void Delete(System.Guid id) {
      DeadlineCrud.Instance.Delete(id);
    }
    public void Save() {
      DeadlineCrud.Instance.Write(_data);
    }
    public void Open(System.Guid id) {
      _data = DeadlineCrud.Instance.Read(id);
    }
    public Norlania.BusinessLogic.DataValidation Validate() {
      DataValidation validation = new DataValidation();
      // An employee is required and a case is not; Description is also checked for null before its
      // length is read.
      if (_data.EmployeeId.Value == Guid.Empty) {
        validation.AddMessage(I.T("U heeft geen advocaat aan de toegewezen."), DataValidationEnumeration.DataInvalid);
      }
      if (_data.Description.Value == null || _data.Description.Value.Length == 0) {
        validation.AddMessage(I.T("U heeft geen omschrijving ingevuld."), DataValidationEnumeration.DataInvalid);
      }
      validation.ValidateMaxLength(DeadlineCrud.Instance, _data);
      return validation;
    }
    public void SetData(Norlania.DataAccess.AbstractClasses.IData data) {
      _data = (DeadlineData)data;
    }
    public System.DateTime Date {
      get { return _data.Date.Value; }
      set { _data.Date.Value = value; }
    }
    public SolneTec.DatabaseLayer.Enumerations.AgendaType Type {
      get { return _data.Type.Value; }
      set { _data.Type.Value = value; }
    }
    public System.Guid EmployeeId {
      get { return _data.EmployeeId.Value; }
      set { _data.EmployeeId.Value = value; }
    }
    public System.Guid CaseId {
      get { return _data.CaseId.Value; }
      set { _data.CaseId.Value = value; }
    }
    public string Description {
      get { return _data.Description.Value; }
      set { _data.Description.Value = value; }
    }
    public bool IsFinished {
      get { return _data.IsFinished.Value; }
      set { _data.IsFinished.Value = value; }
    }
    public System.DateTime StartTime {
      get { return _data.StartTime.Value; }
      set { _data.StartTime.Value = value; }
    }
    public System.DateTime StartDateAndTime {
      // Takes the day from Date and only the time of day from StartTime: a Date at midnight with a
      // StartTime of 14:30 gives that day at 14:30.
      get { return Date.Add(StartTime.TimeOfDay); }
    }
    public int ExpectedDuration {
      get { return _data.ExpectedDuration.Value; }
      set { _data.ExpectedDuration.Value = value; }
    }
    public string Memo {
      get { return _data.Memo.Value; }
      set { _data.Memo.Value = value; }
    }
    public string MeetingUrl {
      get { return _data.MeetingUrl.Value; }
      set { _data.MeetingUrl.Value = value; }
    }
    public string DateTimeAndDescription {
      get {
        // Passes the short Dutch date, the start time and the description to
        // StringTools.JoinSkipEmpty with a single space as separator.
        return StringTools.JoinSkipEmpty(" ", new string[] { DateTools.ToShortDutchDate(Date), DateTools.ToTime(StartTime), Description });
      }
    }
    public System.DateTime EndTime {
      // Adds ExpectedDuration minutes to StartTime itself, so a start of 09:15 with 90 minutes
      // gives 10:45, on whatever day StartTime carries rather than Date.
      get { return StartTime.AddMinutes(ExpectedDuration); }
    }
    public SolneTec.BusinessLayer.Entities.Case Case {
      get {
        // No case id means no case; otherwise the Case is read once from CaseId and then reused.
        if (CaseId == Guid.Empty) {
          return null;
        }
        if (_case == null) {
          _case = new Case(CaseId);
        }
        return _case;
      }
    }
    public SolneTec.BusinessLayer.Entities.Employee Employee {
      get {
        if (_data.EmployeeId.Value == Guid.Empty) {
          return null;
        }
        if (_employee == null) {
          _employee = new Employee(_data.EmployeeId.Value);
        }
        return _employee;
      }
      set {
        // Setting null clears the stored id; a non-null employee sets both the id and the cached
        // object, so the getter returns it without a read.
        if (value == null) {
          _data.EmployeeId.Value = Guid.Empty;
          return;
        }
        _data.EmployeeId.Value = value.Id;
        _employee = value;
      }
    }
    internal void SetEmployeeData(SolneTec.DatabaseLayer.DataTypes.EmployeeData data) {
      // Only the record matching EmployeeId may fill the cache; a mismatch throws with both ids in
      // the technical message and a translated message for the user.
      if (_data.EmployeeId.Value != data.RecordInformation.Id) {
        throw new IxmemexException(string.Concat(new object[] { "Wrong employee data.", Environment.NewLine, "Expected identifier: ", _data.EmployeeId.Value.ToString(), Environment.NewLine, "Given identifier: ", data.RecordInformation.Id }),
          I.T("Er is geprobeerd een medewerker/advocaat te laden in een deadline die niet gekoppeld is aan het betreffende deadline."));
      }
      _employee = new Employee(data);
    }
    internal void SetCaseData(SolneTec.DatabaseLayer.DataTypes.CaseData data) {
      if (_data.CaseId.Value != data.RecordInformation.Id) {
        throw new IxmemexException(string.Concat(new object[] { "Wrong case data.", Environment.NewLine, "Expected identifier: ", _data.CaseId.Value.ToString(), Environment.NewLine, "Given identifier: ", data.RecordInformation.Id }),
          I.T("Er is geprobeerd een zaak te laden in de deadline die niet gekoppeld is aan de deadline."));
      }
      // Same guard as SetEmployeeData, applied to CaseId before the Case cache is filled from the
      // given record.
      _case = new Case(data);
    }
    public string Name {
      get { return Description; }
    }
    public string Tags {
      get { return _tags; }
      set { _tags = value; }
    }
    public override string ToString() {
      return Description;
    }
    public void AddTag(SolneTec.BusinessLayer.Entities.Tag tag) {
      // The link is looked up first, so adding a tag twice writes only one link; the link is
      // stored at once, without Save.
      if (DeadlineTagCrud.Instance.ReadList(new DeadlineTagFilter() { TagId = tag.Id, DeadlineId = Id }).Count == 0) {
        DeadlineTagData tagData = DeadlineTagCrud.Instance.Create();
        tagData.TagId.Value = tag.Id;
        tagData.DeadlineId.Value = Id;
        DeadlineTagCrud.Instance.Write(tagData);
      }
    }
    public void RemoveTag(SolneTec.BusinessLayer.Entities.Tag tag) {
      DeadlineTagFilter filter = new DeadlineTagFilter();
      filter.TagId = tag.Id;
      filter.DeadlineId = Id;
      // Every link matching this deadline and tag is deleted, so duplicates go too, and no match
      // does nothing.
      foreach (DeadlineTagData tagData in DeadlineTagCrud.Instance.ReadList(filter)) {
        DeadlineTagCrud.Instance.Delete(tagData.RecordInformation.Id);
      }
    }
    public System.Collections.Generic.ICollection<SolneTec.BusinessLayer.Entities.Tag> GetAllTags() {
      if (_tagsList == null) {
        _tagsList = new List<Tag>();
        DeadlineTagFilter filter = new DeadlineTagFilter();
        filter.DeadlineId = Id;
        foreach (DeadlineTagData tagData in DeadlineTagCrud.Instance.ReadList(filter)) {
          // Each link becomes a Tag read by its own id, one read per link.
          _tagsList.Add(new Tag(tagData.TagId.Value));
        }
      }
      return _tagsList;
    }
    public bool ContainsTag(SolneTec.BusinessLayer.Entities.Tag tag) {
      // Compares by Id, so a different Tag object for the same tag still counts as present.
      foreach (Tag existing in GetAllTags()) {
        if (existing.Id == tag.Id) {
          return true;
        }
      }
      return false;
    }
  }
}

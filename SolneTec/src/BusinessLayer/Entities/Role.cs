/*
 * Wraps one role record with a number, name and code, stored through RoleCrud, and offers a static
 * lookup by role number backed by a dictionary cache. The static constructor creates the cache and
 * subscribes to the role changed event, whose handler clears the whole cache, so the next
 * GetByNumber reads the store again. The numbered constants name the built-in roles, and numbers
 * of 100 and up count as custom roles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Internationalization;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.License;

namespace SolneTec.BusinessLayer.Entities {
  public class Role : IBusinessObject, IComparable, IDeletableBusinessObject {
    public const int RoleNumberClient = 0;
    public const int RoleNumberCounterParty = 1;
    public const int RoleNumberLawyerCounterParty = 2;
    public const int RoleNumberDebtor = 3;
    public const int RoleNumberCourt = 4;
    public const int RoleNumberClaimDebtor = 5;

    private SolneTec.DatabaseLayer.DataTypes.RoleData _data;
    /// <summary>
    /// Keyed by role number; holds every role returned by GetByNumber, including unsaved
    /// placeholders for numbers with no stored role.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, SolneTec.BusinessLayer.Entities.Role> _cacheByRoleNumber;

    static Role() {
      _cacheByRoleNumber = new Dictionary<int, Role>();
      DataChangedEventListener.Instance.RoleChanged += new DataChangedEventHandler(OnRoleChanged);
    }
    private static void OnRoleChanged(object sender, Norlania.DataAccess.AbstractClasses.DataChangedEventArgs e) {
      _cacheByRoleNumber.Clear();
    }
    public Role() {
      _data = new RoleData();
    }
    public Role(System.Guid id) {
      _data = RoleCrud.Instance.Read(id);
    }
    internal Role(SolneTec.DatabaseLayer.DataTypes.RoleData data) {
      _data = data;
    }
    public System.Guid Id {
      get { return _data.RecordInformation.Id; }
    }
    public Norlania.BusinessLogic.DataValidation DeleteValidation() {
      DataValidation validation = new DataValidation();
      if (validation.Validation == DataValidationEnumeration.DataOK) {
        validation.AddMessage(I.T("Weet u zeker dat u rol '{0}' wilt verwijderen?", new object[] { Name }), DataValidationEnumeration.DataWarning);
      }
      return validation;
    }
    public void Delete() {
      RoleCrud.Instance.Delete(Id);
    }
    public void Save() {
      RoleCrud.Instance.Write(_data);
    }
    public void Open(System.Guid id) {
      _data = RoleCrud.Instance.Read(id);
    }
    private void Open(int roleNumber) {
      // Called from GetByNumber; if several roles share the number the first one returned is
      // taken, and if none does, a new record with that number and an empty name is built but not
      // saved.
      RoleFilter filter = new RoleFilter() { Number = roleNumber };
      ICollection<RoleData> roles = RoleCrud.Instance.ReadList(filter);
      if (roles.Count == 0) {
        _data = new RoleData();
        _data.Number.Value = roleNumber;
        _data.Name.Value = string.Empty;
        return;
      }
      _data = roles.First();
    }
    public Norlania.BusinessLogic.DataValidation Validate() {
      DataValidation validation = new DataValidation();
      validation.ValidateMaxLength(RoleCrud.Instance, _data);
      return validation;
    }
    public void SetData(Norlania.DataAccess.AbstractClasses.IData data) {
      _data = (RoleData)data;
    }
    public static void Delete(System.Guid id) {
      RoleCrud.Instance.Delete(id);
    }
    public int Number {
      get { return _data.Number.Value; }
      set { _data.Number.Value = value; }
    }
    public string Name {
      get {
        // Under the PelsaZo license the client role shows a fixed name, whatever name is stored.
        if (_data.Number.Value == RoleNumberClient && License.LicenseManager.Instance.PelsaZo) {
          return "Melder";
        }
        return _data.Name.Value;
      }
      set { _data.Name.Value = value; }
    }
    public string Code {
      get { return _data.Code.Value; }
      set { _data.Code.Value = value; }
    }
    public bool IsCustomRole {
      // Numbers below 100 count as built-in, such as the constants 0 to 5 above.
      get { return Number >= 100; }
    }
    public static int LastNumber {
      // Selects only the number column, ordered by that column with false passed for the
      // direction, limits the result to one row and returns it as an integer.
      get {
        using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand()) {
          string tableName = RoleCrud.Instance.TableName;
          RoleData roleData = new RoleData();
          command.TableName = tableName;
          command.AddField(tableName + roleData.Number.DatabaseField);
          command.AddOrderByField(tableName + roleData.Number.DatabaseField, false);
          command.Top = 1;
          return command.ReadScalarAsInteger();
        }
      }
    }
    public override string ToString() {
      return Name;
    }
    public static SolneTec.BusinessLayer.Entities.Role GetByNumber(int roleNumber) {
      Role role;
      // A cached role is returned as the same shared object, so changes made to it are seen by
      // every caller until the cache is cleared.
      if (_cacheByRoleNumber.TryGetValue(roleNumber, out role)) {
        return role;
      }
      role = new Role();
      role.Open(roleNumber);
      // Caches the result even when Open built a placeholder, so a missing role does not cause a
      // read on every call.
      _cacheByRoleNumber.Add(roleNumber, role);
      return role;
    }
    public int CompareTo(object obj) {
      Role other = obj as Role;
      // Null or a non-Role counts as smaller, so this role sorts after it; roles otherwise order
      // by Number, so 3 against 5 gives -1.
      if (other == null) {
        return 1;
      }
      if (Number > other.Number) {
        return 1;
      }
      if (Number < other.Number) {
        return -1;
      }
      return 0;
    }
  }
}

/*
 * Adds WHERE conditions, and an optional name ordering, for employee queries based on whichever
 * criteria have been set on the filter. The constructor calls Reset, which marks every criterion
 * as unset, and SetWhereClauses then adds one condition per set criterion, so all set criteria
 * combine. A case list is matched through the Cases table rather than an employee column.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
  public class EmployeeFilter : DataFilter, IDataFilter
  {
    /// <summary>
    /// Three states let Unknown mean no active-state filter; the IsActive getter returns false for
    /// both Unknown and False, so it cannot tell these apart.
    /// </summary>
    private Trivalent _isActive;

    public bool IsActive
    {
      get
      {
        return this._isActive.Equals(Trivalent.True);
      }
      set
      {
        // Setting either value turns the filter on; only Reset returns it to Unknown.
        this._isActive = value ? Trivalent.True : Trivalent.False;
      }
    }

    public bool SortByName { get; set; }

    public string WebAppUser { get; set; }

    public IEnumerable<Guid> EmployeeIds { get; set; }

    public IEnumerable<Guid> CaseIds { get; set; }

    public EmployeeFilter()
    {
      this.Reset();
    }

    public override void Reset()
    {
      this.SortByName = true;
      this._isActive = Trivalent.Unknown;
      this.WebAppUser = string.Empty;
      this.EmployeeIds = null;
      this.CaseIds = null;
    }

    public override void SetWhereClauses(IDbWhereClause selectCmd)
    {
      EmployeeData employeeData = new EmployeeData();
      if (!this._isActive.Equals(Trivalent.Unknown))
        selectCmd.Where.AddWhere(EmployeeCrud.Instance.TableName + employeeData.IsActive.DatabaseField, this._isActive.Equals(Trivalent.True));
      if (this.EmployeeIds != null)
        selectCmd.Where.AddWhere(EmployeeCrud.Instance.TableName + "GUID", this.EmployeeIds);
      // Ordering needs a select command; any other IDbWhereClause gets the conditions only.
      if (this.SortByName && selectCmd is IDbSelectCommand)
        ((IDbSelectCommand)selectCmd).AddOrderByField(EmployeeCrud.Instance.TableName + employeeData.Name.DatabaseField);
      // An empty user name counts as unset.
      if (!string.IsNullOrEmpty(this.WebAppUser))
        selectCmd.Where.AddWhere(EmployeeCrud.Instance.TableName + employeeData.WebAppUser.DatabaseField, this.WebAppUser);
      // Null means no case filter; an empty list is not treated as unset and is passed on.
      if (this.CaseIds == null)
        return;
      // Keeps employees whose GUID appears in the CasesDefaultLawyerGUID column of Cases rows
      // whose CasesGUID matches CaseIds.
      selectCmd.Where.AddWhereIn(EmployeeCrud.Instance.TableName + "GUID", "Cases", "CasesDefaultLawyerGUID", new WhereClause.Condition[] { new WhereClause.Condition { FieldName = "CasesGUID", Value = this.CaseIds } });
    }
  }
}

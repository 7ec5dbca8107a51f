/*
 * Filters office costs either by one fee policy or by the default policy, whose rows carry an
 * empty FeePolicyId. Only the property setters and Reset change the two fields, and the setters
 * keep the choices exclusive. So SetWhereClauses adds at most one FeePolicyId condition, and none
 * when neither choice is set.
 */
using System;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class OfficeCostsFilter : DataFilter, IDataFilter
    {
        // Fields:
        Guid _feePolicyId;
        bool _defaultOnly;
        
        // Public properties:
        public Guid FeePolicyId
        {
            get { return this._feePolicyId; }
            // Choosing a specific policy cancels DefaultOnly. For example, DefaultOnly = true
            // followed by FeePolicyId = X leaves only the filter on X. Assigning Guid.Empty leaves
            // DefaultOnly as it was.
            set
            {
                this._feePolicyId = value;
                if (this._feePolicyId != Guid.Empty)
                {
                    this._defaultOnly = false;
                }
            }
        }
        
        public bool DefaultOnly
        {
            get { return this._defaultOnly; }
            // Turning DefaultOnly on clears any chosen policy. Turning it off leaves FeePolicyId
            // untouched.
            set
            {
                this._defaultOnly = value;
                if (this._defaultOnly)
                {
                    this._feePolicyId = Guid.Empty;
                }
            }
        }
        
        // Constructor:
        public OfficeCostsFilter()
            : base()
        {
            this.Reset();
        }
        
        // Public methods:
        public override void Reset()
        {
            this._feePolicyId = Guid.Empty;
            this._defaultOnly = false;
        }
        
        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            OfficeCostsData dummyData = new OfficeCostsData();
          
            if (this._feePolicyId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(OfficeCostsCrud.Instance.TableName + dummyData.FeePolicyId.DatabaseField, this._feePolicyId);
            }
            
            // Om kantoormiddelen behorend bij het default kantoorkostenbeleid te selecteren:
            if (this._defaultOnly)
            {
                selectCmd.Where.AddWhere(OfficeCostsCrud.Instance.TableName + dummyData.FeePolicyId.DatabaseField, Guid.Empty);
            }
        }
    }
}

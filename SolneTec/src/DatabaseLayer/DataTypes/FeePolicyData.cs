/*
 * Holds a fee policy: a name, a policy type, billing switches, amounts and rates, a bundle size in
 * minutes, a day offset for invoicing, and a salary-line text. It is stored in the table named by
 * FeePolicyCrud. Fields are built in their initializers, which leaves InitializeFields empty.
 * InitializeFieldList registers all nine fields, and CloneFields copies them from another
 * FeePolicyData.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class FeePolicyData : RecordAbstract
    {
        private DataStringField _name = new DataStringField("Name");
        /// <summary>
        /// Unlike the plain DataField fields, the type uses DataObjectField, with FeePolicyType and
        /// int as its type arguments.
        /// </summary>
        private DataObjectField<FeePolicyType, int> _type = new DataObjectField<FeePolicyType, int>("Type");
        private DataField<bool> _officeCosts = new DataField<bool>("OfficeCosts");
        private DataField<bool> _billActivities = new DataField<bool>("BillActivities");
        private DataField<decimal> _defaultAmount = new DataField<decimal>("DefaultAmount");
        private DataField<decimal> _reductionRate = new DataField<decimal>("ReductionRate");
        private DataField<int> _bundleMinutes = new DataField<int>("BundleMinutes");
        /// <summary>
        /// The field is bound to the InvoiceDateBeforeStart column but exposed as
        /// BillDaysBeforeStart.
        /// </summary>
        private DataField<int> _billDaysBeforeStart = new DataField<int>("InvoiceDateBeforeStart");
        private DataStringField _salaryLineDescription = new DataStringField("SalaryLineDescription");

        public FeePolicyData()
        {
            RecordInformation.TableName = FeePolicyCrud.Instance.TableName;
        }

        /// <summary>
        /// Intentionally empty: every field is already created by its initializer above.
        /// </summary>
        protected override void InitializeFields()
        {

        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>();
            _dataFields.Add(_name);
            _dataFields.Add(_type);
            _dataFields.Add(_officeCosts);
            _dataFields.Add(_billActivities);
            _dataFields.Add(_defaultAmount);
            _dataFields.Add(_reductionRate);
            _dataFields.Add(_bundleMinutes);
            _dataFields.Add(_billDaysBeforeStart);
            _dataFields.Add(_salaryLineDescription);
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((FeePolicyData)that);
        }

        protected void CloneFields(FeePolicyData that)
        {
            _name = that._name.Clone();
            _type = that._type.Clone();
            _officeCosts = that._officeCosts.Clone();
            _billActivities = that._billActivities.Clone();
            _defaultAmount = that._defaultAmount.Clone();
            _reductionRate = that._reductionRate.Clone();
            _bundleMinutes = that._bundleMinutes.Clone();
            _billDaysBeforeStart = that._billDaysBeforeStart.Clone();
            _salaryLineDescription = that._salaryLineDescription.Clone();
        }

        public DataStringField Name => _name;

        public DataObjectField<FeePolicyType, int> Type => _type;

        /// <summary>
        /// The property name differs from the OfficeCosts column it reads; only the property name
        /// changes, not the column.
        /// </summary>
        public DataField<bool> CalculateOfficeCosts => _officeCosts;

        
        public DataField<bool> BillActivities => _billActivities;

        public DataField<decimal> DefaultAmount => _defaultAmount;

        public DataField<decimal> ReductionRate => _reductionRate;

        public DataField<int> BundleMinutes => _bundleMinutes;

        public DataField<int> BillDaysBeforeStart => _billDaysBeforeStart;

        public DataStringField SalaryLineDescription => _salaryLineDescription;
    }
}

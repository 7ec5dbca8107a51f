/*
 * Exposes a stored invoiced activity as a read-only business object. It loads an
 * InvoicedActivityData record through InvoicedActivityCrud and surfaces its fields. Case and
 * Employee are fetched on first use unless the internal constructor supplied matching objects. Two
 * values are derived from the record: the billable duration and the applicable hour fee. Open and
 * SetData replace the record, while Save, Delete and Validate throw InvalidOperationException, so
 * the class offers no path to change stored data.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// Summary description for InvoicedActivity.
    /// </summary>
    public class InvoicedActivity : IBusinessObject, IActivity
    {
        /// <summary>
        /// Stays null after the parameterless constructor, so every property throws
        /// NullReferenceException until Open or SetData supplies a record.
        /// </summary>
        private InvoicedActivityData _data;

        /// <summary>
        /// Filled either by the internal constructor or on the first read of the Case or Employee
        /// property.
        /// </summary>
        Case _case;
        Employee _employee;

        #region Constructors

        /// <summary>
        /// Construct an empty timerecord
        /// </summary>
        public InvoicedActivity()
        {
            // Deliberately left empty
        }

        /// <summary>
        /// Construct an entity based on the id
        /// </summary>
        /// <param name="id">An id</param>
        public InvoicedActivity(Guid id)
        {
            _data = InvoicedActivityCrud.Instance.Read(id);
        }


        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="data">Data</param>
        internal InvoicedActivity(InvoicedActivityData data, Employee employee = null, Case c = null)
        {
            // Check preconditions
            if (data == null)
                throw new ArgumentNullException();
            // A supplied employee or case must carry the same id the record refers to. Passing
            // null for either skips the check and lets the getter load the object later.
            if (employee != null && data.EmployeeId.Value != employee.Id)
                throw new ArgumentException("Employee does not match InvoicedActivityData.");
            if (c != null && data.CaseId.Value != c.Id)
                throw new ArgumentException("Case does not match InvoicedActivityData.");

            // Construct instance
            _data = data;
            _employee = employee;
            _case = c;
        }

        #endregion

        #region Public Properties

        public virtual Guid CaseId
        {
            get { return _data.CaseId.Value; }
        }

        public virtual Case Case
        {
            get
            {
                if (_case == null)
                {
                    // Loaded once from the record's CaseId and reused by later calls.
                    _case = new Case(CaseCrud.Instance.Read(_data.CaseId.Value));
                }
                return _case;
            }
        }

        public virtual Guid EmployeeId
        {
            get { return _data.EmployeeId.Value; }
        }

        public virtual Employee Employee
        {
            get
            {
                if (_employee == null)
                {
                    // Employee loads itself from the id, and the result is cached the same way as
                    // the case.
                    _employee = new Employee(_data.EmployeeId.Value);
                }
                return _employee;
            }
        }

        public virtual String Description
        {
            get
            {
                return _data.Description.Value;
            }
        }

        public virtual Decimal Amount
        {
            get { return _data.Amount.Value; }
        }

        public virtual Decimal ClientFactor
        {
            get { return _data.ClientFactor.Value; }
        }

        public virtual Decimal Factor
        {
            // Only the rate factor is used here; the client factor is applied in ApplicableHourFee
            // instead.
            get { return RateFactor; /* Return rate factor here do not multiply */ }
        }

        /// <summary>
        /// Duration times Factor, rounded by Math.Round on decimal, which sends midpoints to the
        /// even number. For example, 90 with factor 1.5 gives 135, while 45 with factor 0.5 gives
        /// 22.5, which rounds to 22. The explicit decimal-to-int cast throws OverflowException if
        /// the product leaves Int32 range.
        /// </summary>
        public Int32 BillableDuration
        {
            get
            {
                // The billable duration includes the factor.
                return (int)Math.Round((Decimal)Duration * Factor);
            }
        }

        public virtual Decimal RateFactor
        {
            get { return _data.RateFactor.Value; }
        }

        public virtual Decimal VatPercentage
        {
            get { return _data.VatPercentage.Value; }
        }

        public virtual Decimal OfficeCostsPercentage
        {
            get { return _data.OfficeCostPercentage.Value; }
        }

        public virtual DateTime Date
        {
            get { return _data.Date.Value; }
        }

        public virtual Int32 Duration
        {
            get { return _data.Duration.Value; }
        }

        public virtual Decimal HourFee
        {
            get { return _data.HourFee.Value; }
        }

        public virtual Guid ActivityId
        {
            get { return _data.ActivityId.Value; }
        }

        public virtual Int32 DayOrder
        {
            get { return _data.DayOrder.Value; }
        }

        public virtual Guid InvoiceId
        {
            get { return _data.InvoiceId.Value; }
        }

        public virtual Boolean IsCredited
        {
            get { return _data.IsCredited.Value; }
        }

        public virtual String Destination
        {
            get { return _data.Destination.Value; }
        }

        public virtual Int32 Distance
        {
            get { return _data.Distance.Value; }
        }

        public virtual Decimal TravelingCostPerKm
        {
            get { return _data.TravelingCostPerKm.Value; }
        }

        public virtual Guid DebetInvoiceId
        {
            get { return _data.DebetInvoiceId.Value; }
        }

        /// <summary>
        /// Hour fee scaled by both factors, e.g. 200 × 0.9 client factor × 1.5 rate factor = 270
        /// per hour.
        /// </summary>
        public Decimal ApplicableHourFee
        {
            get { return this.HourFee * this.ClientFactor * this.RateFactor; }
        }
        #endregion // Public Properties

        #region Implementation of IBusinessObject
        public virtual Guid Id { get { return _data.RecordInformation.Id; } }

        /// <summary>
        /// This class does not delete, save or validate invoiced activities; each of these three
        /// members throws.
        /// </summary>
        public void Delete()
        {
            throw new InvalidOperationException();
        }


        public void Save()
        {
            throw new InvalidOperationException();
        }


        public void Open(Guid id)
        {
            _data = InvoicedActivityCrud.Instance.Read(id);
        }

        public DataValidation Validate()
        {
            throw new InvalidOperationException();
        }

        public void SetData(IData data)
        {
            // A direct cast, so any other IData type throws InvalidCastException.
            _data = (InvoicedActivityData)data;
        }
        #endregion
    }
}

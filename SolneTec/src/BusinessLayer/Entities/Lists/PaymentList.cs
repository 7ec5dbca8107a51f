/*
 * Gives a typed list of payments backed by PaymentCrud. It adds a total of the loaded amounts and
 * a process-wide cache of payments per invoice. GetCashedPaymentsForInvoice builds the static
 * dictionary on first use from one date-sorted read of all payments, grouped by InvoiceId. Later
 * calls only look up that dictionary until ClearCache sets it back to null. Payments written in
 * the meantime therefore stay invisible to cached lookups, and the cache is shared by every caller
 * of the class.
 */
using System;
using System.Collections.Generic;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class PaymentList : GenericEntityList<Payment>
    {
        /// <summary>
        /// Null means the cache has not been built yet. Otherwise it maps each invoice id to that
        /// invoice's payments, in the date order of the read.
        /// </summary>
        private static Dictionary<System.Guid, List<Payment>> _cashedPaymentsForInvoice;

        public PaymentList()
        {
            SetCrud(PaymentCrud.Instance);
        }

        public decimal Sum()
        {
            // A null _dataList throws InvalidOperationException instead of summing to 0. An empty
            // list returns 0.
            if (_dataList == null)
            {
                throw new InvalidOperationException("_dataList == null");
            }

            decimal sum = 0;
            foreach (IData data in _dataList)
            {
                // Each record is cast to PaymentData, and any other type throws. Example: amounts
                // 100.00 and 25.50 give a sum of 125.50.
                PaymentData paymentData = (PaymentData)data;
                sum += paymentData.Amount.Value;
            }

            return sum;
        }

        /// <summary>
        /// Does no caching itself: every call runs a full read of all payments sorted by date and
        /// copies them into a new list.
        /// </summary>
        public static List<Payment> GetCashedPayments()
        {
            List<Payment> list = new List<Payment>();

            PaymentFilter filter = new PaymentFilter();
            filter.SortByDate = true;

            PaymentList payments = new PaymentList();
            payments.ReadList(filter);

            IEnumerator<Payment> paymentEnum = payments.GetEnumerator();
            while (paymentEnum.MoveNext())
            {
                list.Add(paymentEnum.Current);
            }

            return list;
        }

        public static IEnumerator<Payment> GetCashedPaymentsForInvoice(System.Guid invoiceId)
        {
            List<Payment> list = null;

            // On a cache hit, an invoice with no payments gets a new empty list, which is not
            // stored, so the dictionary holds only invoices that have payments.
            if (_cashedPaymentsForInvoice != null)
            {
                if (!_cashedPaymentsForInvoice.TryGetValue(invoiceId, out list))
                {
                    list = new List<Payment>();
                }

                return list.GetEnumerator();
            }

            _cashedPaymentsForInvoice = new Dictionary<System.Guid, List<Payment>>();
            IEnumerator<Payment> paymentEnum = GetCashedPayments().GetEnumerator();
            while (paymentEnum.MoveNext())
            {
                Payment payment = paymentEnum.Current;
                List<Payment> paymentList = null;
                // Payments are appended in the date order of the read, so each invoice's list
                // stays sorted by date.
                if (_cashedPaymentsForInvoice.ContainsKey(payment.InvoiceId))
                {
                    _cashedPaymentsForInvoice.TryGetValue(payment.InvoiceId, out paymentList);
                    paymentList.Add(payment);
                }
                else
                {
                    paymentList = new List<Payment>();
                    paymentList.Add(payment);
                    _cashedPaymentsForInvoice.Add(payment.InvoiceId, paymentList);
                }
            }

            // On the first call, the requested invoice is looked up in the freshly built
            // dictionary, just as on the cached path.
            if (!_cashedPaymentsForInvoice.TryGetValue(invoiceId, out list))
            {
                list = new List<Payment>();
            }

            return list.GetEnumerator();
        }

        /// <summary>
        /// After this call, the next per-invoice lookup rebuilds the cache with a new full read.
        /// </summary>
        public static void ClearCache()
        {
            if (_cashedPaymentsForInvoice != null)
            {
                _cashedPaymentsForInvoice.GetEnumerator().Dispose();
                _cashedPaymentsForInvoice = null;
            }
        }
    }
}

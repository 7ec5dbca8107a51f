using System;
using System.Linq;
using Norlania.Library.Converters;

namespace SolneTec.BusinessLayer.Export.Invoices;

/// <summary>
/// Data object for invoice details needed for accounting systems exports
/// </summary>
internal class AccountingLine
{
   #region Constructor(s)

   public AccountingLine()
      : base()
   {
   }

   #endregion

   #region Properties

   /// <summary>
   /// Whether this line should be entered as debet or not
   /// </summary>
   public bool IsDebet
   {
      get { return _isDebet; }
      set { _isDebet = value; }
   }

   public int BookNumber
   {
      get { return _bookNumber; }
      set { _bookNumber = value; }
   }

   public AccountingBook Book
   {
      get { return _book; }
      set { _book = value; }
   }

   public string Description
   {
      get { return _description; }
      set { _description = value; }
   }

   public decimal Amount
   {
      get { return _amount; }
      // Amounts are stored rounded to two decimals, so every reader sees the rounded value.
      set { _amount = NorlaniaTypeConverter.ToMoney(value); }
   }

   public decimal VatPercentage
   {
      get { return _vatPercentage; }
      set { _vatPercentage = value; }
   }

   public decimal VatBaseAmount
   {
      get { return _vatBaseAmount; }
      set { _vatBaseAmount = NorlaniaTypeConverter.ToMoney(value); }
   }

   public Guid Id
   {
      get { return _id; }
      set { _id = value; }
   }

   public decimal VatAmount
   {
      // VatAmount is rounded separately, so TotalAmount can differ by a cent from the unrounded
      // sum. For example, 10.05 at 0.21 gives 2.1105, which rounds to 2.11.
      get { return NorlaniaTypeConverter.ToMoney(Amount * VatPercentage); }
   }

   public decimal TotalAmount
   {
      get { return this.Amount + this.VatAmount; }
   }

   #endregion

   Guid _id;
   int _bookNumber;
   AccountingBook _book;
   string _description;

   decimal _amount;

   decimal _vatPercentage;

   /// <summary>
   /// Could be different from total invoice amount for multi-client/company invoices or custom VAT number.
   /// </summary>
   decimal _vatBaseAmount;

   bool _isDebet;
}

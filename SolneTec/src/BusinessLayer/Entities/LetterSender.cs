/*
 * Merges the details of one or more letter senders into a single sender: each Combine call folds
 * another sender's values into the current ones field by field, and the Id is kept only while a
 * single sender is involved.
 */
using System;
using System.Linq;

namespace SolneTec.BusinessLayer.Entities {
  public class LetterSender : ILetterSender {
    /// <summary>
    /// Number of senders folded in so far: 0 after the empty constructor, 1 after the copy
    /// constructor.
    /// </summary>
    private int _count;
    public LetterSender() {
      _count = 0;
    }
    public LetterSender(SolneTec.BusinessLayer.Entities.ILetterSender sender) {
      _count = 1;
      Id = sender.Id;
      FullName = sender.FullName;
      BankAccount1 = sender.BankAccount1;
      BankAccount2 = sender.BankAccount2;
      Bic1 = sender.Bic1;
      Bic2 = sender.Bic2;
      Iban1 = sender.Iban1;
      Iban2 = sender.Iban2;
      VatNumber = sender.VatNumber;
      PhoneNumber = sender.PhoneNumber;
      Email = sender.Email;
      TradeRegisterNumber = sender.TradeRegisterNumber;
      SenderName = sender.SenderName;
      ShortName = sender.ShortName;
    }
    public System.Guid Id { get; set; }
    public string FullName { get; set; }
    public string BankAccount1 { get; set; }
    public string BankAccount2 { get; set; }
    public string Bic1 { get; set; }
    public string Bic2 { get; set; }
    public string Iban1 { get; set; }
    public string Iban2 { get; set; }
    public string VatNumber { get; set; }
    public string PhoneNumber { get; set; }
    public string Email { get; set; }
    public string TradeRegisterNumber { get; set; }
    public string SenderName { get; set; }
    public string ShortName { get; set; }
    public void Combine(SolneTec.BusinessLayer.Entities.ILetterSender extraSender) {
      _count++;
      // _count is raised first, so the Id is kept only on the first Combine after the empty
      // constructor; any second sender sets it to Guid.Empty.
      Id = _count == 1 ? extraSender.Id : Guid.Empty;
      FullName = CombineString(FullName, extraSender.FullName);
      BankAccount1 = CombineString(BankAccount1, extraSender.BankAccount1);
      BankAccount2 = CombineString(BankAccount2, extraSender.BankAccount2);
      Bic1 = CombineString(Bic1, extraSender.Bic1);
      Bic2 = CombineString(Bic2, extraSender.Bic2);
      Iban1 = CombineString(Iban1, extraSender.Iban1);
      Iban2 = CombineString(Iban2, extraSender.Iban2);
      VatNumber = CombineString(VatNumber, extraSender.VatNumber);
      PhoneNumber = CombineString(PhoneNumber, extraSender.PhoneNumber);
      Email = CombineString(Email, extraSender.Email);
      TradeRegisterNumber = CombineString(TradeRegisterNumber, extraSender.TradeRegisterNumber);
      SenderName = CombineString(SenderName, extraSender.SenderName);
      ShortName = CombineString(ShortName, extraSender.ShortName);
    }
    private string CombineString(string oldString, string newString) {
      // A blank new value never overwrites, a blank old value takes the new one, and a new value
      // already found anywhere inside the old text is not added again; otherwise "NL01" and "NL02"
      // give "NL01, NL02".
      if (string.IsNullOrWhiteSpace(newString)) {
        return oldString;
      }
      if (string.IsNullOrWhiteSpace(oldString)) {
        return newString;
      }
      if (oldString.Contains(newString)) {
        return oldString;
      }
      return oldString + ", " + newString;
    }
  }
}

/*
 * Builds a single cached set of office details from configuration settings and exposes them
 * through read-only properties and the letter-sender members. The first read of Instance fetches
 * every setting and keeps the result in a static field, and later reads return that same object.
 * CleanCache drops it, so the next read of Instance fetches the settings again.
 */
using System;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer;
public class Office : ILetterSender
{
  #region fields

  /// <summary>
  /// Null until Instance finishes a successful read, and null again after CleanCache.
  /// </summary>
  private static Office _instance;

  private string _fullName, _bank1, _bank2, _bic1, _bic2, _iban1, _iban2, _vatNumber, _tradeRegisterNumber, _email, _phoneNumber;

  #endregion fields

  #region properties

  public static Office Instance
  {
    get
    {
      if (_instance == null)
      {
        Office office = new Office();
        // All settings are read inside one data transaction, so the office details come from a
        // single consistent read. A failed read rolls the transaction back and passes the
        // exception on, leaving no instance.
        DataCommandFactory.Instance.BeginTransaction();
        try
        {
          office._fullName = Configuration.Instance.GetSettingAsString("OfficeName");
          office._bank1 = Configuration.Instance.GetSettingAsString("OfficeBank1");
          office._bank2 = Configuration.Instance.GetSettingAsString("OfficeBank2");
          office._bic1 = Configuration.Instance.GetSettingAsString("OfficeBic1");
          office._bic2 = Configuration.Instance.GetSettingAsString("OfficeBic2");
          office._iban1 = Configuration.Instance.GetSettingAsString("OfficeIban1");
          office._iban2 = Configuration.Instance.GetSettingAsString("OfficeIban2");
          office._vatNumber = Configuration.Instance.GetSettingAsString("OfficeVatNumber");
          office._phoneNumber = Configuration.Instance.GetSettingAsString("OfficePhone");
          office._email = Configuration.Instance.GetSettingAsString("OfficeEmail");
          office._tradeRegisterNumber = Configuration.Instance.GetSettingAsString("OfficeTradeRegisterNumber");
          DataCommandFactory.Instance.CommitTransaction();
        }
        catch
        {
          DataCommandFactory.Instance.RollbackTransaction();
          throw;
        }
        // Assigned only after the commit, so after a failed read the next access to Instance tries
        // the whole read again.
        _instance = office;
      }
      return _instance;
    }
  }
  #endregion properties

  #region private methods

  private Office()
  { }
  #endregion

  #region public static methods

  /// <summary>
  /// After this call the next Instance read fetches every setting anew, so setting changes made
  /// after the first read show up only from then on.
  /// </summary>
  public static void CleanCache()
  {
    _instance = null;
  }

  #endregion public static methods

  #region properties

  public string FullName => _fullName;
  public string BankAccount1 => _bank1;
  public string BankAccount2 => _bank2;
  public string Bic1 => _bic1;
  public string Bic2 => _bic2;
  public string Iban1 => _iban1;
  public string Iban2 => _iban2;
  public string VatNumber => _vatNumber;
  public string PhoneNumber => _phoneNumber;
  public string Email => _email;
  public string TradeRegisterNumber => _tradeRegisterNumber;

  /// <summary>
  /// Letter-sender members: the sender name is the configured office name, while ShortName and Id
  /// return fixed values that do not depend on any setting.
  /// </summary>
  public string SenderName => FullName;
  public string ShortName => string.Empty;
  public Guid Id => Guid.Empty;

  public override string ToString()
  {
    // Fixed display text, the same whatever the configured name.
    return "Kantoor";
  }

  #endregion properties
}

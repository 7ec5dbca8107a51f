/*
 * Provides fee rates and factors, plus a lazily filled cache of employees used to compute hour
 * rates. GetBasicHourRate maps a year to a rate. GetExperienceFactor picks a factor from the years
 * since the first oath, with separate tables for faillissementsmedewerkers and for dates before
 * and from 2019. CalculateHourRate fills the cache on first use, takes the lower of the employee's
 * and the curator's factors and multiplies it by that year's basic rate. Nothing in this class
 * clears the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;

namespace SolneTec.BusinessLayer;

public static class RecofaTools
{
  public static decimal GetBasicHourRate(int year)
  {
    switch (year)
    {
      case 1997:
        return 131.60M;
      case 1998:
        return 135.68M;
      case 1999:
        return 137.95M;
      case 2000:
        return 148.39M;
      case 2001:
        return 152.47M;
      case 2002:
        return 158;
      case 2003:
        return 165;
      case 2004:
        return 170;
      case 2005:
        return 171;
      case 2006:
        return 172;
      case 2007:
        return 176;
      case 2008:
        return 180;
      case 2009:
        return 186;
      case 2010:
        return 194;
      case 2011:
        return 198;
      case 2012:
        return 198;
      case 2013:
        return 200;
      case 2014:
        return 200;
      case 2015:
        return 200;
      case 2016:
        return 203;
      case 2017:
        return 212;
      case 2018:
        return 212;
      case 2019:
        return 219;
      case 2020:
        return 219;
      case 2021:
        return 226;
      case 2022:
        // Written as cents divided by 100, giving 229.60; 2023 and 2024 use the same form.
        return 22960M / 100M;
      case 2023:
        return 24108M / 100M;
      case 2024:
        return 25289M / 100M;
      default:
        // An unlisted year falls back to the previous year's rate only when it is the current year
        // and today is in January; any other unlisted year, including a missing previous year,
        // returns 0.
        var now = DateTime.Today;
        if (now.Year == year && now.Month == 1)
        {
          return GetBasicHourRate(now.Year - 1);
        }

        return 0M;
    }
  }

  public const decimal DisbursementPercentage = .04M;

  public static decimal GecombineerdeFactor(decimal ervaringsFactor, decimal boedelFactor)
  {
    // Two pairs have fixed results instead of the rounded product: 0.6 × 1.2 would round to 0.7
    // and 1.3 × 1.1 (1.43) to 1.4.
    if (ervaringsFactor == 0.6M && boedelFactor == 1.2M)
    {
      return 0.8M;
    }

    if (ervaringsFactor == 1.3M && boedelFactor == 1.1M)
    {
      return 1.45M;
    }


    // Product rounded to one decimal with halves away from zero, e.g. 0.8 × 1.1 = 0.88 gives 0.9.
    return Math.Round(ervaringsFactor * boedelFactor, 1, MidpointRounding.AwayFromZero);
  }

  public static decimal Boedelfactor(DateTime date, decimal gerealiseerdActief)
  {
    // From 2019 the factor is always 1; before that 25000 exactly already gives 1.1, and 30000 in
    // 2018 gives 1.1.
    if (date.Year >= 2019)
    {
      return 1M;
    }

    if (gerealiseerdActief < 25000M)
    {
      return 1M;
    }

    if (gerealiseerdActief < 50000M)
    {
      return 1.1M;
    }

    return 1.2M;
  }

  public static decimal TravellingAllowancePerKm(DateTime date)
  {
    return 0.19M;
  }

  /// <summary>
  /// We baseren ons in onderstaande methode op Toelichting Vergoedingenregeling curatoren, recofaklets 18, april 2018
  /// </summary>
  public static decimal GetExperienceFactor(DateTime date, bool isFaillissementsmedewerker, DateTime dateOfFirstOath)
  {
    // Each threshold below is a strict upper bound, so a faillissementsmedewerker with years = 5
    // gets 0.5, not 0.4.
    int years = DateTools.Years(dateOfFirstOath, date);

    if (isFaillissementsmedewerker)
    {
      if (years < 5)
      {
        return 0.4M;
      }

      if (years < 10)
      {
        return 0.5M;
      }

      return 0.6M;
    }
    else
    {
      // The table is chosen by the year of date, e.g. 7 years gives 0.8 before 2019 and 1.2 from
      // 2019.
      if (date.Year < 2019)
      {
        // tot 1-1-2019
        if (years < 4)
        {
          return 0.6M;
        }

        if (years < 8)
        {
          return 0.8M;
        }

        if (years < 12)
        {
          return 1.0M;
        }

        return 1.3M;
      }
      else
      {
        // vanaf 1-1-2019
        if (years < 3)
        {
          return 0.8M;
        }

        if (years < 5)
        {
          return 1.1M;
        }

        if (years < 8)
        {
          return 1.2M;
        }

        if (years < 11)
        {
          return 1.4M;
        }

        return 1.6M;
      }
    }
  }

  #region private fields

  /// <summary>
  /// Keyed by employee Id and including deleted records; null until first use.
  /// </summary>
  private static Dictionary<Guid, Employee> _employees = null;

  #endregion private fields

  #region private static methods

  private static void InitializeEmployeesDictionary()
  {
    if (_employees != null)
    {
      return;
    }

    var list = new EmployeeList();
    list.ReadAllIncludingDeletedRecords();
    // ToDictionary throws on a duplicate Id, leaving the cache null so the next call reads again.
    _employees = list.ToDictionary(employee => employee.Id);
    foreach (var employee in _employees.Values)
    {
      // Called once per employee for today at load; the returned value is not kept here.
      employee.CalculateExperienceFactor(DateTime.Today);
    }
  }

  #endregion private static methods

  #region public static methods

  public static Employee GetCachedEmployee(Guid employeeId)
  {
    InitializeEmployeesDictionary();

    // Throws KeyNotFoundException for an id absent from the list read at load; employees added
    // later are not seen.
    return _employees[employeeId];
  }

  public static decimal CalculateHourRate(Guid curatorId, Guid employeeId, DateTime date)
  {
    InitializeEmployeesDictionary();
    var employee = _employees[employeeId];

    var curator = _employees[curatorId];
    var listedFactor = curator.CalculateExperienceFactor(date);

    // The curator's factor caps the employee's, e.g. 1.4 against 1.2 in 2024 gives 1.2 × 252.89 =
    // 303.468; a year with rate 0 gives 0.
    return Math.Min(employee.CalculateExperienceFactor(date), listedFactor) * GetBasicHourRate(date.Year);
  }

  #endregion public static methods
}

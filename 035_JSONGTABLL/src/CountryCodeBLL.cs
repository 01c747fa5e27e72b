/*
 * Caches the country code list, loaded once through the DAL when the single instance is created,
 * and looks countries up by several name forms. UpdateCountry writes to the store and, on success,
 * swaps the entry with the same Code in the cache.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.DAL;

namespace JSON.GTA.BLL
{
  public class CountryCodeBll
  {
    ICountryCodeDAL ccDAL;
    public IList<CountryCode> CountryCodes { get; private set; }
    private CountryCodeBll()
    {
      ccDAL = JSON.GTA.DAL.DALFactory.EnsureInstance().CreateCountryCodeDAL();
      this.CountryCodes = ccDAL.GetCountryCodes();
    }

    public bool UpdateCountry(CountryCode country)
    {
      try
      {
        if (ccDAL.UpdateCountryCode(country))
        {
          var c = this.CountryCodes.FirstOrDefault(cty => cty.Code == country.Code);
          // The old entry is removed and the new one appended, so an updated country moves to the
          // end of the list.
          this.CountryCodes.Remove(c);
          this.CountryCodes.Add(country);
          return true;
        }
        return false;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    static CountryCodeBll instance = null;
    public static CountryCodeBll EnsureInstance()
    {
      if (instance == null)
        instance = new CountryCodeBll();
      return instance;
    }

    /// <summary>
    /// Case-insensitive lookup in priority order: Code, then EmsCode, then EnName, then CnName.
    /// Example: "us" returns an entry whose Code is "US" even if another entry has EnName "us". A
    /// null or blank key, or no match, returns null.
    /// </summary>
    public CountryCode this[string shortName]
    {
      get
      {
        if (this.CountryCodes != null && !(string.IsNullOrWhiteSpace(shortName)))
        {
          foreach (CountryCode cc in this.CountryCodes)
          {
            if (string.Compare(cc.Code, shortName, true) == 0)
              return cc;
          }
          foreach (CountryCode cc in this.CountryCodes)
          {
            if (string.Compare(cc.EmsCode, shortName, true) == 0)
              return cc;
          }
          foreach (CountryCode cc in this.CountryCodes)
          {
            if (string.Compare(cc.EnName, shortName, true) == 0)
              return cc;
          }
          foreach (CountryCode cc in this.CountryCodes)
          {
            if (string.Compare(cc.CnName, shortName, true) == 0)
              return cc;
          }
        }
        return null;
      }
    }
  }
}

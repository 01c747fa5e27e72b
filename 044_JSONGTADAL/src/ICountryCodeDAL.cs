/*
 * Contract to list country codes and update one, on top of the members of
 * JSON.GTA.IDAL.ICountryCodeDAL.
 */
namespace JSON.GTA.DAL
{
    using JSON.GTA.Entity;
    using System.Collections.Generic;

    public interface ICountryCodeDAL : JSON.GTA.IDAL.ICountryCodeDAL
    {
        IList<CountryCode> GetCountryCodes();

        bool UpdateCountryCode(CountryCode country);
    }
}

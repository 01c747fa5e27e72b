/*
 * Contract for getting the country list as DHCountry entities.
 */
using JSON.GTA.DHGate.Entity;

namespace JSON.GTA.DHGate.IAPI
{
    public interface ICountrysAPI
    {
        DHCountry[] GetCountryList();
    }
}

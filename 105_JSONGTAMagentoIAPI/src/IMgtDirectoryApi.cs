/*
 * Reads the country list, and the region list for one given country, from the current shop.
 */
using JSON.GTA.Magento.IAPI.MagentoService;

namespace JSON.GTA.Magento.IAPI
{
    public interface IMgtDirectoryApi : IMgtBaseAPI
    {
        directoryCountryEntity[] GetCountryList();
        directoryRegionEntity[] GetRegionList(string country);
    }
}

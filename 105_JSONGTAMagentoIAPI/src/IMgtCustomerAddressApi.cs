/*
 * Reads and updates one customer address, by its numeric id, on the shop in CurrentShop.
 */
using JSON.GTA.Magento.IAPI.MagentoService;

namespace JSON.GTA.Magento.IAPI
{
    public interface IMgtCustomerAddressApi : IMgtBaseAPI
    {
        customerAddressEntityItem GetInfo(int addressId);
        bool Update(int addressId, customerAddressEntityCreate data);
    }
}

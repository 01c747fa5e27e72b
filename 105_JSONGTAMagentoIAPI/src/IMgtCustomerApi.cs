/*
 * Customer operations on the current shop: read and update a customer by id, list customer groups,
 * and read one address.
 */
using JSON.GTA.Magento.IAPI.MagentoService;

namespace JSON.GTA.Magento.IAPI
{
    public interface IMgtCustomerApi : IMgtBaseAPI
    {
        customerCustomerEntity GetInfo(int customerId);
        bool Update(int customerId, customerCustomerEntityToCreate customerData);
        customerGroupEntity[] GetGroups();
        customerAddressEntityItem GetAddress(int addressId);
    }
}

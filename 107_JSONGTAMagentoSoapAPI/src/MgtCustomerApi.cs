/*
 * Gives access to customer records on the Magento shop named by CurrentShop: fetching and updating
 * a customer, listing customer groups and reading one address. Each method resolves the SOAP
 * client from CurrentShop.SHOP_IDENTITY and sends CurrentShop.SHOP_AccessToken, so CurrentShop
 * must be set before any call. Failures are translated the same way in every method. A missing
 * native entry point becomes RequestWebException. A fault starting "Session expired" becomes
 * UnauthorizedException. Any other fault becomes ApiException wrapping the original.
 */
using System;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Security.AutoLogin;
using JSON.GTA.Magento.Exceptions;
using JSON.GTA.Magento.IAPI.MagentoService;

namespace JSON.GTA.Magento.SoapAPI
{
    [Authorize]
    public class MgtCustomerApi : ContextBoundObject, IMgtCustomerApi
    {
        [AutoLogin("CurrentShop")]
        public customerCustomerEntity GetInfo(int customerId)
        {
            try
            {
                // The third argument is passed as null.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).customerCustomerInfo(CurrentShop.SHOP_AccessToken, customerId, null);
            }
            catch (System.EntryPointNotFoundException)
            {
                throw new RequestWebException();
            }
            catch (System.ServiceModel.FaultException e)
            {
                // The check compares the start of the fault text, so a message that only contains
                // the phrase later on falls through to ApiException.
                if (e.Message.StartsWith("Session expired")) throw new UnauthorizedException();
                throw new ApiException(e.Message, e);
            }
        }

        [AutoLogin("CurrentShop")]
        public bool Update(int customerId, JSON.GTA.Magento.IAPI.MagentoService.customerCustomerEntityToCreate customerData)
        {
            try
            {
                // The remote call's boolean result is returned as is.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).customerCustomerUpdate(CurrentShop.SHOP_AccessToken, customerId, customerData);
            }
            catch (System.EntryPointNotFoundException)
            {
                throw new RequestWebException();
            }
            catch (System.ServiceModel.FaultException e)
            {
                if (e.Message.StartsWith("Session expired")) throw new UnauthorizedException();
                throw new ApiException(e.Message, e);
            }
            
        }

        /// <summary>
        /// Must hold a shop before any method is called, because each method reads its identity and
        /// token without a null check.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; set; }

        [AutoLogin("CurrentShop")]
        public JSON.GTA.Magento.IAPI.MagentoService.customerGroupEntity[] GetGroups()
        {
            try
            {
                // Returns the group array exactly as the service delivers it, without conversion.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).customerGroupList(CurrentShop.SHOP_AccessToken);
            }
            catch (System.EntryPointNotFoundException)
            {
                throw new RequestWebException();
            }
            catch (System.ServiceModel.FaultException e)
            {
                if (e.Message.StartsWith("Session expired")) throw new UnauthorizedException();
                throw new ApiException(e.Message, e);
            }
        }

        [AutoLogin("CurrentShop")]
        public customerAddressEntityItem GetAddress(int addressId)
        {
            try
            {
                // This issues the same customerAddressInfo request as
                // MgtCustomerAddressApi.GetInfo.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).customerAddressInfo(CurrentShop.SHOP_AccessToken, addressId);
            }

            catch (System.EntryPointNotFoundException)
            {
                throw new RequestWebException();
            }
            catch (System.ServiceModel.FaultException e)
            {
                if (e.Message.StartsWith("Session expired")) throw new UnauthorizedException();
                throw new ApiException(e.Message, e);
            }
        }
    }
}

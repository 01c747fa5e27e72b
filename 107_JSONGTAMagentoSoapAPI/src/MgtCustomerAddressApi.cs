/*
 * Reads and updates one customer address through the Magento SOAP client selected by
 * CurrentShop.SHOP_IDENTITY, sending CurrentShop.SHOP_AccessToken with each call. CurrentShop has
 * no constructor here, so it must be assigned before either method runs. Both methods map a
 * missing entry point to RequestWebException, a "Session expired" fault to UnauthorizedException
 * and other faults to ApiException.
 */
using System;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Magento.IAPI.MagentoService;
using JSON.GTA.Security.AutoLogin;

namespace JSON.GTA.Magento.SoapAPI
{
    [Authorize]
    public class MgtCustomerAddressApi : ContextBoundObject, IMgtCustomerAddressApi
    {
        [AutoLogin("CurrentShop")]
        public customerAddressEntityItem GetInfo(int addressId)
        {
            try
            {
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

        [AutoLogin("CurrentShop")]
        public bool Update(int addressId, customerAddressEntityCreate data)
        {
            try
            {
                // The result is the boolean reported by the remote update, passed through
                // unchanged.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).customerAddressUpdate(CurrentShop.SHOP_AccessToken, addressId, data);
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
        /// Supplies the client identity and the access token for every call in this class.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; set; }
    }
}

/*
 * Returns country and region lists from the Magento directory service for the shop in CurrentShop,
 * using its identity to obtain the SOAP client and its access token to authenticate each request.
 * CurrentShop must be assigned before use. Both methods translate a missing entry point, an
 * expired session and other SOAP faults into RequestWebException, UnauthorizedException and
 * ApiException respectively.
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
    public class MgtDirectoryApi : ContextBoundObject, IMgtDirectoryApi
    {
        [AutoLogin("CurrentShop")]
        public directoryCountryEntity[] GetCountryList()
        {
            try
            {
                // The country entities are returned directly, without mapping to program types.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).directoryCountryList(CurrentShop.SHOP_AccessToken);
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
        public JSON.GTA.Magento.IAPI.MagentoService.directoryRegionEntity[] GetRegionList(string country)
        {
            try
            {
                // The country argument is forwarded unchecked, so an empty or unknown value is
                // left to the remote service to handle.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).directoryRegionList(CurrentShop.SHOP_AccessToken, country);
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
        /// Supplies the client identity and the access token for both directory calls.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; set; }
    }
}

/*
 * Wraps the sales-order-shipment calls of a Magento SOAP service for one shop: listing shipments,
 * creating them, adding comments, and adding or removing tracking entries. Every method gets a
 * client from MgtServerHelper using the CurrentShop identity and sends the shop's access token
 * first, so CurrentShop must be set before any call. Each call has the same exception mapping: a
 * missing entry point becomes RequestWebException, a fault starting with "Session expired" becomes
 * UnauthorizedException, and other faults become ApiException wrapping the original. The proxy
 * methods differ in shape, so flags are sent as strings in one call and as integers in another,
 * and one result comes back through an out parameter.
 */
using System;
using System.ServiceModel;
using JSON.GTA.Entity;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Exceptions;
using JSON.GTA.Security.AutoLogin;
using JSON.GTA.Utilities;

namespace JSON.GTA.Magento.SoapAPI
{
    /// <summary>
    /// The class derives from ContextBoundObject, the .NET base class for context-bound objects.
    /// Callers reach it through IMgtOrderShipmentApi.
    /// </summary>
    [Authorize]
    public class MgtOrderShipmentApi : ContextBoundObject, IMgtOrderShipmentApi
    {
        #region Public Members
        [AutoLogin("CurrentShop")]
        public IAPI.MagentoService.salesOrderShipmentEntity[] GetList()
        {
            try
            {
                // Null is passed as the argument after the token. Only EntryPointNotFoundException
                // and FaultException are mapped, so any other exception, including one from a null
                // CurrentShop, propagates unchanged.
                return MgtServerHelper.GetClient(this.CurrentShop.SHOP_IDENTITY).salesOrderShipmentList(this.CurrentShop.SHOP_AccessToken, null);
            }
            catch (EntryPointNotFoundException)
            {
                throw new RequestWebException();
            }
            catch (FaultException ex)
            {
                // This is a case-sensitive prefix match, so only a fault text that begins exactly
                // with "Session expired" is treated as an expired login.
                if (ex.Message.StartsWith("Session expired"))
                {
                    throw new UnauthorizedException();
                }
                else
                {
                    throw new ApiException(ex.Message, ex);
                }
            }
        }

        [AutoLogin("CurrentShop")]
        public Boolean AddComment(String shipmentIncrementId, String comment, Boolean email, Boolean includeInEmail)
        {
            try
            {
                // For this operation the proxy returns its result through an out parameter instead
                // of a return value, so the Boolean is collected here and then returned.
                Boolean result;
                // The flags are sent as the strings "1" or "0". For example, email=false with
                // includeInEmail=true sends "0" then "1".
                MgtServerHelper.GetClient(this.CurrentShop.SHOP_IDENTITY).salesOrderShipmentAddComment(out result, this.CurrentShop.SHOP_AccessToken, shipmentIncrementId, comment, email ? "1" : "0", includeInEmail ? "1" : "0");
                return result;
            }
            catch (EntryPointNotFoundException)
            {
                throw new RequestWebException();
            }
            catch (FaultException ex)
            {
                if (ex.Message.StartsWith("Session expired"))
                {
                    throw new UnauthorizedException();
                }
                else
                {
                    throw new ApiException(ex.Message, ex);
                }
            }
        }

        [AutoLogin("CurrentShop")]
        public int AddTrack(String shipmentIncrementId, String carrier, String title, String trackNumber)
        {
            try
            {
                return MgtServerHelper.GetClient(this.CurrentShop.SHOP_IDENTITY).salesOrderShipmentAddTrack(this.CurrentShop.SHOP_AccessToken, shipmentIncrementId, carrier, title, trackNumber);
            }
            catch (EntryPointNotFoundException)
            {
                throw new RequestWebException();
            }
            catch (FaultException ex)
            {
                if (ex.Message.StartsWith("Session expired"))
                {
                    throw new UnauthorizedException();
                }
                else
                {
                    throw new ApiException(ex.Message, ex);
                }
            }
        }

        [AutoLogin("CurrentShop")]
        public String Create(String orderIncrementId, IAPI.MagentoService.orderItemIdQty[] itemsQty, String comment, Boolean email, Boolean includeComment)
        {
            try
            {
                // Unlike the comment calls, this proxy takes the two flags as integers. For
                // example, email=true with includeComment=false sends 1 then 0.
                return MgtServerHelper.GetClient(this.CurrentShop.SHOP_IDENTITY).salesOrderShipmentCreate(this.CurrentShop.SHOP_AccessToken, orderIncrementId, itemsQty, comment, email ? 1 : 0, includeComment ? 1 : 0);
            }
            catch (EntryPointNotFoundException)
            {
                throw new RequestWebException();
            }
            catch (FaultException ex)
            {
                if (ex.Message.StartsWith("Session expired"))
                {
                    throw new UnauthorizedException();
                }
                else
                {
                    throw new ApiException(ex.Message, ex);
                }
            }
        }

        [AutoLogin("CurrentShop")]
        public Boolean RemoveTrack(String shipmentIncrementId, String trackId)
        {
            try
            {
                // trackId is passed as a string, unchanged, and the service's Boolean result is
                // returned as is.
                return MgtServerHelper.GetClient(this.CurrentShop.SHOP_IDENTITY).salesOrderShipmentRemoveTrack(this.CurrentShop.SHOP_AccessToken, shipmentIncrementId, trackId);
            }
            catch (EntryPointNotFoundException)
            {
                throw new RequestWebException();
            }
            catch (FaultException ex)
            {
                if (ex.Message.StartsWith("Session expired"))
                {
                    throw new UnauthorizedException();
                }
                else
                {
                    throw new ApiException(ex.Message, ex);
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Holds the shop every call uses: SHOP_IDENTITY selects the client and SHOP_AccessToken is
        /// sent as the first argument. Nothing in this class assigns it.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; set; }
        #endregion
    }
}

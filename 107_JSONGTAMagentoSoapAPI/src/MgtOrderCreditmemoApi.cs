/*
 * Exposes the credit memo SOAP calls for one shop as thin pass-throughs. Each method takes a
 * client from MgtServerHelper.GetClient by CurrentShop.SHOP_IDENTITY, sends
 * CurrentShop.SHOP_AccessToken as the session, and returns the service result unchanged, including
 * the raw salesOrderCreditmemoEntity array from GetList. Booleans become the integers 1 and 0.
 * Faults are translated as in the order API: a missing entry point becomes RequestWebException, a
 * fault starting with "Session expired" becomes UnauthorizedException, and any other fault becomes
 * ApiException.
 */
using System;
using JSON.GTA.Exceptions;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Magento.IAPI.MagentoService;
using JSON.GTA.Security.AutoLogin;
using AutoLogin = JSON.GTA.Security.AutoLogin;
using System.ServiceModel;

namespace JSON.GTA.Magento.SoapAPI
{
    [AutoLogin.Authorize]
    public class MgtOrderCreditmemoApi : ContextBoundObject, IMgtOrderCreditmemoApi
    {
        public JSON.GTA.Entity.ONLINE_SHOP CurrentShop { get; set; }

        [AutoLogin.AutoLogin("CurrentShop")]
        public salesOrderCreditmemoEntity[] GetList()
        {
            try
            {
                // A null filter requests credit memos without restriction; the entities are not
                // mapped to MgtOrderCreditmemo here.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderCreditmemoList(CurrentShop.SHOP_AccessToken, null);
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }
        [AutoLogin.AutoLogin("CurrentShop")]
        public string Create(string orderIncrementId, salesOrderCreditmemoData creditmemoData, string comment, bool notifyCustomer, bool includeComment, string refundToStoreCreditAmount)
        {
            try
            {
                // Unlike the order API's Refunded, the caller fills salesOrderCreditmemoData
                // directly and may pass a refund-to-store-credit amount as a string.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderCreditmemoCreate(
                    CurrentShop.SHOP_AccessToken, orderIncrementId, creditmemoData, comment,
                    notifyCustomer ? 1 : 0, includeComment ? 1 : 0, refundToStoreCreditAmount);
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }

        [AutoLogin.AutoLogin("CurrentShop")]
        public bool Cancel(string creditmemoIncrementId)
        {
            try
            {
                // Cancels by credit memo increment id and returns the service's boolean as is.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderCreditmemoCancel(
                    CurrentShop.SHOP_AccessToken, creditmemoIncrementId);
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }

        [AutoLogin.AutoLogin("CurrentShop")]
        public bool AddComment(string creditmemoIncrementId, string comment, bool notifyCustomer, bool includeComment)
        {
            try
            {
                // notifyCustomer and includeComment are sent as 1 or 0 alongside the comment text.
                return MgtServerHelper.GetClient(CurrentShop.SHOP_IDENTITY).salesOrderCreditmemoAddComment(
                    CurrentShop.SHOP_AccessToken, creditmemoIncrementId, comment,
                    notifyCustomer ? 1 : 0, includeComment ? 1 : 0);
            }
            catch (EntryPointNotFoundException e)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                else
                    throw new ApiException(e.Message, e, null);
            }
        }
    }
}

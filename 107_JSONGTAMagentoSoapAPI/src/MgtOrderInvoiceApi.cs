/*
 * Wraps the sales-order-invoice calls of a Magento SOAP service for one shop. Each public method
 * gets a client from MgtServerHelper using the CurrentShop identity, passes the shop's access
 * token as the first argument and returns the remote result unchanged. CurrentShop is the only
 * state the methods share, so it must be set before any call. Failures are translated the same way
 * in every method: EntryPointNotFoundException becomes RequestWebException, a fault whose message
 * begins with "Session expired" becomes UnauthorizedException, and any other fault becomes
 * ApiException.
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
    /// The class derives from ContextBoundObject, the .NET base class for objects whose calls pass
    /// through a remoting context. Callers reach it through IMgtOrderInvoiceApi.
    /// </summary>
    [Authorize]
    public class MgtOrderInvoiceApi : ContextBoundObject, IMgtOrderInvoiceApi
    {
        #region Public Members
        /// <summary>
        /// AutoLogin names the CurrentShop property, which is the same shop whose identity and
        /// token the method body reads.
        /// </summary>
        [AutoLogin("CurrentShop")]
        public IAPI.MagentoService.salesOrderInvoiceEntity[] GetList()
        {
            try
            {
                // Null is passed as the argument after the token. If CurrentShop is null, the
                // NullReferenceException is not caught by either clause below and reaches the
                // caller unchanged.
                return MgtServerHelper.GetClient(this.CurrentShop.SHOP_IDENTITY).salesOrderInvoiceList(this.CurrentShop.SHOP_AccessToken, null);
            }
            catch (EntryPointNotFoundException)
            {
                // The original exception is dropped here, so the RequestWebException carries none
                // of its detail.
                throw new RequestWebException();
            }
            catch (FaultException ex)
            {
                // The prefix test is case-sensitive. A message like "Session expired ..." maps to
                // UnauthorizedException, but "session expired" or a message with text before it
                // falls through to ApiException.
                if (ex.Message.StartsWith("Session expired"))
                {
                    throw new UnauthorizedException();
                }
                else
                {
                    // The fault is kept as the inner exception, so its full detail stays available
                    // to callers.
                    throw new ApiException(ex.Message, ex);
                }
            }
        }

        [AutoLogin("CurrentShop")]
        public Boolean AddComment(String invoiceIncrementId, String comment, Boolean email, Boolean includeComment)
        {
            try
            {
                // Both flags are sent as the strings "1" or "0". For example, email=true with
                // includeComment=false sends "1" then "0".
                return MgtServerHelper.GetClient(this.CurrentShop.SHOP_IDENTITY).salesOrderInvoiceAddComment(this.CurrentShop.SHOP_AccessToken, invoiceIncrementId, comment, email ? "1" : "0", includeComment ? "1" : "0");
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
        public Boolean Cancel(String invoiceIncrementId)
        {
            try
            {
                // The service's Boolean is returned as is, so a false result is not turned into an
                // exception.
                return MgtServerHelper.GetClient(this.CurrentShop.SHOP_IDENTITY).salesOrderInvoiceCancel(this.CurrentShop.SHOP_AccessToken, invoiceIncrementId);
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
        public Boolean Capture(String invoiceIncrementId)
        {
            try
            {
                return MgtServerHelper.GetClient(this.CurrentShop.SHOP_IDENTITY).salesOrderInvoiceCapture(this.CurrentShop.SHOP_AccessToken, invoiceIncrementId);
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
                // Returns the string the service gives for the new invoice. itemsQty is forwarded
                // without any checks, whether it is null or empty.
                return MgtServerHelper.GetClient(this.CurrentShop.SHOP_IDENTITY).salesOrderInvoiceCreate(this.CurrentShop.SHOP_AccessToken, orderIncrementId, itemsQty, comment, email ? "1" : "0", includeComment ? "1" : "0");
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
        /// Holds the shop every call targets: SHOP_IDENTITY selects the client and SHOP_AccessToken
        /// is sent as the session argument. Nothing in this class assigns it.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; set; }
        #endregion
    }
}

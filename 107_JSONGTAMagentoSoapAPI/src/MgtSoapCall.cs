/*
 * Runs one SOAP request against a shop. It builds a client from SHOP_IDENTITY, passes
 * SHOP_AccessToken as the session argument, and turns the failures into the application's
 * exception types.
 */
using System;
using System.ServiceModel;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Magento.IAPI.MagentoService;

namespace JSON.GTA.Magento.SoapAPI
{
    /// <summary>
    /// 调用店铺的 SOAP 服务，错误的转换与其他 API 相同
    /// </summary>
    static class MgtSoapCall
    {
        public static T Call<T>(ONLINE_SHOP shop, Func<MagentoServiceClient, string, T> call)
        {
            try
            {
                return call(MgtServerHelper.GetClient(shop.SHOP_IDENTITY), shop.SHOP_AccessToken);
            }
            catch (EntryPointNotFoundException)
            {
                throw new RequestWebException(null);
            }
            catch (FaultException e)
            {
                // A fault whose message starts with "Session expired" becomes
                // UnauthorizedException. Any other fault becomes ApiException, keeping the message
                // and the original as inner exception.
                if (e.Message.StartsWith("Session expired"))
                    throw new UnauthorizedException(null);
                throw new ApiException(e.Message, e, null);
            }
        }
    }
}

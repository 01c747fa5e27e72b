/*
 * Logs in to a shop by address. A temporary ONLINE_SHOP carries only the host name, and the
 * session id from the service's login call is returned.
 */
using System;
using JSON.GTA.Entity;
using JSON.GTA.Magento.IAPI;

namespace JSON.GTA.Magento.SoapAPI
{
    /// <summary>
    /// 登录店铺：hostName 为店铺地址，返回会话号
    /// </summary>
    public class Shop : IShop
    {
        public ONLINE_SHOP CurrentShop { get; set; }

        public string Login(string hostName, string userName, string passWord)
        {
            var shop = new ONLINE_SHOP { SHOP_IDENTITY = hostName };
            return MgtSoapCall.Call(shop, (client, session) => client.login(userName, passWord));
        }
    }
}

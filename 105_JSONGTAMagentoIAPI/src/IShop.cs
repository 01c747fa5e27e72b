/*
 * Declares a login call that takes a host name, user name and password and returns a string.
 */
using System.ServiceModel;
using JSON.GTA.Entity;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.IAPI
{
    public interface IShop : IMgtBaseAPI
    {

        /// <summary>
        /// 获取登录集合
        /// </summary>
        string Login(string hostName, string userName, string passWord);

    }
}

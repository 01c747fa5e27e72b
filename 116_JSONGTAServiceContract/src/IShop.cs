/*
 * Declares a WCF service contract for shop accounts: authenticating by login name and key, adding
 * a Shop, counting shops, and renaming a shop by id. Each operation can fault with ExceptionMsg.
 */
using JSON.GTA.Service.Contract.Entity;
using System.ServiceModel;

namespace JSON.GTA.Service.Contract
{
    [ServiceContract]
    public interface IShop
    {
        /// <summary>
        /// shopType is a byte, so it can only carry values 0 to 255 on the wire.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool Authenticate(string loginName, string key,byte shopType);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        Shop AddShop(Shop eshopModel);

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        int AccountShopNum();

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        int GetHasBindedShopCount();

        [OperationContract]
        [FaultContract(typeof(ExceptionMsg))]
        bool UpdateNickName(int shopId,string nickName);
    }
}

/*
 * Gives one black-list service object per shop, cached in a dictionary that is locked while it is
 * read and filled. Adding a buyer goes through the API client. The count lookup reads the records
 * held by ErpMethods.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.BLL
{
    public class BlackListBLL
    {
        #region Fields

        private readonly BlackListClient _blackListDAL;

        // 确保线程安全
        private static readonly Dictionary<JSON.GTA.Entity.OnlineShop, BlackListBLL> _instances = new Dictionary<JSON.GTA.Entity.OnlineShop, BlackListBLL>();

        #endregion Fields

        #region Constructors

        public BlackListBLL(JSON.GTA.Entity.OnlineShop shop)
        {
            _blackListDAL = ApiClient.GetBlackListClient();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// 获取用户实例
        /// </summary>
        public static BlackListBLL EnsureInstance(JSON.GTA.Entity.OnlineShop shop)
        {
            // 确保线程安全
            BlackListBLL instance;
            lock (_instances)
            {
                // The lookup and the insert happen under one lock, so two callers cannot both
                // create an instance for the same shop.
                if (!_instances.TryGetValue(shop, out instance))
                {
                    instance = new BlackListBLL(shop);
                    _instances[shop] = instance;
                }
            }
            return instance;
        }

        #endregion Methods

        /// <summary>
        /// 添加黑名单
        /// </summary>
        public bool AddBlackList(API.Contract.BlackList list)
        {
            return _blackListDAL.AddBuyerToBlackList(list);
        }

        /// <summary>
        /// 获取买家黑名单数量
        /// </summary>
        public int GetBuyerBlackList(string buyerId)
        {
            // The first record whose BuyerLoginId equals buyerId gives the TagNumber; with no
            // match, the result is 0.
            return ErpMethods.CreateInstance().Datas.FirstOrDefault(o => o.BuyerLoginId == buyerId)?.TagNumber??0;
        }
    }
}

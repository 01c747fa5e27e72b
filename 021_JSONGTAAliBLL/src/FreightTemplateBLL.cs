/*
 * Provides one freight-template business object per shop. It wires the shared SimpleBaseBLL logic
 * to a shop-specific API for online data and a product DAL for local storage. EnsureInstance
 * caches instances by ShopId under a lock. The three overrides only delegate reading local data,
 * reading online data and saving all data to those two sources.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;


namespace JSON.GTA.Ali.BLL
{
    public class FreightTemplateBLL : SimpleBaseBLL<AliFreightTemplate>
    {
        private static Dictionary<long, FreightTemplateBLL> instances = new Dictionary<long, FreightTemplateBLL>();
        /// <summary>
        /// 实例化
        /// </summary>
        public static FreightTemplateBLL EnsureInstance(JSON.GTA.Entity.OnlineShop shop)
        {
            lock (instances)
            {
                FreightTemplateBLL ret;
                // A ShopId seen before returns the cached instance even if a different OnlineShop
                // object is passed, so its API and DAL stay those built on the first call.
                if (instances.TryGetValue(shop.ShopId, out ret))
                    return ret;
                ret = new FreightTemplateBLL(shop);
                instances[shop.ShopId] = ret;
                return ret;
            }
        }

        readonly IFreightTemplateAPI _api;
        readonly IProductDAL _dal;
        private FreightTemplateBLL(JSON.GTA.Entity.OnlineShop shop)
        {
            _api = FreightTemplateQmApi.Current(shop);
            _dal = DALFactory.EnsureInstance.CreateProductDAL(shop);
        }

        protected override IList<AliFreightTemplate> GetLocalDatas()
        {
            return _dal.ReadAllFreight();
        }

        protected override IList<AliFreightTemplate> GetOnlineDatas()
        {
            return _api.GetAll();
        }

        protected override void SaveAllDatas(IList<AliFreightTemplate> datas)
        {
            _dal.SaveAllFreight(datas);
        }
    }
}

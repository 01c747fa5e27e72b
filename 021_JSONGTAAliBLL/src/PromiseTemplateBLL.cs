/*
 * Supplies one shop's promise templates through SimpleBaseBLL: the online list comes from the
 * promise template API, and local reads and full-list saves go through the product DAL.
 */
namespace JSON.GTA.Ali.BLL
{
    using System.Collections.Generic;
    using JSON.GTA.Ali.API;
    using JSON.GTA.Ali.DAL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.BLL;
    using JSON.GTA.Entity;

    public class PromiseTemplateBLL : SimpleBaseBLL<AliPromiseTemplate>
    {
        private readonly IPromiseTemplateAPI _api;
        private readonly IProductDAL _dal;

        private static readonly Dictionary<long, PromiseTemplateBLL> _instances = new Dictionary<long, PromiseTemplateBLL>();

        public static PromiseTemplateBLL EnsureInstance(OnlineShop shop)
        {
            // One instance per ShopId; the lock keeps concurrent first calls from building two.
            lock (_instances)
            {
                PromiseTemplateBLL res;
                if (!_instances.TryGetValue(shop.ShopId, out res))
                {
                    res = new PromiseTemplateBLL(shop);
                    _instances[shop.ShopId] = res;
                }
                return res;
            }
        }

        private PromiseTemplateBLL(OnlineShop shop)
        {
            _api = PromiseTemplateQmApi.Current(shop);
            _dal = DALFactory.EnsureInstance.CreateProductDAL(shop);
        }

        #region Overrides of SimpleBaseBLL<AliPromiseTemplate>

        protected override IList<AliPromiseTemplate> GetLocalDatas()
        {
            return _dal.ReadAllPromise();
        }

        protected override IList<AliPromiseTemplate> GetOnlineDatas()
        {
            return _api.GetPromiseTemplates();
        }

        protected override void SaveAllDatas(IList<AliPromiseTemplate> datas)
        {
            _dal.SaveAllPromise(datas);
        }

        #endregion
    }
}

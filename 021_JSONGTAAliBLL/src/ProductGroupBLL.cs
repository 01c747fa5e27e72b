/*
 * Supplies one shop's product group tree through SimpleBaseBLL, which drives the three overrides:
 * local groups come from the product DAL, online groups from the product API, and a full list is
 * saved back through the DAL. EnsureInstance keeps one instance per ShopId under a lock, and
 * Contains searches the loaded tree by group Id.
 */
namespace JSON.GTA.Ali.BLL
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using JSON.GTA.Ali.API;
    using JSON.GTA.Ali.DAL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.BLL;
    using JSON.GTA.Entity;
 
    public class ProductGroupBLL : SimpleBaseBLL<AliProductGroup>
    {
        private readonly IProductDAL _dal;
        private readonly IProductAPI _api;

        private static readonly Dictionary<long, ProductGroupBLL> instances = new Dictionary<long, ProductGroupBLL>();


        public static ProductGroupBLL EnsureInstance(OnlineShop shop)
        {
            // The lock makes creation happen once per ShopId even when callers arrive
            // concurrently.
            lock (instances)
            {
                ProductGroupBLL res;
                if (instances.TryGetValue(shop.ShopId, out res))
                {
                    return res;
                }
                else
                {
                    res = new ProductGroupBLL(shop);
                    instances[shop.ShopId] = res;
                    return res;
                }
            }
        }

        /// <summary>
        /// Passes the name and id straight to the API and returns its result; the cached Datas are
        /// not refreshed here.
        /// </summary>
        public bool AddProductChildGroup(string name, long id)
        {
           return _api.AddProductChildGroup(name, id);
               
        }
        private ProductGroupBLL(OnlineShop currentShop)
        {
            _dal = DALFactory.EnsureInstance.CreateProductDAL(currentShop);
            _api = ProductQmApi.EnsureInstance(currentShop);
        }

        #region Overrides of SimpleBaseBLL<AliProductGroup>

        protected override IList<AliProductGroup> GetLocalDatas()
        {
            return _dal.ReadAllGroup();
        }

        protected override IList<AliProductGroup> GetOnlineDatas()
        {
            return _api.GetProductGroupList();
        }

        protected override void SaveAllDatas(IList<AliProductGroup> datas)
        {
            _dal.SaveAllGroup(datas);
        }

        #endregion

        /// <summary>
        /// False when nothing is loaded; otherwise searches the tree recursively.
        /// </summary>
        public bool Contains(long groupId)
        {
            return (Datas!=null&&Datas.Count>0&&Contains(Datas,groupId));
        }

        /// <summary>
        /// Only leaf groups are compared: a group with children is searched through its children,
        /// and its own Id is never matched. Example: group 5 with children 6 and 7 gives true for 6
        /// or 7 and false for 5.
        /// </summary>
        private bool Contains(ReadOnlyCollection<AliProductGroup> datas, long groupId)
        {
            foreach (AliProductGroup data in datas)
            {
                if (data.ChildGroups!=null&&data.ChildGroups.Count>0)
                {
                    if (Contains(data.ChildGroups, groupId))
                        return true;
                }
                else
                {
                    if (data.Id == groupId)
                        return true;
                }
            }
            return false;
        }
      
    }
}

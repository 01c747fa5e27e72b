/*
 * Keeps one process-wide list of the shop's eBay shipping services in memory and writes each
 * change to the shop database through an order DAL. The singleton is built on first read of
 * Instance and loaded from the DAL for the current shop. Refresh merges a fresh eBay download with
 * the stored rows, AddNew replaces and saves the whole list, Add saves it as it stands, and Remove
 * deletes one row. Each DAL call goes to the shop last set in _shop, or to the current shop when
 * none was set.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ebay.API;
using JSON.GTA.Ebay.IDAL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// eBay 的运输方式（店铺库 EbayShipping 表）：从 eBay 更新的和自定义的，勾选的是发货时可选的
    /// </summary>
    public class ShippingBLL
    {
        /// <summary>
        /// Created once by Instance under _sync; later reads return the same object even if the
        /// current shop has changed since.
        /// </summary>
        private static ShippingBLL _instance;
        private static readonly object _sync = new object();
        /// <summary>
        /// Set by Load and Refresh; CreateDAL uses it to pick the shop database, so after Refresh
        /// all saves go to the refreshed shop.
        /// </summary>
        private OnlineShop _shop;

        private ShippingBLL()
        {
            // Starts as an empty array so ShippingDatas and Add still work when Load returns
            // early.
            Datas = new EbayShippingDetails[0];
        }

        public static ShippingBLL Instance
        {
            get
            {
                // Locking makes concurrent first reads build and load only one instance.
                lock (_sync)
                {
                    if (_instance == null)
                    {
                        _instance = new ShippingBLL();
                        // Loaded inside the lock, so no other thread gets the instance before its
                        // data is read.
                        _instance.Load(AppContext.CurrentShop);
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// 全部运输方式
        /// </summary>
        public EbayShippingDetails[] Datas { get; private set; }

        /// <summary>
        /// 勾选的运输方式（发货时可选的）
        /// </summary>
        public IEnumerable<EbayShippingDetails> ShippingDatas
        {
            // Re-filtered from Datas on each read, so it follows AddNew and Remove.
            get { return Datas.Where(d => d.IsChecked); }
        }

        /// <summary>
        /// 从 eBay 更新运输方式；已有的保留勾选和别名，自定义的保留
        /// </summary>
        public void Refresh(OnlineShop shop, int siteID)
        {
            _shop = shop;
            var olds = CreateDAL().GetShippingDetails();
            // Downloaded services start with the API's values; the loop below carries over local
            // choices.
            var news = new eBayDetailsAPI(shop).GetEbayShipping().ToList();
            foreach (var item in news)
            {
                // A stored row matches only when both name and ID agree, so a service whose ID
                // changed comes back unchecked and without its alias.
                var old = olds.FirstOrDefault(o => o.ShippingServiceName == item.ShippingServiceName && o.ShippingServiceId == item.ShippingServiceId);
                if (old != null)
                {
                    item.IsChecked = old.IsChecked;
                    item.ShippingAlias = old.ShippingAlias;
                }
            }
            // A stored user-defined service is kept unless a downloaded service has the same name;
            // the ID is not compared here.
            news.AddRange(olds.Where(o => o.IsUserDefined && !news.Any(n => n.ShippingServiceName == o.ShippingServiceName)));
            AddNew(news);
        }

        /// <summary>
        /// 保存当前的勾选和别名
        /// </summary>
        public void Add()
        {
            // Saves every entry, checked or not, in one call.
            CreateDAL().SaveShipping(Datas.ToArray());
        }

        /// <summary>
        /// 以 datas 替换全部运输方式并保存
        /// </summary>
        public void AddNew(IEnumerable<EbayShippingDetails> datas)
        {
            // Sorted with the default comparer of EbayShippingDetails, the same order Load uses.
            Datas = datas.OrderBy(d => d).ToArray();
            Add();
        }

        public void Remove(EbayShippingDetails data)
        {
            CreateDAL().DeteleShipping(data);
            // Removes the entry from memory after the DAL delete, keeping every item that is !=
            // the passed object.
            Datas = Datas.Where(d => d != data).ToArray();
        }

        private void Load(OnlineShop shop)
        {
            _shop = shop;
            // No shop or a non-eBay shop leaves Datas unchanged, which is empty on first load.
            if (shop == null || shop.ShopType != JSON.GTA.API.Contract.ShopType.Ebay)
                return;
            Datas = CreateDAL().GetShippingDetails().OrderBy(d => d).ToArray();
        }

        private IEbayOrderDAL CreateDAL()
        {
            // Casts to ONLINE_SHOP, the type the DAL factory takes to choose the shop database.
            return Ebay.DAL.DALFactory.CreateOrderDAL((ONLINE_SHOP)(_shop ?? AppContext.CurrentShop));
        }
    }
}

/*
 * Gives package lookups and shipping updates across several shops by keeping one order object per
 * ShopId in a static dictionary shared by every instance. Init must run for a shop before Search
 * or UpdateShippingInfo, since both index the dictionary by ShopId and throw KeyNotFoundException
 * otherwise. An AutoResetEvent serializes Init calls and, while a shop's orders are still loading,
 * stays unsignaled until the LoadedOrders event fires.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Ali.DAL;
using JSON.GTA.API.Contract;
using System.Threading;

namespace JSON.GTA.Ali.BLL
{
    public class CrossShopOrder : ICrossShopOrder
    {
        /// <summary>
        /// Keyed by ShopId; an entry is added once per shop and never replaced.
        /// </summary>
        private static Dictionary<long, Order> orderBLLS = new Dictionary<long, Order>();

        /// <summary>
        /// 数据初始化完成信号
        /// </summary>
        private AutoResetEvent initedDataEvent;
        /// <summary>
        /// 锁定
        /// </summary>
        private bool _IsLock = true;

        public CrossShopOrder()
        {
            // Starts signaled so the first Init passes WaitOne straight away; each successful wait
            // resets it.
            initedDataEvent = new AutoResetEvent(true);
        }
        public OnlineShop CurrentShop { get; set; }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="shop"></param>
        public void Init(OnlineShop shop)
        {
            _IsLock = true;
            // Blocks until the previous Init, or the order load it is waiting on, signals the
            // event.
            InitedDataEvent.WaitOne();
            if (shop.InitShop != null)
                shop.InitShop(shop);
            CurrentShop = shop;
            // For an already registered shop the event is signaled again and the method returns,
            // leaving IsLock as set above.
            if (orderBLLS.ContainsKey(shop.ShopId))
            {
                 InitedDataEvent.Set();
                return;
            }
            var orderBLL = Order.EnsureInstance(shop);
            if (!orderBLL.IsLoadingData)
            {
                orderBLLS.Add(shop.ShopId, orderBLL);
                InitedDataEvent.Set();
                _IsLock = false;
            }
            else
            {             // 如果订单还在加载，则：监听订单加载完成事件，请求数据操作等待该事件设信
                // The event is set later by order_LoadedOrders, and IsLock stays true on this
                // path.
                orderBLL.LoadedOrders += order_LoadedOrders;
                orderBLLS.Add(shop.ShopId, orderBLL);
            }
        }

        void order_LoadedOrders(object sender, System.EventArgs e)
        {
            InitedDataEvent.Set();
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public object Search(OnlineShop shop, params string[] condition)
        {
            if (condition.Length == 0)
                return null;
            var temp = condition[0];
            // Example: "AB123101" also yields "AB123", and an order matches if any of its packages
            // has either code.
            if (temp.Length >= 3 && temp.Substring(temp.Length - 3) == "101")
            {
                temp = temp.Substring(0, temp.Length - 3);
            }
            return orderBLLS[shop.ShopId].Items.FirstOrDefault(s => s.OrderPacketInfoList.FirstOrDefault(b => b.PackageCode == condition[0] | b.PackageCode == temp) != null);
        }

        public AutoResetEvent InitedDataEvent
        {
            get { return initedDataEvent; }
        }

        public bool IsLock
        {
            get { return _IsLock; }
        }

        public bool UpdateShippingInfo(OnlineShop shop, object package, string shippingCompany,
            object shippingWay, string trackingNumber, string memo,
            string trackingWebSite, double? weight, double? freight,
            double declareValue, string postAccountId, string postAccountName,
            string postAccountAddress, string returnPostOffice)
        {
            return orderBLLS[shop.ShopId].UpdatePackageInfoForSingle((Entity.OrderPacketInfo)package, trackingNumber,
                shippingCompany, (MemberAliLogisticsWay)shippingWay, memo, trackingWebSite, weight, freight, declareValue,
                postAccountId, postAccountName, postAccountAddress, returnPostOffice);
        }
    }
}

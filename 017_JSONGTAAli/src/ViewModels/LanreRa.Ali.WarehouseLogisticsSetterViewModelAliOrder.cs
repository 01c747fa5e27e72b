/*
 * Collects logistics settings for a batch of AliOrder records and writes them back per order. The
 * constructor makes one ShopAddress per distinct shop and one MappingItem per distinct
 * LogisticsNames value, prefilled from the saved maps that GetMaps returns. It then hands
 * LoadDatas to ThreadProxy to load warehouse and address data. RefreshLogisticsServices re-queries
 * online services for every order and rebinds LogisiticsServices. Save walks each order's packets,
 * applies the mapped channel and the enabled setting groups, and stores the order through the DAL.
 * Save looks up services in LogisiticsServices and addresses in ShopAddressDatas, so both are
 * expected to be populated before it runs.
 */
namespace JSON.GTA.Ali.ViewModels
{
    using JSON.GTA.Ali.API;
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using JSON.GTA.Entity.Warehouse;
    using OnlineLogisticsService = JSON.GTA.Entity.Warehouse.OnlineLogisticsService;
    using JSON.GTA.Ali.DAL;
    using BasicDataBLL = JSON.GTA.BLL.BasicDataBLL;

    public class WarehouseLogisticsSetterViewModelAliOrder : WarehouseLogisticsSetterViewModel
    {
        private readonly ILogisticsApi _logisticsAPI;

        /// <summary>
        /// Each entry of showLogistics goes to the base constructor, and the base class builds
        /// ShowLogisticsService from them; every mapping row offers ShowLogisticsService as its
        /// choices.
        /// </summary>
        public WarehouseLogisticsSetterViewModelAliOrder(AliOrder[] datas, string[] showLogistics)
            : base(showLogistics)
        {
            IsAliOrder = Visibility.Collapsed;
            this._logisticsAPI = LogisticsQmApi.Current;
            var list = new List<WarehouseOrder>();
            this.Datas = datas;
            var strShops = datas.Select(d => d.CurrentShop).Distinct();
            OnlineShop[] shops = strShops.ToArray();
            // The array holds exactly one slot per distinct shop, filled in the order Distinct
            // yields them. Every shop starts selected.
            this.ShopAddressDatas = new ShopAddress[shops.Length];
            //绑定发货地信息
            int i = 0;
            foreach (var shop in shops)
            {
                this.ShopAddressDatas[i] = new ShopAddress(shop) { IsSelected = true };
                i++;
            }

            //获取已保存的映射关系
            this.MapsRecord = this.GetMaps();

            //已选的单据支持的物流商发货渠道
            string[] supportpackages = datas.Select(d => d.LogisticsNames).Distinct().ToArray();

            // Orders that share a LogisticsNames value share one mapping row. A row takes the
            // saved service id only when the record has its key with a non-null entry; otherwise
            // Value keeps the MappingItem default.
            this.Maps = new MappingItem[supportpackages.Length];
            for (int i2 = 0; i2 < supportpackages.Length; i2++)
            {
                this.Maps[i2] = new MappingItem(supportpackages[i2]);
                if (this.MapsRecord != null && this.MapsRecord.Count > 0)
                {
                    if (this.MapsRecord.ContainsKey(this.Maps[i2].Key) && this.MapsRecord[this.Maps[i2].Key] != null)
                    {
                        this.Maps[i2].Value = this.MapsRecord[this.Maps[i2].Key].LogisticsServiceId;
                    }
                }
                //设置每个匹配渠道要使用的物流服务 只显示物流服务
                this.Maps[i2].OnlineLogistics = new ObservableCollection<OnlineLogisticsService>(this.ShowLogisticsService);
            }

            // LoadDatas runs through ThreadProxy, with LoadDatasCallback as the completion step.
            ThreadProxy.Execute(LoadDatas, LoadDatasCallback);

        }
        /// <summary>
        /// Takes a snapshot of ShopAddressDatas with ToArray, queries the domestic logistics
        /// companies, then loads the addresses. The finally block clears IsWaiting even if either
        /// call throws.
        /// </summary>
        private void LoadDatas()
        {
            this.IsWaiting = true;
            try
            {
                var datas = this.ShopAddressDatas.ToArray();
                this.WaitMessage = "正在获取线上物流仓库信息...";
                this.WlbDomesticLogisticses = new ReadOnlyCollection<WlbDomesticLogistics>(QuickOnlineSubmitBLL.Current.QureyWlbDomesticLogisticsCompany());
                loadShopAddress(datas);
            }
            finally
            {
                this.IsWaiting = false;
            }
        }

        public AliOrder[] Datas { get; private set; }

        /// <summary>
        /// Does nothing for a null or empty argument. Otherwise the load runs through ThreadProxy,
        /// with IsWaiting raised around it.
        /// </summary>
        public override void LoadShopAddress(params ShopAddress[] shopAddress)
        {
            if (shopAddress == null || shopAddress.Length == 0) return;
            ThreadProxy.Execute<ShopAddress[]>(shops =>
            {
                this.IsWaiting = true;
                loadShopAddress(shops);
                this.IsWaiting = false;
            }, shopAddress);
        }

        /// <summary>
        /// Progress counts from 0/N up to N/N. For 3 orders the messages read 0/3, then 1/3, 2/3
        /// and 3/3. An exception from one order is swallowed, so the remaining orders are still
        /// refreshed. LogisiticsServices is rebuilt from BasicDataBLL.OnlineLogistics only after
        /// the whole loop finishes.
        /// </summary>
        public override void RefreshLogisticsServices()
        {
            this.IsWaiting = true;
            this.WaitMessage = string.Format("正在刷新线上物流信息.....0/{0}", this.Datas.Length);
            try
            {
                var comparer = new MyEqualityComparer();

                int index = 1;
                foreach (var item in Datas)
                {
                    this.WaitMessage = string.Format("正在刷新线上物流信息.....{0}/{1}", index, this.Datas.Length);
                    index++;
                    try
                    {
                        // Child ids are cast to long? to build the array this call receives.
                        LogisticsBLL.EnsureInstance()
                            .RefreshOnlineLogisticsService(item.CurrentShop, item.OrderID, item.OrderProducts.Select(o => (long?)o.ChildId).ToArray());
                    }
                    catch
                    {
                    }
                }

                this.LogisiticsServices = new ObservableCollection<OnlineLogisticsService>(BasicDataBLL.OnlineLogistics);
            }
            finally
            {
                this.IsWaiting = false;
            }
        }
        /// <summary>
        /// 保存调整的渠道
        /// </summary>
        public override void Save()
        {
            // Each order is processed and stored on its own. Its shop address is matched by ShopId
            // and is shared by all of its packets.
            var count = this.Datas.Count();
            int index = 0;
            foreach (var item in Datas)
            {
                index++;
                this.WaitMessage = string.Format("正在保存{0}/{1}", index, count);
                var address = this.ShopAddressDatas.FirstOrDefault(a => a.ShopId == item.CurrentShop.ShopId);
                double estimateFreight = 0;
                //包裹
                foreach (var itemPackage in item.OrderPacketInfoList)
                {
                    // The mapping is chosen by the order's LogisticsNames, so every packet of one
                    // order gets the same PreferredChannel. The channel is null when no row
                    // matches.
                    var maps = this.Maps.FirstOrDefault(m => m.Key == item.LogisticsNames);
                    itemPackage.PreferredChannel = maps == null ? null : maps.Value;
                    Boolean isEub = false;
                    Boolean isEubGJ = false;
                    if (!string.IsNullOrWhiteSpace(itemPackage.PreferredChannel))
                    {
                        var result = this.LogisiticsServices.FirstOrDefault(t => t.LogisticsServiceId == itemPackage.PreferredChannel);
                        if (result != null)
                        {
                            // isEubGJ is true only when the chosen service id begins with "SGP",
                            // because IndexOf must return 0.
                            isEubGJ = string.IsNullOrWhiteSpace(result?.LogisticsServiceId) ? false : result?.LogisticsServiceId.IndexOf("SGP") == 0;
                            if (result != null)
                            {
                                // isEub is set when the service name contains either of the two
                                // literal substrings. It later forces ReturnItToMe and a refund
                                // address of 0.
                                if (result.LogisticsServiceName.Contains("中国邮政") || result.LogisticsServiceName.Contains("经济小包"))
                                {
                                    //EUB 保存 到UnderControl_OrderLogistics 中 
                                    isEub = true;
                                }
                                else
                                {
                                    isEub = false;
                                }
                            }
                        }
                    }

                    // Nothing below is written unless IsEnabledGroup is on. Each inner flag then
                    // controls one group of packet fields.
                    if (this.IsEnabledGroup)
                    {
                        if (this.IsEnabledWlbDomesticLogistics)
                        {
                            if (isEub)
                            {
                                itemPackage.IsRefund = UndeliverableDecision.ReturnItToMe;
                            }
                            else
                            {
                                itemPackage.IsRefund = this.IsRefund;
                            }
                            itemPackage.IsPickup = this.IsPickup;
                            // With pickup on and an "SGP" service, the domestic tracking number is
                            // fixed to "4PX" instead of the user's value.
                            if (this.IsPickup && isEubGJ)
                            {
                                itemPackage.DomesticTrackingNo = "4PX";
                            }
                            else
                            {
                                itemPackage.DomesticTrackingNo = this.DomesticTrackingNo;
                            }
                            itemPackage.DomesticLogisticsCompanyId = this.DomesticLogisticsCompanyId;
                            itemPackage.DomesticLogisticsCompany = this.DomesticLogisticsCompany;
                        }

                        if (this.IsEnabledProductGroup)
                        {
                            //产品物流
                            itemPackage.IsAneroidMarkup = this.IsAneroidMarkup;
                            itemPackage.IsContainsBattery = this.IsContainsBattery;
                            itemPackage.IsOnlyBattery = this.IsOnlyBattery;
                            itemPackage.IsBreakable = this.IsBreakable;
                            itemPackage.ContainsSpecialGoods = this.ContainsSpecialGoods;
                        }

                        if (this.IsEnabledGroup)
                        {
                            // The nullable address ids fall back to 0 through GetValueOrDefault.
                            itemPackage.SenderAddress = address.SenderAddressId.GetValueOrDefault();
                            itemPackage.PickUpAddress = address.PickUpAddressId.GetValueOrDefault();
                            if (!isEub)
                            {
                                itemPackage.RefundAddress = address.RefundAddressId.GetValueOrDefault();
                            }
                            else
                            {
                                itemPackage.RefundAddress = 0;
                            }
                        }
                    }
                }

                item.EstimateFreight = estimateFreight;
                // The order is passed as a one-element array together with its own shop.
                DALFactory.EnsureInstance.CreateMSOrderDAL().UpdateOrderPreferredChannel(item.CurrentShop, new AliOrder[] { item });
            }

        }

    }

    /// <summary>
    /// Two services count as equal when their LogisticsServiceId values are equal, and the hash is
    /// taken from that same id, so the two methods agree. GetHashCode assumes the id is not null.
    /// </summary>
    public class MyEqualityComparer : IEqualityComparer<OnlineLogisticsService>
    {
        #region IEqualityComparer<OnlineLogisticsService> 成员

        public bool Equals(OnlineLogisticsService x, OnlineLogisticsService y)
        {
            return x.LogisticsServiceId == y.LogisticsServiceId;
        }

        public int GetHashCode(OnlineLogisticsService obj)
        {
            return obj.LogisticsServiceId.GetHashCode();
        }
        #endregion
    }
}

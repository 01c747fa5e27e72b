/*
 * Collects channel and address settings for a batch of WarehouseOrder records. The constructor
 * reads the mapping type and the channel list from settings, groups the orders by shop into Items,
 * makes one ShopAddress per shop and one MappingItem per distinct PacketLogisticsNames value. When
 * there are no saved maps at all, it guesses each row's service from the key text and the pickup
 * city. Shop addresses then load through ThreadProxy. RefreshLogisticsServices walks Items to
 * re-query services, and AutoMapping picks the cheapest allowed service per order. Save copies
 * each order's mapped channel onto the order object.
 */
namespace JSON.GTA.Ali.ViewModels
{
    using JSON.GTA.Ali.API;
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.BLL;
    using JSON.GTA.Entity;
    using JSON.GTA.Entity.Warehouse;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;
    using OnlineLogisticsService = JSON.GTA.Entity.Warehouse.OnlineLogisticsService;

    public class WarehouseLogisticsSetterViewModelWarehouseOrder : WarehouseLogisticsSetterViewModel
    {
        private readonly ILogisticsApi _logisticsAPI;
        private MappingType _seletctMappintType;
        private ObservableCollection<string> _channels;
        private bool isRefreshLogistics;

        public WarehouseLogisticsSetterViewModelWarehouseOrder(WarehouseOrder[] datas, string[] showLogisticsService)
            : base(showLogisticsService)
        {

            // A blank setting yields ByPrefix. Otherwise ToEmun parses the string, with ByPrefix
            // as its fallback.
            var mappintType = SettingBLL.CreateInstance().GetSetting(SettingKeys.MappintType);
            if (!string.IsNullOrWhiteSpace(mappintType))
            {
                this.SelectMappingType = mappintType.ToEmun<MappingType>(MappingType.ByPrefix);
            }
            else
            {
                this.SelectMappingType = MappingType.ByPrefix;
            }
            // GetChannel leaves Channels unset when the stored setting is blank.
            this.GetChannel();
            this._logisticsAPI = LogisticsQmApi.Current;
            this.Datas = datas;
            this.OrderCount = this.Datas.Length;
            //绑定店铺信息
            this.Items = datas.GroupBy(o => o.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray());
            this.ShopAddressDatas = new ShopAddress[this.Items.Count];

            int i = 0;
            foreach (var itemDataGroup in this.Items)
            {
                this.ShopAddressDatas[i] = new ShopAddress(itemDataGroup.Key) { IsSelected = true };
                i++;
            }

            this.MapsRecord = this.GetMaps();
            //已选的单据支持的物流商发货渠道
            string[] supportpackages = datas.Select(d => d.PacketLogisticsNames).Distinct().ToArray();
            this.Maps = new MappingItem[supportpackages.Length];
            //先去掉亚美的 搜索 aramex
            this.ShowLogisticsService = this.ShowLogisticsService.Where(e => e.LogisticsServiceId != "ARAMEX").ToArray();
            // ShowLogisticsService has already been filtered to drop the "ARAMEX" id before any
            // row gets its choices. The else branch is tied to the record check, not the key
            // check. So automatic matching happens only when MapsRecord is null or empty, never
            // for a single key missing from a non-empty record.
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
                //自动匹配渠道 
                else if (!string.IsNullOrWhiteSpace(this.Maps[i2].Key))
                {
                    // Spaces are removed and everything up to the first '-' is dropped. For
                    // example, "China Post - Air" becomes "ChinaPost-Air" and then "Air". With no
                    // '-', IndexOf gives -1, Substring(0) keeps the whole name.
                    var channelName = this.Maps[i2].Key.Replace(" ", "");
                    int iii = channelName.IndexOf('-');
                    channelName = channelName.Substring(iii + 1);
                    //先满足发货渠道名称
                    var list = this.ShowLogisticsService.Where(e => e.ChannelName.Contains(channelName)).ToList();
                    //在满足物流发货地
                    if (list.Count > 0 && datas[0].PickupAddress != null)
                    {
                        // Only the first order's pickup city is used for every row, with the
                        // character "市" removed. If no candidate's ChannelName contains the city,
                        // the row's Value stays unset.
                        string city = datas[0].PickupAddress.City.Replace("市", "");

                        var item = list.Where(e => { return e.ChannelName.Contains(city); }).FirstOrDefault();
                        if (item != null)
                        {
                            this.Maps[i2].Value = item.LogisticsServiceId;
                        }
                    }
                }
                //设置每个匹配渠道要使用的物流服务 只显示物流服务
                this.Maps[i2].OnlineLogistics = new ObservableCollection<OnlineLogisticsService>(this.ShowLogisticsService);
            }


            // Loading runs through ThreadProxy with LoadDatasCallback as the completion step.
            ThreadProxy.Execute(LoadDatas, LoadDatasCallback);

        }

        /// <summary>
        /// Only shop addresses are loaded here, and only when there is at least one shop.
        /// </summary>
        private void LoadDatas()
        {
            this.IsWaiting = true;
            try
            {
                var datas = this.ShopAddressDatas.ToArray();
                if (datas != null && datas.Any())
                {
                    this.WaitMessage = "正在获取线上物流仓库信息...";
                    loadShopAddress(datas);
                }
            }
            finally
            {
                this.IsWaiting = false;
            }
        }

        public Dictionary<OnlineShop, WarehouseOrder[]> Items { get; private set; }

        public WarehouseOrder[] Datas { get; private set; }
        public int OrderCount { get; set; }
        /// <summary>
        /// PropertyChanged is raised only on an actual change.
        /// </summary>
        public MappingType SelectMappingType
        {
            get { return this._seletctMappintType; }
            set
            {
                if (this._seletctMappintType != value)
                {
                    this._seletctMappintType = value;
                    this.OnPropertyChanged("SelectMappingType");
                }
            }
        }
        public ObservableCollection<string> Channels
        {
            get { return this._channels; }
            set
            {
                if (this._channels != value)
                {
                    this._channels = value;
                    this.OnPropertyChanged("Channels");
                }
            }
        }

        /// <summary>
        /// Channels are joined with commas, and GetChannel splits them on commas, so a channel id
        /// that contains a comma would come back as two entries.
        /// </summary>
        public void SaveChannel()
        {
            ThreadProxy.Execute(() => { SettingBLL.CreateInstance().SaveSetting(SettingKeys.Channels, string.Join(",", this.Channels)); });
        }

        public void GetChannel()
        {
            string channel = SettingBLL.CreateInstance().GetSetting(SettingKeys.Channels);
            if (!string.IsNullOrWhiteSpace(channel))
            {
                this.Channels = new ObservableCollection<string>(channel.Split(','));
            }
        }


        /// <summary>
        /// Ignores a null or empty argument. Otherwise the load runs through ThreadProxy with
        /// IsWaiting raised around it.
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
        /// The counter runs across all shop groups. Items is built from Datas, so the last message
        /// reads N/N. A failure for one order is swallowed and the loop continues.
        /// LogisiticsServices is replaced after all orders are done.
        /// </summary>
        public override void RefreshLogisticsServices()
        {
            this.IsWaiting = true;
            this.WaitMessage = string.Format("正在刷新线上物流信息.....0/{0}", this.Datas.Length);
            try
            {
                this.isRefreshLogistics = true;
                var comparer = new MyEqualityComparer();

                int index = 1;
                foreach (var itemDataGroup in this.Items)
                {
                    foreach (var item in itemDataGroup.Value)
                    {
                        this.WaitMessage = string.Format("正在刷新线上物流信息.....{0}/{1}", index, this.Datas.Length);
                        index++;
                        try
                        {
                            LogisticsBLL.EnsureInstance()
                                .RefreshOnlineLogisticsService(item.CurrentShop, item.TradeOrderId,
                                    item.DeclareProducts.Select(o => o.ChildId).ToArray());
                        }
                        catch
                        {
                        }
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
        /// 自动分配渠道
        /// </summary>
        public void AutoMapping()
        {
            // Each order gets its own service query, using its weight and declared child ids.
            // Results are kept only when their id appears in Channels, then ordered by
            // TrialResultMoney, and the first is taken. For example, with A at 12.5 and B at 9.8,
            // B wins. Orders with no allowed result keep their current service.
            int count = Datas.Count();
            int index = 0;
            foreach (var item in Datas)
            {
                index++;
                this.WaitMessage = string.Format("正在分配渠道，请稍后...{0}/{1}", index, count);

                IEnumerable<OnlineLogisticsService> services =
                    LogisticsQmApi.Current.GetOnlineLogisticsServiceListByOrderId(item.CurrentShop, item.TradeOrderId, item.TotalWeight,
                        null, null, null, item.DeclareProducts.Select(o => o.ChildId).ToArray())
                        .Where(s => this.Channels.Contains(c => c == s.LogisticsServiceId));

                if (services != null && services.Any())
                {
                    //获取最低价格捡货
                    var service = services.OrderBy(s => s.TrialResultMoney).First();
                    item.WarehouseCarrierService = service.LogisticsServiceId;
                    item.SelectWarehouseService = BasicDataBLL.OnlineLogistics.FirstOrDefault(s => s.LogisticsServiceId == service.LogisticsServiceId);
                }
            }
        }
        /// <summary>
        /// 保存调整的渠道
        /// </summary>
        public override void Save()
        {

            var count = this.Datas.Count();
            int index = 0;
            foreach (var item in Datas)
            {
                index++;
                this.WaitMessage = string.Format("正在保存{0}/{1}", index, count);
                //映射渠道信息
                var maps = this.Maps.FirstOrDefault(m => m.Key == item.PacketLogisticsNames);
                item.WarehouseCarrierService = maps == null ? null : maps.Value;
                // The null-conditional operators let a missing row or a null list entry pass
                // through without throwing. With no row, the lookup only matches an entry whose id
                // is also null.
                item.SelectWarehouseService = BasicDataBLL.OnlineLogistics.FirstOrDefault(s => s?.LogisticsServiceId == maps?.Value);

                if (!string.IsNullOrWhiteSpace(item.WarehouseCarrierService))
                {
                    // The service is looked up in LogisiticsServices, the collection that
                    // RefreshLogisticsServices replaces.
                    var result = this.LogisiticsServices.FirstOrDefault(t => t.LogisticsServiceId == item.WarehouseCarrierService);
                    if (result != null)
                    {
                        var eub = string.IsNullOrWhiteSpace(result?.LogisticsServiceId) ? false : result?.LogisticsServiceId.IndexOf("SGP") == 0;
                        if (result != null && !result.LogisticsServiceName.Contains("中国邮政") && !result.LogisticsServiceName.Contains("经济小包"))
                        {
                        }
                    }
                }
            }

        }
    }
}

/*
 * Supplies the order-based ViewModel constructor, beside the 4PX one, and picks between two
 * startup paths. With orders, their packages load on a worker thread while a wait message shows,
 * and LoadDatasCallback takes the result. Without orders, the receipt list starts empty and the
 * warehouse addresses of authorized Ali shops load in the background.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    public partial class ReceiptCreate
    {
        /// <summary>
        /// 交接单创建窗口的数据：构造时准备店铺/包裹映射、语音播报、揽收方式与国内快递公司，
        /// 再在后台载入所给订单的包裹（扫描模式则载入各店铺的仓库地址，包裹随扫描加入）。
        /// </summary>
        private partial class ViewModel
        {
            public ViewModel(ReceiptCreate owner, AliOrder[] orders, MSOrderBLL orderBLL, bool isScanning, bool isBatchSubscribe)
            {
                this.Owner = owner;
                this._orderBLL = orderBLL;
                this._isBatchSubscribe = isBatchSubscribe;
                this._shopMaps = new ConcurrentDictionary<int, OnlineShop>();
                this._packetMaps = new ConcurrentDictionary<string, OrderPacketInfo>();
                this.voice = new SpeechLib.SpVoice();
                this.flag = SpeechLib.SpeechVoiceSpeakFlags.SVSFlagsAsync;
                // 未提交的交接单存于此（WriteAllText），批次预约与普通交接分开存
                this.path = Path.Combine(AppUtility.SettingsPath, isBatchSubscribe ? "AliReceiptBatchRecords.json" : "AliReceiptRecords.json");
                this.Addresses = new Dictionary<string, WarehouseAddressInfo>();
                // 批次预约不收快递运输到仓库的包裹（见扫描时的 SELF_POST 分支）
                this.CaiNiaoHandoverTypes = isBatchSubscribe
                    ? new[] { CaiNiaoHandoverType.cainiao_pickup, CaiNiaoHandoverType.self_send }
                    : new[] { CaiNiaoHandoverType.cainiao_pickup, CaiNiaoHandoverType.self_post, CaiNiaoHandoverType.self_send };
                // Unlike the 4PX path, the address mapping is filled here before loading starts.
                this.AddressCorresponding = this.GetAddressCorresponding();
                this.IsScanning = isScanning;
                this.LoadWlbDomesticLogisticses();
                if (orders != null && orders.Length > 0)
                {
                    // The wait state is set before the background load begins, so the window shows
                    // it while LoadDatas runs.
                    this.IsWaiting = true;
                    this.WaitMessage = "正在加载包裹...";
                    ThreadProxy.Execute<AliOrder[], DataResult>(this.LoadDatas, orders, this.LoadDatasCallback);
                }
                else
                {
                    // 扫描：包裹随扫描加入已有的交接单（载入所给订单时 Receipts 为空，PackageGrouping 按每单包裹数与每包重量分单）
                    this.Receipts = new ObservableCollection<ReceiptRecord>();
                    // A null AssociatedShops gives an empty array. Only Ali shops with Authrized
                    // set are kept, so others get no address lookup.
                    var shops = AppContext.AssociatedShops == null ? new OnlineShop[0]
                        : AppContext.AssociatedShops.Where(s => s.ShopType == JSON.GTA.API.Contract.ShopType.Ali && s.Authrized).ToArray();
                    ThreadProxy.Execute<Dictionary<string, WarehouseAddressInfo>>(() => this.GetWarehouseAddresses(shops), this.LoadAddressesCallback);
                }
            }
        }
    }
}

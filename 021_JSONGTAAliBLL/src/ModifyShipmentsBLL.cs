/*
 * Builds an editable list of shipment rows from Ali orders, submits the changed tracking numbers,
 * and reports progress through bindable properties. The constructor starts init in the background.
 * init asks the order API for each order's existing tracking records, pairs each record with
 * candidate new tracking data taken from the owner order's packets, fills Datas in one step, and
 * shades the rows into order bands. The UI can remove rows with Delete and mark duplicate new
 * numbers with VerifyTrackReuse. Submit refuses to run while any row is marked, then sends each
 * qualifying row through the logistics API in batches of at most 20 products. Datas stays null
 * until init has finished.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.BLL
{
    public class ModifyShipmentsBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Read side: used only to fetch an order's existing tracking records.
        /// </summary>
        private readonly IOrderApi orderApi;
        /// <summary>
        /// Write side: used only by Submit to send the shipment updates.
        /// </summary>
        private readonly ILogisticsApi logisticsQmApi;
        private readonly MSOrderBLL _mSOrderBLL;

        public ModifyShipmentsBLL(AliOrder[] aliOrders, MSOrderBLL orderBLL)
        {
            this._mSOrderBLL = orderBLL;
            orderApi = OrderQmApi.Current;
            logisticsQmApi = LogisticsQmApi.Current;
            // Snapshot of the logistics ways, taken once when the object is constructed.
            this.LogisticsWays = LogisticsBLL.EnsureInstance().AllLogisticses.ToArray();

            // The wait state is set before the background work starts. The completion callback
            // clears it and shows any error raised inside init.
            this.IsWaiting = true;
            this.WaitMessage = "正在初始化数据，请稍后...";
            ThreadProxy.Execute(
                () => this.init(aliOrders),
                result =>
                {
                    this.IsWaiting = false;
                    this.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
                    }
                });

        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Keeps the subscribed handlers out of field serialization.
        /// </summary>
        [field:NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private ObservableCollection<AliOrderShipments> _datas;
        public ObservableCollection<AliOrderShipments> Datas
        {
            get { return _datas; }
            set
            {
                // A notification is raised only when the reference actually changes, so assigning
                // the same collection again does not refresh the UI.
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }
        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }
        private string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        //物流渠道数据集合
        private MemberAliLogisticsWay[] _logisticsWays;
        public MemberAliLogisticsWay[] LogisticsWays
        {
            get { return _logisticsWays; }
            set
            {
                if (_logisticsWays != value)
                {
                    _logisticsWays = value;
                    this.OnPropertyChanged("LogisticsWays");
                }
            }
        }

        //快递公司
        public JSON.GTA.Entity.AliWarehouse.LogisticsCarrierModel[] LogisticsCarriers
        {
            // Each read calls GetLogisticsCarriers again and returns a new array.
            get { return LogisticsBLL.EnsureInstance().GetLogisticsCarriers().ToArray(); }
        }
        //初始化方法
        private void init(AliOrder[] orders)
        {
            // The percentage counts the orders started so far. With 3 orders, the first pass gives
            // 1/3*100, shown as "33.33". An empty array skips the loop, so no division by zero
            // occurs and Datas ends up as an empty collection.
            var total = (double)orders.Count();
            var progress = 0d;
            var sources = new List<AliOrderShipments>();
            foreach (var order in orders)
            {
                progress++;
                this.WaitMessage = "正在初始化数据，请稍后..." + (progress / total * 100).ToString("0.##") + "%";
                // For a merged order, tracking records are fetched per child order, but the parent
                // is passed as the owner, so the packet data and the Order on every row come from
                // the parent.
                if (order.MergeFlag)
                {
                    foreach (var childOrder in order.ChildOrders)
                    {
                        GetOrderShipments(childOrder, order, ref sources);
                    }
                }
                else
                {
                    GetOrderShipments(order, order, ref sources);

                }
            }
            // Datas is assigned once after every order is processed, so bound views get a single
            // change notification.
            Datas = new ObservableCollection<AliOrderShipments>(sources);
            //重新设置shipment交叉背景
            SetShipmentsIsBackground();
        }

        #region "获取订单的运单数据"
        /// <summary>
        /// Appends one row per existing tracking record of the order. An order with no records adds
        /// nothing.
        /// </summary>
        private void GetOrderShipments(AliOrder order, AliOrder ownerOrder, ref List<AliOrderShipments> shipments)
        {
            var trackInfos = orderApi.GetOrderTackingInfoByOrderId(order.CurrentShop, order.OrderID);
            if (trackInfos != null && trackInfos.Any())
            {
                List<TrackingInfo> reTrackingInfos = new List<TrackingInfo>();
                // Candidate new tracking data comes from the owner order's packets. Packets with a
                // blank tracking number are left out.
                if (ownerOrder.OrderPacketInfoList != null)
                {
                    foreach (var ret in ownerOrder.OrderPacketInfoList)
                    {
                        if (string.IsNullOrWhiteSpace(ret.TrackingNumber))
                            continue;
                        // The packet's own tracking website is preferred; the packet's logistics
                        // website is used when it is blank.
                        var website = (string.IsNullOrWhiteSpace(ret.TrackingWebsite) ? ret.Logistics?.TrackingWebSite : ret.TrackingWebsite);
                        // When the packet product list fails IsEmptyAndGreaterThanZero, the ids
                        // are a one-element array holding the first product of the ship order,
                        // which may be null. Otherwise they are the products of the packet list.
                        var ids = !ret.PacketOrderProductList.IsEmptyAndGreaterThanZero() ? new AliOrderProduct[1] { ret.ShipOrder.OrderProducts?.FirstOrDefault() } : ret.PacketOrderProductList.Select(o => o.Product).ToArray();

                        reTrackingInfos.Add(new TrackingInfo() { TrackingNumber = ret.TrackingNumber, LogisticsService = ret.Logistics, TrackingWebSite = website, ChildIds = ids });
                    }
                }

                string reTrackingNumber = null;
                string reLogisticsService = null;
                AliOrderProduct[] reChildIds = null;
                // With exactly one packet, its values become the default for every tracking row.
                // With none, the new values stay null.
                if (reTrackingInfos.Count() == 1)
                {
                    reTrackingNumber = reTrackingInfos.First()?.TrackingNumber;
                    reLogisticsService = reTrackingInfos.First()?.LogisticsService?.ServiceName;
                    reChildIds = reTrackingInfos.First()?.ChildIds;
                }
                foreach (var tracking in trackInfos)
                {
                    // With several packets, a row takes the values of the packet whose tracking
                    // number equals the row's old tracking number.
                    if (reTrackingInfos.Count() > 1)
                    {
                        var adjoin = reTrackingInfos.FirstOrDefault(s => s.TrackingNumber == tracking.TrackingNumber);
                        if (adjoin != null)
                        {
                            reTrackingNumber = adjoin.TrackingNumber;
                            reLogisticsService = adjoin.LogisticsService?.ServiceName;
                            reChildIds = adjoin.ChildIds;
                        }
                    }

                    var shipment = new AliOrderShipments()
                    {
                        OnlineShop = order.CurrentShop,
                        Order = ownerOrder,
                        OldLogisticsService = tracking.LogisticsService,
                        OldTrackingNumber = tracking.TrackingNumber,
                        OrderId = order.OrderID,
                        Status = JSON.GTA.Entity.Warehouse.WarehouseSubmitStatus.UploadNotRecord,
                        NewTrackingInfos = new ObservableCollection<TrackingInfo>(reTrackingInfos),
                        NewLogisticsService = reLogisticsService,
                        NewTrackingNumber = reTrackingNumber,
                        ChildIds = reChildIds
                    };
                    // When a new number is known but has no service name, the old record's service
                    // name is used, so Submit always sends a service.
                    if (!string.IsNullOrWhiteSpace(shipment.NewTrackingNumber) && string.IsNullOrWhiteSpace(shipment.NewLogisticsService))
                    {
                        shipment.NewLogisticsService = shipment.OldLogisticsService.ServiceName;
                    }
                    shipments.Add(shipment);

                }
            }

        }
        #endregion



        /// <summary>
        /// 删除修改数据
        /// </summary>
        /// <param name="shipments"></param>
        public void Delete(params AliOrderShipments[] shipments)
        {
            // Rows are removed one by one, and the shading is then rebuilt so the bands stay
            // consistent.
            foreach (var s in shipments)
            {
                this.Datas.RemoveForThread(s);
            }
            SetShipmentsIsBackground();
        }
        /// <summary>
        /// Shades rows in alternating bands by order, comparing only adjacent rows. For example,
        /// OrderIds A, A, B, C, C give false, false, true, false, false. If the same OrderId
        /// appears again after another order, it starts a new band.
        /// </summary>
        private void SetShipmentsIsBackground()
        {
            if (Datas.Any())
            {
                for (int i = 0; i < Datas.Count; i++)
                {
                    var obj = Datas[i];
                    if (i == 0)
                    {
                        obj.IsBackground = false;
                    }
                    else if (obj.OrderId == Datas[i - 1].OrderId)
                    {
                        obj.IsBackground = Datas[i - 1].IsBackground;
                    }
                    else
                    {
                        obj.IsBackground = !Datas[i - 1].IsBackground;
                    }
                }
            }
        }

        /// <summary>
        /// 提交运单修改数据
        /// </summary>
        public AliOrder[] Submit()
        {
            // If any row is marked as reusing a tracking number, the whole batch is refused and
            // null is returned, which is different from an empty result.
            if (this.Datas.Contains(s => s.TrackingReuse))
            {
                UserInterfaceFactory.Message.ShowMessage("存在相同订单重复使用同一个运单号，请检查，并修正！");
                return null;
            }
            var orders = new List<AliOrder>();
            var total = (double)this.Datas.Count();
            int success = 0;
            int error = 0;
            int skipNum = 0;
            foreach (var item in this.Datas)
            {

                item.Message = null;
                // A row is sent only when its new number is non-blank, differs from the old one,
                // does not match the WaybilledNumber pattern and has not already been recorded.
                // Calling Submit again therefore retries only the rows that failed or were
                // skipped.
                if (!string.IsNullOrWhiteSpace(item.NewTrackingNumber)//单号不为空
                    && item.OldTrackingNumber != item.NewTrackingNumber //新老单号不一致
                    && !RegexHelper.IsMatch(RegexKinds.WaybilledNumber, item.NewTrackingNumber)
                    && item.Status != JSON.GTA.Entity.Warehouse.WarehouseSubmitStatus.UploadRecorded)//该订单没有提交成功
                {
                    try
                    {
                        if (item.ChildIds.IsEmptyAndGreaterThanZero())
                        {
                            // ChildIds can hold products of several child orders of a merged
                            // order, so only the products of this row's OrderId are sent.
                            var products = item.ChildIds.Where(s => s.OrderID == item.OrderId);            //提交修改
                            var childIDsArray = new List<IEnumerable<AliOrderProduct>>();
                            // Products are split into batches of 20. For example, 45 products go
                            // as 20, 20 and 5. With 40 products, the third Skip is empty and the
                            // loop stops. A set of 20 or fewer products goes as a single batch.
                            if(products.Count()>20)//万邑通接口修改只限制20个，，否则没用
                            {
                                int i = 0;
                                while (true)
                                {
                                    var IDS = products.Skip(i * 20).Take(20);
                                    if (!IDS.IsEmptyAndGreaterThanZero())
                                        break;
                                    childIDsArray.Add(IDS);
                                    if (IDS.Count() < 20)
                                        break;
                                    i++;
                                }
                            }else
                            {
                                childIDsArray.Add(products);
                            }

                            foreach (var childIDs in childIDsArray)
                            {
                                // Each batch is a separate API call. success counts accepted
                                // batches, so a row sent as three batches adds three. The first
                                // rejected batch marks the row as failed and stops its remaining
                                // batches, even though earlier batches were already accepted.
                                if (logisticsQmApi.NewUpdateShipment(item.OnlineShop, item.OrderId, item.OldLogisticsService.ServiceName, item.OldTrackingNumber, item.NewLogisticsService, item.NewTrackingNumber, SendType.Part, item.Description, item.Order.HBAUPEXPRESS(),item.ActualCarrierCode, childIDs.ToArray(),item.TrackingWebSite))
                                {
                                    // The owner order is added once, matched by ID. The returned
                                    // array holds only orders with at least one accepted update.
                                    if (!orders.Contains(s => s.ID == item.Order.ID))
                                        orders.Add(item.Order);
         
                                    
                                    success++;
                                    item.Status = JSON.GTA.Entity.Warehouse.WarehouseSubmitStatus.UploadRecorded;
                                    item.Message = "修改成功";
                                }
                                else
                                {
                                    error++;
                                    item.Status = JSON.GTA.Entity.Warehouse.WarehouseSubmitStatus.UploadException;
                                    item.Message = "修改失败";
                                    break;
                                }
                            }
                         
                        }
                        else
                        {
                            error++;
                            item.Status = JSON.GTA.Entity.Warehouse.WarehouseSubmitStatus.UploadException;
                            item.Message = "修改失败：该包裹没有产品，无法修改";
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are caught per row, so one failing row does not stop the rest
                        // of the list.
                        error++;
                        item.Status = JSON.GTA.Entity.Warehouse.WarehouseSubmitStatus.UploadException;
                        item.Message = "修改失败：" + ex.Message;
                    }
                }
                else
                {
                    // A row that was already recorded keeps its status and message and is not
                    // counted as skipped.
                    if (item.Status != JSON.GTA.Entity.Warehouse.WarehouseSubmitStatus.UploadRecorded)
                    {
                        skipNum++;
                        item.Status = JSON.GTA.Entity.Warehouse.WarehouseSubmitStatus.UploadNotRecord;
                        if (item.OldTrackingNumber == item.NewTrackingNumber)
                        {
                            item.Message = "历史单号与新单号一致，跳过，不执行";
                        }
                        else if (string.IsNullOrWhiteSpace(item.NewTrackingNumber))
                        {
                            item.Message = "新单号为空，跳过，不执行";
                        }
                        else
                            item.Message = "跳过，不执行";
                    }

                }
                // The running totals are updated after every row. The final text is also shown at
                // the end as the summary.
                this.WaitMessage = $"正在提交修改申明发货，请稍后...（总共{total};成功{success};失败{error};跳过{skipNum}）";
            }
            UserInterfaceFactory.Message.ShowMessage(this.WaitMessage);
            return orders.ToArray();
        }

        /// <summary>
        /// 运单使用检测
        /// </summary>
        /// <param name="shipments"></param>
        public void VerifyTrackReuse(AliOrderShipments shipments)
        {
            if (this.Datas != null && this.Datas.Any())
            {
                var selects = this.Datas.Where(s => s.OrderId == shipments.OrderId);
                if (selects.Count() > 1)
                {
                    foreach (var ship in selects)
                    {
                        // A row is marked when a different row of the same order, one with another
                        // old number, has the same non-blank new number that does not match the
                        // WaybilledNumber pattern. The row's own entry never matches itself,
                        // because its old number is equal to its own.
                        if (selects.Contains(s => !string.IsNullOrWhiteSpace(s.NewTrackingNumber) && s.NewTrackingNumber == ship.NewTrackingNumber && s.OldTrackingNumber != ship.OldTrackingNumber && !RegexHelper.IsMatch(RegexKinds.WaybilledNumber, s.NewTrackingNumber)))
                        {
                            ship.TrackingReuse = true;
                            ship.Status = JSON.GTA.Entity.Warehouse.WarehouseSubmitStatus.UploadException;
                            ship.Message = ship.Error;
                        }
                        else
                        {
                            // Clearing the mark also resets the status and message, so a corrected
                            // row becomes ready to send again.
                            ship.TrackingReuse = false;
                            ship.Status = JSON.GTA.Entity.Warehouse.WarehouseSubmitStatus.UploadNotRecord;
                            ship.Message = null;
                        }
                    }
                }
            }
        }
    }
}

/*
 * A dialog that lets the user pick a logistics option for one shipment's order, submit it, and
 * copy the resulting tracking data back onto the shipment. The constructor fills the hyperlink
 * list. A click either opens a LogisticsSubmit dialog, or turns the item's value into a
 * LogisticsCompany and runs _msOrderBLL.CreateOrdersForLogistics through ThreadProxy.
 * SelectResubmitShowDialog is passed to that worker as a callback and moves itself onto the UI
 * thread. On success both paths end in setPacketInfo, which fills the shipment and sets
 * DialogResult to true.
 */
namespace JSON.GTA.Ali.Views.Warehouse
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Logistics;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;
    
    public partial class ModifyShipmentsSelectLogistics : BaseWindow
    {
        private readonly ModifyShipmentsBLL shipmentsBLL;
        private AliOrderShipments AliOrderShipments;
        private readonly MSOrderBLL _msOrderBLL;

        public ModifyShipmentsSelectLogistics(ModifyShipmentsBLL shipmentsBLL, MSOrderBLL mSOrderBLL, AliOrderShipments shipments)
        {
            this.InitializeComponent();
            this.shipmentsBLL = shipmentsBLL;
            this.AliOrderShipments = shipments;
            _msOrderBLL = mSOrderBLL;
            // Prepare some items
            ReadOnlyCollection<LogisticsConfigItem> logisticsItems = LogisticsConfig.Current.DisplayItems;
            List<LogisticsConfigItem> contextItems = new List<LogisticsConfigItem>();
            // The online-track entry goes first, ahead of the configured items; Hyperlink_Click
            // recognises it by comparing DisplayName with Lang.CreateOnlineTrack.
            contextItems.Add(LogisticsConfigItem.Create(Lang.CreateOnlineTrack, LogisticsOperateEvents.CreateOnlineTrack));
            contextItems.AddRange(logisticsItems);
            logisticsCompanyList.ItemsSource = contextItems;
        }

        #region 选择重新提交的物流订单，返回选中的物流订单
        public ReadOnlyCollection<LogisticsOrder2> SelectResubmitShowDialog(List<SelectResubmitClass> resubmitClass, ReadOnlyCollection<LogisticsOrder2> datas)
        {
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                //已经有提交的运单，确认是否覆盖已经提交的运单
                //弹出选择物流订单重新提交的窗口，已经有提交运单的订单显示在列表中
                SelectResubmit sysDialog = new SelectResubmit(resubmitClass.ToArray());
                List<SelectResubmitClass> IsResubmit = new List<SelectResubmitClass>();
                // If the user cancels, IsResubmit stays the empty list, so datas comes back
                // unchanged.
                if (sysDialog.ShowDialog() == true)
                {
                    IsResubmit = sysDialog.SelectedItems?.ToList();
                }
                // Each selected item's Number removes matching orders from a copy of datas, e.g.
                // numbers A, B, C with B selected returns A and C; the caller's collection is not
                // modified.
                if (IsResubmit.Count() > 0)
                {
                    List<LogisticsOrder2> dataList = datas.ToList();
                    foreach (SelectResubmitClass item in IsResubmit)
                    {
                        dataList.RemoveAll(o => o.Number == item.Number);
                    }
                    return new ReadOnlyCollection<LogisticsOrder2>(dataList);
                }
                return datas;
            }
            else
            {
                // Called from a worker thread, the method re-invokes itself through the
                // application dispatcher, which blocks until the user has answered the dialog and
                // then returns its result.
                Func<List<SelectResubmitClass>, ReadOnlyCollection<LogisticsOrder2>, ReadOnlyCollection<LogisticsOrder2>> func = SelectResubmitShowDialog;
                return (ReadOnlyCollection<LogisticsOrder2>)Application.Current.Dispatcher.Invoke(func, resubmitClass, datas);
            }
        }
        #endregion

        #region 提交物流
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            LogisticsConfigItem configItem = (sender as Hyperlink).Tag as LogisticsConfigItem;
            var ordersPara=new AliOrder[]{AliOrderShipments.Order };
            // The online-track entry bypasses company parsing; it refreshes tracking data after
            // the LogisticsSubmit dialog closes, whatever that dialog's result.
            if (configItem.DisplayName == Lang.CreateOnlineTrack)
            {
                LogisticsSubmit logisticsSubmit = new LogisticsSubmit(_msOrderBLL,ordersPara);
                logisticsSubmit.ShowDialog();
                setPacketInfo();
                return;
            }

            LogisticsCompany company;
            string cdekStr = "";
            //如果没有匹配到物流平台，再匹配CDEK自定义组合的物流平台
            if (CompanyTryParse(configItem.Value, out company) || CompanyTryParseCDEKSystem(configItem.Value, out company, out cdekStr))
            {
                // The wait state is raised before the background call starts and is cleared only
                // in DefaultCallback.
                shipmentsBLL.IsWaiting = true;
                shipmentsBLL.WaitMessage = Lang.SubmittingLogistics;
                ThreadProxy.Execute(_msOrderBLL.CreateOrdersForLogistics,
                                                company, (Func<List<SelectResubmitClass>, ReadOnlyCollection<LogisticsOrder2>, ReadOnlyCollection<LogisticsOrder2>>)SelectResubmitShowDialog, ordersPara,cdekStr,
                                                DefaultCallback);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            shipmentsBLL.IsWaiting = false;
            shipmentsBLL.WaitMessage = string.Empty;
            // On error the message is shown and the window stays open, so the user can choose
            // another option.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                setPacketInfo();
            }
        }
        /// <summary>
        /// 提交物流后对SKU包裹信息设置
        /// </summary>
        private void setPacketInfo()
        {
            List<TrackingInfo> trackinglist = new List<TrackingInfo>();
            if (AliOrderShipments.Order.OrderPacketInfoList != null)
            {
                foreach (var PacketInfo in AliOrderShipments.Order.OrderPacketInfoList)
                {
                    // Packets without a tracking number are skipped; a packet with no
                    // TrackingWebsite of its own falls back to its logistics service's
                    // TrackingWebSite.
                    if (!string.IsNullOrWhiteSpace(PacketInfo.TrackingNumber))
                    {
                        string url = string.IsNullOrWhiteSpace(PacketInfo.TrackingWebsite) ? PacketInfo.Logistics.TrackingWebSite : PacketInfo.TrackingWebsite;
                        trackinglist.Add(new TrackingInfo
                        {
                            TrackingNumber = PacketInfo.TrackingNumber,
                            LogisticsService = PacketInfo.Logistics,
                            TrackingWebSite = url,
                            ActualCarrier = PacketInfo.ActualCarrier,
                        });
                    }

                }
            }

            this.AliOrderShipments.NewTrackingInfos = new ObservableCollection<TrackingInfo>(trackinglist);
            // The single-value fields are filled only when exactly one tracking entry exists; with
            // zero or several, only NewTrackingInfos changes.
            if (trackinglist.Count() == 1)
            {
                this.AliOrderShipments.NewTrackingNumber = trackinglist.First()?.TrackingNumber;
                this.AliOrderShipments.NewLogisticsService = trackinglist.First()?.LogisticsService?.ServiceName;
                this.AliOrderShipments.ActualCarrierCode = trackinglist.First()?.ActualCarrier;
      
            }
            DialogResult = true;
        }
        #region private functions
        private bool CompanyTryParse(string value, out LogisticsCompany company)
        {
            // Enum.TryParse here is case-sensitive and also accepts numeric strings.
            return Enum.TryParse<LogisticsCompany>(value, out company);
        }

        private bool CompanyTryParseCDEKSystem(string value, out LogisticsCompany company, out string cdekJoin)
        {

            // "X-Y" splits into two parts, giving cdekJoin "Y" and parsing "X"; a value with no
            // dash or with three parts leaves cdekJoin empty and parses only the first part.
            string[] codes = value.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            cdekJoin = string.Empty;
            if (codes != null && codes.Length == 2 && !String.IsNullOrWhiteSpace(codes[0]))
            {
                cdekJoin = codes[1];
            }
            return Enum.TryParse<LogisticsCompany>(codes[0], out company);
        }
        #endregion
        #endregion
    }    
}

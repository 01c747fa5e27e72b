/*
 * Fetches online-shipping logistics details for the selected orders and shows them in dialogs,
 * builds a PDF of shipping labels for packages that qualify for online shipping, rebuilds the
 * third-party logistics menu from configuration, and lets the user remove chosen orders from a
 * resubmission list. Long work runs through ThreadProxy.Execute with a callback, and the shared
 * _msOrderBLL.IsWaiting flag is set before that work starts and cleared first thing in each
 * callback. Dialogs that can be requested from a worker thread go through
 * Application.Current.Dispatcher.Invoke, which blocks the caller until the dialog closes.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Formats = JSON.GTA.Logistics.Formats;
using PdfGenerationType = JSON.GTA.Entity.CaiNiao.PdfGenerationType;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MSOrderManage
    /// </summary>
    public partial class MSOrderManage : Page
    {
        /// <summary>
        /// 刷新订单物流信息
        /// </summary>
        /// <param name="aliOrders"></param>
        /// <param name="tasks"></param>
        private void refreshLogistics(AliOrder[] aliOrders, GTATask tasks)
        {
            // Progress is reported through the task's Message, first while fetching and then with
            // the final success and failure counts.
            tasks.Message = "获取物流信息...";

            int logisticsCount = 0;

            // The BLL fills logisticsCount by ref with the number of orders that succeeded, and
            // the failure count below is derived from it.
            var result = _msOrderBLL.GetLogisticsInfoForOnlie(aliOrders, false,
                ref logisticsCount);

            // The result dialog opens only when the result passes IsEmptyAndGreaterThanZero;
            // otherwise just the summary message is set.
            if (result.IsEmptyAndGreaterThanZero())
            {
                // Dispatcher.Invoke is synchronous, so the completion message below is written
                // only after the modal dialog has been closed.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    new MSOnlineLogisticsInfo(_msOrderBLL, result) { Owner = Window.GetWindow(this) }.ShowDialog();
                }));
            }

            // Failures are the orders not counted as successes, e.g. 10 orders with logisticsCount
            // 7 reports 7 succeeded and 3 failed.
            tasks.Message = string.Format("获取物流信息完成，成功：{0}个，失败：{1}个", logisticsCount, aliOrders.Length - logisticsCount);
        }

        /// <summary>
        /// 获取线上发货物流信息详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetLogisticsInfoForOnlieDetail_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.F12541);
            // Work starts only when orders are selected and none of the checked orders is
            // archived.
            if (this.CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {

                // A null result ends the action before the waiting flag is set, so no callback
                // needs to clear it.
                var aliOrders = GetManualDatas(NotArchiveOrder);
                if (aliOrders == null)
                {
                    return;
                }
                _msOrderBLL.IsWaiting = true;
                int success = 0;
                // The delegate runs off the UI thread; its return value reaches the callback as
                // result.Result.
                ThreadProxy.Execute(() =>
                {
                    return GetLogisticsInfoForOnlie(aliOrders);
                }, GetLogisticsInfoForOnlieDetailCallback, null);
            }
        }

        private void GetLogisticsInfoForOnlieDetailCallback(ThreadProxyCallbackResult result)
        {
            // Cleared before the error check so the waiting state also ends when the fetch failed.
            _msOrderBLL.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            // A failed cast gives null, so a null, wrong-typed or empty result all lead to the "no
            // online shipping info" message.
            var dic = result.Result as Dictionary<OrderPacketInfo, LogisticsInfo[]>;
            if (dic != null && dic.Count > 0)
            {
                MsMultifuncTrackLogistics msMultifuncTrackLogistics = new MsMultifuncTrackLogistics(dic, _msOrderBLL);
                // The order list is refreshed only when the tracking dialog closes with a true
                // result.
                if (msMultifuncTrackLogistics.ShowDialog() == true)
                {
                    RefreshCollection();
                }
            }
            else
            {
                MessageBoxHelper.ShowDialogMessage("选中定案中没有更新到线上发货信息");
            }
        }

        /// <summary>
        /// Same BLL call as refreshLogistics, but the success count is discarded and only the
        /// dictionary is returned.
        /// </summary>
        private Dictionary<OrderPacketInfo, LogisticsInfo[]> GetLogisticsInfoForOnlie(AliOrder[] orders)
        {
            int logisticsCount = 0;
            return _msOrderBLL.GetLogisticsInfoForOnlie(orders, false, ref logisticsCount);
        }

        /// <summary>
        /// 订单获取面单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetOnlinePrintLabels_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelectOrders())
            {
                PdfGenerationType pdfGenerationType;
                // The clicked button's Tag must hold the enum member name; a missing or unparsable
                // Tag falls back to PrintLables.
                if (!Enum.TryParse((((ToolButton)sender)).Tag as string, out pdfGenerationType))
                    pdfGenerationType = PdfGenerationType.PrintLables;//与【打印预览】菜单Tag的完全一至
                // Each generation type records its own function id; any value not listed records
                // nothing.
                switch (pdfGenerationType)
                {
                    case PdfGenerationType.PrintLables:
                        FunctionRecord.Current.Record(GtaFunctions.F12543);
                        break;
                    case PdfGenerationType.DownloadForPrintLables:
                        FunctionRecord.Current.Record(GtaFunctions.F12544);
                        break;
                    case PdfGenerationType.PrintLablesAndInvoice:
                        FunctionRecord.Current.Record(GtaFunctions.F12545);
                        break;
                    case PdfGenerationType.DownloadForLablesAndInvoice:
                        FunctionRecord.Current.Record(GtaFunctions.F12546);
                        break;
                    case PdfGenerationType.PrintLablesAndInvoicePartly:
                        FunctionRecord.Current.Record(GtaFunctions.F12592);
                        break;
                }

                try
                {
                    // When IsPrint yields null this throws an exception with an empty message, and
                    // the catch below skips empty messages, so that case ends silently.
                    var ordersForPrintLabels = GetOnlinePrintLablesPackages();

                    if (ordersForPrintLabels.Length > 0)
                    {
                        SaveFileDialog fileDialog = new SaveFileDialog();
                        fileDialog.Filter = "PDF文件|*.pdf";//设置文件类型
                        fileDialog.FilterIndex = 0;////设置默认文件类型显示顺序 
                        // The default name is the quoted literal "Ali_" followed by the current
                        // date and time in yyyyMMdd_HHmmss form.
                        fileDialog.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");
                        if (fileDialog.ShowDialog() == true)
                        {
                            _msOrderBLL.IsWaiting = true;
                            _msOrderBLL.WaitMessage = lang.WaitBuildPrintDatasMessage;
                            
                            string file = fileDialog.FileName;
                            // Screen is handed to GetOnlinePrintLabels as its Action<int,
                            // List<string>> result callback; the trailing file argument comes back
                            // as r.Tag and the processed packages as r.Result.
                            ThreadProxy.Execute<Action<int, List<string>>, string, PdfGenerationType, OrderPacketInfo[], OrderPacketInfo[]>(_msOrderBLL.GetOnlinePrintLabels, Screen, file, pdfGenerationType, ordersForPrintLabels.ToArray(), r =>//此处可以把某些特殊参数传到第二个回调的形参上啊进行处理
                            {
                                // Cleared before the error check so a failed generation does not
                                // leave the page waiting.
                                _msOrderBLL.IsWaiting = false;
                                if (r.HasError)
                                {
                                    MessageBoxHelper.ShowMessage(r.Error.Message);
                                    return;
                                }
                                if (MessageBoxHelper.ConfirmYesNo("是否打开当前文档？"))
                                {
                                    ProcessHelper.OpenFile((string)r.Tag);
                                }
                                var aliShopSetting = (AliShopSetting)AppContext.CurrentShop.Setting;
                                if (aliShopSetting.AutoPrintMarkForm == true)
                                {
                                    // Packages are mapped to their ship orders and de-duplicated,
                                    // so an order with several packages is passed to
                                    // SeslectMarksForPrinted once.
                                    SeslectMarksForPrinted(((OrderPacketInfo[])r.Result).Select(p => p.ShipOrder).Distinct().ToArray(), null);
                                }
                            }, file);
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(string.Format(Formats.NotUsableOrderForPrintLabels, "线上发货"));
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions with blank messages are swallowed without a dialog.
                    if (!string.IsNullOrWhiteSpace(exception.Message))
                    {
                        MessageBoxHelper.ShowMessage(exception.Message);
                    }
                }
            }
        }
        /// <summary>
        /// 打印后所在页
        /// </summary>
        /// <param name="Count"></param>
        /// <param name="Lists"></param>
        public void Screen(int Count,List<string> Lists)
        {
            // Screen can be called from the worker thread, so it marshals onto the UI thread and
            // blocks until PrintResults closes; Search and Keyword are passed in for that dialog
            // to call back.
            Application.Current.Dispatcher.Invoke(new Action<int, List<string>>((count, lists) =>
            {
                PrintResults print = new PrintResults(Search, count, lists, Keyword);
                print.ShowDialog();
            }), Count, Lists);
        }
        /// <summary>
        /// 跳转查询
        /// </summary>
        /// <param name="obj"></param>
        private void Keyword(string obj)
        {
            // Sets the search keyword and resets the option to the first in the list, or null when
            // the list is empty.
            _msOrderBLL.SearchValue.Keyword = obj;
            _msOrderBLL.SearchValue.SelectedOption = _msOrderBLL.SearchValue.SearchOptionList.FirstOrDefault();
        }

        /// <summary>
        /// 获取itemsource中符合 线上发货 条件 的包裹
        /// </summary>
        /// <returns></returns>
        private OrderPacketInfo[] GetOnlinePrintLablesPackages()
        {
            // IsPrint filters the selected items, and a null result aborts through an exception
            // whose empty message the caller does not display.
            var orders = IsPrint(GetSelectedItems());
                    if(orders == null) 
                    {
                        throw new System.Exception("");
                    }

                    var onlinePrintLablesPackages = new List<OrderPacketInfo>();
                    foreach (AliOrder order in orders)
                    {
                        if (order.OrderPacketInfoList == null)
                        {
                            continue;
                        }
                        // By default only packages shipped by the seller or by the cainiao
                        // international warehouse are considered.
                        List<OrderPacketInfo> orderPacketInfos = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || t.SendGoodsOperator == SendGoodsOperator.cainiaoInternationalWarehouse).ToList();
                        //仓库发货且开启仓库、签收成功不打印
                        if (order.CurrentShop.Setting != null)
                        {
                            AliShopSetting shopSetting = order.CurrentShop.Setting as AliShopSetting;
                            if (shopSetting != null && shopSetting.IsOpenWarehouse)
                            {
                                // With the warehouse setting on, the default filter is replaced by
                                // every package in the full list except warehouse-shipped ones,
                                // which can include operators other than the two above.
                                orderPacketInfos = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator != SendGoodsOperator.WAREHOUSE_SEND_GOODS).ToList();
                            }
                        }

                        foreach (OrderPacketInfo orderPacketInfo in orderPacketInfos)
                        {
                            // The logistics name is compared case-insensitively against the two
                            // online-shipping names.
                            if (String.Compare(orderPacketInfo.ThirdpartyLogistics, "线上发货", true) == 0 || String.Compare(orderPacketInfo.ThirdpartyLogistics, "速卖通-线上发货", true) == 0)
                            {
                                // Packages with an empty tracking number, or with the placeholder
                                // text shown before a number is assigned, are left out.
                                if (!String.IsNullOrEmpty(orderPacketInfo.TrackingNumber) && orderPacketInfo.TrackingNumber != "运单号由速卖通提供，请等待速卖通分配后再获取！")
                                {
                                    onlinePrintLablesPackages.Add(orderPacketInfo);
                                }
                            }
                        }
                    }

                    return onlinePrintLablesPackages.ToArray();

        }

        /// <summary>
        /// 打开线上发货之订单提交帮助文档
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LookSubmitHelp_Click(object sender, RoutedEventArgs e)
        {
            // Each help button opens a fixed help page through WebUtility.OpenUrl.
            WebUtility.OpenUrl(new Uri("https://www.help.example/dealInner.aspx?sys=1&id=102422"));
        }

        /// <summary>
        /// 打开线上发货之渠道设置帮助文档
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LookChannelSetHelp_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl(new Uri("https://www.help.example/dealInner.aspx?sys=1&id=102421"));
        }

        /// <summary>
        /// 打开线上发货帮助文档
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LookChannelHelp_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl(new Uri("https://www.help.example/dealInner.aspx?sys=1&id=102420"));
        }

        /// <summary>
        /// 配置发生变更，更新界面物流按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogisticsConfigCurrent_DisplayItemsChanged(object sender, EventArgs e)
        {
            // Any change to the displayed logistics configuration rebuilds the whole dynamic part
            // of the menu.
            InitThirdPartyLogisticsToolButtons();
        }

        /// <summary>
        /// 显示物流供应商菜单
        /// </summary>
        private void InitThirdPartyLogisticsToolButtons()
        {
            // Before initialization the menu items are not ready, so the call is ignored.
            if (!this.IsInitialized)//当页面未初始化完成，则不处理（防止开机增加的问题
                return;
            // -1 means not yet measured: the first call records how many static items the menu
            // holds, and each rebuild removes only items after that index, so static entries stay
            // and dynamic ones are not duplicated; e.g. 3 static items plus 5 configured gives 8,
            // and the next rebuild removes indices 3 to 7 before adding again.
            if (this._logisticsCount == -1)
                this._logisticsCount = logisticsInfo.Items.Count;
            while (logisticsInfo.Items.Count > _logisticsCount)
                logisticsInfo.Items.RemoveAt(_logisticsCount);

            foreach (var item in LogisticsConfig.Current.DisplayItems)
            {
                logisticsInfo.Items.Add(CreateLogisticsToolButton(item));
            }
        }

        /// <summary>
        /// 创建物流供应商按钮
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private ToolButton CreateLogisticsToolButton(LogisticsConfigItem item)
        {
            ToolButton toolButton = new ToolButton();
            toolButton.Tag = item;
            toolButton.Header = item.DisplayName;
            toolButton.IsNew = item.IsNew;

            try
            {
                // The icon is set only when the path names an existing file, and any failure while
                // loading it is ignored so the button is still created without an icon.
                if (!String.IsNullOrEmpty(item.Icon) && File.Exists(item.Icon))
                    toolButton.Icon = new BitmapImage(new Uri(item.Icon));
            }
            catch { }
            // Children are built recursively, producing nested submenus of any depth.
            if (item.Children != null)
            {
                foreach (var citem in item.Children)
                    toolButton.Items.Add(this.CreateLogisticsToolButton(citem));
            }
            // Only items with an event get the click handler and a KeyName; items without one act
            // only as submenu containers.
            if (item.Event != LogisticsOperateEvents.None)
            {
                toolButton.Click += LogisticsForThirdParty_Click;
                if (item.Parameter != LabelType.None)
                {
                    // KeyName joins "Logistics" with the event name, the item value and, when set,
                    // the label type, e.g. event E, value V and parameter P give "LogisticsEVP".
                    toolButton.KeyName = "Logistics" + item.Event.ToString() + item.Value + item.Parameter.ToString();
                }
                else
                {
                    toolButton.KeyName = "Logistics" + item.Event.ToString() + item.Value;
                }
            }
            return toolButton;
        }
        /// <summary>
        /// 执行选择显示对话框并获取用户选择，然后返回重提交的物流单
        /// </summary>
        /// <param name="resubmitClass"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public ReadOnlyCollection<LogisticsOrder2> SelectResubmitShowDialog(List<SelectResubmitClass> resubmitClass, ReadOnlyCollection<LogisticsOrder2> datas)
        {
            // On the UI thread the dialog is shown directly; from any other thread the method
            // re-invokes itself through the dispatcher and returns the same result synchronously.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                SelectResubmit resubmit = new SelectResubmit(resubmitClass.ToArray());
                var res = new List<SelectResubmitClass>();
                // A cancelled dialog leaves res empty, so the original collection is returned
                // unchanged.
                if (resubmit.ShowDialog() == true)
                    res = resubmit.SelectedItems?.ToList();
                if (res.Count() > 0)
                {
                    var orders = datas.ToList();
                    foreach (var item in res)
                    {
                        // Every order whose Number matches a selected item is removed, including
                        // duplicates with that number.
                        orders.RemoveAll(o => o.Number == item.Number);
                    }
                    return new ReadOnlyCollection<LogisticsOrder2>(orders);
                }
                // The original instance is returned as-is when nothing was selected.
                return datas;
            }
            else
            {
                return (ReadOnlyCollection<LogisticsOrder2>)Application.Current.Dispatcher.Invoke(new Func<List<SelectResubmitClass>, ReadOnlyCollection<LogisticsOrder2>, ReadOnlyCollection<LogisticsOrder2>>(SelectResubmitShowDialog), resubmitClass, datas);
            }
        }
    }
}

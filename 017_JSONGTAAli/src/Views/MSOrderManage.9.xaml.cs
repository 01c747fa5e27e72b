using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Caching;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity.CaiNiao;
using JSON.GTA.Excel;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using NPOI.SS.UserModel;
using System.Windows.Threading;
using JSON.GTA.BasicLibrary;
using JSON.Libraries.ExcelTemplate;
using Willv.Logistics.Sdk.Enums;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MSOrderManage.xaml 的交互逻辑
    /// </summary>
    public partial class MSOrderManage : Page
    {
        #region

        //提交线上物流
        /// <summary>
        /// 批量提交线上物流
        /// </summary>
        /// <param name="result"></param>
        private void OnSubmitLogisticsCompleted(ThreadProxyCallbackResult result)
        {
            // The wait state is cleared before the error check so the busy indicator goes away on
            // failure as well as on success.
            _msOrderBLL.IsWaiting = false;
            _msOrderBLL.WaitMessage = string.Empty;

            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }

            // The "as" cast gives null if the job returned some other type, so the emptiness check
            // below must handle a null list.
            List<LogisticsOrderInfo> data = result.Result as List<LogisticsOrderInfo>;
            if(data.IsEmptyAndGreaterThanZero())
            {
                LogisticsSubmit logisticsSubmit = new LogisticsSubmit(data, ShopType.Ali, RefreshLogistics, _msOrderBLL.GetOaidAdderess, _msOrderBLL.GetCallAndPhone);
                // ShowDialog blocks until the submit dialog closes, so the filter below sees
                // whatever results the dialog wrote into the list items.
                logisticsSubmit.ShowDialog();
                // Only orders whose Result was filled in while the dialog was open are saved;
                // orders with no carrier response are left untouched.
                var login = data.Where(d => d.Result != null).ToArray();
                if (login.Length > 0)
                {
                    UpdateLogisticsInfos(login);
                }
            }
        }

        /// <summary>
        /// 打印装箱单
        /// </summary>
        /// <param name="obj"></param>
        private void OnPrintPacketCompleted(ThreadProxyCallbackResult obj)
        {
            _msOrderBLL.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            if (MessageBoxHelper.ConfirmYesNo("是否打开当前文档？"))
            {
                // Tag holds the path of the generated packing document, set when the job was
                // started.
                ProcessHelper.OpenFile((string)obj.Tag);
            }
            // The setting cast assumes the current shop is an AliExpress shop; any other setting
            // type throws InvalidCastException here.
            if (((AliShopSetting)AppContext.CurrentShop.Setting).AutoPrintMarkForm)
            {
               
                // Several packets can share a ship order, so Distinct keeps each mark form from
                // being selected more than once.
                SeslectMarksForPrinted(((OrderPacketInfo[])obj.Result).Select(p=>p.ShipOrder).Distinct().ToArray());

             
            }
        }
        #endregion
       

        private void OnTrialFreightCompleted(ThreadProxyCallbackResult obj)
        {
            _msOrderBLL.IsWaiting = false;
            _msOrderBLL.WaitMessage = "";
            MessageBoxHelper.ShowMessage("试算运费完成");
        }
        #region 新物流
        private sealed class NewLogisticsScope
        {
            public MSOrderManage page;
            public LogisticsCompanyEnum logisticsCompanyEnum;

            public void OnSubmitCompleted(ThreadProxyCallbackResult result)
            {
                // Same order as the legacy handler: clear the wait state first, then report an
                // error or continue.
                page._msOrderBLL.IsWaiting = false;
                page._msOrderBLL.WaitMessage = string.Empty;

                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }

                List<LogisticsOrderInfo> data = result.Result as List<LogisticsOrderInfo>;
                if (data.IsEmptyAndGreaterThanZero())
                {
                    NewLogisticsManager logisticsSubmit = new NewLogisticsManager(data, ShopType.Ali, logisticsCompanyEnum, page.RefreshLogistics);
                    logisticsSubmit.ShowDialog();
                    var login = data.Where(d => d.Result != null).ToArray();
                    if (login.Length > 0)
                    {
                        // Channel names are deduplicated so each one is mapped to a shipping way
                        // only once, even when many orders share it.
                        string[] channelNames = login.Select(o => o.Result.ChannelName).Distinct().ToArray();
                        if (channelNames.Length > 0)
                        {
                            Dictionary<string, MemberAliLogisticsWay> ways = JSON.GTA.Logistics.LogisticsHelper.MappingLogisitcs(channelNames, JSON.GTA.Ali.BLL.LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), false);
                            foreach (var info in login)
                            {
                                // Indexing the map throws KeyNotFoundException if a returned
                                // channel name has no mapped shipping way, which aborts the update
                                // for every order in the batch.
                                info.Result.AliShippingWayId = ways[info.Result.ChannelName].SeqId;
                            }
                        }
                        // Orders are saved even if no channel names were mapped, in which case
                        // AliShippingWayId keeps its earlier value.
                        page.UpdateLogisticsInfos(login);
                    }
                }
            }

            public bool HasCompanyPacket(AliOrder o)
            {
                // An order counts only when one of its packets was created by this scope's
                // carrier, matched on the enum's description text.
                return o.OrderPacketInfoList.FirstOrDefault(i => i.ThirdpartyLogistics == logisticsCompanyEnum.GetDescription()) != null;
            }

            public void OnRefreshCompleted(ThreadProxyCallbackResult result)
            {
                page._msOrderBLL.IsWaiting = false;
                page._msOrderBLL.WaitMessage = string.Empty;

                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                // The list is refreshed even after an error, because part of the batch may already
                // have been updated before the failure.
                page.RefreshCollection();
            }

            public bool HasCompanyPacketToRefresh(AliOrder o)
            {
                return o.OrderPacketInfoList.FirstOrDefault(i => i.ThirdpartyLogistics == logisticsCompanyEnum.GetDescription()) != null;
            }

            public void OnQueryCompleted(ThreadProxyCallbackResult result)
            {
                page.NewMethod1(result);
            }
        }
        private sealed class PickingListBuilder
        {
            public AliOrder order;

            public PickingList Build(PacketOrderProduct s)
            {
                // The unit price is converted from the order's currency, and a packet with no
                // product is priced at 0 instead of throwing.
                return new PickingList(s.StoreCode, s.ProductID.ToString()
                    , s.Product?.ProductImageUrlFor200, s.Product?.CHDeclareName, s.Product?.ENDeclareName
                    , RateHelper.Current.GetRateConverPrice(s.Product?.ProductUnitPrice ?? 0, order.CurrencyCode), s.Product?.DeclaredWeight, s.Product?.SkuDisplayText
                    , s.Product?.ProductName,s.Quantity, s.Product?.ShowProductUnit, s.Product?.LotNum, s.Product?.Remark,s.Product?.InventoryPositions);
            }
        }

        private sealed class SubmitLogisticsTask
        {
            public AliOrder[] order;
            public NewLogisticsScope scope;

            public List<LogisticsOrderInfo> Run()
            {
                return scope.page._msOrderBLL.SubmitLogistics(order, true);
            }
        }

        private sealed class RefreshLogisticsTask
        {
            public AliOrder[] order;
            public NewLogisticsScope scope;

            public void Run()
            {
                scope.page._msOrderBLL.NewRefreshLogistics(order, scope.logisticsCompanyEnum);
            }
        }

        private sealed class NewPrintTask
        {
            public AliOrder[] aliOrders;
            public NewPrintManagerView newPrintManagerView;
            public NewLogisticsScope scope;

            public object[] Run()
            {
                var data = scope.page._msOrderBLL.NewPrint(aliOrders);
                List<LogisticsConfig> logisticsConfigs = new List<LogisticsConfig>();
                // Every selected print template adds its properties, and the same combined list is
                // given to every order being printed.
                if (newPrintManagerView.PrintConfig.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in newPrintManagerView.PrintConfig)
                    {
                        logisticsConfigs.AddRange(item.GetProperties());
                    }
                }

                foreach (var item in data)
                {
                    item.PrintConfiguration = logisticsConfigs;
                }
                // When no label or shipping label is selected, 0 is passed as the template id.
                JSON.GTA.LogisticsNew.BLL.LogisticsBLL.CreateInstance().NewPrint(data, scope.logisticsCompanyEnum, out Dictionary<string, string> ss, newPrintManagerView.viewModel.SelectLabel?.SeqId ?? 0, newPrintManagerView.viewModel.SelectShippingLabel?.SeqId ?? 0);
                return NewMethod(aliOrders, ss);
            }
        }
        #endregion
        #region 标记
        private sealed class ShopIdMatcher
        {
            public JSON.GTA.Entity.OnlineShop item;

            public bool Matches(string s)
            {
                // Shop ids are compared as strings, so the ids being checked must use the same
                // formatting as ShopId.ToString().
                return s == item.ShopId.ToString();
            }
        }
        private class ObjectColum
        {
            public string LocalRemark { get; set; }
            public string shippingWay { get; set; }
        }
        #endregion 标记

    }

    #region 查询物流
    public partial class MSOrderManage
    {
        private sealed class OnlineLogisticsInfoDialog
        {
            public MSOrderManage page;
            public Dictionary<OrderPacketInfo, LogisticsInfo[]> result;

            public void Show()
            {
                // The dialog is owned by the page's window so it stays on top of it and blocks it
                // while open.
                new MSOnlineLogisticsInfo(page._msOrderBLL, result) { Owner = Window.GetWindow(page) }.ShowDialog();
            }
        }
        private sealed class OnlineLogisticsInfoLoader
        {
            public MSOrderManage page;
            public AliOrder[] aliOrders;
            public int success;

            public Dictionary<OrderPacketInfo, LogisticsInfo[]> Load()
            {
                // success is passed by reference, so after loading it holds the count set by the
                // BLL call.
                return page._msOrderBLL.GetLogisticsInfoForOnlie(aliOrders, true, ref success);
            }
        }
        private sealed partial class CaiNiaoPrintScope
        {
            public CaiNiaoPrintOrder caiNiaoPrintOrder;
        }
        #endregion
    }
}

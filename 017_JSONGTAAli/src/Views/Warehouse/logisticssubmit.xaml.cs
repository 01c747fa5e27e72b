/*
 * Drives the online-delivery submission window for a set of orders. The constructor builds a
 * QuickOnlineSubmitViewModels and a VerifyAddress, and restores the saved logistics submit type. A
 * submit request copies product ids onto the warehouse orders, asks about weight, then hands
 * BatchSubmit to ThreadProxy. BatchSubmit sets addresses, runs the per-package checks in Verify
 * and calls BatchSubmitNew, and SubmitCallback reports the outcome or offers to close.
 * IsSubmitDatasIng and the view model's IsWaiting and IsInitDatasIng flags are shared with
 * OnClosing, which uses them to block closing while work is running.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Verification;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.ViewModels;
using System.Collections.Generic;
using System.Resources;


namespace JSON.GTA.Ali.Views.Warehouse
{
    /// <summary>
    /// LogisticsSubmit.xaml 的交互逻辑
    /// </summary>
    public partial class LogisticsSubmit : BaseWindow
    {
        /// <summary>
        /// Stays null in design mode, because the constructor only creates it outside the designer.
        /// </summary>
        private JSON.GTA.Ali.ViewModels.QuickOnlineSubmitViewModels _quickViewModel = null;
        private JSON.GTA.Ali.ViewModels.VerifyAddress _verifyAddress;
        /// <summary>
        /// Cleared only by SubmitCallback after every package succeeds, so the closing prompt is
        /// skipped for that close.
        /// </summary>
        private bool _isConfimClose = true;
        /// <summary>
        /// Set at the start of BatchSubmit and reset in SubmitCallback, so OnClosing can refuse to
        /// close while a batch is in progress.
        /// </summary>
        private bool IsSubmitDatasIng = false;

        public LogisticsSubmit(JSON.GTA.Ali.BLL.MSOrderBLL orderBLL,JSON.GTA.Ali.Entity.AliOrder[] orders,string IsMerge = null)
        {
            InitializeComponent();
            // An empty array is rejected the same way as null, so the view model always gets at
            // least one order.
            if (orders == null || orders.Length == 0)
            {
                throw new ArgumentNullException("orders");
            }

            _verifyAddress = new ViewModels.VerifyAddress();
            cmbSelectType.ItemsSource = Enum.GetValues(typeof(LogisticsSubmitType)).Cast<LogisticsSubmitType>();
            // The last choice is stored as the enum name and parsed back with ToEmun; with no
            // saved value the enum's default member is selected.
            var type = JSON.GTA.BLL.SettingBLL.CreateInstance().GetSetting(JSON.GTA.Entity.SettingKeys.OnlineShippingLogisticsType);
            if (!string.IsNullOrWhiteSpace(type))
            {
                cmbSelectType.SelectedItem = type.ToEmun<LogisticsSubmitType>();
            }
            else
            {
                cmbSelectType.SelectedItem = default(LogisticsSubmitType);
            }

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = _quickViewModel = new JSON.GTA.Ali.ViewModels.QuickOnlineSubmitViewModels(orderBLL,orders, this,IsMerge);
            }
        }

        /// <summary>
        /// Shows one of the two controls for the chosen type and stores the choice so the next
        /// window opens with it.
        /// </summary>
        private void cmbSelectType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmb = (ComboBox)sender;
            if (cmb.SelectedItem != null)
            {
                var type = (LogisticsSubmitType)cmb.SelectedItem;
                if (type == LogisticsSubmitType.NEW)
                {
                    newControl.Visibility = Visibility.Visible;
                    oldControl.Visibility = Visibility.Collapsed;
                }
                else
                {
                    newControl.Visibility = Visibility.Collapsed;
                    oldControl.Visibility = Visibility.Visible;
                }

                // Saving goes through ThreadProxy so that writing the setting is kept out of the
                // selection handler.
                ThreadProxy.Execute(() =>
               {
                   JSON.GTA.BLL.SettingBLL.CreateInstance().SaveSetting(SettingKeys.OnlineShippingLogisticsType, type.ToString());
               });
            }
        }

        /// <summary>
        /// The sender carries the warehouse orders to submit. Each one is expected to have a
        /// TradeOrderId that matches an order in the view model.
        /// </summary>
        private void SubmitEvent(object sender, RoutedEventArgs e)
        {
            var datas = ((IEnumerable<WarehouseOrder>)sender).ToArray();
            foreach (var ord in datas)
            {
                var prods = _quickViewModel.Orders.Where(a => a.OrderID == ord.TradeOrderId).Select(a => a.OrderProducts).ToList()[0];
                for (int i = 0; i < prods.Length; i++)
                {
                    var p = prods[i];
                    // A declared product that matches a source product on ProductID takes that
                    // product's OldProductId; products with no match are left as they are.
                    var pd = ord.DeclareProducts.Where(a => p.ProductID == a.ProductId).FirstOrDefault();
                    if (pd != null)
                    {
                        pd.OldProductId = p.OldProductId;
                    }
                }
            }
            Submit(datas);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // With an address error the window closes at once, without the busy checks or the
            // confirmation.
            if (_quickViewModel.IsAdessError)
            {
                base.OnClosing(e);
                return;
            }
            if (_quickViewModel.IsInitDatasIng)
            {
                MessageBoxHelper.ShowMessage("正在初始化数据，不允许关闭，请稍后...");
                e.Cancel = true;
                return;
            }
            else if (IsSubmitDatasIng)
            {
                MessageBoxHelper.ShowMessage("正在提交数据，不允许关闭，请稍后...");
                e.Cancel = true;
                return;
            }
            // With confirmation on, the user's answer alone decides, and base.OnClosing is not
            // reached on this path.
            if (_isConfimClose)
            {
                e.Cancel = !MessageBoxHelper.ConfirmYesNo(lang.ConfirmIsExitCurrentWindow);
                return;
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// The weight check runs first because it may open a modal dialog. The lock and IsWaiting
        /// together let only one batch start, so a second click during a running submit is ignored.
        /// </summary>
        private void Submit(WarehouseOrder[] datas)
        {
            if (ValidationWeight(datas))
            {
                lock (this)
                {
                    if (!_quickViewModel.IsWaiting)
                    {
                        _quickViewModel.IsWaiting = true;
                        _quickViewModel.WaitMessage = "正在检查数据，请稍后...";
                        ThreadProxy.Execute(BatchSubmit, datas, SubmitCallback);
                    }
                }
            }
        }

        /// <summary>
        /// Set once at least one package has been submitted, so the caller can tell whether the
        /// logistics data needs reloading.
        /// </summary>
        public bool IsRefreshLogistics { get; set; }
        private void SubmitCallback(ThreadProxyCallbackResult result)
        {
            // Both busy flags are cleared before any message is shown, so the window can close
            // again whether the batch failed or succeeded.
            IsSubmitDatasIng = false;
            _quickViewModel.IsWaiting = false;
            if (result.HasError)
            {
                if (result.Error is NotSignedShippingFeeAgreementException)
                {
                    if (MessageBoxHelper.ConfirmYesNo("使用线上发货功能，必须完成运费协议签署，是否现在协议签署？"))
                    {
                        ProcessHelper.OpenUri("http://fund.aliexpress.com/contractSign.htm");
                    }
                }
                else if (result.Error is NotSignedRookieDeliveryAgreementException)
                {
                    if (MessageBoxHelper.ConfirmYesNo("您未开通菜鸟线上发货服务业务，是否立即开通？"))
                    {
                         ProcessHelper.OpenUri("https://login.aliexpress.com/openLogin.htm?goto=http://base.work.cainiao.com/manage/goods/item/itemManage.htm");
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(result.Error);
                }
            }
            else
            {
                // The count covers every row in Datas, not only this batch. With 5 rows and 5
                // successes the window offers to close; with 3 of 5 it offers to remove the
                // submitted rows.
                int cnt = _quickViewModel.Datas.Count(d => d.SubmitStatus == WarehouseSubmitStatus.Success);
                if (cnt > 0)
                {
                    IsRefreshLogistics = true;
                    if (cnt == _quickViewModel.Datas.Count)
                    {
                        if (MessageBoxHelper.ConfirmYesNo(Lang.AllSubmittedIsCloseWindowForOnlineDelivery))
                        {
                            _isConfimClose = false;
                            this.Close();
                        }
                    }
                    else
                    {
                        if (MessageBoxHelper.ConfirmYesNo(Lang.IsRemoveSubmittedForOnlineDelivery))
                        {
                            _quickViewModel.RemoveForSubmited();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true without asking unless the weight reminder is on. If any package weighs more
        /// than 2, the SubmitValidation dialog decides through its static IsSubmit.
        /// </summary>
        private bool ValidationWeight(WarehouseOrder[] infos)
        {
            if (_quickViewModel.IsRemindWeight)
            {
                // The comparison is strict, so a package weighing exactly 2 does not trigger the
                // dialog.
                int cnt = infos.Count(x => x.TotalWeight > 2);
                if (cnt > 0)
                {
                    var submit = new SubmitValidation();
                    submit.ShowDialog();
                    return SubmitValidation.IsSubmit;
                }
            }
            return true;
        }

        private void BatchSubmit(WarehouseOrder[] datas)
        {
            IsSubmitDatasIng = true;
            // Addresses are set on the packages before Verify runs, so the rule checks see them.
            _verifyAddress.setAddress(datas);
            if (!Verify(datas))
            {
                return;
            }
            _quickViewModel.BatchSubmitNew(datas);
        }

        /// <summary>
        /// 参数合法性检验
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        private bool Verify(WarehouseOrder[] datas)
        {
            // Decides whether packages already marked Success are run through the rule validation
            // below; it is set only by the first button.
            bool FilterSubmitted = false;
            var Statu = datas.Select(s => s.SubmitStatus == WarehouseSubmitStatus.Success);
            if (Statu.Contains(true))
            {
                // Example: 3 packages with 1 already submitted gives a prompt naming 3 and 1.
                // Choosing the default second button leaves the flag false, and choosing cancel
                // stops the batch.
                string subd = MessageBoxHelper.ShowDialogWindow("提示", string.Format("选择了{0}个包裹，其中有{1}个已经提交过", datas.Count(), Statu.Where(o => o == true).Count()),
                                           new string[] { "提交全部", "过滤已提交", "取消" }, "过滤已提交", "取消");
                if (subd == "提交全部")
                {
                    FilterSubmitted = true;
                }
                if (subd == "取消")
                {
                    return false;
                }
            }

            // Checking stops at the first failing package: that package is marked Failed and gets
            // the message, and the whole batch is refused.
            foreach (var data in datas)
            {
                if (!(data.SubmitStatus == WarehouseSubmitStatus.Success) || FilterSubmitted)
                {
                    // The error text comes from the VerifyObject cast; an empty or blank result
                    // counts as valid and clears any earlier message.
                    var verifyResult = ((VerifyObject<WarehouseOrder>)data).Error;
                    if (!string.IsNullOrWhiteSpace(verifyResult))
                    {
                        // 规则验证失败
                        data.Message = verifyResult;
                        data.SubmitStatus = WarehouseSubmitStatus.Failed;
                        MessageBoxHelper.ShowMessage(string.Format(lang.ArticleNDataFillInTheWrong, data.Index, verifyResult));
                        return false;
                    }
                    else
                    {
                        data.Message = string.Empty;
                    }
                }
                // This check and the insurance check apply to every package, whether or not it was
                // submitted before.
                if (data.IsEdit)
                {
                    data.Message = "当前订单保障金额在编辑状态,请编辑完再提交";
                    data.SubmitStatus = WarehouseSubmitStatus.Failed;
                    MessageBoxHelper.ShowMessage(string.Format(lang.ArticleNDataFillInTheWrong, data.Index, data.Message));
                    return false;
                }
                if (data.IsCanInsure && data.IsInsure)
                {
                    // Finds the package's service by WarehouseCarrierService; if none matches, a
                    // null channel name is passed to the insurance check.
                    var logistics = _quickViewModel.OnlineLogisticsServices.Where(o => o.LogisticsServiceId == data.WarehouseCarrierService).FirstOrDefault();
                    var verifyInsuranceResult = AliInsureConfiguration.IsInsureError((logistics == null ? null : logistics.ChannelName), data.Insurance, data.Receiver.Country, data.CurrencyCode);
                    if (!string.IsNullOrWhiteSpace(verifyInsuranceResult))
                    {
                        // 规则验证失败
                        data.Message = verifyInsuranceResult;
                        data.SubmitStatus = WarehouseSubmitStatus.Failed;
                        MessageBoxHelper.ShowMessage(string.Format(lang.ArticleNDataFillInTheWrong, data.Index, verifyInsuranceResult));
                        return false;
                    }
                }
            }
            return true;
        }
    }
}

/*
 * Shows a list of warehouse orders taken from a bound view model and lets the user batch-edit the
 * selected orders before they are submitted. Assigning the ViewModels dependency property runs
 * Init, which makes the view model the DataContext and copies two saved toggles onto the menu.
 * Most handlers call CheckIsSelect first. They then either write directly to the selected
 * WarehouseOrder objects and their DeclareProducts, or hand the work to view-model methods. Longer
 * jobs run through ThreadProxy: IsWaiting is set before the job starts and cleared in
 * DefaultCallBack. Submission is left to the owner through SubmitEvent, and the grid's column
 * layout is read from and saved under one configuration key.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views.Warehouse
{
    /// <summary>
    /// NewSubmitControl.xaml 的交互逻辑
    /// </summary>
    public partial class NewSubmitControl : UserControl
    {
        /// <summary>
        /// GridViewColumnConfig reads and saves the column layout under this key, and both
        /// Setting_Click and GetDisplayColumns use it, so a different key would load a different
        /// stored layout.
        /// </summary>
        const string GridViewConfigKey = "Ali.OrderPreferred";
        /// <summary>
        ///针对自定义的列,就不会在自动更新列数据
        /// </summary>
        bool _isCustomDislpayColumn = false;
        /// <summary>
        /// Builds the grid columns as soon as the control is created, so the list has a layout
        /// before any view model is assigned.
        /// </summary>
        public NewSubmitControl()
        {
            // Must come before UpdateVeiwColumns, because gridView and every named column used by
            // GetDisplayColumns are created here.
            InitializeComponent();
            // Passing true rebuilds the columns whatever the state of _isCustomDislpayColumn.
            UpdateVeiwColumns(true);
        }


        #region 属性
        /// <summary>
        /// Defaults to null and registers OnPropertyChanged, so each new view model assigned to
        /// this property re-runs Init for this control.
        /// </summary>
        public static readonly DependencyProperty ViewModelsProperty = DependencyProperty.Register("ViewModels", typeof(QuickOnlineSubmitViewModels), typeof(NewSubmitControl), new PropertyMetadata(null, OnPropertyChanged));

        public QuickOnlineSubmitViewModels ViewModels
        {
            get { return (QuickOnlineSubmitViewModels)GetValue(ViewModelsProperty); }
            set { SetValue(ViewModelsProperty, value); }
        }


        #endregion


        /// <summary>
        /// Property-changed callback for ViewModels; d is the control whose property changed, and
        /// the new view model is passed on to it.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NewSubmitControl c = (NewSubmitControl)d;
            c.Init(e.NewValue);
        }
        /// <summary>
        /// By the time this runs, ViewModels already returns newValue, so the two menu toggles can
        /// be read from it. The view model must not be null, because IsPrintSku and IsRemindWeight
        /// are read from it.
        /// </summary>
        void Init(object newValue)
        {
            // Makes the XAML bindings resolve against the new view model.
            this.DataContext = newValue;

            isPrintSku.IsChecked = this.ViewModels.IsPrintSku;
            isValidationWeight.IsChecked = this.ViewModels.IsRemindWeight;
        }


        #region 按钮操作
        /// <summary>
        /// Guard used by most batch actions. On an empty selection it shows a message and returns
        /// false, so the caller simply skips its work.
        /// </summary>
        private bool CheckIsSelect()
        {
            if (listView.SelectedItems.Count > 0)
                return true;
            MessageBoxHelper.ShowMessage("请选择要操作的数据！");
            return false;
        }
        /// <summary>
        /// 获取选中项
        /// </summary>
        WarehouseOrder[] SelectDatas
        {
            // Builds a new array on each read. A loop over it works on a fixed snapshot of the
            // selection and is not affected if the selection changes during the loop.
            get
            {
                return listView.SelectedItems.Cast<WarehouseOrder>().ToArray();
            }
        }
        /// <summary>
        /// 提交事件
        /// </summary>
        public event EventHandler<RoutedEventArgs> SubmitEvent;
        /// <summary>
        /// 提交选择数据
        /// </summary>
        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised with the selected-order array as its sender rather than this
            // control, so a subscriber must cast sender to get the orders. With no subscriber,
            // nothing happens.
            if (CheckIsSelect() && SubmitEvent != null)
                SubmitEvent(SelectDatas, e);
        }
        /// <summary>
        /// 手动提交全部数据报关
        /// </summary>
        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            // Skips the selection check and passes the view model's Datas collection itself, not a
            // copy. An empty or null collection does nothing and shows no message.
            if (ViewModels.Datas != null && ViewModels.Datas.Count > 0 && SubmitEvent != null)
                SubmitEvent(ViewModels.Datas, e);
        }
        /// <summary>
        /// 匹配物流方式
        /// </summary>
        private void MatchingLogistics_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // Opens the logistics setter modally on the snapshot of selected orders.
                WarehouseLogisticsSetter wls = new WarehouseLogisticsSetter(SelectDatas);
                wls.ShowDialog();
            }
        }
        private void WarehouseAddress_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // Unlike the logistics setter, this dialog gets the window that hosts this control
                // as its Owner.
                QuickWarehouseAddress qwa = new QuickWarehouseAddress(listView.GetSelectedItems<WarehouseOrder>()) { Owner = Window.GetWindow(this) };
                qwa.ShowDialog();
            }
        }
        /// <summary>
        /// 设置退件决定
        /// </summary>
        private void SetIsRefundp_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // The clicked menu item's Tag must be the text of a bool, because bool.Parse
                // throws on anything else. "True" maps to Re_shipment and "False" maps to Return,
                // and the result goes to every selected order.
                bool flag = bool.Parse(((MenuItem)e.OriginalSource).Tag.ToString());
                UndeliverableDecision value = flag ? UndeliverableDecision.Re_shipment : UndeliverableDecision.Return;
                foreach (var data in SelectDatas)
                    data.IsRefund = value;
            }
        }
        /// <summary>
        /// 设置上门取件
        /// </summary>
        private void SetIsPickup_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // The Tag is converted to a PickupType, with PickupType.None passed as the
                // fallback. Each selected order gets the same value.
                PickupType type = ((MenuItem)e.OriginalSource).Tag.ToEmun<PickupType>(PickupType.None);
                foreach (var data in SelectDatas)
                    data.PickupType = type;
            }
        }
        /// <summary>
        /// 设置国内运单号
        /// </summary>
        private void SetDomesticTrackingNo_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                string trackingNo = string.Empty;
                // If the dialog returns false, the orders are left unchanged. Otherwise the one
                // entered string, even an empty one, is written to every selected order.
                if (InputDialog.ShowInputDialog(lang.WarehouseOrderInputDomesticTrackingNo, ref trackingNo))
                    foreach (var data in listView.SelectedItems.Cast<WarehouseOrder>().ToArray())
                        data.DomesticTrackingNo = trackingNo;
            }
        }
        /// <summary>
        /// 设置国内物流公司
        /// </summary>
        private void SetWlbDomesticLogisticse_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // Each menu item's Header holds the WlbDomesticLogistics object itself, which is
                // why it can be cast back here.
                WlbDomesticLogistics company = (WlbDomesticLogistics)((MenuItem)e.OriginalSource).Header;
                string message = string.Empty;
                // An Id of -1 writes both the company Id and the Code. Any other company writes
                // only the Code, and each order keeps its existing DomesticLogisticsCompanyId.
                if (company.Id == -1)
                {
                    foreach (var data in listView.SelectedItems.Cast<WarehouseOrder>().ToArray())
                    {
                        data.DomesticLogisticsCompanyId = company.Id;
                        data.DomesticLogisticsCompany = company.Code;
                    }
                }
                else
                {
                    foreach (var data in listView.SelectedItems.Cast<WarehouseOrder>().ToArray())
                    {
                        data.DomesticLogisticsCompany = company.Code;
                    }
                }
            }
        }


        /// <summary>
        /// 设置产品类别英文名称
        /// </summary>
        private void SetCategoryEnDesc_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                string content = string.Empty;
                // The entered text replaces CategoryEnDesc on every declared product of every
                // selected order, not only on the first product.
                if (InputDialog.ShowInputDialog(lang.WarehouseOrderInputDeclareProductCategoryEnDesc, ref content))
                    foreach (var order in listView.GetSelectedItems<WarehouseOrder>())
                    {
                        foreach (var product in order.DeclareProducts)
                            product.CategoryEnDesc = content;
                    }
            }
        }
        /// <summary>
        /// 设置产品类别中文名称
        /// </summary>
        private void SetCategoryCnDesc_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                string content = string.Empty;
                if (InputDialog.ShowInputDialog(lang.WarehouseOrderInputDeclareProductCategoryCnDesc, ref content))
                    foreach (var order in listView.GetSelectedItems<WarehouseOrder>())
                    {
                        foreach (var product in order.DeclareProducts)
                            product.CategoryCnDesc = content;
                    }
            }
        }
        /// <summary>
        /// 设置是否含电池
        /// </summary>
        private void SetContainsBattery_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // The nullable result shows which button was chosen: null leaves every product
                // unchanged, while yes or no writes true or false to every declared product of the
                // selected orders.
                bool? flag = MessageBoxHelper.ConfirmYesNoCancel(lang.WarehouseOrderIsContainsBattery);
                if (flag.HasValue)
                    foreach (var order in listView.GetSelectedItems<WarehouseOrder>())
                    {
                        foreach (var product in order.DeclareProducts)
                            product.IsContainsBattery = flag.Value;
                    }
            }
        }
        /// <summary>
        /// 含纯电池
        /// </summary>
        private void SetOnlyBattery_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelect())
            {
                // Same three-way confirm pattern as the battery flag, applied to IsOnlyBattery.
                bool? nullable = MessageBoxHelper.ConfirmYesNoCancel("是否包含纯电池？");
                if (nullable.HasValue)
                    foreach (WarehouseOrder warehouseOrder in this.listView.GetSelectedItems<WarehouseOrder>())
                    {
                        foreach (DeclareProduct declareProduct in warehouseOrder.DeclareProducts)
                            declareProduct.IsOnlyBattery = nullable.Value;
                    }
            }
        }

        /// <summary>
        /// 含化妆品(非液体)
        /// </summary>
        private void SetAneroidMarkup_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelect())
            {
                // Same confirm pattern, writing IsAneroidMarkup on every declared product.
                bool? nullable = MessageBoxHelper.ConfirmYesNoCancel("是否包含化妆品(非液体)？");
                if (nullable.HasValue)
                    foreach (WarehouseOrder warehouseOrder in this.listView.GetSelectedItems<WarehouseOrder>())
                    {
                        foreach (DeclareProduct declareProduct in warehouseOrder.DeclareProducts)
                            declareProduct.IsAneroidMarkup = nullable.Value;
                    }
            }
        }

        /// <summary>
        /// 含特货
        /// </summary>
        private void SetSpecialGoods_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelect())
            {
                // Same confirm pattern, writing ContainsSpecialGoods on every declared product.
                bool? nullable = MessageBoxHelper.ConfirmYesNoCancel("是否包含特货？");
                if (nullable.HasValue)
                    foreach (WarehouseOrder warehouseOrder in this.listView.GetSelectedItems<WarehouseOrder>())
                    {
                        foreach (DeclareProduct declareProduct in warehouseOrder.DeclareProducts)
                            declareProduct.ContainsSpecialGoods = nullable.Value;
                    }
            }
        }

        /// <summary>
        /// 是易碎品
        /// </summary>
        private void SetBreakable_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelect())
            {
                // Same confirm pattern, writing IsBreakable on every declared product.
                bool? nullable = MessageBoxHelper.ConfirmYesNoCancel("是否包含易碎品？");
                if (nullable.HasValue)
                    foreach (WarehouseOrder warehouseOrder in this.listView.GetSelectedItems<WarehouseOrder>())
                    {
                        foreach (DeclareProduct declareProduct in warehouseOrder.DeclareProducts)
                            declareProduct.IsBreakable = nullable.Value;
                    }
            }
        }
        /// <summary>
        /// 设置海关编码
        /// </summary>
        private void SetHsCode_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelect())
            {
                string text = string.Empty;
                // The entered customs code replaces HsCode on every declared product of the
                // selected orders; false from the dialog changes nothing.
                if (InputDialog.ShowInputDialog("请输入海关编码", ref text))
                {
                    foreach (WarehouseOrder warehouseOrder in this.listView.GetSelectedItems<WarehouseOrder>())
                    {
                        foreach (DeclareProduct declareProduct in warehouseOrder.DeclareProducts)
                            declareProduct.HsCode = text;
                    }
                }
            }
        }
        /// <summary>
        /// 批量调整产品数量
        /// </summary>
        private void SetProductNum_Click(object sender, RoutedEventArgs e)
        {
            // The adjustment mode comes from the CommandParameter of the clicked menu item. There
            // is no CheckIsSelect here, so with nothing selected the dialog still opens and the
            // loop then changes nothing.
            AdjustWay adjustWay = AdjustHelper.GetAdjustWay(((System.Windows.Input.ICommandSource)e.OriginalSource).CommandParameter);
            double num = 0.0;
            // The prompt title is built by inserting the adjustment mode's title into the
            // localized format string.
            if (InputDialog.ShowInputDialog(string.Format(lang.InputAdjustProductNumTitle, AdjustHelper.GetAdjustWayTitle(adjustWay)), ref num))
            {
                foreach (WarehouseOrder warehouseOrder in this.listView.GetSelectedItems<WarehouseOrder>())
                {
                    foreach (DeclareProduct declareProduct in warehouseOrder.DeclareProducts)
                        declareProduct.ProductNum = (int)AdjustHelper.Calc(new Nullable<decimal>((decimal)declareProduct.ProductNum), adjustWay, num).Value;
                }
            }
        }
        /// <summary>
        /// 批量调整申报价格
        /// </summary>
        private void SetProductDeclareAmount_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same mode lookup as the quantity adjustment and likewise runs without a
            // selection check.
            AdjustWay adjustWay = AdjustHelper.GetAdjustWay(((System.Windows.Input.ICommandSource)e.OriginalSource).CommandParameter);
            double item = 0.0;
            if (InputDialog.ShowInputDialog(string.Format(lang.InputAdjustDeclarePriceTitle, AdjustHelper.GetAdjustWayTitle(adjustWay)), ref item))
            {
                foreach (WarehouseOrder warehouseOrder in this.listView.GetSelectedItems<WarehouseOrder>())
                {
                    foreach (DeclareProduct declareProduct in warehouseOrder.DeclareProducts)
                        declareProduct.ProductDeclareAmount = AdjustHelper.Calc(declareProduct.ProductDeclareAmount, adjustWay, item, 2).Value;
                }
            }
        }
        /// <summary>
        /// 批量调整申报重量
        /// </summary>
        private void SetProductWeight_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as the declared-amount adjustment, applied to each product's declared
            // weight.
            AdjustWay adjustWay = AdjustHelper.GetAdjustWay(((System.Windows.Input.ICommandSource)e.OriginalSource).CommandParameter);
            double item = 0.0;
            if (InputDialog.ShowInputDialog(string.Format(lang.InputAdjustDeclareWeightTitle, AdjustHelper.GetAdjustWayTitle(adjustWay)), ref item))
            {
                foreach (WarehouseOrder warehouseOrder in this.listView.GetSelectedItems<WarehouseOrder>())
                {
                    foreach (DeclareProduct declareProduct in warehouseOrder.DeclareProducts)
                        declareProduct.ProductWeight = AdjustHelper.Calc(declareProduct.ProductWeight, adjustWay, item, 2).Value;
                }
            }
        }
        private void SetDefault_Click(object sender, RoutedEventArgs e)
        {
            // Delegates entirely to the view model; no selection is needed.
            ViewModels.SetDefaultItem();
        }
        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            // Works on every order in Datas, not only the selected ones. Only orders currently
            // Submited are switched back to NoSubmit, and other statuses stay as they are.
            if (ViewModels.Datas != null && MessageBoxHelper.Confirm("确定将所有已提交订单改为未提交状态？"))
            {
                foreach (var data in ViewModels.Datas)
                    if (data.SubmitStatus == WarehouseSubmitStatus.Submited)
                        data.SubmitStatus = WarehouseSubmitStatus.NoSubmit;
            }
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation shows the selected count. Every selected order is then set to
            // NoSubmit, whatever its current status.
            if (CheckIsSelect() && MessageBoxHelper.Confirm(string.Format("确定选中项（共选中 <b>{0}</b> 项）改为未提交状态？", listView.SelectedItems.Count)))
            {
                foreach (var data in SelectDatas)
                    data.SubmitStatus = WarehouseSubmitStatus.NoSubmit;
            }
        }

        private void ResetSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of Reset_Click: every selected order is marked Submited, whatever its current
            // status.
            if (CheckIsSelect() && MessageBoxHelper.Confirm(string.Format("确定选中项（共选中 <b>{0}</b> 项）改为已提交状态？", listView.SelectedItems.Count)))
            {
                foreach (var data in SelectDatas)
                    data.SubmitStatus = WarehouseSubmitStatus.Submited;
            }
        }
        private void RemoveSelect_Click(object sender, RoutedEventArgs e)
        {
            // Removal goes through the view model, so the bound collection is changed there and
            // not in this control.
            if (CheckIsSelect() && MessageBoxHelper.Confirm(string.Format(Confirms.RemoveSelectFormat, listView.SelectedItems.Count)))
            {
                ViewModels.Remove(SelectDatas);
            }
        }
        private void RemoveSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Needs no selection; the view model decides which orders count as submitted.
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
                ViewModels.RemoveForSubmited();
        }
        /// <summary>
        /// 合并重复产品
        /// </summary>
        private void MergeProduct_Click(object sender, RoutedEventArgs e)
        {
            // Merges declared products that share an English name within the selected parcels,
            // after a yes/no confirmation.
            if (CheckIsSelect() && MessageBoxHelper.ConfirmYesNo("确定将选中包裹中相同英文品名的产品数据合并？"))
            {
                // The waiting state and its message are set before the background job starts.
                // DefaultCallBack clears the state when the job ends.
                ViewModels.IsWaiting = true;
                ViewModels.WaitMessage = "正在合并选中报关产品数据...";
                // SelectDatas is evaluated here, so the job works on the selection as it was at
                // the moment of the click.
                ThreadProxy.Execute(ViewModels.MergeProduct, SelectDatas, DefaultCallBack);
            }
        }
        private void RefreshAddress_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.ConfirmYesNo("确定刷新所有包裹的地址信息？"))
            {
                ViewModels.IsWaiting = true;
                // Runs for all parcels and sets no WaitMessage of its own, so WaitMessage keeps
                // whatever text it last held.
                ThreadProxy.Execute(ViewModels.LoadAllAddress, DefaultCallBack);
            }
        }
        /// <summary>
        /// Shared completion callback for the background jobs. It clears IsWaiting whether or not
        /// the job failed, and shows the error message only when one was reported.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            ViewModels.IsWaiting = false;
            if (result.HasError)
                MessageBoxHelper.ShowMessage(result.Error.Message);
        }
        #endregion



        #region 列表事件
        /// <summary>
        /// 列表选中事件
        /// </summary>
        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The view model sees a single order only when exactly one row is selected. Zero rows,
            // or two or more, set SelectedItem to null.
            if (listView.SelectedItems.Count == 1)
                ViewModels.SelectedItem = listView.SelectedItem as WarehouseOrder;
            else
                ViewModels.SelectedItem = null;
        }
        /// <summary>
        /// 全部指定物流方式
        /// </summary>
        private void MappingWaysForAll_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModels.Datas != null && ViewModels.Datas.Count > 0)
            {
                // Passes a copy of all orders as an array, whatever is selected.
                WarehouseLogisticsSetter wls = new WarehouseLogisticsSetter(ViewModels.Datas.ToArray());
                wls.ShowDialog();
            }
        }
        /// <summary>
        /// 未指定物流方式情况下指定物流方式
        /// </summary>
        private void MappingWaysForNotFilled_Click(object sender, RoutedEventArgs e)
        {
            // Keeps only the orders whose WarehouseCarrierService is null, empty or whitespace.
            // Datas must not be null here, because Where is called on it directly.
            var datas = ViewModels.Datas.Where(i => string.IsNullOrWhiteSpace(i.WarehouseCarrierService));
            // Count() runs the filter; when no order lacks a service, no dialog opens.
            if (datas != null && datas.Count() > 0)
            {
                WarehouseLogisticsSetter wls = new WarehouseLogisticsSetter(datas.ToArray());
                wls.ShowDialog();
            }
        }
        /// <summary>
        /// 拷贝订单号
        /// </summary>
        private void CopyOrderId_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // Trade order ids of the selection are joined with line breaks, in selection
                // order, and copied as one text block.
                List<long> txts = new List<long>();
                foreach (var data in SelectDatas)
                    txts.Add(data.TradeOrderId);
                ClipboardUtility.SetText(string.Join(Environment.NewLine, txts));
            }
        }

        private void CopyMessage_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelect())
            {
                // Copies each selected order's Message, one per line; a null message becomes an
                // empty line in the joined text.
                List<string> list = new List<string>();
                foreach (WarehouseOrder warehouseOrder in this.SelectDatas)
                    list.Add(warehouseOrder.Message);
                ClipboardUtility.SetText(string.Join(Environment.NewLine, list));
            }
        }
        /// <summary>
        /// 设置订单备注
        /// </summary>
        private void SetRemark_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelect())
            {
                string text = string.Empty;
                // The entered text replaces the local Remark on every selected order.
                if (InputDialog.ShowInputDialog("请输入本地备注", ref text))
                {
                    foreach (WarehouseOrder warehouseOrder in this.listView.GetSelectedItems<WarehouseOrder>())
                        warehouseOrder.Remark = text;
                }
            }
        }


        /// <summary>
        /// Copies each selected order's LocalRemark from the matching AliOrder into its Remark.
        /// </summary>
        private void SetRemarkForLocalRemark_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                var datas = listView.GetSelectedItems<WarehouseOrder>();
                for (int i = 0; i < datas.Length; i++)
                {
                    WarehouseOrder data = datas[i];
                    // The match is made on TradeOrderId against OrderID, and the first match wins.
                    // A selected order with no matching AliOrder keeps its current Remark.
                    AliOrder order = ViewModels.Orders.FirstOrDefault(o => data.TradeOrderId == o.OrderID);
                    if (order != null)
                    {
                        data.Remark = order.LocalRemark;
                    }
                }

            }
        }

        /// <summary>
        /// 设置手机/电话
        /// </summary>
        private void SwallowMobile_Click(object sender, RoutedEventArgs e)
        {
            // Fills in mobile numbers from the phone field, after confirmation.
            if (CheckIsSelect() && MessageBoxHelper.Confirm("确定将选中项中手机少于5位的收件人用电话填充?"))
            {
                foreach (var data in SelectDatas)
                {
                    // A mobile that is null, empty or shorter than 5 characters is replaced, so
                    // "1234" is overwritten and "12345" is kept. The phone value is copied as it
                    // is, even if it is itself empty.
                    if (string.IsNullOrEmpty(data.Receiver.Mobile) || data.Receiver.Mobile.Length < 5)
                        data.Receiver.Mobile = data.Receiver.Phone;
                }
            }
        }

        private void SwallowPhone_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of SwallowMobile_Click: a phone that is null, empty or under 5 characters is
            // replaced by the mobile value.
            if (CheckIsSelect() && MessageBoxHelper.Confirm("确定将选中项中电话少于5位的收件人用手机填充?"))
            {
                foreach (var data in SelectDatas)
                {
                    if (string.IsNullOrEmpty(data.Receiver.Phone) || data.Receiver.Phone.Length < 5)
                        data.Receiver.Phone = data.Receiver.Mobile;
                }
            }
        }


        /// <summary>
        /// Toggles the print-SKU option and, when it is turned on, tags the selected products'
        /// English names with their store codes.
        /// </summary>
        private void IsPrintSku_Click(object sender, RoutedEventArgs e)
        {
            // The checked state is flipped here in code before it is read, and the new state is
            // saved as its text form through the view model.
            isPrintSku.IsChecked = !isPrintSku.IsChecked;
            ViewModels.SavePrintSku(isPrintSku.IsChecked.ToString());
            // The setting is saved even if nothing is selected. In that case CheckIsSelect still
            // shows its message and no product is changed. Turning the option off removes no
            // suffix that was added earlier.
            if (CheckIsSelect() && isPrintSku.IsChecked)
            {
                var datas = listView.GetSelectedItems<WarehouseOrder>();
                foreach (var data in datas)
                {
                    foreach (var product in data.DeclareProducts)
                    {
                        // A product is changed only if it has a non-blank StoreCode that its
                        // CategoryEnDesc does not already contain, so repeated clicks do not stack
                        // suffixes. CategoryEnDesc must not be null once StoreCode is set.
                        if (!string.IsNullOrWhiteSpace(product.StoreCode) && !product.CategoryEnDesc.Contains(product.StoreCode))
                        {
                            if (!string.IsNullOrWhiteSpace(product.StoreCode))
                            {
                                // For example, "Shirt" with StoreCode "A12" becomes "Shirt(A12)".
                                product.CategoryEnDesc = product.CategoryEnDesc + "(" + product.StoreCode + ")";
                            }
                            else
                            {
                                product.CategoryEnDesc = product.CategoryEnDesc;
                            }
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// 优选渠道
        /// </summary>
        private void OptimalFreightChannels_Click(object sender, RoutedEventArgs e)
        {
            // Collects the channels of all selected orders into one list, keeping any that repeat
            // across orders. Orders with a null or empty channel list add nothing.
            List<LogisticsChannels> logisticsChannelsLst = new List<LogisticsChannels>();
            foreach (var data in SelectDatas)
            {
                if (data.Channels != null && data.Channels.Any())
                {
                    logisticsChannelsLst.AddRange(data.Channels);
                }
            }
            // The manager opens only when at least one channel was found. Otherwise, and also with
            // nothing selected, a message is shown.
            if (logisticsChannelsLst.Any())
            {
                LogisticsChannelManager lgc = new LogisticsChannelManager(logisticsChannelsLst);
                lgc.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("该包裹不存在任何符合条件的渠道配置,请重新配置优选后操作!");
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only true selects all rows; false or an unset state
            // clears the selection.
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
                return;
            }
            this.listView.UnselectAll();
        }




        #region 地址调整事件
        /// <summary>
        /// 提交记录链接单击事件
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's Tag holds its row's WarehouseOrder. Its shop and trade order id are
            // used to load the submit records into the view model.
            var data = (WarehouseOrder)(sender as System.Windows.Documents.Hyperlink).Tag;
            ViewModels.AliSubmitRecords = SubmitRecordBLL.Current.SelectSubmitRecordOrderID(data.CurrentShop, data.TradeOrderId);
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            // The config dialog is seeded from the current display columns, which
            // GetDisplayColumns also refreshes from the saved layout.
            GridViewConfig config = new GridViewConfig(new System.Collections.ObjectModel.ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetDisplayColumns())));
            config.Owner = Window.GetWindow(this);
            // Only a true dialog result saves the chosen columns and rebuilds the grid from them;
            // cancelling changes nothing.
            if (config.ShowDialog() == true)
            {
                //保存
                GridViewColumnConfig.Save(GridViewConfigKey, config.DisplayColumns);
                UpdateVeiwColumns(true);
            }
        }
        /// <summary>
        /// Resolves each saved column entry to a named column in this control through FindName, and
        /// applies its saved width and, when flagged, its filter range to the live column. Entries
        /// whose names resolve to no column are skipped. If nothing resolves, even when a layout
        /// was saved, the flag is reset and a fixed default list of 22 columns is returned instead.
        /// </summary>
        public  List<JSON.GTA.Controls.MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            List<JSON.GTA.Controls.MultiFonctionGridViewColumn> list = new List<JSON.GTA.Controls.MultiFonctionGridViewColumn>();
            var demoGridViewColumns = GridViewColumnConfig.Read(GridViewConfigKey);
            if (demoGridViewColumns != null && demoGridViewColumns.Length > 0)
            {
                foreach (var columnConfig in demoGridViewColumns)
                {
                    var column = this.FindName(columnConfig.Name) as JSON.GTA.Controls.MultiFonctionGridViewColumn;
                    if ((object)column != null)
                    {
                        column.Width = columnConfig.Width;
                        if (columnConfig.IsFilterRange)
                        {
                            column.FilterRange = columnConfig.FilterRange;
                        }
                        list.Add(column);
                    }
                }
                _isCustomDislpayColumn = true;
            }
            if (list.Count == 0)
            {
                _isCustomDislpayColumn = false;
                list.Add(IndexColumn);
                list.Add(OrderIdColumn);
                list.Add(ShopNameColumn);
                list.Add(LogisticsServiceColumn);
                list.Add(ReceiverNameColumn);
                list.Add(ReceiverCountryColumn);
                list.Add(StatusColumn);
                list.Add(MessageColumn);
                list.Add(CnTradeNameColumn);
                list.Add(EnTradeNameColumn);
                list.Add(ProductWeightColumn);
                list.Add(ProductDeclareAmountColumn);
                list.Add(QuantityColumn);
                list.Add(IsLithiumBatteryColumn);
                list.Add(IsPureBatteryColumn);
                list.Add(IsLiquidColumn);
                list.Add(IsFragileColumn);
                list.Add(HsCodeColumn);
                list.Add(CommentColumn);
                list.Add(ImageColumn);
                list.Add(ProductRecordColumn);
                list.Add(SumbitColumn);
            }
            return list;
        }
        /// <summary>
        /// With isRefresh false, the grid is rebuilt only while the default layout is in use, so a
        /// user-defined layout is left as it is.
        /// </summary>
        private void UpdateVeiwColumns(bool isRefresh)
        {
            if (isRefresh || !_isCustomDislpayColumn)
            {
                // Clearing first keeps the same column objects from being added twice when the
                // grid is rebuilt.
                gridView.Columns.Clear();
                // The selection column is always placed first and is never part of the
                // configurable list.
                gridView.Columns.Add(SelectColumn);
                foreach (var column in GetDisplayColumns())
                {
                    gridView.Columns.Add(column);
                }
            }
        }

        /// <summary>
        /// 选择物流
        /// </summary>
        private void Selectlogistcs_Click(object sender, EventArgs e)
        {
            // Opens the logistics setter only when exactly one row is selected. With several rows
            // selected, nothing happens and no message is shown.
            if (CheckIsSelect())
            {
                if (listView.SelectedItems.Count == 1)
                {
                    WarehouseLogisticsSetter wls = new WarehouseLogisticsSetter(listView.SelectedItems.Cast<WarehouseOrder>().ToArray());
                    wls.ShowDialog();
                }
            }
        }
        #endregion


        private void ContextMenuDisable_Opened(object sender, RoutedEventArgs e)
        {
            // Opening logic is delegated to CustomMenuItem so this menu behaves like the library's
            // other context menus.
            CustomMenuItem.ContextMenu_Opened(sender, e);
        }

        private void IsValidationWeight_Click(object sender, RoutedEventArgs e)
        {
            // Same manual toggle as the print-SKU option. The new state goes to the view model
            // first, then WriteConfig saves it.
            isValidationWeight.IsChecked = !isValidationWeight.IsChecked;
            ViewModels.IsRemindWeight = isValidationWeight.IsChecked;
            ViewModels.WriteConfig(ViewModels.IsRemindWeight);
        }
        /// <summary>
        /// Removes every whitespace character from the phone and mobile of each selected receiver.
        /// </summary>
        private void EliminatePhone_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                foreach (var data in SelectDatas)
                {
                    if (!string.IsNullOrEmpty(data.Receiver.Phone))
                    {
                        // The pattern \s also covers tabs and line breaks, so "12 34\t56" becomes
                        // "123456". Null or empty values are skipped.
                        data.Receiver.Phone = Regex.Replace(data.Receiver.Phone, @"\s", "");
                    }
                    if (!string.IsNullOrEmpty(data.Receiver.Mobile))
                    {
                        data.Receiver.Mobile = Regex.Replace(data.Receiver.Mobile, @"\s", "");
                    }

                }
            }
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the text to copy and must not be null, because ToString is
            // called on it. A confirmation is shown after copying.
            ClipboardUtility.SetText((sender as ImageButton).Tag.ToString());
            MessageBoxHelper.ShowMessage("复制成功");
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Closing logic is delegated to CustomMenuItem, the counterpart of
            // ContextMenuDisable_Opened.
            CustomMenuItem.ContextMenu_Closed(sender, e);
        }
    }
}

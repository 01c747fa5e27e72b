/*
 * Shows a dialog where the user picks shops, order states and a creation-date range for
 * downloading Ali orders, with the persisted MSDownloadOrderSetting.Current instance as its data
 * context. The constructor fills the lists and restores the saved shop selection.
 * statusKind_SelectionChanged and cmbTimeType_SelectionChanged keep the status list and date
 * fields in step with the chosen modes. OK_Click checks the input, writes ShopIds and StatusList
 * back to the setting, saves it and closes with DialogResult true. After the dialog returns,
 * callers read SetShop, SelectedStatusList, the date properties and the checkbox flags.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 下载订单窗体
    /// </summary>
    public partial class MSDownloadOrder : BaseWindow
    {

        /// <summary>
        /// 属性变化事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 触发变化
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising the event when no handler is subscribed, which would
            // otherwise throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 下载订单设置构造
        /// </summary>
        public MSDownloadOrder(MSOrderBLL orderBLL)
        {
            InitializeComponent();
            // In single-shop mode the shop group is hidden and its row shrinks to zero height, and
            // Shops and the list source are left unset. They are filled only in multi-shop mode.
            if (GTASetting.Current.AliShopModelValue == GTA.BLL.AliShopModelType.Single)
            {
                groupShop.Visibility = Visibility.Collapsed;
                rowShops.Height = new GridLength(0);
            }
            else
            {
                Shops = orderBLL.Shops;
                downloadShop.ItemsSource = orderBLL.Shops;
            }
            this.statusKind.ItemsSource = Enum.GetValues(typeof(MSDownloadOrderStatusKind));
            // IN_CANCEL starts in this list. statusKind_SelectionChanged removes it when the kind
            // is not Assign and appends it again when it is.
            this.orderStatus.ItemsSource = StatesList = new ObservableCollection<AliOrderState>() { AliOrderState.PLACE_ORDER_SUCCESS, AliOrderState.WAIT_SELLER_SEND_GOODS, AliOrderState.WAIT_SELLER_EXAMINE_MONEY, AliOrderState.SELLER_PART_SEND_GOODS, AliOrderState.WAIT_BUYER_ACCEPT_GOODS, AliOrderState.FUND_PROCESSING, AliOrderState.RISK_CONTROL, AliOrderState.IN_CANCEL, AliOrderState.FINISH, AliOrderState.IN_FROZEN, AliOrderState.IN_ISSUE };
            this.cmbTimeType.ItemsSource = new DownloadDateTimeRangKind[] { DownloadDateTimeRangKind.ADays, DownloadDateTimeRangKind.ThreeDays, DownloadDateTimeRangKind.AWeek, DownloadDateTimeRangKind.AMonths, DownloadDateTimeRangKind.Custom };
            // The pickers do not display dates earlier than six months before the moment the
            // dialog opens.
            startTime.DisplayDateStart = DateTime.Now.AddMonths(-6);
            endTime.DisplayDateStart = DateTime.Now.AddMonths(-6);
            // The shared setting instance becomes the data context, so the window's bindings work
            // against the saved values.
            this.DataContext = MSDownloadOrderSetting.Current;
            // setSelectShop must run first, because it fills SetShop from the saved ShopIds that
            // the next line selects.
            setSelectShop();
            downloadShop.SelectedItems = SetShop;
        }

        /// <summary>
        /// 设置选中shop
        /// </summary>
        private void setSelectShop()
        {
            // Saved ids with no matching associated shop are skipped. A null ShopIds yields an
            // empty array.
            IList<OnlineShop> Shops = new List<OnlineShop>();
            if (MSDownloadOrderSetting.Current.ShopIds != null)
            {
                foreach (var shopId in MSDownloadOrderSetting.Current.ShopIds)
                {
                    var shop = AppContext.AssociatedShops.FirstOrDefault(s => s.ShopId == shopId);
                    if (shop != null)
                        Shops.Add(shop);
                }
            }
            SetShop = Shops.ToArray();
        }

        /// <summary>
        /// 选择的店铺
        /// </summary>
        public OnlineShop[] AliShops
        {
            // Rebuilt on every read: only Ali shops flagged IsDisplay, kept in AssociatedShops
            // order.
            get
            {
                List<OnlineShop> Shops = new List<OnlineShop>();
                foreach (var item in AppContext.AssociatedShops)
                {
                    if (item.ShopType == ShopType.Ali && item.IsDisplay)
                        Shops.Add(item);
                }
                return Shops.ToArray();
            }
        }

        /// <summary>
        /// 订单状态
        /// </summary>
        public AliOrderState[] SelectedStatusList
        {
            get
            {
                // In All mode this returns a one-element array holding the enum's default (zero)
                // value instead of the saved list.
                if (MSDownloadOrderSetting.Current.StatusKind == MSDownloadOrderStatusKind.All)
                    return new AliOrderState[1];
                return MSDownloadOrderSetting.Current.StatusList;
            }
        }

        /// <summary>
        /// 选择的店铺
        /// </summary>
        public OnlineShop[] SetShop { get; set; }

        /// <summary>
        /// 交易创建时间
        /// </summary>
        DateTime? _startCreateDate = null;

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartCreateDate
        {
            get
            {
                // The start picker's value wins only when the range kind is Custom and a date is
                // picked. Otherwise the value stored by cmbTimeType_SelectionChanged is returned.
                if (cmbTimeType.SelectedItem is DownloadDateTimeRangKind && (DownloadDateTimeRangKind)cmbTimeType.SelectedItem == DownloadDateTimeRangKind.Custom)
                {
                    if (startTime.SelectedDateTime != null)
                        return startTime.SelectedDateTime;
                }

                return _startCreateDate;
            }
            set
            {
                if (_startCreateDate != value)
                {
                    _startCreateDate = value;
                }
            }
        }

        /// <summary>
        /// 交易创建时间
        /// </summary>
        DateTime? _endCreateDate = null;

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndCreateDate
        {
            get
            {
                // Unlike the start date, the end picker's value is returned whenever it is set,
                // whatever range kind is selected. Otherwise the stored value is returned.
                if (endTime.SelectedDateTime != null)
                    return endTime.SelectedDateTime;
                return _endCreateDate;
            }
            set
            {
                if (_endCreateDate != value)
                {
                    _endCreateDate = value;
                }
            }
        }

        /// <summary>
        /// 订单状态
        /// </summary>
        ObservableCollection<AliOrderState> _statesList;

        /// <summary>
        /// 订单状态
        /// </summary>
        public ObservableCollection<AliOrderState> StatesList
        {
            get { return _statesList; }
            set
            {
                if (_statesList != value)
                {
                    _statesList = value;

                    // Raises the change notification only when a different collection is assigned.
                    this.OnPropertyChanged("StatesList");
                }
            }
        }

        /// <summary>
        /// 同步消息数
        /// </summary>
        public bool IsSyncMsgCount
        {
            // Always false, whatever the setting's IsSyncMsgCount holds.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 下载物流信息
        /// </summary>
        public bool IsLogistics
        {
            // Always true, whatever the setting's IsLogistics holds.
            get { return true; }
        }

        /// <summary>
        /// 下载订单备注
        /// </summary>
        public bool IsOrderRemark
        {
            get { return checkIsOrderRemark.IsChecked == true; }
        }

        /// <summary>
        /// 更新库存
        /// </summary>
        public bool IsInventory
        {
            get { return checkIsInventory.IsChecked == true; }
        }

        /// <summary>
        /// 店铺列表
        /// </summary>
        OnlineShop[] Shops;

        #region Method

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Single-shop mode always downloads for the current shop. Otherwise the list's
            // selected items are used.
            if (GTASetting.Current.AliShopModelValue == GTA.BLL.AliShopModelType.Single)
                SetShop = new OnlineShop[] { AppContext.CurrentShop };
            else
                SetShop = ((ListBox)downloadShop).SelectedItems.Cast<OnlineShop>().ToArray();
            // In Assign mode an empty status selection shows a message and returns before the shop
            // check, so nothing is saved.
            if (MSDownloadOrderSetting.Current.StatusKind == MSDownloadOrderStatusKind.Assign)
            {
                if (this.orderStatus.SelectedItems.Count == 0)
                {
                    MessageBoxHelper.ShowDialogMessage(Lang.MustSelectedOrderStatus);
                    return;
                }
                else
                {
                    MSDownloadOrderSetting.Current.StatusList = this.orderStatus.SelectedItems.Cast<AliOrderState>().ToArray();
                }
            }
            // StatusList may already be updated in memory at this point. It is saved, and the
            // dialog closed, only when at least one shop is chosen.
            if (SetShop.Length > 0)
            {
                MSDownloadOrderSetting.Current.ShopIds = SetShop.Select(s => s.ShopId).ToArray();
                MSDownloadOrderSetting.Current.Save();

                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请至少选择一个店铺操作！");
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// 选择换
        /// </summary>
        private void statusKind_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The branch is chosen from the setting's StatusKind, not from the combo's selected
            // item.
            if (MSDownloadOrderSetting.Current.StatusKind == MSDownloadOrderStatusKind.Assign)
            {
                // IN_CANCEL is appended at the end of the list if it is absent, so it is offered
                // in Assign mode.
                if (StatesList.WhereForThread(s => s == AliOrderState.IN_CANCEL).Length == 0)
                    StatesList.AddForThread(AliOrderState.IN_CANCEL);

                // Replaces the list selection with the saved StatusList, so states chosen earlier
                // reappear.
                orderStatus.SelectedItems.Clear();
                foreach (var status in MSDownloadOrderSetting.Current.StatusList)
                {
                    orderStatus.SelectedItems.Add(status);
                }

                orderStatus.IsEnabled = true;
            }
            else
            {
                // Removing IN_CANCEL here means it is not shown while the kind is All.
                StatesList.RemoveForThread(x => x == AliOrderState.IN_CANCEL);

                // When exactly one item left the combo, meaning a real switch away from Assign,
                // the current selection is kept in StatusList before clearing. Switching back then
                // restores it.
                if (e.RemovedItems.Count == 1)
                {
                    MSDownloadOrderSetting.Current.StatusList = orderStatus.SelectedItems.Cast<AliOrderState>().ToArray();
                    orderStatus.SelectedItems.Clear();
                }
                orderStatus.IsEnabled = false;
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxAll_Click(object sender, RoutedEventArgs e)
        {
            orderStatus.SelectAll();
        }

        /// <summary>
        /// 反选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxReverse_Click(object sender, RoutedEventArgs e)
        {
            // Toggles each item's selection. Selected states become unselected and the rest become
            // selected.
            foreach (var item in orderStatus.Items)
            {
                if (orderStatus.SelectedItems.Contains(item))
                {
                    orderStatus.SelectedItems.Remove(item);
                }
                else
                {
                    orderStatus.SelectedItems.Add(item);
                }
            }
        }

        /// <summary>
        /// 物流规则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Ali logistics-rule editor modally. Its result is not used here.
            var x = new ChannelRule(ShopType.Ali, null, false, null);
            x.ShowDialog();
        }
        #endregion

        private void SelectAllShop_Click(object sender, RoutedEventArgs e)
        {
            ((ListBox)downloadShop).SelectAll();
        }

        /// <summary>
        /// Inverts the shop selection by ShopId over the current source. For example, with A, B and
        /// C shown and A selected, B and C become selected.
        /// </summary>
        private void USelectAllShop_Click(object sender, RoutedEventArgs e)
        {
            var preData = downloadShop.SelectedItems.Cast<OnlineShop>();
            var nowData = ((ItemsControl)downloadShop).ItemsSource.Cast<OnlineShop>();
            downloadShop.SelectedItems = nowData.Where(i => !preData.Contains(s => s.ShopId == i.ShopId));
        }

        /// <summary>
        /// Every text change reruns the search immediately.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            Search();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // Runs the same search as typing does.
            Search();
        }

        /// <summary>
        /// 搜索
        /// </summary>
        private void Search()
        {
            // With text, the list becomes the currently selected shops followed by matches, so
            // selections stay visible. Without text, the full list and the earlier selection are
            // restored.
            var txtS = textBack.Text;
            var selectItems = this.downloadShop.SelectedItems?.Cast<OnlineShop>();
            if (!string.IsNullOrWhiteSpace(txtS))
            {
                List<OnlineShop> searchShops = new List<OnlineShop>();
                if (selectItems != null)
                    searchShops.AddRange(selectItems);
                foreach (var item in this.Shops)
                {
                    // Because && binds tighter than ||, an identity match is added even when
                    // already present. Nickname matches are added only if new, and DistinctBy on
                    // ShopId removes the duplicates. Matching uses case-sensitive substring tests.
                    if (!searchShops.Contains(s => s.ShopId == item.ShopId)
                        && item.Nickname.Contains(txtS)
                        || item.ShopIdentity.Contains(txtS)
                       )
                    {
                        searchShops.Add(item);
                    }
                }
                ((ItemsControl)downloadShop).ItemsSource = searchShops.DistinctBy(o => o.ShopId);
            }
            else
            {
                ((ItemsControl)downloadShop).ItemsSource = Shops;
                // The selection captured before swapping the source is applied again to the full
                // list.
                if (selectItems != null)
                    downloadShop.SelectedItems = selectItems;
            }
        }


        private void txtSearch_TextChanged(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Selections that are not DownloadDateTimeRangKind values are ignored.
        /// </summary>
        private void cmbTimeType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(((ComboBox)sender).SelectedItem is DownloadDateTimeRangKind))
                return;

            switch ((DownloadDateTimeRangKind)((ComboBox)sender).SelectedItem)
            {
                // Preset ranges hide the date pickers and set the start to now minus a fixed span
                // with no end. For example, ThreeDays chosen at 10:00 sets the start to 10:00
                // three days earlier.
                case DownloadDateTimeRangKind.ADays:
                    datePart.Visibility = Visibility.Collapsed;
                    StartCreateDate = DateTime.Now.AddDays(-1);
                    EndCreateDate = null;
                    break;
                case DownloadDateTimeRangKind.ThreeDays:
                    datePart.Visibility = Visibility.Collapsed;
                    StartCreateDate = DateTime.Now.AddDays(-3);
                    EndCreateDate = null;
                    break;
                case DownloadDateTimeRangKind.AWeek:
                    datePart.Visibility = Visibility.Collapsed;
                    StartCreateDate = DateTime.Now.AddDays(-7);
                    EndCreateDate = null;
                    break;
                case DownloadDateTimeRangKind.AMonths:
                    datePart.Visibility = Visibility.Collapsed;
                    // This uses a fixed 30 days, not a calendar month.
                    StartCreateDate = DateTime.Now.AddDays(-30);
                    EndCreateDate = null;
                    break;
                // Custom shows the pickers and copies their current values, which may be null.
                case DownloadDateTimeRangKind.Custom:
                    datePart.Visibility = Visibility.Visible;
                    StartCreateDate = startTime.SelectedDateTime;
                    EndCreateDate = endTime.SelectedDateTime;
                    break;
                default:
                    break;
            }
        }

        private void CreateExamine_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Ali review-rule editor modally. Its result is not used here.
            var addRule = new AddExamineRule(ShopType.Ali, null, false);

            addRule.ShowDialog();
        }
    }
}

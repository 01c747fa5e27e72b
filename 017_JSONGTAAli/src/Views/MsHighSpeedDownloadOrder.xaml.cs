/*
 * Collects the shop selection and order-download options for one of two uses, chosen by which
 * constructor built the window. The MSOrderBLL constructor runs a download: it reads its starting
 * state from the persisted MSHighSpeedDownloadOrderSetting.Current, and OK_Click saves the chosen
 * shop ids back to the file. The settings-view constructor edits a supplied
 * MSHighSpeedDownloadOrderSettingViews instead, and it writes the chosen range and dates into that
 * object. The "确定" caption that constructor sets on the OK button is how OK_Click tells the two
 * modes apart. The time-range combo box, the rbnHignOrder list and the two date pickers clear each
 * other's selections, so only one range source is active at once.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ComboBox = System.Windows.Controls.ComboBox;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MsHighSpeedDownloadOrder.xaml 的交互逻辑
    /// </summary>
    public partial class MsHighSpeedDownloadOrder : BaseWindow
    {
        /// <summary>
        /// Full shop list that Search filters against and restores when the keyword is blank; it
        /// stays unassigned when the first constructor runs in Web shop mode.
        /// </summary>
        OnlineShop[] Shops;
        #region private fields
        /// <summary>
        /// Fallback range bounds; a preset in the combo box sets them, and the StartCreateDate and
        /// EndCreateDate getters return them when the pickers give no value.
        /// </summary>
        private DateTime? _startCreateDate;
        private DateTime? _endCreateDate;
        #endregion

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性改变通知
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // Copying to a local is not done, so the handler is read twice; raising does nothing
            // when no one has subscribed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 初始化订单下载
        /// </summary>
        public MsHighSpeedDownloadOrder(MSOrderBLL orderBLL)
        {
            this.InitializeComponent();
            // In Web mode the shop picker is hidden and its grid row shrunk to zero height,
            // because OK_Click then uses only AppContext.CurrentShop.
            if (GTASetting.Current.AliShopModelValue == AliShopModelType.Web)
            {
                groupShop.Visibility = Visibility.Collapsed;
                rowShops.Height = new GridLength(0.0);
            }
            else
            {
                this.Shops = orderBLL.Shops;
                downloadShop.ItemsSource = orderBLL.Shops;
            }
            this.cmbTimeType.ItemsSource = new[] { 
                DownloadDateTimeRangKind.ADays, 
                DownloadDateTimeRangKind.ThreeDays, 
                DownloadDateTimeRangKind.AWeek, 
                DownloadDateTimeRangKind.AMonths,
                DownloadDateTimeRangKind.Custom
            };
            // Bindings in this mode go to the shared persisted settings object, so values edited
            // through bindings change that singleton directly.
            this.DataContext = MSHighSpeedDownloadOrderSetting.Current;
            // Builds SetShop from the saved shop ids and then preselects it, so the last saved
            // choice reappears when the window opens.
            setSelectShop();
            downloadShop.SelectedItems = SetShop;
            // Both pickers get a display start six months before the moment the window opens.
            startTime.DisplayDateStart = DateTime.Now.AddMonths(-6);
            endTime.DisplayDateStart = DateTime.Now.AddMonths(-6);
        }

        /// <summary>
        /// 下载配置
        /// </summary>
        public MSHighSpeedDownloadOrderSettingViews Setting { get; set; }

        public MsHighSpeedDownloadOrder(MSHighSpeedDownloadOrderSettingViews setting)
        {
            this.InitializeComponent();
            Setting = setting;
            // This caption is the marker OK_Click checks to choose the settings-edit branch
            // instead of the download branch.
            OK.Content = "确定";
            this.cmbTimeType.ItemsSource = new[] { 
            DownloadDateTimeRangKind.ADays, 
            DownloadDateTimeRangKind.ThreeDays, 
            DownloadDateTimeRangKind.AWeek, 
            DownloadDateTimeRangKind.AMonths,
            DownloadDateTimeRangKind.Custom
        };
            // AliShops builds a new filtered array on every access, so Shops and ItemsSource hold
            // the list as it was here.
            this.Shops = this.AliShops;
            this.downloadShop.ItemsSource = this.AliShops;
            this.DataContext = this.Setting;
            IList<OnlineShop> list = new List<OnlineShop>();
            // A null ShopIds in the settings means no choice has been stored yet, so every visible
            // Ali shop is preselected; saved ids are matched against all associated shops, and ids
            // with no match are dropped.
            if (this.Setting.ShopIds != null)
            {
                foreach (long shopId in this.Setting.ShopIds)
                {
                    OnlineShop shop = AppContext.AssociatedShops.FirstOrDefault(s => s.ShopId == shopId);
                    if (shop != null) list.Add(shop);
                }
            }
            else
            {
                foreach (OnlineShop s in AliShops)
                {
                    list.Add(s);
                }
            }
            SetShop = list.ToArray();

            downloadShop.SelectedItems = SetShop;
            // Range controls are only set from the settings when a range kind was stored; with
            // None they are left untouched.
            if (Setting.DateTimeRangKind != DownloadDateTimeRangKind.None)
            {
                this.cmbTimeType.SelectedItem = Setting.DateTimeRangKind;
                this.cmbTimeType.Visibility = Visibility.Visible;
                // Only a Custom range has explicit dates to restore; the preset kinds are
                // recomputed relative to now by cmbTimeType_SelectionChanged when the selection is
                // made.
                if (Setting.DateTimeRangKind == DownloadDateTimeRangKind.Custom)
                {
                    startTime.SelectedDateTime = Setting.StartCreateDate;
                    endTime.SelectedDateTime = Setting.EndCreateDate;
                }
            }
        }
        /// <summary>
        /// 配置设置
        /// </summary>
        private void setSelectShop()
        {
            // Unlike the second constructor, a null ShopIds here leaves SetShop empty rather than
            // selecting all shops.
            IList<OnlineShop> list = new List<OnlineShop>();
            if (MSHighSpeedDownloadOrderSetting.Current.ShopIds != null)
            {
                foreach (var id in MSHighSpeedDownloadOrderSetting.Current.ShopIds)
                {
                    // The stored id is an int, and it is widened into a long local that the lambda
                    // compares against ShopId.
                    long shopId = id;
                    OnlineShop shop = AppContext.AssociatedShops.FirstOrDefault(s => s.ShopId == shopId);
                    if (shop != null) list.Add(shop);
                }
            }
            SetShop = list.ToArray();
        }
        /// <summary>
        /// 选项店铺信息
        /// </summary>
        public OnlineShop[] AliShops
        {
            get
            {
                List<OnlineShop> shops = new List<OnlineShop>();
                foreach (OnlineShop shop in AppContext.AssociatedShops)
                {
                    // Only Ali-type shops that are flagged for display are offered.
                    if (shop.ShopType == ShopType.Ali && shop.IsDisplay)
                    {
                        shops.Add(shop);
                    }
                }
                return shops.ToArray();
            }
        }
        /// <summary>
        /// 选择的订单状态列表
        /// </summary>
        public AliOrderState[] SelectedStatusList
        {
            get
            {
                // The FundsAlwaited status maps to RISK_CONTROL; every other status type returns a
                // one-element array that holds the enum's default value.
                if (MSHighSpeedDownloadOrderSetting.Current.StatusType == DownloadOrderTypeKind.FundsAlwaited) return new AliOrderState[] { AliOrderState.RISK_CONTROL };
                return new AliOrderState[1];
            }
        }
        /// <summary>
        /// 用于设置的店铺
        /// </summary>
        public OnlineShop[] SetShop { get; set; }

        /// <summary>
        /// 订单创建开始时间
        /// </summary>
        public DateTime? StartCreateDate
        {
            set
            {
                // Setters only store the value and raise no change notification.
                if (this._startCreateDate != value)
                {
                    this._startCreateDate = value;
                }
            }
            get
            {
                // The picker date wins only while Custom is selected and has a date; otherwise the
                // value a preset stored is returned, for example now minus three days for
                // ThreeDays.
                var type = cmbTimeType.SelectedItem as DownloadDateTimeRangKind?;
                if (type!=null&& type == DownloadDateTimeRangKind.Custom)
                {
                    if (startTime.SelectedDateTime != null)
                    {
                        return startTime.SelectedDateTime;
                    }
                }
                return _startCreateDate;
            }
        }

        /// <summary>
        /// 订单创建结束时间
        /// </summary>
        public DateTime? EndCreateDate
        {
            set
            {
                if (this._endCreateDate != value)
                {
                    this._endCreateDate = value;
                }
            }
            get
            {
                // Unlike the start getter, this does not check the range kind: any date in endTime
                // overrides the stored value. rbnHignOrder_SelectionChanged clears the picker for
                // that reason.
                if (endTime.SelectedDateTime != null)
                {
                    return endTime.SelectedDateTime;
                }
                return _endCreateDate;
            }
        }
        /// <summary>
        /// 同步两个平台消息差异数
        /// </summary>
        public bool IsSyncMsgCount
        {
            // Fixed values; these ignore the matching fields of the persisted settings.
            get { return false; }
        }
        /// <summary>
        /// 是否下载物流信息
        /// </summary>
        public bool IsLogistics
        {
            get { return true; }
        }

        /// <summary>
        /// 是否下载库存信息
        /// </summary>
        public bool IsInventory
        {
            get
            {
                // Comparing with true treats an unchecked or indeterminate (null) checkbox as
                // false.
                return this.checkIsInventory.IsChecked == true;
            }
        }
        /// <summary>
        /// 是否下载订单备注
        /// </summary>
        public bool IsOrderRemark
        {
            get
            {
                return this.checkIsOrderRemark.IsChecked == true;
            }
        }
        private ObservableCollection<AliOrderState> _statesList;
        public ObservableCollection<AliOrderState> StatesList
        {
            get
            {
                return _statesList;
            }
            set
            {
                if (_statesList != value)
                {
                    _statesList = value;
                    OnPropertyChanged("StatesList");
                }
            }
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Any caption other than the one the second constructor sets means download mode: the
            // shop ids are saved to disk and the dialog closes with true.
            if (OK.Content.ToString() != "确定")
            {
                if (GTASetting.Current.AliShopModelValue == AliShopModelType.Web)
                {
                    SetShop = new OnlineShop[] { AppContext.CurrentShop };
                }
                else
                {
                    SetShop = downloadShop.SelectedItems.Cast<OnlineShop>().ToArray();
                }
                // An empty selection keeps the dialog open with a prompt; nothing is saved in that
                // case.
                if (SetShop.Length > 0)
                {
                    MSHighSpeedDownloadOrderSetting.Current.ShopIds = SetShop.Select(s => s.ShopId).ToArray();
                    MSHighSpeedDownloadOrderSetting.Current.Save();
                    this.DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请至少选择一个店铺操作！");
                }
            }
            else
            {
                SetShop = downloadShop.SelectedItems.Cast<OnlineShop>().ToArray();
                if (SetShop.Length > 0)
                {
                    Setting.ShopIds = SetShop.Select(s => s.ShopId).ToArray();
                    // A selected rbnHignOrder item takes precedence over the combo box, and ToEmun
                    // falls back to None. The Custom dates are copied only in the combo path, so
                    // other kinds keep whatever dates the settings object already held.
                    if (rbnHignOrder.SelectedItem != null) Setting.DateTimeRangKind = rbnHignOrder.SelectedItem.ToEmun(DownloadDateTimeRangKind.None);
                    else if (cmbTimeType.SelectedItem != null)
                    {
                        Setting.DateTimeRangKind = cmbTimeType.SelectedItem.ToEmun(DownloadDateTimeRangKind.None);
                        if (Setting.DateTimeRangKind == DownloadDateTimeRangKind.Custom)
                        {
                            Setting.StartCreateDate = startTime.SelectedDateTime;
                            Setting.EndCreateDate = endTime.SelectedDateTime;
                        }
                    }
                    this.DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请至少选择一个店铺操作！");
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            ChannelRule view = new ChannelRule(ShopType.Ali, null, false, null);
            view.ShowDialog();
        }

        //连全选
        private void SelectAllShop_Click(object sender, RoutedEventArgs e)
        {
            this.downloadShop.SelectAll();
        }

        //连反选
        private void USelectAllShop_Click(object sender, RoutedEventArgs e)
        {
            var choose = downloadShop.SelectedItems.Cast<OnlineShop>();
            // Inverts the selection by ShopId rather than by reference: every listed shop whose id
            // is not currently selected becomes the new selection.
            downloadShop.SelectedItems = downloadShop.ItemsSource.Cast<OnlineShop>().Where(i => !choose.Contains(s => s.ShopId == i.ShopId));
        }

        private void cmbTimeType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each branch first clears rbnHignOrder. Its handler ignores index -1, so the two
            // handlers do not undo each other. A null selection, for example when rbnHignOrder
            // clears the combo box, changes nothing.
            var selected = (sender as ComboBox).SelectedItem as DownloadDateTimeRangKind?;
            if (selected != null)
                switch (selected)
                {
                    case DownloadDateTimeRangKind.ADays: rbnHignOrder.SelectedIndex = -1; datePart.Visibility = Visibility.Collapsed; StartCreateDate = DateTime.Now.AddDays(-1); EndCreateDate = null; break;
                    case DownloadDateTimeRangKind.ThreeDays: rbnHignOrder.SelectedIndex = -1; datePart.Visibility = Visibility.Collapsed; StartCreateDate = DateTime.Now.AddDays(-3); EndCreateDate = null; break;
                    case DownloadDateTimeRangKind.AWeek: rbnHignOrder.SelectedIndex = -1; datePart.Visibility = Visibility.Collapsed; StartCreateDate = DateTime.Now.AddDays(-7); EndCreateDate = null; break;
                    // AMonths is a fixed 30 days back from now, and it leaves the end open (null).
                    case DownloadDateTimeRangKind.AMonths: rbnHignOrder.SelectedIndex = -1; datePart.Visibility = Visibility.Collapsed; StartCreateDate = DateTime.Now.AddDays(-30); EndCreateDate = null; break;
                    // Custom copies whatever the pickers hold at this moment, which may be null
                    // until the user picks dates.
                    case DownloadDateTimeRangKind.Custom: rbnHignOrder.SelectedIndex = -1; datePart.Visibility = Visibility.Visible; StartCreateDate = startTime.SelectedDateTime; EndCreateDate = endTime.SelectedDateTime; break;
                }

        }

        /// <summary>
        /// 更多选项点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void More_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the range options selects the first rbnHignOrder item. That fires
            // rbnHignOrder_SelectionChanged, which clears the combo box and both pickers, so the
            // window falls back to that quick option.
            if (cmbTimeType.Visibility == Visibility.Visible)
            {
                cmbTimeType.Visibility = Visibility.Collapsed;
                datePart.Visibility = Visibility.Collapsed;
                rbnHignOrder.SelectedIndex = 0;
                cmbTimeType.SelectedItem = null;
            }
            else
            {
                cmbTimeType.Visibility = Visibility.Visible;
                // Re-showing the options brings back the date part only if Custom is still
                // selected.
                if (cmbTimeType.SelectedItem != null && (DownloadDateTimeRangKind)cmbTimeType.SelectedItem == DownloadDateTimeRangKind.Custom)
                {
                    datePart.Visibility = Visibility.Visible;
                }
            }
        }

        private void rbnHignOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check guards against cmbTimeType not yet being assigned when this handler
            // fires. Index -1 is the cleared state set by the combo handler, so it is ignored.
            if (cmbTimeType != null && rbnHignOrder.SelectedIndex > -1)
            {
                cmbTimeType.SelectedItem = null;
                datePart.Visibility = Visibility.Collapsed;
                startTime.SelectedDateTime = null;
                endTime.SelectedDateTime = null;
            }
        }


        /// <summary>
        /// 搜索店铺
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }
        /// <summary>
        /// 输入查询条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            Search();
        }
        private void Search()
        {
            // Shops that are currently selected are captured first and kept at the top of the
            // filtered list, so a search does not drop the selection.
            var keyword = textBack.Text;
            var selectedItems = downloadShop.SelectedItems;
            var c = selectedItems == null ? null : selectedItems.Cast<OnlineShop>();
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                var list = new List<OnlineShop>();
                if (c != null)
                {
                    list.AddRange(c);
                }
                foreach (var item in Shops)
                {
                    // Because && binds tighter than ||, a ShopIdentity match is added even when
                    // that shop is already in the list. DistinctBy on ShopId below removes those
                    // duplicates.
                    if (!list.Contains(s => s.ShopId == item.ShopId) && item.Nickname.Contains(keyword) || item.ShopIdentity.Contains(keyword))
                    {
                        list.Add(item);
                    }
                }

                downloadShop.ItemsSource = list.DistinctBy(O => O.ShopId);
            }
            else
            {
                // A blank or whitespace keyword restores the full list and reapplies the selection
                // captured before the change.
                downloadShop.ItemsSource = Shops;
                if (c != null)
                    downloadShop.SelectedItems = c;
            }
        }

        private void CreateExamine_Click(object sender, RoutedEventArgs e)
        {
            AddExamineRule examine = new AddExamineRule(ShopType.Ali, null, false);
            examine.ShowDialog();
        }
    }

    /// <summary>
    /// 订单下载设置
    /// </summary>
    [Serializable]
    public class MSHighSpeedDownloadOrderSetting
    {
        /// <summary>
        /// Key passed to AppUtility.GetSettingFileName to locate the binary settings file.
        /// </summary>
        public const string Key = "Ali.MsHighSpeedDownloadOrderSetting";

        private static MSHighSpeedDownloadOrderSetting _current;

        public static MSHighSpeedDownloadOrderSetting Current
        {
            // Lazily loads once and caches for the process. Any deserialization exception is
            // swallowed, and a missing or unreadable file falls back to the defaults set by the
            // private constructor.
            get
            {
                if (_current == null)
                {
                    try
                    {
                        _current = SerializeHelper.Deserialize<MSHighSpeedDownloadOrderSetting>(AppUtility.GetSettingFileName(Key), SerializeType.Binary);
                    }
                    catch
                    {
                    }
                    if (_current == null)
                    {
                        _current = new MSHighSpeedDownloadOrderSetting();
                    }
                }
                return _current;
            }
        }
        /// <summary>
        /// Defaults: only the current shop, no time range, all statuses, and no order remarks.
        /// </summary>
        private MSHighSpeedDownloadOrderSetting()
        {
            DateTimeRangKind = DownloadDateTimeRangKind.None;
            ShopIds = new int[] { AppContext.CurrentShop.ShopId };
            StatusType = DownloadOrderTypeKind.All;
            IsOrderRemark = false;
        }

        public void Save()
        {
            // Writes the whole object in binary form to the same file that Current reads, so later
            // windows start from these values.
            SerializeHelper.Serialize(this, AppUtility.GetSettingFileName(Key), SerializeType.Binary);
        }
        public int[] ShopIds { get; set; }
        public DownloadOrderTypeKind StatusType { get; set; }
        public DownloadDateTimeRangKind DateTimeRangKind { get; set; }

        /// <summary>
        /// 是否同步消息数
        /// </summary>
        public bool IsSyncMsgCount { get; set; }
        /// <summary>
        /// 是否下载物流信息
        /// </summary>
        public bool IsLogistics { get; set; }
        /// <summary>
        /// 是否下载库存信息
        /// </summary>
        public bool IsInventory { get; set; }

        /// <summary>
        /// 是否下载订单备注
        /// </summary>
        public bool IsOrderRemark { set; get; }
    }
}

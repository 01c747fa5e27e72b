/*
 * Edits one shop's order settings in a dialog bound to an OrderSettingViewModels built for that
 * shop. The constructor fills the combo boxes and then makes the view model the DataContext, and
 * every handler works on that same instance. Save asks the view model to save and closes with a
 * true result, while Cancel closes with false. Nested dialogs for owner countries and order
 * download settings write back only when confirmed, and two checkboxes ask for confirmation before
 * they can stay checked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 交易设置
    /// </summary>
    public partial class OrderSetting : BaseWindow
    {
        public OrderSetting(OnlineShop _shop)
        {
            InitializeComponent();
            comCallAndPhone.ItemsSource = Enum.GetValues(typeof(CallAndPhone));
            // Fixed arrays limit these combos to the listed values in this order, while the
            // Enum.GetValues sources show every member of their enum.
            comPayAmountSubmit.ItemsSource = new[] { PayAmountSubmit.All, PayAmountSubmit.Assign };
            cmbMergeType.ItemsSource = Enum.GetValues(typeof(AutoMergeType));
            cbxLogisticsShowType.ItemsSource= new[] { LogisticsShowType.Default, LogisticsShowType.Both,LogisticsShowType.Unique,LogisticsShowType.NoRepeat,LogisticsShowType.Disable };
            cbxOrderPictureSize.ItemsSource = Enum.GetValues(typeof(ProductPictureSize));
            cbxAutoArchive.ItemsSource = new[] { SeparateOrderTime.Day10, SeparateOrderTime.Month1, SeparateOrderTime.Month3, SeparateOrderTime.Month6, SeparateOrderTime.Year1, SeparateOrderTime.Year2, SeparateOrderTime.Year5 };
            var declareSetter = SettingBLL.CreateInstance().DeclareSetter;
            // If DeclareSetter is null, the null-conditional comparison is false and the pay panel
            // stays enabled; only the SBSEU declare way disables it.
            if (declareSetter?.DecalreEUWay == DeclareSetterInfo.DecalreTexedType.SBSEU)
            {
                spPay.IsEnabled = false;
            }
            // ViewModels must be assigned here because every handler below reads it.
            this.DataContext = ViewModels = new OrderSettingViewModels(_shop);
        }
        OrderSettingViewModels ViewModels;
        /// <summary>
        /// 保存方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            ViewModels.Save();
            // Setting DialogResult on a window opened with ShowDialog closes it and returns this
            // value to the caller.
            this.DialogResult = true;
        }
        /// <summary>
        /// 取消方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Canle_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        /// <summary>
        /// 点击当前超链接打开货主国家查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var search = new CountrySearch(ViewModels.CountryCodes);
            // The current codes seed the search dialog and are replaced only on a true result, so
            // cancelling keeps them.
            if (search.ShowDialog() == true)
                ViewModels.CountryCodes = search.Countrys;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox.IsChecked == true)
            {
                // If the user declines the warning that return-requested orders stay in their
                // state, the box is unchecked again, so it stays checked only after agreement.
                if (!MessageBoxHelper.ConfirmSecondsYes("提示", "勾选后买家申请退货订单停留在当前状态下，可能导致\r\n错误发货，是否勾选？", this, 3))
                    checkbox.IsChecked = false;
            }
        }
        private void CheckBox_Checked1(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox.IsChecked == true)
            {
                if (!MessageBoxHelper.ConfirmSecondsYes("提示", "勾选后冻结订单停留在当前状态下，可能导致货品损失，\r\n是否勾选？", this, 3))
                    checkbox.IsChecked = false;
            }
        }

        private void SyncOrderSetting_Click(object sender, RoutedEventArgs e)
        {
            // The dialog edits the value returned by Clone(), and its Setting replaces the stored
            // one only when the dialog returns true.
            var view = new MsHighSpeedDownloadOrder(ViewModels.ShopSetting.DownloadOrderSetting.Clone());
            view.Owner = Window.GetWindow(this);
            if (view.ShowDialog() == true)
            {
                this.ViewModels.ShopSetting.DownloadOrderSetting = view.Setting;
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The dialog opens only when there is no download setting or its ShopIds fail the
            // IsEmptyAndGreaterThanZero check.
            if (this.ViewModels.ShopSetting.DownloadOrderSetting == null || !this.ViewModels.ShopSetting.DownloadOrderSetting.ShopIds.IsEmptyAndGreaterThanZero())
            {
                var view = new MsHighSpeedDownloadOrder(ViewModels.ShopSetting.DownloadOrderSetting.Clone());
                view.Owner = Window.GetWindow(this);
                if (view.ShowDialog() == true)
                {
                    this.ViewModels.ShopSetting.DownloadOrderSetting = view.Setting;
                }
                else
                {
                    // On cancel, syncing is switched back off and the user is told that shops for
                    // automatic sync must be set, so sync is not left on without them.
                    ViewModels.ShopSetting.IsSyncOrder = false;
                    MessageBoxHelper.ShowMessage("需设置自动同步的店铺");
                }
            }
        }
    }
}

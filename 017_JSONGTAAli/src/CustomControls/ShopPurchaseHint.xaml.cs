/*
 * A banner that asks the user to buy the software for the current shop and hides itself once the
 * purchase is confirmed. On load it checks AppContext first and then the shop API. Refresh asks
 * the API again, Open opens the buy page, and Reset restarts the application after the user
 * confirms.
 */
namespace JSON.GTA.Ali.CustomControls
{
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using AppContext = JSON.GTA.AppContext;

    /// <summary>
    /// ShopPurchaseHint.xaml 的交互逻辑
    /// </summary>
    public partial class ShopPurchaseHint : UserControl
    {
        private const int MaxDiameter = 60;

        public ShopPurchaseHint()
            : base()
        {
            InitializeComponent();
            // Shows the current shop's identity so the user knows which account the purchase must
            // be made for.
            txtCnIdEntity.Text = "(店铺CN账号：" + AppContext.CurrentShop.ShopIdentity + ")";
        }

        /// <summary>
        /// 打开软件购买界面
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            ProcessHelper.OpenUri(AppContext.ServiceMarketBuyUrl);
        }

        /// <summary>
        /// 刷新按钮
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // A successful check only hides the banner; a false result leaves it as it is.
            if (ApiClient.GetShopClient().GetPurchase(AppContext.CurrentShop.ShopIdentity))
                this.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 进入窗口的时候 进行判断
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The || short-circuits, so the API is called only when AppContext does not already
            // report the shop as purchased.
            if (AppContext.CheckUpShopIsPurchase(AppContext.CurrentShop.ShopIdentity) || ApiClient.GetShopClient().GetPurchase(AppContext.CurrentShop.ShopIdentity))
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
                this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 重启软件
        /// </summary>
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.ConfirmYesNo("确定重启软件！"))
                AppUtility.Restart();
        }
    }
}

/*
 * A hint panel that hides itself once VerifyHelper.Verify passes for the Wish module, and
 * otherwise stays visible. It shows the assistant account name and has buttons to open a module
 * details dialog, re-run the check, or restart the application.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// ShopPurchaseHint.xaml 的交互逻辑
    /// </summary>
    public partial class ShopPurchaseHint : UserControl
    {
        #region Constructors

        public ShopPurchaseHint()
        {
            InitializeComponent();

            // The text is set once at construction, so a later change to AppContext.AccountName is
            // not shown.
            this.txtCnIdEntity.Text = "(助手账号：" + AppContext.AccountName + ")";
        }

        #endregion

        #region Event

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            var model = new ModuleDetails(new Guid("0e3917e9-90b0-4e00-8dcc-eb335f6a1650"), String.Empty);

            model.ShowDialog();
        }


        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Refresh can only hide the panel; a failed check leaves it visible as it was.
            if (VerifyHelper.Verify(Modules.Wish, true, true))
                this.Visibility = Visibility.Collapsed;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (VerifyHelper.Verify(Modules.Wish, true, true))
                this.Visibility = Visibility.Collapsed;
            else
                this.Visibility = Visibility.Visible;
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // The restart happens only after the user answers yes to the confirmation.
            if (MessageBoxHelper.ConfirmYesNo("确定重启软件！", null))
            {
                AppUtility.Restart();
            }
        }
        #endregion
    }
}

/*
 * Shows the child shops of one DataInfo in a dialog and lets the user add, authorize or unbind
 * them. Add and authorize hand the work to callbacks set by the opener. Afterwards they rebind the
 * list to the ChildDatas of the entry in _views.Datas whose ShopIdentity matches _dataInfo, so the
 * list shows that collection as it stands after the callback. Unbinding is done here. It checks
 * the account, asks for confirmation and the secondary password, and calls the shop API on a
 * worker through ThreadProxy. The list and AppContext are then updated in the completion callback.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JSON.GTA.View
{
    /// <summary>
    /// 二级店铺详细
    /// </summary>
    public partial class ShopChildDetails : BaseWindow
    {
        public ShopViewModels _views;
        public DataInfo _dataInfo;

        public ShopChildDetails(DataInfo dataInfos, ShopViewModels views)
        {
            _views = views;

            InitializeComponent();
            listView.ItemsSource = dataInfos.ChildDatas;
            _dataInfo = dataInfos;
        }

        /// <summary>
        /// Set by the opener before the window is shown; while a callback is null, its button does
        /// nothing.
        /// </summary>
        public Action<object, RoutedEventArgs> AddShopClick;
        public Action<object, RoutedEventArgs> AuthorizationClick;

        private void Authorization_Click(object sender, RoutedEventArgs e)
        {
            if (AuthorizationClick != null)
            {
                AuthorizationClick(sender, e);
                listView.ItemsSource = _views.Datas.FirstOrDefault(o => o.ShopIdentity == _dataInfo.ShopIdentity).ChildDatas;
            }
        }

        void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// 添加店铺
        /// </summary>
        private void AddShop_Click(object sender, RoutedEventArgs e)
        {
            if (AddShopClick != null)
            {
                // The callback receives _dataInfo as its sender instead of the clicked control, so
                // it knows which parent shop the new child belongs to.
                AddShopClick(_dataInfo, e);

                listView.ItemsSource = _views.Datas.FirstOrDefault(o => o.ShopIdentity == _dataInfo.ShopIdentity).ChildDatas;
            }
        }


        /// <summary>
        /// 解绑店铺
        /// </summary>
        private void DeleteShop_Click(object sender, RoutedEventArgs e)
        {
            if (!AppContext.IsMainAccount)
            {
                MessageBoxHelper.ShowMessage("交易助手子账号无法解绑店铺，请登陆主账号进行解绑");
                return;
            }
            // Each row's hyperlink carries its DataInfo in Tag; that entry's Shop supplies the id,
            // type and nickname used below.
            var hyperlink = (System.Windows.Documents.Hyperlink)sender;
            DataInfo dataInfo = hyperlink.Tag as DataInfo;
            OnlineShop shop = dataInfo.Shop;
            var dialogResult = new UnbundleShop().ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {

                if (VerifySecondaryPassword.Verify(this))
                {
                    this.IsShowProgressBar = true;
                    this.ProgressMessage = $"正在解绑店铺 {shop.Nickname}";

                    ThreadProxy.Execute(() =>
                    {
                        // DeleteShopRecord and the local removal run only when DeleteShop returns
                        // true; a false result skips them without reporting an error.
                        if (ApiClient.GetShopClient().DeleteShop(shop.ShopId, shop.ShopType))
                        {
                            ApiClient.GetShopClient().DeleteShopRecord(shop.ShopId, shop.ShopIdentity, string.Empty, string.Empty);
                            AppContext.AssociatedShops.RemoveForThread(o=> o.ShopId == shop.ShopId);
                            AppContext.OnShopChange();
                        }
                    },
                    result =>
                    {
                        // Runs after the worker finishes, so the progress bar is cleared whether
                        // or not the work failed.
                        this.IsShowProgressBar = false;
                        this.ProgressMessage = "";

                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error);
                        }
                        else
                        {
                            _views.Refresh();
                            _dataInfo.ChildDatas.Remove(dataInfo);
                            listView.ItemsSource = _dataInfo.ChildDatas;
                            // Makes the first associated shop with IsDisplay set the current shop,
                            // or null if no such shop remains.
                            AppContext.CurrentShop = AppContext.AssociatedShops.FirstOrDefault(s => s.IsDisplay);
                            MessageBoxHelper.ShowMessage($"店铺 {shop.Nickname} 解绑成功！");
                        }
                    });
                }

            }
        }
    }
}

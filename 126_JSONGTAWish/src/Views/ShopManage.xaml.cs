/*
 * Shop management window built on ShopViewModel. It opens AddWishShop for new or existing shops
 * and routes the submitted shop to the view model, refreshes a shop token, and opens an import
 * dialog. The bound ShopDatas collection holds the edited entries; when the window unloads, each
 * is matched to its SPDatas entry by ShopSeqID, and those that ShopContrast reports as different
 * are sent to ModifyShops through ThreadProxy. The add and import actions first pass GetVerify.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// ShopManage.xaml 的交互逻辑
    /// </summary>
    public partial class ShopManage : BaseWindow
    {
        ShopViewModel _shopViewModel;
        public ShopManage(OnlineShop CurrentShop)
        {
            // The view model is assigned as DataContext before InitializeComponent, so bindings
            // find it while the markup loads.
            _shopViewModel = new ShopViewModel(CurrentShop);
            this.DataContext = _shopViewModel;
            InitializeComponent();
        }

        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            if (_shopViewModel.GetVerify())
            {
                AddNew();
            }
        }

        public void AddNew()
        {
            // IsNewShop makes ShopViewModel.SubmitShop insert rather than re-authorize;
            // Modify_Click sets it false.
            this._shopViewModel.IsNewShop = true;
            new AddWishShop()
            {
                // SubmitShop is handed to the dialog through texs, and the window becomes the
                // dialog's owner.
                Owner = Window.GetWindow(this),
                texs = SubmitShop
            }.ShowDialog();
        }
        private void Modify_Click(object sender, RoutedEventArgs e)
        {
            this._shopViewModel.IsNewShop = false;
            // The shop to edit comes from the clicked hyperlink's Tag; unlike AddNew, no Owner is
            // set here.
            new AddWishShop((sender as Hyperlink).Tag as WishShop)
            {
                Title = "修改网店",
                texs = SubmitShop
            }.ShowDialog();
        }
        private void SubmitShop(WishShop shop)
        {
            _shopViewModel.SubmitShop(shop);
        }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            // With no stored shops the add dialog opens as soon as the window loads.
            if (_shopViewModel.ShopBLL.SPDatas.Count <= 0)
            {
                AddNew();
            }
        }

        private void Root_Unloaded(object sender, RoutedEventArgs e)
        {
            List<WishShop> list = new List<WishShop>();
            foreach (WishShop item in _shopViewModel.ShopBLL.ShopDatas)
            {
                // Each edited entry is matched by ShopSeqID; s is null when the shop has no
                // SPDatas counterpart, and that null is passed to ShopContrast.
                var s = _shopViewModel.ShopBLL.SPDatas.FirstOrDefault(a => item.ShopSeqID == a.ShopSeqID);
                if (!_shopViewModel.ShopContrast(s, item))
                {
                    list.Add(item);
                }
            }
            if (list.Count > 0)
            {
                // Only shops that differ are sent; ModifyShopsCallback closes the window on
                // success or shows the error.
                ThreadProxy.Execute<WishShop[]>(_shopViewModel.ModifyShops, list.ToArray(), ModifyShopsCallback, null);
            }
        }

        private void ModifyShopsCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            this.Close();
        }

        private void RefreshToken_CLick(object sender, RoutedEventArgs e)
        {
            WishShop shop = (sender as Hyperlink).Tag as WishShop;
            // A shop without a refresh token is not sent to the view model; a message is shown
            // instead.
            if (shop != null && !string.IsNullOrWhiteSpace(shop.RefreshToken))
            {

                ThreadProxy.Execute<WishShop>(_shopViewModel.RefreshShopToken, shop, DefaultCallBack, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage("无法刷新，请先授权！");
            }
        }

        /// <summary>
        /// Shows the success message only when the callback result is null; a non-null result only
        /// reports an error, if it has one.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            if (result == null)
            {
                MessageBoxHelper.ShowMessage("刷新成功！");
            }
            else
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
            }
        }

        private void ImportClick_Click(object sender, RoutedEventArgs e)
        {
            if (_shopViewModel.GetVerify())
            {
                new SelectCurrentUserShop(_shopViewModel.ShopBLL).ShowDialog();
            }
        }
    }
}

/*
 * Lets the user pick one or more shops from a given array, restoring the previous choice from a
 * comma-separated ShopId setting and saving the new choice when OK is pressed. Search rebuilds the
 * list's ItemsSource from the full Shops array and carries the current selection along. An empty
 * search restores the full array along with the selection. When _isMust is true the dialog stays
 * open until something is selected; otherwise OK closes with a result that tells whether anything
 * was chosen.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectMsShop.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMsShop : BaseWindow
    {
        public SelectMsShop(OnlineShop[] shops , bool IsMust = true)
        {
            InitializeComponent();

            _isMust = IsMust;
            Shops = shops;
            downloadShop.ItemsSource = shops;
            // The setting holds ShopIds joined by commas, as OK_Click writes them; for example
            // "12,34" preselects the shops whose ShopId is 12 or 34, and ids with no matching shop
            // are ignored.
            var shop = SettingBLL.CreateInstance().GetSetting(SettingKeys.DownloadShops_Setting_ShopIds);
            if (!string.IsNullOrEmpty(shop))
            {
                var shopIds = shop.Split(',');
                downloadShop.SelectedItems = (from s in shops where shopIds.Contains(s.ShopId.ToString()) select s);
            }
        }

        /// <summary>
        /// Full list passed in, kept so that search and an empty search can go back to every shop.
        /// </summary>
        OnlineShop[] Shops;
        bool _isMust;

        public OnlineShop[] SelectedShops
        {
            get
            {
                return (downloadShop.SelectedItems as System.Collections.IEnumerable)?.Cast<OnlineShop>()?.ToArray();
            }
        }
        //取消
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        //确定
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedShops?.Any() == true)
            {
                // The setting is written only when something is selected, so an empty OK keeps the
                // last saved choice.
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.DownloadShops_Setting_ShopIds, string.Join(",", SelectedShops.Select(s => s.ShopId)));
            }
            if (_isMust)
            {
                if (SelectedShops.IsEmptyAndGreaterThanZero())
                    this.DialogResult = true;
                else
                    MessageBoxHelper.ShowMessage("请选择店铺");
            }
            else
            {
                DialogResult = SelectedShops.Length > 0;
            }

        }
        //全选
        private void SelectAllShop_Click(object sender, RoutedEventArgs e)
        {
            downloadShop.SelectAll();
        }
        //反选
        private void USelectAllShop_Click(object sender, RoutedEventArgs e)
        {
            var list = downloadShop.SelectedItems.Cast<OnlineShop>();
            // Rebuilds the selection as every shown item whose ShopId is not among the current
            // selection, matching by ShopId rather than by reference.
            downloadShop.SelectedItems = (downloadShop.ItemsSource as System.Collections.IEnumerable).Cast<OnlineShop>().Where(i => !list.Contains(s => s.ShopId == i.ShopId));
        }
        //物流策略
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            (new ChannelRule(ShopType.Ali, null, false, null)).ShowDialog();
        }
        //搜索
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }
        private void Search()
        {
            var key = txtSearch.Text;
            //搜索之前，把选中的先拿出来
            var selectShop = downloadShop.SelectedItems?.Cast<OnlineShop>();
            if (!string.IsNullOrWhiteSpace(key))
            {
                //复函合并
                var list = new List<OnlineShop>();
                if (selectShop != null)
                {
                    list.AddRange(selectShop);
                }

                // Shops already in the selection are skipped. The result therefore lists the
                // selected shops first, then the unselected shops whose Nickname or ShopIdentity
                // contains the key, compared case-sensitively.
                foreach (var shop in Shops)
                {
                    if (!list.Contains(s => s.ShopId == shop.ShopId))
                    {
                        if (shop.Nickname.Contains(key) || shop.ShopIdentity.Contains(key))
                        {
                            list.Add(shop);
                        }
                    }
                }
                downloadShop.ItemsSource = list.DistinctBy(O => O.ShopId);
            }
            else
            {
                downloadShop.ItemsSource = Shops;
                //选中的再塞回去
                if (selectShop != null)
                    downloadShop.SelectedItems = selectShop;
            }
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            Search();
        }

        private void CreateExamine_Click(object sender, RoutedEventArgs e)
        {
            AddExamineRule addExamine = new AddExamineRule(ShopType.Ali, null, false);
            addExamine.ShowDialog();
        }
    }
}

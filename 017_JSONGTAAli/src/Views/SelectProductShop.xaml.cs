/*
 * Lists the authorized shops of type Ali other than the given one, lets the user pick some, and
 * hands the picks to callers through the static selectedShops list. The picks are remembered per
 * shop as comma-separated ShopIds in a text file in that shop's database folder. ReadShopConfig
 * preselects them when the window opens, and SaveShopConfig rewrites them on save. Exceptions in
 * both are caught and ignored, so a missing or unreadable file just leaves nothing preselected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using System.IO;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Interaction logic for SelectProductShop.xaml
    /// </summary>
    public partial class SelectProductShop : BaseWindow
    {
        /// <summary>
        /// Static and reset to empty by each constructor, so after the window closes callers find
        /// the saved picks, or an empty list if it was closed without saving.
        /// </summary>
        public static List<OnlineShop> selectedShops;
        private string config;
        public SelectProductShop(OnlineShop shop)
        {
            InitializeComponent();            
            selectedShops = new List<OnlineShop>();
            //获取当前系统 所授权的速卖通店铺，排除掉当前登录的店铺
            downloadShop.ItemsSource = AppContext.AssociatedShops.Where(s => (s.ShopType == JSON.GTA.API.Contract.ShopType.Ali && s.Authrized && s != shop));
            // ItemsSource must be set before ReadShopConfig runs, because that method filters it
            // to restore the saved selection.
            config = Path.Combine(shop.GetShopDBPath(false), "SelectShopCofig.txt");
            //读取店铺同步配置
            ReadShopConfig();
           
        }

        /// <summary>
        /// 全选店铺
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAllShop_Click(object sender, RoutedEventArgs e)
        {
            downloadShop.SelectAll();
        }

        /// <summary>
        /// 反选店铺
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void USelectAllShop_Click(object sender, RoutedEventArgs e)
        {
            var items = downloadShop.ItemsSource.OfType<OnlineShop>();
            // With no selection, every shop becomes selected; otherwise the selection is inverted
            // to the shops whose ShopId matches none of the currently selected ones.
            if (downloadShop.SelectedItems == null) downloadShop.SelectedItems = items;
            else
            {
                var notSelectShop = downloadShop.SelectedItems.OfType<OnlineShop>();
                downloadShop.SelectedItems = items.Where(t => !notSelectShop.Contains(s => s.ShopId == t.ShopId));
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 保存方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var list = downloadShop.SelectedItems?.Cast<OnlineShop>()?.ToList();
            // A null or empty selection shows a message, keeps the window open and leaves
            // selectedShops as it was.
            if (list == null || !list.Any())
            {
                MessageBoxHelper.ShowMessage("请至少选择一个店铺!");
                return;
            }
            selectedShops = list;
            SaveShopConfig();
            this.Close();
        }

        /// <summary>
        /// 保存同步店铺配置项
        /// </summary>
        private void SaveShopConfig()
        {
            try
            {
                if (selectedShops != null)
                {
                    // Overwrites the file with the chosen ShopIds joined by commas, for example
                    // 12,34.
                    File.WriteAllText(config, string.Join(",", selectedShops.Select(s => s.ShopId)));
                }
            }
            catch (Exception)
            {
                
            }          
        }
        /// <summary>
        /// 读取保存的同步店铺配置项
        /// </summary>
        private void ReadShopConfig()
        {
            try
            {
                if (!File.Exists(config))
                {
                    return;
                }
                var str = File.ReadAllText(config);
                if (!string.IsNullOrWhiteSpace(str))
                {
                    // Each comma-separated piece that parses as an int becomes an id, and the rest
                    // are skipped: 12,abc,34 restores shops 12 and 34.
                    var val = str.Split(',');
                    var shopIds = new List<long>();
                    if (val != null && val.Any())
                    {
                        foreach (var item in val)
                        {
                            var shopId = 0;
                            if (int.TryParse(item, out shopId))
                            {
                                shopIds.Add(shopId);
                            }
                        }
                    }
                    if (shopIds.Any())
                    {
                        // Only shops still present in ItemsSource can be reselected, so stored ids
                        // of shops no longer listed are ignored.
                        downloadShop.SelectedItems = downloadShop.ItemsSource.Cast<OnlineShop>().Where(t => shopIds.Contains(s => s == t.ShopId));
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
}

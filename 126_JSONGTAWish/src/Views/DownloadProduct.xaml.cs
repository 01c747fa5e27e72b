/*
 * Runs a dialog that chooses the shops to download products from and whether to overwrite existing
 * data. OK stores the choices in read-only properties before setting DialogResult. The selection
 * buttons work against the EnableShop collection of a ShopBLL for the current shop, which is also
 * the DataContext.
 */
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// DownloadProduct.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadProduct
    {
        private ShopBLL shopBll;

        public DownloadProduct()
        {
            DataContext = shopBll = ShopBLL.CreateInstance(AppContext.CurrentShop);
            InitializeComponent();
        }

        /// <summary>
        /// 下载的店铺集合
        /// </summary>
        public WishShop[] Shops
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否进行数据覆盖
        /// </summary>
        public bool IsReplace
        {
            get;
            private set;
        }

        /// <summary>
        /// 下载起始时间
        /// </summary>
        public DateTime? StartDateTime
        {
            get;
            private set;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Shops = this.downloadShop.SelectedItems.Cast<WishShop>().ToArray();
            // The cover list must hold ListBoxItem entries with a selection; overwrite is chosen
            // only when the selected item's text is exactly "是".
            this.IsReplace = ((ListBoxItem)this.cover.SelectedItem).Content.ToString() == "是";
            // No start time is taken here, so callers always get null.
            this.StartDateTime = null;
      
            this.DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void TheSelected_Click(object sender, RoutedEventArgs e)
        {
            // Shrinks a non-empty selection to the selected shops missing from EnableShop. With
            // nothing selected, it selects all of EnableShop.
            if (downloadShop.SelectedItems.Cast<WishShop>().ToArray() != null && downloadShop.SelectedItems.Cast<WishShop>().Count() > 0)
            {
                ObservableCollection<WishShop> shops = new ObservableCollection<WishShop>();
                foreach (var item in downloadShop.SelectedItems.Cast<WishShop>().ToArray())
                {
                    if (!shopBll.EnableShop.Contains(item))
                    {
                        shops.Add(item);
                    }
                }
                downloadShop.SelectedItems = shops;
            }
            else
            {
                downloadShop.SelectedItems = shopBll.EnableShop;
            }
           
        }

        private void Thecheck_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the selection unchanged if no ShopBLL was created.
            if (shopBll != null)
            {
                downloadShop.SelectedItems = shopBll.EnableShop;
            }
        }
    }
}

/*
 * Dialog that lists shops from a ShopBLL set as its DataContext and, when OK is pressed, returns
 * the ticked ones in Shops.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// SelectShop.xaml 的交互逻辑
    /// </summary>
    public partial class SelectShop : BaseWindow
    {
        ShopBLL shopBll;
        /// <summary>
        /// A non-blank prompt replaces the text of the prompt element; otherwise the markup's text
        /// stays.
        /// </summary>
        public SelectShop(string prompt = "")
        {
            base.DataContext = shopBll = ShopBLL.CreateInstance(AppContext.CurrentShop);
            InitializeComponent();
            if (!string.IsNullOrWhiteSpace(prompt))
            {
                this.prompt.Text = prompt;
            }
        }

        public WishShop[] Shops
        {
            get;
            private set;
        }

        /// <summary>
        /// Selected items are cast to WishShop, so every row of downloadShop must be one; setting
        /// DialogResult to true closes the dialog and ends ShowDialog with true.
        /// </summary>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (downloadShop.SelectedItems != null)
            {
                Shops = downloadShop.SelectedItems.Cast<WishShop>().ToArray();
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请至少勾选一个店铺!");
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

/*
 * Code-behind for the product settings dialog: the constructor fills the picture size list with
 * every ProductPictureSize value and binds the window to a ProductSettingViewModels for the shop.
 * The save and cancel buttons set DialogResult, and a third button opens the banned word window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System.Windows.Interop;
using JSON.GTA.Ali.Entity;


namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 产品 商品设置
    /// </summary>
    public partial class ProductSetting : BaseWindow
    {
        public ProductSetting(OnlineShop _shop)
        {
            InitializeComponent();
            cbxPictureSize.ItemsSource = Enum.GetValues(typeof(ProductPictureSize));
            this.DataContext = viewModels = new ProductSettingViewModels(_shop);
        }
        ProductSettingViewModels viewModels;

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Save shows its own errors in a message box, so this handler goes on to set
            // DialogResult after it returns.
            viewModels.Save();
            this.DialogResult = true;
        }

        private void Canle_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


        private void TortActionSetting_Click(object sender, RoutedEventArgs e)
        {
            // The lambda opens TortActionSetting for the same shop; when it runs is up to
            // BannedWordManager.
            BannedWordManager bannedWordManager = new BannedWordManager(viewModels.Shop,()=>
                {
                    TortActionSetting tortActionSetting = new TortActionSetting(viewModels.Shop);
                    tortActionSetting.ShowDialog();
                });
            bannedWordManager.ShowDialog();
        }

       
    }
}

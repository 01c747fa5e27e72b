/*
 * Hosts a product-selection page inside a dialog and hands the chosen products back to the caller.
 * The constructor has the shop's Contrller build the page and loads it into mainFrame. Save_Click
 * checks that something is selected, shows the waiting overlay and requests full item details
 * asynchronously. The callback hides the overlay, stores the result in Products and closes the
 * dialog with a true result when the result passes IsEmptyAndGreaterThanZero.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views.Watermark
{
    /// <summary>
    /// 文件名称：TimingAddProduct.xaml.cs
    /// 文件功能描述：定时水印添加选品窗体
    /// </summary>
    public partial class TimingAddProduct : BaseWindow
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="AliShop">阿里店铺</param>
        public TimingAddProduct(OnlineShop AliShop)
        {
            InitializeComponent();
            waiting.IsShow = true;
            System.Windows.Controls.Page selectProduct = AliShop.Contrller.CreateSelectProduct(AliShop, null, false);
            mainFrame.Navigate(selectProduct);
            waiting.IsShow = false;
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The frame content is cast to ISelectProduct, so this relies on the page loaded in
            // the constructor implementing that interface.
            ISelectProduct aliSelectPage = mainFrame.Content as ISelectProduct;
            if (aliSelectPage.IsSelected)
            {
                waiting.IsShow = true;
                waiting.Message = "正在加载产品……";
                aliSelectPage.AsyncGetSelectedItemsForDatail(true, GetSelectedItemsForDatailCallbcak);
            }
            else { MessageBoxHelper.ShowMessage("请先选择产品"); }        
        }

        public ICrossPlatform[] Products { get; set; }

        private void GetSelectedItemsForDatailCallbcak(ThreadProxyCallbackResult obj)
        {
            waiting.IsShow = false;
            waiting.Message = "";
            // Callers read Products after the dialog closes; if the check below fails,
            // DialogResult stays unset and the window stays open.
            Products = obj.Result as ICrossPlatform[];
            if (Products.IsEmptyAndGreaterThanZero())
            {
                this.DialogResult = true;
            }
        }
    }
}

/*
 * Window code-behind that shows a ProductCustomViewModel as its data context. The batch-update
 * button raises BatchUpdateProductDeclareInfos with the view model's order product as sender, so
 * the list that opened the window decides what to update. The close button only closes the window.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Windows;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 订单产品的自定义资料及货源（订单页的产品列表打开）：产品与库存商品各自的报关资料和货源链接。
    /// </summary>
    public partial class ProductCustomSource : BaseWindow
    {
        public ProductCustomSource(ProductCustomViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
        }

        public ProductCustomViewModel ViewModel { get; private set; }

        /// <summary>
        /// 批量更新报关信息：交给打开此窗口的产品列表（sender 为订单产品）
        /// </summary>
        public event EventHandler BatchUpdateProductDeclareInfos;

        private void BatchUpdateDeclareInfos_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the button does nothing.
            if (BatchUpdateProductDeclareInfos != null)
            {
                BatchUpdateProductDeclareInfos(ViewModel.OrderProduct, EventArgs.Empty);
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

/*
 * Exposes the products selected in the list. It re-raises clicks on a product's title or agreement
 * link as events whose sender is that product, not the control.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// 分销产品的列表（041 FindProducts）：显示 DataContext 的 Items；点标题或“分销协议”时以该产品为 sender 发出事件。
    /// </summary>
    public partial class ProductList : UserControl
    {
        public ProductList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选中的产品
        /// </summary>
        public DRPProductModel[] SelectedItems
        {
            // Items that are not DRPProductModel are skipped, and with nothing selected the array
            // is empty.
            get { return list.SelectedItems.OfType<DRPProductModel>().ToArray(); }
        }

        public event EventHandler ClickProductDetail;

        public event EventHandler ClickProductXieYi;

        private void Detail_Click(object sender, RoutedEventArgs e)
        {
            // The click source must be a FrameworkContentElement, and its DataContext, the row's
            // item, becomes the event sender.
            if (ClickProductDetail != null)
                ClickProductDetail(((FrameworkContentElement)sender).DataContext, EventArgs.Empty);
        }

        private void XieYi_Click(object sender, RoutedEventArgs e)
        {
            if (ClickProductXieYi != null)
                ClickProductXieYi(((FrameworkContentElement)sender).DataContext, EventArgs.Empty);
        }
    }
}

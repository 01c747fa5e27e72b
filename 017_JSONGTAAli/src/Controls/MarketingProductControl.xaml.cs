/*
 * Shows a marketing module's product list bound to a MarketingModuleAdd.viewModel supplied through
 * the ViewModel dependency property, and edits that shared Products collection in place. Per-item
 * buttons pass their MarketingProduct as CommandParameter so it can be deleted, opened, replaced
 * or repriced. Dragging one item's button onto another item's Border swaps the two positions.
 * Replacing or repricing asks the view model to rebuild product images afterwards, and the refresh
 * button is passed on to whoever subscribed to RefreshPro.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using System.Windows.Input;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 产品区域
    /// </summary>
    public partial class MarketingProductControl : UserControl
    {
        /// <summary>
        /// Registered with a null default, so every handler that reads ViewModel assumes the host
        /// has bound it first.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(MarketingModuleAdd.viewModel), typeof(MarketingProductControl), new PropertyMetadata(null));

        public MarketingProductControl()
        {
            InitializeComponent();
        }
        public MarketingModuleAdd.viewModel ViewModel
        {
            get { return (MarketingModuleAdd.viewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            MarketingProduct product = ((Button)sender).CommandParameter as MarketingProduct;
            // Matches on ProductID rather than reference, so every entry sharing that ID is
            // removed, not just the clicked one.
            this.ViewModel.Products.RemoveAllForThread(m => m.ProductID == product.ProductID);
        }


        /// <summary>
        /// Raised by RefreshPro_Click with the original sender and arguments; with no subscribers
        /// the click does nothing.
        /// </summary>
        public event EventHandler RefreshPro;
        private void ItemsControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Border)
            {
                object p = ((Border)e.OriginalSource).DataContext;
            }
        }

        /// <summary>
        /// Swaps the two items' positions in Products, e.g. with [A, B, C], dropping A onto C gives
        /// [C, B, A]; dropping an item on itself changes nothing.
        /// </summary>
        public void Drag(MarketingProduct dragData, MarketingProduct targetData)
        {
            if (dragData == targetData) //同一个对象
            {
                return;
            }
            int targetPosition = ViewModel.Products.IndexOf(targetData);
            int dragPosition = ViewModel.Products.IndexOf(dragData);

            ViewModel.Products[targetPosition] = dragData;
            ViewModel.Products[dragPosition] = targetData;
            
        }
        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            // The payload is the button DataContext placed by ItemsControl_PreviewMouseMove; a
            // drop carrying anything other than a MarketingProduct, or landing on a Border without
            // one, is ignored.
            var dragData = e.Data.GetData(typeof(MarketingProduct)) as MarketingProduct;
            var targetData = ((Border)sender).DataContext as MarketingProduct;
            if (dragData != null && targetData != null)
            {
                this.Drag(dragData, targetData);
            }
        }
        /// <summary>
        /// 启动拖放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemsControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && sender is Button)
            {
                var button = sender as Button;
                // DoDragDrop blocks until the drop finishes or is cancelled, so Drag has already
                // run by the time this returns.
                DragDrop.DoDragDrop(button, button.DataContext, DragDropEffects.Move);
                e.Handled = true;
            }
        }

        private void OpenUri_Click(object sender, RoutedEventArgs e)
        {
            var p = ((Button)sender).CommandParameter as MarketingProduct;
            JSON.GTA.Utilities.WebUtility.OpenUrl(string.Format("http://www.aliexpress.com/item/auto/{0}.html", p.ProductID));
        }
        private void ReplaceItem_Click(object sender, RoutedEventArgs e)
        {
            var originalProduct = ((Button)sender).CommandParameter as MarketingProduct;
            // The dialog is seeded with only the product being replaced, and the index is read
            // before it opens so the replacements land where the original sat.
            var window = new RelatedProduct(this.ViewModel.RowShowNumber, new System.Collections.ObjectModel.ObservableCollection<MarketingProduct> { originalProduct, });
            int index = this.ViewModel.Products.IndexOf(originalProduct);
            if (window.ShowDialog() == true)
            {
                this.ViewModel.Products.Remove(this.ViewModel.Products[index]);
                if (window.Products != null)
                {
                    var insertPros = JSON.GTA.Ali.BLL.MarketingModuleBLL.CreateInstances(AppContext.CurrentShop).ConvterToMarketingProduct(window.Products, this.ViewModel.MarketingID);
                    if (insertPros != null)
                    {
                        // Inserting in reverse at one fixed index keeps the returned order: with
                        // index 2 and [X, Y], Y goes in at 2 and then X pushes it to 3.
                        foreach (var p in Enumerable.Reverse(insertPros))
                        {
                            this.ViewModel.Products.InsertForThread(index, p);
                            this.ViewModel.SetProductImageSource(true);
                        }
                    }
                }
            }
        }


        private void RefreshPro_Click(object sender, RoutedEventArgs e)
        {
            if (RefreshPro != null)
                RefreshPro(sender, e);
        }


        private void setPrice_Click(object sender, RoutedEventArgs e)
        {
            var p = ((Button)sender).CommandParameter as MarketingProduct;
            // Prefills the dialog with the custom Price when one is set, otherwise with MinPrice.
            string price = (!p.IsCustomPrice ? p.MinPrice : p.Price).ToString();
            if (InputDialog.ShowInputDialog("设置自定义产品价格($)", ref price))
            {
                double tmp = 0;
                // A failed parse leaves tmp at 0, so unparsable text and an entered 0 both end
                // with the warning below.
                double.TryParse(price, out tmp);

                if (tmp == 0)
                {
                    MessageBoxHelper.ShowMessage("请输入有效的产品价格");
                    return;
                }
                // Entering exactly MinPrice clears the custom price (Price becomes null); any
                // other value is stored, e.g. MinPrice 12.5 and input 10 sets Price to 10.
                if (p.MinPrice == tmp || tmp == 0)
                {
                    p.Price = null;
                }
                else
                {

                    if (p.MinPrice != tmp)
                    {
                        p.Price = tmp;

                    }
                }
                this.ViewModel.SetOneProductImageSource(p,true);
            }
        }
    }
}

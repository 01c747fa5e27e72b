using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Ali.Entity;
using System.ComponentModel;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// EditMarketingInventory.xaml 的交互逻辑
    /// </summary>
    public partial class EditMarketingInventory
    {
        private readonly ViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditMarketingInventory"/> class.
        /// </summary>
        /// <param name="product">The product.</param>
        public EditMarketingInventory(StorePromProduct product)
        {
            InitializeComponent();
            // The view model is kept in a field as well as set as DataContext, so the click
            // handlers can reach it without casting DataContext.
            this.DataContext = this._viewModel = new ViewModel(product);
        }

        /// <summary>
        /// Handles the Click event of the OK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Copies edited quantities back onto the product's own SKU list, matched by ProductId.
            // The view model works on copies, so Cancel leaves the product untouched and only OK
            // writes through. Every product entry whose ProductId matches is updated, so duplicate
            // ids all receive the same quantity.
            foreach (var inventory in this._viewModel.SkuInventory)
            {
                foreach (var item in this._viewModel.Product.SkuInventoryList)
                {
                    if (item.ProductId == inventory.ProductId)
                    {
                        item.Quantity = inventory.Quantity;
                    }
                }
            }

            this.DialogResult = true;
        }

        /// <summary>
        /// Handles the Click event of the Cancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Handles the Click event of the BatchSetter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BatchSetter_Click(object sender, RoutedEventArgs e)
        {
            // A negative batch quantity is ignored silently, leaving every row unchanged.
            if (this._viewModel.BatchQuantity >= 0)
            {
                foreach (var item in this._viewModel.SkuInventory)
                {
                    // When the shop's marketing setting HasSell is on, rows whose own HasSell is
                    // false are forced to 0 rather than given the batch value. For example, with
                    // batch 50, a row with HasSell true gets 50 and a row with HasSell false gets
                    // 0.
                    if (this._viewModel.MarketingBLL.HasSell && !item.HasSell)
                    {
                        item.Quantity = 0;
                    }
                    else
                    {
                        item.Quantity = this._viewModel.BatchQuantity;
                    }
                }
            }
        }

        private void IsAllSelect_Click(object sender, RoutedEventArgs e)
        {
            // An empty or null list returns early, so nothing is done if the dialog was opened for
            // a product with no SKUs.
            if (_viewModel.SkuInventory != null && _viewModel.SkuInventory.Count > 0)
            {
                CheckBox chk = sender as CheckBox;
                foreach (SkuInventoryInfo info in _viewModel.SkuInventory)
                {
                    // A null IsChecked (indeterminate state) is treated as unchecked and clears
                    // every selection.
                    if (chk.IsChecked == true)
                    {
                        info.IsSelect = true;
                    }
                    else
                    {
                        info.IsSelect = false;
                    }
                }
            }
        }

        private void UnifiedSet_Click(object sender, RoutedEventArgs e)
        {
            // Unlike BatchSetter_Click, only selected rows change, and the HasSell rule is not
            // applied here, so unsold rows can receive a nonzero quantity.
            if (this._viewModel.BatchQuantity >= 0)
            {
                foreach (var item in this._viewModel.SkuInventory)
                {
                    if (item.IsSelect)
                    {
                        item.Quantity = this._viewModel.BatchQuantity;
                    }
                }
            }
        }

        /// <summary>
        /// 视图模型
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// 产品信息
            /// </summary>
            private StorePromProduct _product;

            /// <summary>
            /// SKU库存
            /// </summary>
            private List<SkuInventoryInfo> _skuInventory;

            private int _batchQuantity;

            /// <summary>
            /// Initializes a new instance of the <see cref="ViewModel"/> class.
            /// </summary>
            /// <param name="product">The product.</param>
            public ViewModel(StorePromProduct product)
            {
                // The marketing business object is fetched for the current shop, not passed in, so
                // its HasSell flag reflects whichever shop is current when the dialog opens.
                this.MarketingBLL = Ali.BLL.MarketingBLL.EnsureInstance(AppContext.CurrentShop);
                this.Product = product;
                // Builds independent SkuInventoryInfo copies so that edits stay in the dialog
                // until OK. Every row starts unselected.
                this.SkuInventory = product.SkuInventoryList.Select(s => new SkuInventoryInfo(product, s.ProductId)
                {
                    Price = s.Price,
                    Quantity = s.Quantity,
                    SKU = s.SKU,
                    SkuAttr = s.SkuAttr,
                    SkuImage = s.SkuImage,
                    SkuAttribute = s.SkuAttribute,
                    IsSelect = false,
                    HasSell = s.HasSell
                }).ToList();
            }

            /// <summary>
            /// 营销活动业务处理
            /// </summary>
            /// <value>The marketing BLL.</value>
            public Ali.BLL.MarketingBLL MarketingBLL { get; private set; }

            #region INotifyPropertyChanged

            /// <summary>
            /// Occurs when a property value changes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises the <see cref="E:PropertyChanged"/> event.
            /// </summary>
            /// <param name="propertyName">Name of the property.</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion INotifyPropertyChanged

            #region 属性

            /// <summary>
            /// 产品信息
            /// </summary>
            /// <value>The product.</value>
            public StorePromProduct Product
            {
                get
                {
                    return this._product;
                }

                set
                {
                    // Setters raise PropertyChanged only on a real change. SkuInventory compares
                    // by reference, so replacing the list with an equal one still notifies, while
                    // editing items inside it does not.
                    if (this._product != value)
                    {
                        this._product = value;
                        this.OnPropertyChanged("Product");
                    }
                }
            }

            /// <summary>
            /// SKU库存
            /// </summary>
            /// <value>The SKU inventory.</value>
            public List<SkuInventoryInfo> SkuInventory
            {
                get
                {
                    return this._skuInventory;
                }

                set
                {
                    if (this._skuInventory != value)
                    {
                        this._skuInventory = value;
                        this.OnPropertyChanged("SkuInventory");
                    }
                }
            }

            /// <summary>
            /// 批量设置的库存数量
            /// </summary>
            /// <value>The batch quantity.</value>
            public int BatchQuantity
            {
                get
                {
                    return this._batchQuantity;
                }

                set
                {
                    if (this._batchQuantity != value)
                    {
                        this._batchQuantity = value;
                        this.OnPropertyChanged("BatchQuantity");
                    }
                }
            }

            #endregion 属性
        }
    }
}

/*
 * Runs a batch attribute repair over the chosen product items and shows its progress. A button
 * click hides the tips text, shows the repair text, sets IsWaiting and passes the view model's
 * Items to InitData through ThreadProxy. For each item, InitData loads the local product and waits
 * three seconds. It then fetches the attribute list for the item's category, keeps only the
 * product properties that still match that list, and saves the product with EnsureLocalLatest.
 * DafaultCallBack clears IsWaiting, then either shows the error and leaves the window open or
 * closes it with DialogResult true.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Controls;

namespace JSON.GTA.Ali.Views
{
    public partial class BatchRepairAttr : BaseWindow
    {
        /// <summary>
        /// Kept as a field so the click handler and the callback can both reach IsWaiting and Items
        /// on the same instance that is bound as DataContext.
        /// </summary>
        private ViewModel _viewModel;

        public BatchRepairAttr(AliProductItem[] aliProducts, OnlineShop onlineShop)
        {
            InitializeComponent();
            this.DataContext = this._viewModel = new ViewModel(aliProducts, onlineShop);
        }

        /// <summary>
        /// IsWaiting is set before the work starts, and only DafaultCallBack sets it back to false.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            this.txtTips.Visibility = System.Windows.Visibility.Collapsed;
            this.txtRepair.Visibility = System.Windows.Visibility.Visible;
            this._viewModel.IsWaiting = true;
            ThreadProxy.Execute<AliProductItem[]>(_viewModel.InitData,this._viewModel.Items, DafaultCallBack, null);
          
        }

        /// <summary>
        /// IsWaiting is cleared on both paths. On an error the window stays open after the message,
        /// so the user can retry.
        /// </summary>
        private void DafaultCallBack(ThreadProxyCallbackResult result)
        {
            this._viewModel.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            DialogResult = true;
        }
        /// <summary>
        /// Each bindable property raises PropertyChanged only when the new value differs from the
        /// stored one.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The handler is copied to a local first, so a subscriber removed between the null
            /// check and the call cannot cause a null invocation.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }
            public ViewModel(AliProductItem[] aliProducts, OnlineShop currentShop)
            {
                this.CurrentShop = currentShop;
                this.Items = aliProducts;
            }
            private OnlineShop currentShop;
            /// <summary>
            /// Set only by the constructor, and it is the array that Button_Click hands to
            /// InitData.
            /// </summary>
            public AliProductItem[] Items { get; private set; }
            public OnlineShop CurrentShop
            {
                get { return currentShop; }
                set
                {
                    if (currentShop != value)
                    {
                        currentShop = value;
                        this.OnPropertyChanged("CurrentShop");
                    }
                }
            }
            private AliProduct _product;
            public AliProduct Product
            {
                get { return _product; }
                set
                {
                    if (_product != value)
                    {
                        _product = value;
                        OnPropertyChanged("Product");
                    }
                }
            }

            private bool _isWaiting;
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }
            private string _waitMessage;
            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }


            /// <summary>
            /// Items are handled strictly one after another, and each product is saved before the
            /// next one is loaded.
            /// </summary>
            public void InitData(AliProductItem[] items)
            {
                // Used only for the progress text: with 5 items, the message reads "...3/5" after
                // the third product is saved.
                int total = items.Length;
                WaitMessage = "请稍后...";
                for (int i = 0; i < items.Length; i++)
                {
                    // Assigning through the Product property raises PropertyChanged for each item,
                    // so any bound view follows the product being repaired.
                    Product = JSON.GTA.Ali.BLL.Product.EnsureInstance(CurrentShop, false).GetLocalProductById(items[i].ID, false);
                    // Adds a fixed three-second pause per item before the category request, so 10
                    // items spend at least 30 seconds just waiting.
                    System.Threading.Thread.Sleep(3000);
                    var rets = ProductCategoryQmApi.CreaceInstance(CurrentShop).GetChildAttributesResultByPostCateIdAndPath(items[i].CategoryId, null, true, true);
                    // If the category request returns null or no attributes, the product's
                    // properties are left as they are, but the product is still saved below.
                    if (rets != null && rets.Any())
                    {
                        var propertyList = new System.Collections.Generic.List<AliProductProperty>();
                        // If the product has no properties, propertyList stays empty and the
                        // product ends up with an empty read-only list.
                        if (Product.PropertyList != null && Product.PropertyList.Any())
                        {
                            foreach (var privateProperty in Product.PropertyList)
                            {
                                // Properties are matched on AttrId, and any property whose
                                // attribute is not in the category's list is dropped.
                                var _att = rets.FirstOrDefault(t => t.Id == privateProperty.AttrId);
                                if (_att != null)
                                {
                                    // A list_box property is kept if its AttrValueId is one of the
                                    // attribute's values, or if the attribute has values and the
                                    // property carries non-blank AttrValue text. If the attribute
                                    // has no values, the property is dropped.
                                    if (_att.AttributeShowTypeValue == AliProductAttributeShowTypes.list_box)
                                    {
                                        System.Collections.ObjectModel.ReadOnlyCollection<AliProductAttributeValue2> values = (_att as AliProductAttribute2ForListBox).Values?.AsReadOnly();
                                        if (values!=null && values.Any() && values.Count(v => (v.Id == privateProperty.AttrValueId))>0)
                                        {
                                            propertyList.Add(privateProperty);
                                        }
                                        else if (values != null && values.Any() && !string.IsNullOrWhiteSpace(privateProperty.AttrValue))
                                        {
                                            propertyList.Add(privateProperty);
                                        }
                                    }
                                    else
                                    {
                                        // For every other show type, it is enough that the
                                        // attribute still exists in the category.
                                        propertyList.Add(privateProperty);
                                    }
                                }
                            }
                        }
                        // The filtered list replaces the product's whole PropertyList and is
                        // wrapped read-only.
                        Product.PropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductProperty>(propertyList);
                    }
                    // The product is saved whether or not filtering took place.
                    JSON.GTA.Ali.BLL.Product.EnsureInstance(CurrentShop, false).EnsureLocalLatest(Product, false, true, false, null, false, false);
                    // The counter is updated only after the save, so "i+1" counts products already
                    // finished.
                    WaitMessage = string.Format("请稍后...{0}/{1}", i+1, total);
                }
            }
        }

    }
}

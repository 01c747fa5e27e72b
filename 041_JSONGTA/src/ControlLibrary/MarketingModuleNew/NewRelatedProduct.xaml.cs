/*
 * Runs a dialog in which the user picks products for a marketing module from the shop's product
 * list. The nested view model loads the products through the caller's delegate and pre-selects
 * those matching the products passed in. It keeps two views of the choice in step: the IsSelected
 * flag on each entry of Datas, and the Items collection built from the flagged entries. Random
 * picks, clearing and checkbox clicks change the flags and then call ItemsOnPropertyChanged to
 * rebuild Items. OK closes the dialog only when the Items validation passes, and Products then
 * hands back the chosen entries.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using Microsoft.Win32;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary.MarketingModuleNew
{
    public partial class NewRelatedProduct : BaseWindow
    {
        /// <summary>
        /// Shared by every handler below and also set as the window's DataContext, so bindings read
        /// its properties.
        /// </summary>
        RelatedProductViewModels _viewModel;
        public string ProductHtml { get; set; }

        /// <summary>
        /// True once a search has run, so emptying the search box afterwards restores the full list
        /// once.
        /// </summary>
        bool IsSearch = false;

        /// <summary>
        /// getDatas supplies the full product list, rowNumber sets the steps of the random-pick
        /// menu, and products are the entries to show as already chosen.
        /// </summary>
        public NewRelatedProduct(Func<MarketingProductNew[]> getDatas, int rowNumber = 5, MarketingProductNew[] products = null)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new RelatedProductViewModels(products, getDatas, rowNumber);

        }

        /// <summary>
        /// Builds an array of the selected products at the time of the call; read it after the
        /// dialog returns true.
        /// </summary>
        public MarketingProductNew[] Products
        {
            get { return _viewModel.Items.ToArray(); }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textblock = (TextBox)sender;
            // A search runs here only when the box has just been emptied after an earlier search,
            // so the filter reruns with no keywords and every product shows again; typing alone
            // never searches.
            if (IsSearch && string.IsNullOrEmpty(textblock.Text))
            {
                Search();
                IsSearch = false;
            }
        }

        private void ClearSelect_Click(object sender, RoutedEventArgs e)
        {
            // Clears the flag on every product, then rebuilds Items, which becomes empty.
            foreach (var item in _viewModel.Datas)
            {
                item.IsSelected = false;
            }
            _viewModel.ItemsOnPropertyChanged();
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Search();
            }
        }

        private void Search()
        {
            IsSearch = true;
            // The flag is set before refreshing so that a later emptied box knows there is a
            // filtered view to undo.
            listView.Refresh();
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var item = e.Item as MarketingProductNew;
            if (item != null)
            {
                // Keywords are lower-cased and trimmed for each item; an empty result accepts
                // everything.
                var keyswords = searchText.Text.ToLower().Trim();
                if (string.IsNullOrEmpty(keyswords))
                {
                    e.Accepted = true;
                }
                else
                {
                    // Keywords are split on both the ASCII comma and the full-width comma. An item
                    // is accepted as soon as one keyword equals its ProductID text or occurs in
                    // its lower-cased Title or CategoryName, and a null CategoryName counts as no
                    // match. For example, "shoe,42" accepts product 42 and any product whose title
                    // contains shoe. If no keyword matches, Accepted keeps the false from the last
                    // test.
                    foreach (var key in keyswords.Split(',', '，'))
                    {
                        if (item != null)
                        {
                            e.Accepted = item.ProductID.ToString() == key || item.Title.ToLower().Contains(key) || item.CategoryName?.ToLower().Contains(key) == true;
                            if (e.Accepted)
                            {
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                // Anything that is not a MarketingProductNew is hidden.
                e.Accepted = false;
            }
        }

        //随机选择产品
        private void ProductRandomProduct_Selected(object sender, SelectionChangedEventArgs e)
        {
            var combobox = e.Source as System.Windows.Controls.ComboBox;
            if (combobox.SelectedItem != null)
            {
                // The selected value is cast straight to int and becomes the number of products to
                // pick.
                var RandomProductCount = (int)ShowStyle.SelectedValue;
                ThreadProxy.Execute(RandomProduct, RandomProductCount);
            }
        }
        //随机选择产品
        private void RandomProduct(int ItemsCount)
        {
            // Indices already picked in this call, so that no product is counted twice.
            List<int> randompool = new List<int>();
            // A count of 0 picks nothing, but Items is still rebuilt below.
            if (ItemsCount != 0)
            {
                // Asking for as many products as exist, or more, selects all of them instead of
                // drawing at random.
                if (ItemsCount >= _viewModel.Datas.Count)
                {
                    foreach (var item in _viewModel.Datas)
                    {
                        item.IsSelected = true;
                    }
                }
                else
                {
                    Random random = new Random();
                    // Draws indices in 0..Count-1 and keeps only new ones until the count is
                    // reached, so asking for 10 out of 30 flags exactly 10 distinct products.
                    // Flags set earlier are not cleared, so the total selected can exceed the
                    // count.
                    while (randompool.Count < ItemsCount)
                    {
                        int index = random.Next(0, _viewModel.Datas.Count);
                        if (!randompool.Contains(index))
                        {
                            randompool.Add(index);
                            _viewModel.Datas[index].IsSelected = true;
                        }
                    }
                }
            }
            _viewModel.ItemsOnPropertyChanged();
        }
        //设置已选
        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            // Rebuilds Items after a checkbox click so that the selected list matches the current
            // flags.
            _viewModel.ItemsOnPropertyChanged();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Error holds the validation messages for Items; if there is any message, it is shown
            // and the dialog stays open.
            if (!string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                MessageBoxHelper.ShowMessage(_viewModel.Error);
                return;
            }
            // Setting DialogResult closes a window opened as a dialog and reports true to the
            // caller.
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Holds the loaded product list, the selected subset, and the wait and validation state
        /// that the window binds to.
        /// </summary>
        private class RelatedProductViewModels : INotifyPropertyChanged, IDataErrorInfo
        {
            #region PageData

            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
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
            /// Every product returned by the caller's delegate; the IsSelected flag on each entry
            /// is the source that Items is rebuilt from.
            /// </summary>
            private List<MarketingProductNew> _datas;

            public List<MarketingProductNew> Datas
            {
                get { return _datas; }
                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }

            /// <summary>
            /// Selected products only; the code here replaces it with a new collection each time
            /// instead of editing it in place.
            /// </summary>
            private System.Collections.ObjectModel.ObservableCollection<MarketingProductNew> _items;

            public System.Collections.ObjectModel.ObservableCollection<MarketingProductNew> Items
            {
                get { return _items; }
                set
                {
                    if (_items != value)
                    {
                        _items = value;
                        OnPropertyChanged("Items");
                    }
                }
            }
            /// <summary>
            /// Replaces Items with the flagged entries of Datas, or with an empty collection when
            /// Datas fails IsEmptyAndGreaterThanZero, and raises its change. The handler is
            /// attached to each new collection, so that edits made to Items through bindings flow
            /// back into the flags.
            /// </summary>
            public void ItemsOnPropertyChanged()
            {
                if (Datas.IsEmptyAndGreaterThanZero())
                {
                    Items = new System.Collections.ObjectModel.ObservableCollection<MarketingProductNew>(Datas.Where(i => i.IsSelected));
                }
                else
                {
                    Items = new System.Collections.ObjectModel.ObservableCollection<MarketingProductNew>();
                }
                Items.CollectionChanged += CollectionChanged;
            }
            /// <summary>
            /// Resets every flag in Datas from membership in Items, so removing an entry from Items
            /// unselects that product.
            /// </summary>
            private void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                foreach (var item in Datas)
                {
                    if (Items.Contains(item))
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
            }
            /// <summary>
            /// Menu entries for random picking, keyed by how many products to pick.
            /// </summary>
            private Dictionary<int, string> _productRandomProduct;

            public Dictionary<int, string> ProductRandomProduct
            {
                get { return _productRandomProduct; }
                set
                {
                    if (_productRandomProduct != value)
                    {
                        _productRandomProduct = value;
                        OnPropertyChanged("ProductRandomProduct");
                    }
                }
            }

            /// <summary>
            /// Upper limit on the number of selected products, checked by the Items validation.
            /// </summary>
            public int MaxItemsNumbe { get; set; } = 30;//表格生成推荐最大数量

            /// <summary>
            /// Joins the non-blank messages from the indexer; it is empty when the selection is
            /// valid.
            /// </summary>
            public string Error
            {
                get
                {
                    List<string> errors = new List<string>();
                    errors.Add(this["Items"]);
                    return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            public string this[string columnName]
            {
                get
                {
                    // Only Items is validated: having none selected, or more than MaxItemsNumbe
                    // (31 or more with the default of 30), gives a message, and every other column
                    // returns empty.
                    if (columnName == "Items")
                    {
                        if (Items == null || Items.Count < 1)
                        {
                            return "没有选择产品";
                        }
                        else if (Items.Count > MaxItemsNumbe)
                        {
                            return "选择产品数量大于模板限制数量,请移除部分产品！";
                        }
                    }
                    return string.Empty;
                }
            }

            private string _currency;

            public string Currency
            {
                get { return _currency; }
                set
                {
                    if (_currency != value)
                    {
                        _currency = value;
                        OnPropertyChanged("Currency");
                    }
                }
            }

            #endregion PageData

            Func<MarketingProductNew[]> GetDatas;
            /// <summary>
            /// Builds the random-pick menu, marks the model as waiting, and starts loading through
            /// ThreadProxy with callbackMethod as its completion.
            /// </summary>
            public RelatedProductViewModels(MarketingProductNew[] marketingProducts, Func<MarketingProductNew[]> getDatas, int rowNumber)
            {
                this.GetDatas = getDatas;
                // The keys are 0 and four multiples of rowNumber, so with rowNumber 5 they are 0,
                // 5, 10, 15 and 20. A rowNumber of 0 would repeat key 0, and the initializer would
                // throw.
                ProductRandomProduct = new Dictionary<int, string> {
                { 0, "==随机选择==" }, { rowNumber, $"随机{rowNumber}个" },
                { 2*rowNumber, $"随机{2*rowNumber}个" }, { 3*rowNumber, $"随机{3*rowNumber}个" },
                { 4*rowNumber, $"随机{4*rowNumber}个" }
            };
                this.IsWaiting = true;
                this.WaitMessage = "加载数据中...";
                this.Currency = AppContext.CurrentShop.Currency;
                ThreadProxy.Execute(initDatas, marketingProducts, callbackMethod);
            }
            /// <summary>
            /// Returns how many of the given products found no match by ProductID, not counting
            /// those with ProductID 0.
            /// </summary>
            private int initDatas(MarketingProductNew[] marketingProducts)
            {
                Datas = this.GetDatas().ToList();

                if (Datas.IsEmptyAndGreaterThanZero())
                {
                    // Clears all flags so that only the given products start out selected.
                    foreach (var item in Datas)
                    {
                        item.IsSelected = false;
                    }

                    if (marketingProducts != null && marketingProducts.Length != 0)
                    {
                        foreach (var item in marketingProducts)
                        {
                            var modme = Datas.FirstOrDefault(m => m.ProductID == item.ProductID);
                            if (modme != null)
                            {
                                modme.IsSelected = true;
                            }
                        }
                        ItemsOnPropertyChanged();
                        // Example: 6 products given, one of them with ProductID 0, and 4 matched,
                        // which gives 6 - 4 - 1 = 1. A ProductID given twice is matched only once,
                        // so the second copy also counts as unmatched.
                        if (Items.Count != marketingProducts.Length)
                        {
                            return (marketingProducts.Length - Items.Count) - marketingProducts.Where(o => o.ProductID == 0).Count();
                        }
                    }
                }
                return 0;
            }
            /// <summary>
            /// Ends the wait state, then reports either the load error or, when it is nonzero, the
            /// unmatched count returned by initDatas.
            /// </summary>
            public void callbackMethod(ThreadProxyCallbackResult obj)
            {
                this.IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    var notCount = obj.Result as int?;
                    if (notCount.HasValue && notCount != 0)
                        MessageBoxHelper.ShowMessage($"本地销售产品中未匹配到{notCount}个模块产品,产品已移除或未同步!");
                }
            }
        }
    }
}

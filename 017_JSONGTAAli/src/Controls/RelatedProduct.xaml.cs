/*
 * Provides a dialog where the user picks a set of the shop's products with OnlineState 0, and can
 * turn the chosen set into an HTML block or save it as a template file. On construction, a private
 * view model loads the products through ThreadProxy.Execute. It preselects any product whose
 * ProductId matches the passed marketing products, and its callback reports how many of those
 * found no match. Selection lives in each item's IsSelected flag over Datas. Items is rebuilt from
 * those flags by ItemsOnPropertyChanged after every bulk change, and edits made to Items are
 * written back to the flags. Searching filters the shown list by comma-separated keywords, and OK
 * closes with a true DialogResult only when the view model's Error text is empty.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ComboBox = System.Windows.Controls.ComboBox;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// RelatedProduct.xaml 的交互逻辑
    /// </summary>
    public partial class RelatedProduct : BaseWindow
    {
        /// <summary>
        /// Holds all selection state and is also the DataContext, so the bindings and the handlers
        /// below share this one instance.
        /// </summary>
        private RelatedProductViewModels _viewModel;

        public string ProductHtml { get; set; }

        /// <summary>
        /// Set by Search and cleared after the empty-text refresh in txtSearch_TextChanged, so
        /// clearing the box re-runs the filter only once after each search.
        /// </summary>
        bool IsSearch;

        /// <summary>
        /// Loads from MarketingProduct entries; rowNumber sets the step of the random-pick options
        /// (rowNumber, 2x, 3x, 4x).
        /// </summary>
        public RelatedProduct(int rowNumber, ObservableCollection<MarketingProduct> products = null)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new RelatedProductViewModels(products, rowNumber);
        }

        /// <summary>
        /// Same as the other constructor but for MarketingProductNew entries, with rowNumber
        /// defaulting to 5, which gives random options of 5, 10, 15 and 20.
        /// </summary>
        public RelatedProduct(int rowNumber = 5, MarketingProductNew[] products = null)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new RelatedProductViewModels(products, rowNumber);
        }
        /// <summary>
        /// ToArray makes a new array of the selected items at call time, so later selection changes
        /// do not alter an array already handed out.
        /// </summary>
        public AliProductItem[] Products { get => _viewModel.Items.ToArray(); }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtSearch = (TextBox)sender;
            // Only a search followed by emptying the box triggers a refresh, so all rows reappear
            // without pressing Search again; plain typing does not filter live.
            if (IsSearch && string.IsNullOrEmpty(txtSearch.Text))
            {
                Search();
                IsSearch = false;
            }
        }

        private void ClearSelect_Click(object sender, RoutedEventArgs e)
        {
            // Clears every flag in Datas; the rebuild that follows then leaves Items as an empty
            // collection.
            foreach (var item in _viewModel.Datas)
            {
                item.IsSelected = false;
            }
            _viewModel.ItemsOnPropertyChanged();
        }
        private void Search_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return (Enter) runs the same search as the button.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Search();
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Error is computed from Items on each read, so a selection of none, or of more than
            // MaxItemsNumbe, shows the message and keeps the dialog open.
            if (!string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(_viewModel.Error);
                return;
            }
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Search()
        {
            // The filter reads searchText itself, so Search only records that a search happened
            // and refreshes listView; the lower-cased text computed here is not passed on.
            IsSearch = true;
            var keyStr = searchText.Text.ToLower();
            listView.Refresh();
        }
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // Keywords are split on both the ASCII comma and the full-width comma. Only the whole
            // text is trimmed, so "a, b" yields "a" and " b" with a leading space.
            var product = e.Item as AliProductItem;
            if (product != null)
            {

                var keyStr = searchText.Text.ToLower().Trim();
                if (string.IsNullOrEmpty(keyStr))
                {
                    // Empty search text shows every product.
                    e.Accepted = true;
                    return;
                }
                // An empty piece, such as the one "shoe," produces, is contained in every Subject,
                // so a trailing comma lets all items pass.
                var keys = keyStr.Split(new char[] { ',', '，' });
                foreach (var item in keys)
                {

                    if (product != null)
                    {
                        // The product id must equal the keyword exactly, while subject, category
                        // name and SKU code match by lower-cased substring; blank category or SKU
                        // values are skipped. Example: the key "12" matches only id 12, but
                        // matches any subject containing "12".
                        bool matched = product.ProductId.ToString() == item || product.Subject.ToLower().Contains(item) || (!string.IsNullOrWhiteSpace(product.CategoryName) && product.CategoryName.ToLower().Contains(item)) || (!string.IsNullOrWhiteSpace(product.SkuCode) && product.SkuCode.ToLower().Contains(item));
                        // Accepted keeps the result of the last keyword tried, so with no match it
                        // ends false; the first match returns at once with true.
                        e.Accepted = matched;
                        if (matched)
                        {
                            return;
                        }
                    }
                }
                return;

            }
            // Items that are not AliProductItem are hidden.
            e.Accepted = false;
            return;
        }

        bool CheckSelect(int minNumber = 1)
        {
            // Counts the rows selected in listView, not the IsSelected flags in the view model;
            // below minNumber it shows a message and returns false.
            if (listView.SelectedItems.Count >= minNumber)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(string.Format("没有选中产品."));
            return false;
        }

        string CreateProductHtml(int colNumber)
        {

            var productCount = _viewModel.Items.Count;
            // Card and image width share one value; for example, colNumber 5 gives (945 - 5*45) /
            // 5 = 720 / 5 = 144 px. A colNumber of 0 throws DivideByZeroException.
            int imgWidth = (945 - colNumber * 45) / colNumber;

            string addDiv = @"height:auto;clear:both;padding:5px 0px 5px 5px;overflow:visible;max-width:960px; display: inline-block;";
            string addTd = string.Format(@"border:1.0px solid #dedede;vertical-align:top;text-align:left;color:#666666;width:{0}px;padding:10.0px 15.0px;margin:10.0px 10.0px 0 0;word-break: break-all;display:inline-block;float:left;max-width:945px", imgWidth);
            string addImg = string.Format(@"vertical-align:middle;width:{0}px;height:{1}px;border:0 none;", imgWidth, imgWidth);
            string addText1 = @"display:block;line-height:14.0px;height:28.0px;width:100.0%;overflow:hidden;margin:4.0px 0;font-size:11.0px;";
            string addText2 = @"color:#bd1a1d;font-style:normal;font-weight:700;";


            StringBuilder sbHtml = new StringBuilder();

            sbHtml.Append("<div style='" + addDiv + "'>");

            // One floated card per entry of Items, in Items order, each holding a linked image, a
            // linked subject and a price line.
            foreach (var product in _viewModel.Items)
            {
                // Looks up the English unit name from UnitBLL by UnitID; with no matching unit it
                // is null, and the price line ends in a bare slash.
                string unit = UnitBLL.Instance.Units.Where(m => m.Id == product.UnitID).Select(m => m.EnName).FirstOrDefault();

                // Both the image link and the subject link point to the item's AliExpress page,
                // built from ProductId.
                string url = string.Format(@"http://www.aliexpress.com/item/anywhere/{0}.html", product.ProductId);

                sbHtml.Append("<div style='" + addTd + "'>");
                sbHtml.Append(@"<a href='" + url + @"'> <img src='" + product.Image + @"' style='" + addImg + @"' alt='" + product.Subject + @"'/></a>");
                sbHtml.Append(@"<span style='" + addText1 + @"'> <a href='" + url + @"'>" + product.Subject + @"</a> </span> ");
                // The price shows the literal label USD before MinPrice, independent of the view
                // model's Currency.
                sbHtml.Append(string.Format(@"<span style='color:#999999;font-size:12.0px;line-height:1;'><span style='{0}'>USD {1}</span>/{2}</span>", addText2, product.MinPrice, unit));
                sbHtml.Append("</div>");

            }
            // The closing div plus a clear:both div keep the floated cards from wrapping the
            // content that follows.
            sbHtml.Append("</div>");
            sbHtml.Append("<div style='clear: both;'></div>");
            return sbHtml.ToString();
        }


        /// <summary>
        /// 保存关联产品模板
        /// </summary>
        /// <param name="ProductHtml"></param>
        bool SaveTemplate(string ProductHtml)
        {
            // Saves under the shop's PlatformPath, in Setting\RelatedProductTemp, creating that
            // folder first; the file name is TemplateNameCn plus .dat.
            var templateDir = Path.Combine(AppContext.CurrentShop.PlatformPath, "Setting", "RelatedProductTemp");
            if (!Directory.Exists(templateDir))
            {
                Directory.CreateDirectory(templateDir);
            }
            var templateFileName = Path.Combine(templateDir, _viewModel.TemplateNameCn + ".dat");
            // An existing file is never overwritten: the user gets a message and false is
            // returned; true comes back only after the write.
            if (File.Exists(templateFileName))
            {
                MessageBoxHelper.ShowMessage("已存在" + _viewModel.TemplateNameCn + "模板");
                return false;
            }
            File.WriteAllText(templateFileName, ProductHtml);
            return true;
        }

        /// <summary>
        /// 选择随机产品方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductRandomProduct_Selected(object sender, SelectionChangedEventArgs e)
        {

            ComboBox combobox = e.Source as ComboBox;
            if (combobox.SelectedItem != null)
            {
                // The count is read from ShowStyle's selected value, which is the key of
                // ProductRandomProduct, not from the sender. A value that is not an int makes the
                // as int? cast null, and .Value then throws.
                var ItemsCount = (ShowStyle.SelectedValue as int?).Value;
                // RandomProduct is run through ThreadProxy.Execute with no callbacks.
                ThreadProxy.Execute<int>(this.RandomProduct, ItemsCount, null, null);
            }
        }

        /// <summary>
        /// 选择随机产品
        /// </summary>
        /// <param name="ItemsCount"></param>
        private void RandomProduct(int ItemsCount)
        {
            // Indices already picked in this call, so that each random pick is distinct.
            List<int> t = new List<int>();
            if (ItemsCount != 0)
            {
                // Asking for at least as many items as exist selects everything instead of
                // sampling.
                if (ItemsCount >= _viewModel.Datas.Count)
                {
                    //选择所有
                    foreach (AliProductItem item in _viewModel.Datas)
                    {
                        item.IsSelected = true;
                    }

                }
                else
                {
                    //随机选择
                    Random ran = new Random();
                    // Earlier selections stay selected and picks may land on them, so the total
                    // grows by at most ItemsCount. With 10 items, 3 already selected and a request
                    // of 5, the final count lies between 5 and 8. The loop ends because ItemsCount
                    // is below Datas.Count, so enough distinct indices exist.
                    while (t.Count < ItemsCount)
                    {
                        int i = ran.Next(0, _viewModel.Datas.Count);
                        if (!t.Contains(i))
                        {
                            t.Add(i);
                            _viewModel.Datas[i].IsSelected = true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
            // Items is rebuilt from the flags in every case, including key 0, which selects
            // nothing new.
            _viewModel.ItemsOnPropertyChanged();
        }

        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            // Rebuilds Items after a checkbox click so it follows the current IsSelected flags.
            this._viewModel.ItemsOnPropertyChanged();
        }

        /// <summary>
        /// Datas is the full product list carrying the selection flags, Items is the selected
        /// subset derived from it, and IDataErrorInfo validates that subset.
        /// </summary>
        private class RelatedProductViewModels : INotifyPropertyChanged, IDataErrorInfo
        {
            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propertyName)
            {
                // Skips raising the event when no handler is attached.
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            private bool _isWaiting;
            private string _waitMessage;
            private string _templateNameCn;
            private string _templateNameEn;
            private List<AliProductItem> _datas;
            private ObservableCollection<AliProductItem> _items;
            private Dictionary<int, string> _productRandomProduct;

            private ObservableCollection<RelatedProductTemplate> _template;
            private string _selectTemplate;
            private string _currency;

            public string GetRelatedProductTempFileName()
            {
                // Builds the path of RelatedProductTemp.xml under AppUtility.DataPath.
                return Path.Combine(AppUtility.DataPath, "RelatedProductTemp.xml");
            }


            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    // Each setter in this class raises PropertyChanged only when the new value
                    // differs: by value for strings and bools, by reference for collections.
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }
            //每次选择的最大数量
            public int MaxItemsNumbe { get; set; } = 30;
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
            public string TemplateNameCn
            {
                get { return _templateNameCn; }
                set
                {
                    if (_templateNameCn != value)
                    {
                        _templateNameCn = value;
                        OnPropertyChanged("TemplateNameCn");
                    }
                }
            }
            public string TemplateNameEn
            {
                get { return _templateNameEn; }
                set
                {
                    if (_templateNameEn != value)
                    {
                        _templateNameEn = value;
                        OnPropertyChanged("TemplateNameEn");
                    }
                }
            }

            public List<AliProductItem> Datas
            {
                get { return _datas; }
                set
                {
                    // Replacing Datas does not rebuild Items; callers run ItemsOnPropertyChanged
                    // after changing flags or the list.
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }
            public ObservableCollection<AliProductItem> Items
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
            /// Rebuilds Items as a new collection of the flagged items of Datas, in Datas order, or
            /// as an empty one when Datas fails IsEmptyAndGreaterThanZero. Each rebuild is a new
            /// instance, so PropertyChanged for Items always fires.
            /// </summary>
            public void ItemsOnPropertyChanged()
            {
                if (Datas.IsEmptyAndGreaterThanZero())
                    Items = new ObservableCollection<AliProductItem>(Datas.Where(i => i.IsSelected));
                else
                {
                    Items = new ObservableCollection<AliProductItem>();
                }
                // Hooks the new collection so that additions or removals made through Items are
                // written back to the flags in Datas.
                Items.CollectionChanged += CollectionChanged;
            }
            void CollectionChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                // Sets each item's flag to whether Items contains it; every change costs one
                // Contains lookup per item in Datas.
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
            /// Maps a count to its display text for the random-pick combo box; key 0 is the prompt
            /// entry.
            /// </summary>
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


            public string Error
            {
                get
                {
                    // Only the "Items" column is checked; blank messages are dropped, so an empty
                    // result means the selection is valid.
                    var errorMsgs = new List<string>();
                    errorMsgs.Add(this["Items"]);
                    return string.Join(Environment.NewLine, errorMsgs.Where(e => string.IsNullOrWhiteSpace(e) == false));
                }
            }

            public string this[string columnName]
            {
                get
                {
                    // Null or empty Items gives the no-selection message, and more than
                    // MaxItemsNumbe (30 unless changed) gives the over-limit message. Any other
                    // column, or a valid count, returns an empty string.
                    if (columnName == "Items")
                    {
                        if (Items == null || Items.Count < 1)
                        {
                            return "没有选择产品";
                        }
                        if (Items.Count > MaxItemsNumbe)
                        {
                            return "选择产品数量大于模板限制数量,请移除部分产品！";
                        }
                    }
                    return string.Empty;
                }
            }
            public ObservableCollection<RelatedProductTemplate> Template
            {
                get { return _template; }
                set
                {
                    if (_template != value)
                    {
                        _template = value;
                        OnPropertyChanged("Template");
                    }
                }
            }
            public string SelectTemplate
            {
                get { return _selectTemplate; }
                set
                {
                    if (_selectTemplate != value)
                    {
                        _selectTemplate = value;
                        OnPropertyChanged("SelectTemplate");
                    }
                }
            }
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
            public RelatedProductViewModels(MarketingProductNew[] marketingProducts, int rowNumber)
            {
                // The initializer adds the keys one by one, so a rowNumber of 0 repeats key 0, and
                // Add throws ArgumentException.
                ProductRandomProduct = new Dictionary<int, string>()
                         {
                             {0,"==随机选择=="},
                             {rowNumber,string.Format("随机{0}个",rowNumber)},
                             {2*rowNumber,string.Format("随机{0}个",2*rowNumber)},
                             {3*rowNumber,string.Format("随机{0}个",3*rowNumber)},
                             {4*rowNumber,string.Format("随机{0}个",4*rowNumber)}
                         };

                IsWaiting = true;
                WaitMessage = "加载数据中...";
                Currency = AppContext.CurrentShop.Currency;
                // Hands initDatas to ThreadProxy.Execute; callbackMethod later receives either the
                // error or the int count of unmatched products.
                ThreadProxy.Execute<MarketingProductNew[], int>(initDatas, marketingProducts, callbackMethod, null);
            }
            private Int32 initDatas(MarketingProductNew[] marketingProducts)
            {
                // Creates the product DAL for the current shop before the Product BLL instance is
                // obtained and its SummaryProducts are read.
                JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateProductDAL(AppContext.CurrentShop);
                var productBll = JSON.GTA.Ali.BLL.Product.EnsureInstance(AppContext.CurrentShop, false);
                var filterData = productBll.SummaryProducts.Where(m => m.OnlineState == 0);
                Datas = filterData?.ToList();
                if (Datas.IsEmptyAndGreaterThanZero())
                {
                    // All flags are cleared first, so only the passed products end up preselected.
                    foreach (var item in Datas)
                    {
                        item.IsSelected = false;
                    }
                    if (marketingProducts != null && marketingProducts.Length > 0)
                    {
                        List<AliProductItem> noExistProducts = new List<AliProductItem>();
                        foreach (var item in marketingProducts)
                        {
                            // The first product with a matching ProductId is flagged; entries with
                            // no match are simply skipped.
                            var items = Datas.FirstOrDefault(m => m.ProductId == item.ProductID);
                            if (items != null)
                            {
                                items.IsSelected = true;
                            }
                        }
                        // Rebuilds Items from the new flags before the matches are counted.
                        ItemsOnPropertyChanged();
                        if (Items.Count != marketingProducts.Length)
                        {
                            // Returns the number of unmatched entries, not counting those with
                            // ProductID 0. For example, 6 entries with one ID of 0 and 4 matched
                            // give (6 - 4) - 1 = 1. Repeated IDs flag the same item only once, so
                            // repeats also count as unmatched.
                            return (marketingProducts.Length - Items.Count) - (marketingProducts.Where(o => o.ProductID == 0).Count());

                        }
                    }
                }
                // Zero when nothing was passed, when Datas fails the check, or when every entry
                // matched.
                return 0;
            }

            public RelatedProductViewModels(ObservableCollection<MarketingProduct> marketingProducts, int rowNumber)
            {
                ProductRandomProduct = new Dictionary<int, string>()
                         {
                             {0,"==随机选择=="},
                             {rowNumber,string.Format("随机{0}个",rowNumber)},
                             {2*rowNumber,string.Format("随机{0}个",2*rowNumber)},
                             {3*rowNumber,string.Format("随机{0}个",3*rowNumber)},
                             {4*rowNumber,string.Format("随机{0}个",4*rowNumber)}
                         };

                IsWaiting = true;
                WaitMessage = "加载数据中...";
                Currency = AppContext.CurrentShop.Currency;
                // Same setup as the array constructor, but it uses the collection overload of
                // initDatas.
                ThreadProxy.Execute<ObservableCollection<MarketingProduct>, int>(initDatas, marketingProducts, callbackMethod, null);
            }
            public void callbackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
            {
                // Clears the wait state first, then shows either the error message or, for a
                // nonzero int result, a message giving the unmatched count.
                IsWaiting = false;

                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    var result = obj.Result as int?;
                    if (result != null && result != 0)
                    {
                        MessageBoxHelper.ShowMessage(string.Format("本地销售产品中未匹配到{0}个模块产品,产品已移除或未同步!", result));
                    }
                }
            }
            /// <summary>
            /// Same loading steps as the array overload, but the count does not exclude entries
            /// with ProductID 0: 6 entries with 4 matched return 2.
            /// </summary>
            private Int32 initDatas(ObservableCollection<MarketingProduct> marketingProducts)
            {
                JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateProductDAL(AppContext.CurrentShop);
                var productBll = JSON.GTA.Ali.BLL.Product.EnsureInstance(AppContext.CurrentShop, false);
                var filterData = productBll.SummaryProducts.Where(m => m.OnlineState == 0);
                Datas = filterData?.ToList();
                if (Datas.IsEmptyAndGreaterThanZero())
                {

                    foreach (var item in Datas)
                    {
                        item.IsSelected = false;
                    }
                    if (marketingProducts != null && marketingProducts.Count > 0)
                    {
                        List<AliProductItem> noExistProducts = new List<AliProductItem>();

                        foreach (var item in marketingProducts)
                        {
                            var items = Datas.FirstOrDefault(m => m.ProductId == item.ProductID);

                            if (items != null)
                            {
                                items.IsSelected = true;
                            }


                        }
                        ItemsOnPropertyChanged();
                        if (Items.Count != marketingProducts.Count)
                        {
                            return marketingProducts.Count - Items.Count;
                        }
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// A named list of nullable product ids, marked Serializable; the empty constructor lets
        /// the type be created without arguments.
        /// </summary>
        [Serializable()]
        public class RelatedProductTemplate
        {
            public RelatedProductTemplate()
            {
            }
            public RelatedProductTemplate(string templateName, long?[] productIds)
            {
                Name = templateName;
                ProductIds = productIds;
            }

            public string Name { get; set; }

            public long?[] ProductIds { get; set; }
        }


    }
}

/*
 * Lets the user apply car cascade templates to a batch of Alibaba products in a shop and save them
 * as system properties. Creating the window builds a ViewModel. The ViewModel keeps only products
 * whose category offers an AliProductAttribute2Button attribute and loads each kept product's
 * current properties into ProductItem rows in Datas. The user picks a CarCascadeTemp for rows from
 * menu items, then saves the selected rows or all rows. Saving merges each row's old properties
 * with the template's levels, then marks the row IsModified or records an ErrorMessage. Closing
 * asks for confirmation while any row is still unmodified.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Interaction logic for BatchCarCascadeWindow.xaml
    /// </summary>
    public partial class BatchCarCascadeWindow
    {
        /// <summary>
        /// Set once in the constructor and used as the DataContext. The click handlers and
        /// OnClosing read Datas through it.
        /// </summary>
        private readonly ViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchCarCascadeWindow"/> class.
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="products">指定的阿里巴巴产品，不支持车型库的产品将被自动过滤。</param>
        public BatchCarCascadeWindow(OnlineShop currentShop, AliProductItem[] products)
        {
            this.InitializeComponent();
            // Creating the ViewModel starts the product load at once. A null shop, or a null or
            // empty product array, throws here before the window is shown.
            this.DataContext = _viewModel = new ViewModel(this, currentShop, products);
        }

        /// <summary>
        /// Takes the new width minus a fixed 460 and splits it 40 to 60 between the category and
        /// template columns. For a width of 1461, 1001 remains: CateColumn gets 400 after
        /// truncating 400.4, and TempColumn gets the other 601, so the two columns always add up to
        /// the remainder.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (sizeInfo.WidthChanged)
            {
                var width = sizeInfo.NewSize.Width - 460;
                this.CateColumn.Width = (int)(width * 0.4);
                this.TempColumn.Width = width - this.CateColumn.Width;
            }
        }

        /// <summary>
        /// Copies the header check box onto the list. Checked selects every row; unchecked or
        /// indeterminate (IsChecked not true) clears the selection.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
                listView.SelectAll();
            else
                listView.UnselectAll();
        }

        /// <summary>
        /// Serves as the window's binding source. It loads and filters products, runs the save
        /// loop, and reports state through Datas, IsWaiting, WaitMessage and Message, each raising
        /// PropertyChanged.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            private readonly Product _productBLL;
            private readonly ProductCategory2BLL _categroyBLL;
            private readonly BatchCarCascadeWindow _owner;

            /// <summary>
            /// Checks a null shop first, then a null or empty products array, then a null owner,
            /// each with ArgumentNullException. Only after that does it create the two business
            /// objects and start loading.
            /// </summary>
            public ViewModel(BatchCarCascadeWindow owner, OnlineShop shop, AliProductItem[] products)
            {
                if (shop == null)
                    throw new ArgumentNullException("shop");
                else if (products == null || products.Length == 0)
                    throw new ArgumentNullException("products");

                _owner = owner ?? throw new ArgumentNullException("owner");
                _productBLL = Product.EnsureInstance(shop, false);
                _categroyBLL = ProductCategory2BLL.CreateInstance(shop);

                LoadDatas(products);
            }

            /// <summary>
            /// Sets IsWaiting before handing OnLoadDatas to ThreadProxy. LoadDatasCallback clears
            /// it and receives either the ProductItem array or the error.
            /// </summary>
            private void LoadDatas(AliProductItem[] products)
            {
                IsWaiting = true;
                ThreadProxy.Execute<AliProductItem[], ProductItem[]>(
                    this.OnLoadDatas, products, this.LoadDatasCallback, null);
            }

            /// <summary>
            /// On error, or when no product passes the filter, it shows a message and closes the
            /// owner. Datas stays null in both cases, so OnClosing finds no unmodified rows and
            /// closes without asking.
            /// </summary>
            private void LoadDatasCallback(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    _owner.Close();
                    return;
                }

                var items = obj.Result as ProductItem[];
                if (items.Length == 0)
                {
                    MessageBoxHelper.ShowDialogMessage("您所选的产品都不支持车型库，请选择其他产品后重试。");
                    _owner.Close();
                    return;
                }

                // Replacing the collection raises PropertyChanged for Datas, which brings the rows
                // into the list.
                this.Datas = new ObservableCollection<ProductItem>(items);
            }

            /// <summary>
            /// Keeps only products whose category attributes include an AliProductAttribute2Button.
            /// It then builds one ProductItem per kept product from its current system properties,
            /// in input order.
            /// </summary>
            private ProductItem[] OnLoadDatas(AliProductItem[] products)
            {
                WaitMessage = "正在获取产品详情…";
                CarCascadeBLL.GetAttrLevel();

                // 过滤掉不是车型库的产品
                var cateCache = new Dictionary<long, bool>();
                var lefts = new List<AliProductItem>();
                foreach (var p in products)
                {
                    bool isCar;
                    // Looks up each category only once. With ten products in two categories,
                    // GetProductAttributes runs twice and the other eight products reuse the
                    // cached flag.
                    if (!cateCache.TryGetValue(p.CategoryId, out isCar))
                    {
                        // A null attribute list counts as unsupported: the ?. yields null, and
                        // null == true is false.
                        isCar = _categroyBLL.GetProductAttributes(p.CategoryId, false, true)?
                            .Contains(attr => attr is AliProductAttribute2Button) == true;
                        cateCache[p.CategoryId] = isCar;
                    }
                    if (isCar)
                        lefts.Add(p);
                }
                // Reports how many products were dropped. With 10 products and 7 kept it reports
                // 3; it reports 0 when none were dropped.
                Message = string.Format(
                    "温馨提示：{0} 个产品不支持车型库，系统自动过滤。", products.Length - lefts.Count);

                // Fetches the existing system properties of all kept IDs in one call. An ID
                // missing from the result gets a null value collection and null old properties.
                var dic = _productBLL.GetSysProperties(lefts.Select(p => p.ID).ToArray());
                var items = new ProductItem[lefts.Count];
                // Declared outside the loop because GetValCollection fills it through out. The
                // else branch resets it so one product's properties never carry over into the next
                // product's row.
                ReadOnlyCollection<AliProductProperty> t = null;

                for (int i = 0; i < lefts.Count; i++)
                {
                    var p = lefts[i];
                    ReadOnlyCollection<AliProductProperty> p1;
                    CarCascadeValCollection valCollection;
                    if (dic.TryGetValue(p.ID, out p1))
                    {
                        valCollection = CarCascadeBLL.GetValCollection(p1, out t);
                    }
                    else
                    {
                        valCollection = null;
                        t = null;
                    }

                    // NumberLevels comes from GetIndex for the product's own category.
                    items[i] = new ProductItem(
                        p.ID, p.Subject, p.Image, p.CategoryId, p.CategoryName, valCollection, t, GetIndex(p.CategoryId));
                }
                return items;
            }

            /// <summary>
            /// Returns 5 when the category's initial category ID equals the fixed ID below, and 6
            /// otherwise. The lookup goes through AppContext.CurrentShop, not the shop given to the
            /// constructor.
            /// </summary>
            public int GetIndex(long categoryId)
            {
                if (ProductCategory2BLL.CreateInstance(AppContext.CurrentShop).GetInitialCategoryID(categoryId) == 201355758)
                    return 5;
                return 6;
            }

            /// <summary>
            /// Throws ArgumentNullException for a null or empty array. Otherwise it sets IsWaiting
            /// and runs OnSaveModify through ThreadProxy, with SaveModifyCallback on completion.
            /// </summary>
            public void SaveModify(ProductItem[] products)
            {
                if (products == null || products.Length == 0)
                    throw new ArgumentNullException("products");
                IsWaiting = true;

                ThreadProxy.Execute<ProductItem[]>(this.OnSaveModify, products, this.SaveModifyCallback, null);
            }

            /// <summary>
            /// Judges the whole Datas list, not only the rows just saved. If any row is still
            /// unmodified, including rows that just failed, it only informs the user. Once every
            /// row is modified it offers to close, and OnClosing then has nothing to confirm.
            /// </summary>
            private void SaveModifyCallback(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    return;
                }

                if (Datas.Contains(d => !d.IsModified))
                    MessageBoxHelper.ShowMessage("执行完成，详情请查看列表！");
                else
                {
                    if (MessageBoxHelper.ConfirmYesNo("您的全部记录均已修改，是否需要关闭当前窗体"))
                        _owner.Close();
                }
            }

            /// <summary>
            /// Saves rows one at a time, and one row's failure never stops the loop: any exception
            /// becomes that row's ErrorMessage and the next row follows.
            /// </summary>
            private void OnSaveModify(ProductItem[] products)
            {
                int index = 0;
                foreach (var p in products)
                {
                    // The counter advances before the IsModified check, so the progress text
                    // counts every row passed in, skipped ones included.
                    index++;
                    WaitMessage = string.Format("正在保存 {0}/{1} 个产品…", index, products.Length);

                    // Rows saved earlier are not written again.
                    if (p.IsModified)
                        continue;

                    try
                    {
                        if (p.NewTemplate != null)
                        {
                            // 更新
                            var properties = new List<AliProductProperty>();
                            // The new list starts with the product's old properties. It then
                            // appends one AttrId and AttrValueId pair for each entry of every
                            // template level, in level order.
                            if (p.OldProperties != null)
                                properties.AddRange(p.OldProperties);

                            foreach (var levels in (p.NewTemplate.Content as CarCascadeValCollection).GetLevels())
                            {
                                properties.AddRange(levels.Select(i => new AliProductProperty(i.AttrId, i.AttrValueId)));
                            }
                            // IsModified and the cleared ErrorMessage are set only after
                            // UpdateSysProperties returns. A failed update therefore leaves the
                            // row unmodified, so it can be tried again.
                            _productBLL.UpdateSysProperties(p.ID, new ReadOnlyCollection<AliProductProperty>(properties));

                            p.IsModified = true;
                            p.ErrorMessage = null;
                        }
                        else
                            p.ErrorMessage = "请先选择模版";
                    }
                    catch (Exception ex)
                    {
                        // Keeps the failure text on the row itself, so each product shows its own
                        // outcome.
                        p.ErrorMessage = ex.Message;
                    }
                }
            }

            /// <summary>
            /// Assigned only by LoadDatasCallback, and null until loading succeeds.
            /// </summary>
            private ObservableCollection<ProductItem> _datas;

            public ObservableCollection<ProductItem> Datas
            {
                get { return _datas; }
                private set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }

            /// <summary>
            /// True while a load or save is running. It is set before each ThreadProxy call and
            /// cleared first thing in each callback.
            /// </summary>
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

            /// <summary>
            /// Progress text written by OnLoadDatas and OnSaveModify while IsWaiting is true.
            /// </summary>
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
            /// Holds the note on how many products the category filter dropped.
            /// </summary>
            private string _message;
            public string Message
            {
                get { return _message; }
                set
                {
                    if (_message != value)
                    {
                        _message = value;
                        OnPropertyChanged("Message");
                    }
                }
            }

            /// <summary>
            /// Backing delegate for PropertyChanged; the explicit add and remove accessors combine
            /// and remove handlers on this field.
            /// </summary>
            [global::System.NonSerialized()]
            private global::System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                [global::System.Diagnostics.DebuggerNonUserCode()]
                [global::System.Runtime.CompilerServices.CompilerGenerated()]
                add
                {
                    _propertyChanged = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(this._propertyChanged, value);
                }
                [global::System.Diagnostics.DebuggerNonUserCode()]
                [global::System.Runtime.CompilerServices.CompilerGenerated()]
                remove
                {
                    _propertyChanged = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(this._propertyChanged, value);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.CompilerGenerated()]
            protected virtual void OnPropertyChanged(string propertyName)
            {
                // Copies the handler to a local first, so a handler removed between the null check
                // and the call cannot cause a null invocation.
                var ev = _propertyChanged;
                if ((ev != null))
                {
                    ev(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

        }

        /// <summary>
        /// One list row. It holds fixed product data and old properties from loading, plus
        /// NewTemplate, IsModified and ErrorMessage. Those three change as the user assigns
        /// templates and saves, and each raises PropertyChanged.
        /// </summary>
        private class ProductItem : INotifyPropertyChanged
        {
            private global::JSON.GTA.Entity.CarCascadeTemp _newTemplate;

            /// <summary>
            /// oldValColleciton and oldProperties are both null when the product had no entry in
            /// the loaded system properties.
            /// </summary>
            public ProductItem(int id, string subject, string imageUri, long cateID, string cateName,
                CarCascadeValCollection oldValColleciton,
                ReadOnlyCollection<AliProductProperty> oldProperties, int numberLevels)
            {
                this.ID = id;
                this.Subject = subject;
                this.ImageUri = imageUri;
                this.CateID = cateID;
                this.CateName = cateName;

                this.OldValColleciton = oldValColleciton;
                this.OldProperties = oldProperties;
                NumberLevels = numberLevels;
            }

            public int ID { get; }
            public string Subject { get; }
            public int NumberLevels { get; }
            public long CateID { get; }
            public string CateName { get; }
            public CarCascadeValCollection OldValColleciton { get; }
            public string ImageUri { get; }
            public ReadOnlyCollection<AliProductProperty> OldProperties { get; }
            public CarCascadeValCollection OldValCollection { get; }
            /// <summary>
            /// Raises PropertyChanged only when a different template instance is assigned.
            /// OnSaveModify records an error instead of saving while this is null.
            /// </summary>
            public CarCascadeTemp NewTemplate
            {
                get { return _newTemplate; }
                set
                {
                    if (_newTemplate != value)
                    {
                        _newTemplate = value;
                        OnPropertyChanged("NewTemplate");
                    }
                }
            }

            [global::System.NonSerialized()]
            private global::System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                [global::System.Diagnostics.DebuggerNonUserCode()]
                [global::System.Runtime.CompilerServices.CompilerGenerated()]
                add
                {
                    _propertyChanged = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Combine(this._propertyChanged, value);
                }
                [global::System.Diagnostics.DebuggerNonUserCode()]
                [global::System.Runtime.CompilerServices.CompilerGenerated()]
                remove
                {
                    _propertyChanged = (global::System.ComponentModel.PropertyChangedEventHandler)global::System.Delegate.Remove(this._propertyChanged, value);
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.CompilerGenerated()]
            protected virtual void OnPropertyChanged(string propertyName)
            {
                var ev = _propertyChanged;
                if ((ev != null))
                {
                    ev(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Set to true only by OnSaveModify after a successful update, and nothing here resets
            /// it. Modified rows are skipped by later saves and removed by RemoveIsModified_Click.
            /// </summary>
            private bool _isModified;
            /// <summary>
            /// 是否已修改
            /// </summary>
            public bool IsModified
            {
                get { return _isModified; }
                set
                {
                    if (_isModified != value)
                    {
                        _isModified = value;
                        OnPropertyChanged("IsModified");
                    }
                }
            }

            /// <summary>
            /// Cleared after a successful save. Otherwise it holds the missing-template note or the
            /// exception text from the last attempt.
            /// </summary>
            private string _errorMessage;
            public string ErrorMessage
            {
                get { return _errorMessage; }
                set
                {
                    if (_errorMessage != value)
                    {
                        _errorMessage = value;
                        OnPropertyChanged("ErrorMessage");
                    }
                }
            }
        }

        /// <summary>
        /// Goes through OnClosing like any other close, so the unmodified-rows prompt still
        /// applies.
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Counts unmodified rows and asks before closing. When Datas is null the count is null,
        /// the lifted comparison null &gt; 0 is false, and the window closes without a prompt.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            int? count = _viewModel.Datas?.Count(d => !d.IsModified);
            int count1 = 0;
            if (count > count1)
            {
                if (!MessageBoxHelper.Confirm(string.Format("您还有 {0} 笔记录还未采用，确定退出当前窗体？", count)))
                    e.Cancel = true;
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// ToArray takes a snapshot of the matches first, because removing items from an
        /// ObservableCollection while enumerating it throws.
        /// </summary>
        private void RemoveIsModified_Click(object sender, RoutedEventArgs e)
        {
            // Delete Modifyed Items
            foreach (var item in _viewModel.Datas.Where(d => d.IsModified).ToArray())
            {
                _viewModel.Datas.Remove(item);
            }
        }

        private void ModifySelect_Click(object sender, RoutedEventArgs e)
        {
            // Goes on only when CheckIsSelected reports a selection, then passes the selected rows
            // to Modify.
            if (this.listView.CheckIsSelected())
            {
                var items = this.listView.GetSelectedItems<ProductItem>();
                Modify(items);
            }
        }

        /// <summary>
        /// Drops rows already modified. If none remain, it offers to close when isAll is set, or
        /// asks for unmodified rows for a selection. Otherwise it confirms the count and hands the
        /// rest to SaveModify.
        /// </summary>
        private void Modify(ProductItem[] selectedItems, bool isAll = false)
        {
            var items = selectedItems.Where(i => !i.IsModified).ToArray();
            if (items.Length == 0)
            {
                if (isAll)
                {
                    if (MessageBoxHelper.ConfirmYesNo("您的全部记录均已修改，是否需要关闭当前窗体"))
                        this.Close();
                }
                else
                    MessageBoxHelper.ShowMessage("您所选的记录已修改，请选择未修改的记录。");
                return;
            }

            if (!MessageBoxHelper.Confirm(string.Format("确定将修改当前 {0} 笔未修改的记录吗？", items.Length)))
                return;

            _viewModel.SaveModify(items);
        }

        private void ModifyAll_Click(object sender, RoutedEventArgs e)
        {
            // Passes every row with isAll set, so a fully modified list leads to the close offer
            // rather than the selection message.
            Modify(_viewModel.Datas.ToArray(), true);
        }

        private void SetTemplate_Click(object sender, RoutedEventArgs e)
        {
            // Applies the clicked template to every row, whether modified or not.
            SetTemplate(_viewModel.Datas.ToArray(), e);
        }

        private void SetSelectTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.CheckIsSelected())
                SetTemplate(this.listView.GetSelectedItems<ProductItem>(), e);
        }

        /// <summary>
        /// Takes the template from the DataContext of the MenuItem that raised the event. If the
        /// source is not a MenuItem, or its DataContext is not a CarCascadeTemp, no row changes.
        /// </summary>
        private static void SetTemplate(ProductItem[] items, RoutedEventArgs e)
        {
            var tempItem = (e.OriginalSource as System.Windows.Controls.MenuItem)?.DataContext as CarCascadeTemp;
            if (tempItem != null)
            {
                foreach (var item in items)
                {
                    item.NewTemplate = tempItem;
                }
            }
        }

        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var param = e.Parameter as CarCascadeValCollection;
            // The Tag of the source hyperlink must hold a boxed int, since it is unboxed directly
            // before the modal CarCascadeWindow opens with the command parameter as its value
            // collection.
            var tag = (int)(e.OriginalSource as System.Windows.Documents.Hyperlink).Tag;
            new CarCascadeWindow(param, tag) { Owner = this }.ShowDialog();
        }
    }
}

/*
 * Shows AI-suggested titles for a set of local products and lets the user adopt them. The view
 * model loads the products by ID through ThreadProxy, turns each one into a ProductSuggestionsInfo
 * record, and fills in SuggestionsTitle with a pool of parallel tasks before the list is bound.
 * Adopting saves the suggested title as the product subject, also through ThreadProxy, and sets
 * IsModified on each saved record. IsWaiting and WaitMessage are updated from the worker code and
 * drive the wait display. The IsModified flag decides which rows the adopt, remove and close
 * actions treat as still pending.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract.Client;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TitleGenerate = JSON.GTA.BasicLibrary.MelroDex.Entity.TitleGenerate;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// PorductSuggestionsNew.xaml 的交互逻辑
    /// </summary>
    public partial class PorductSuggestionsNew : BaseWindow
    {
        /// <summary>
        /// The same instance is the DataContext, so code-behind reads the rows the list is bound to
        /// through its Datas.
        /// </summary>
        private readonly ViewModel _viewModel;

        public PorductSuggestionsNew(OnlineShop currentShop, int[] localIDs)
        {
            InitializeComponent();
            DataContext = _viewModel = new ViewModel(this, currentShop, localIDs);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (sizeInfo.WidthChanged)
            {
                // Keeps the title column filling the window beside 170 pixels of other columns,
                // e.g. a new width of 800 gives a title column of 630.
                TitleColumn.Width = sizeInfo.NewSize.Width - 170;
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Datas is null until loading completes, so count is a null int?, "count > 0" is false
            // and the window closes without asking.
            var count = _viewModel.Datas?.Count(d => !d.IsModified);
            if (count > 0 && !MessageBoxHelper.Confirm($"您还有 {count} 笔记录还未采用，确定退出当前窗体？"))
            {
                // Declining the prompt cancels the close, so pending suggestions stay on screen.
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void AdoptSelect_Click(object sender, RoutedEventArgs e)
        {
            if (listView.CheckIsSelected())
            {
                var selectedItems = listView.GetSelectedItems<ProductSuggestionsInfo>();
                Adopt(selectedItems);
            }
        }

        private void Adopt(ProductSuggestionsInfo[] selectedItems, bool isAll = false)
        {
            // Only rows not yet adopted are saved; isAll only changes the message shown when
            // nothing is left to adopt.
            var products = selectedItems.Where(i => !i.IsModified).ToArray();
            if (products.Length > 0)
            {
                if (MessageBoxHelper.Confirm($"确定将采用当前 {products.Length} 笔未采用的记录吗？"))
                {
                    _viewModel.SaveModify(products);
                }
            }
            else
            {
                if (isAll)
                {
                    if (MessageBoxHelper.ConfirmYesNo("您的全部记录均已采用，是否需要关闭当前窗体"))
                    {
                        Close();
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("您所选的记录已采用，请选择未采用的记录。");
                }
            }
        }

        private void AdoptAll_Click(object sender, RoutedEventArgs e)
        {
            // Passes every row and sets isAll, so a fully adopted list offers to close the window
            // instead of asking for a new selection.
            Adopt(_viewModel.Datas.ToArray(),true);
        }

        private void RemoveIsModified_Click(object sender, RoutedEventArgs e)
        {
            // ToArray takes a snapshot first, because removing from the ObservableCollection while
            // the Where query is still enumerating it throws InvalidOperationException.
            foreach (var item in _viewModel.Datas.Where(d => d.IsModified).ToArray())
            {
                _viewModel.Datas.Remove(item);
            }
        }

        /// <summary>
        /// Binding source for the window: holds the rows and the wait state, and runs the load and
        /// save work through ThreadProxy.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            private readonly Random _random = new Random();
            private readonly BLL.Product _productBLL;
            private readonly ProductOptimizationClient _productClient;
            private readonly PorductSuggestionsNew _owner;

            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private System.Collections.ObjectModel.ObservableCollection<ProductSuggestionsInfo> _datas;
            private bool _isWaiting;
            private string _waitMessage;

            /// <summary>
            /// Explicit accessors route subscriptions to the private delegate that
            /// OnPropertyChanged invokes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public ViewModel(PorductSuggestionsNew owner, OnlineShop shop, int[] localIDs)
            {
                if (shop == null) throw new ArgumentNullException(nameof(shop));
                // An empty ID array is rejected as well, with the same exception type as null.
                if (localIDs == null || localIDs.Length == 0) throw new ArgumentNullException(nameof(localIDs));

                _owner = owner ?? throw new ArgumentNullException(nameof(owner));

                _productBLL = BLL.Product.EnsureInstance(shop, false);
                _productClient = ApiClient.GetProductOptimizationClient();
                // Loading starts inside the constructor, so the wait state is already on when the
                // window first appears.
                LoadDatas(localIDs);
            }

            private void LoadDatas(int[] localIDs)
            {
                IsWaiting = true;
                // GetOptimizationResult receives localIDs and its outcome goes to
                // LoadDatasCallback as a ThreadProxyCallbackResult.
                ThreadProxy.Execute(GetOptimizationResult, localIDs, LoadDatasCallback);
            }

            private void LoadDatasCallback(ThreadProxyCallbackResult obj)
            {
                // The wait state is cleared before the error check, so it also ends on failure;
                // after an error Datas stays null.
                IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    return;
                }
                Datas = new System.Collections.ObjectModel.ObservableCollection<ProductSuggestionsInfo>(obj.Result as ProductSuggestionsInfo[]);
            }

            private ProductSuggestionsInfo[] GetOptimizationResult(int[] localIDs)
            {
                // Set from the worker code; the setter raises PropertyChanged for the bound
                // progress text.
                WaitMessage = "正在获取产品…";
                var products = _productBLL.GetLocalProductsDetail(localIDs, ReadProductPropertyWays.All, null);

                // One record per loaded product, in the same order as the array returned by
                // GetLocalProductsDetail.
                var datas = new ProductSuggestionsInfo[products.Length];
                for (int index = 0; index < products.Length; index++)
                {
                    datas[index] = new ProductSuggestionsInfo()
                    {
                        Attributes = GetAttributes(products[index]),
                        CategoryId = products[index].CategoryId,
                        ImageUrl = products[index].Image,
                        OnlineId = products[index].ProductId.GetValueOrDefault(),
                        Title = products[index].Subject,
                        Language = products[index].GetLang().ToString(),
                        LocalId = products[index].ID,
                        Locale = products[index].Locale,
                        TitleDiagnosis = products[index].TitleDiagnosis
                    };
                }

                // The tasks write SuggestionsTitle or ErrorMessage into these same records, and
                // WaitAll blocks until all are done, so the returned array already carries the
                // results.
                new OptimizationResult(this, datas, 10).WaitAll();
                return datas;
            }

            private string GetAttributes(AliProduct product)
            {
                var properties = product.GetProperties();
                if (properties != null && properties.Length > 0)
                {
                    // Values sharing a key are joined with commas, e.g. Color=Red, Color=Blue,
                    // Size=L becomes {"Color":"Red,Blue","Size":"L"}.
                    return JsonConvert.SerializeObject(properties.GroupBy(p => p.Key).ToDictionary(g => g.Key, g => string.Join(",", g.Select(p => p.Value))));
                }
                return string.Empty;
            }

            private string GetSuggestionsTitle(ProductSuggestionsInfo suggestions, int retryQty = 3)
            {
                try
                {
                    var requestData = CreateAiRequestData(suggestions);
                    var results = AlitranslateBLL.CreateInstance(null).AiTitleGenerate(requestData);
                    // Surrounding double quotes are stripped from the reply, and a null reply
                    // becomes an empty title.
                    return results?.Trim('"') ?? string.Empty;
                }
                catch
                {
                    // The default of 3 allows up to four attempts; after the last one the
                    // exception is rethrown to DoWork, which records its message on the row.
                    if (retryQty > 0)
                    {
                        return GetSuggestionsTitle(suggestions, retryQty - 1);
                    }
                    throw;
                }
            }

            private TitleGenerate CreateAiRequestData(ProductSuggestionsInfo product)
            {
                // Builds the generation request from the row's own fields; the account comes from
                // AppContext.CurrentShop.
                return new TitleGenerate
                {
                    attributes = product.Attributes,
                    category_id = product.CategoryId.Value,
                    language = product.Language,
                    title = product.Title,
                    CNAccount = AppContext.CurrentShop.ShopIdentity
                };
            }

            public void SaveModify(ProductSuggestionsInfo[] products)
            {
                // Null or empty input is rejected before the wait state is turned on.
                if (products == null || products.Length == 0) throw new ArgumentNullException(nameof(products));
                IsWaiting = true;
                ThreadProxy.Execute(OnSaveModify, products, SaveModifyCallback);
            }

            private void SaveModifyCallback(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    return;
                }

                // If any row is still pending, only a success message is shown; once every row is
                // adopted, the user is offered to close the window.
                if (CollectionExt.Contains(Datas, d => !d.IsModified))
                {
                    MessageBoxHelper.ShowMessage("优化成功！");
                }
                else
                {
                    if (MessageBoxHelper.ConfirmYesNo("您的全部记录均已采用，是否需要关闭当前窗体"))
                    {
                        _owner.Close();
                    }
                }

            }

            private void OnSaveModify(ProductSuggestionsInfo[] products)
            {
                int index = 0;
                foreach (var product in products)
                {
                    index++;
                    // The counter also advances for skipped rows, so the progress reaches
                    // products.Length.
                    WaitMessage = $"正在保存 {index}/{products.Length} 个产品…";

                    if (product.IsModified) continue;
                    try
                    {
                        // The online ID is taken out of OptimizationProductIDs before saving;
                        // isRemoved records whether this call removed it, so a failed save can put
                        // it back.
                        bool isRemoved = _productBLL.OptimizationProductIDs.TryRemove(product.OnlineId, out _);
                        if (_productBLL.SaveProductSubject(product.LocalId, product.Locale, product.SuggestionsTitle))
                        { 
                            product.IsModified = true;
                            try
                            {
                                // The remote flag is only updated for products with an online ID
                                // that this call removed; its errors are swallowed, so the local
                                // save still counts as adopted.
                                if (product.OnlineId > 0 && isRemoved)
                                {
                                    _productClient.SetIsOptimization(_productBLL.CurrentShop.ShopId, new long[]
                                    {
                                        product.OnlineId
                                    });
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else if (isRemoved)
                        {
                            // Restores the entry removed above, because the subject was not saved.
                            _productBLL.OptimizationProductIDs.TryAdd(product.OnlineId, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error stays on the row and IsModified stays false, so the row can be
                        // adopted again later.
                        product.ErrorMessage = ex.Message;
                    }
                }
            }

            public System.Collections.ObjectModel.ObservableCollection<ProductSuggestionsInfo> Datas
            {
                get
                {
                    return _datas;
                }
                private set
                {
                    // Compares references, so a notification is raised only when a new collection
                    // instance is assigned.
                    if (!ReferenceEquals(_datas, value))
                    {
                        _datas = value;
                        OnPropertyChanged(nameof(Datas));
                    }
                }
            }

            public bool IsWaiting
            {
                get
                {
                    return _isWaiting;
                }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged(nameof(IsWaiting));
                    }
                }
            }

            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged(nameof(WaitMessage));
                    }
                }
            }

            /// <summary>
            /// Spreads title generation for a fixed list over several tasks that pull rows from a
            /// shared index.
            /// </summary>
            private class OptimizationResult
            {
                private readonly ViewModel _viewModel;
                private readonly System.Collections.ObjectModel.ReadOnlyCollection<ProductSuggestionsInfo> _datas;
                private readonly System.Threading.Tasks.Task[] _tasks;
                private int _finishQty;
                private int _index = -1;
                public OptimizationResult(ViewModel viewModel, ProductSuggestionsInfo[] items, int taskQty)
                {
                    _viewModel = viewModel;
                    _datas = new System.Collections.ObjectModel.ReadOnlyCollection<ProductSuggestionsInfo>(items);
                    // One task per five rows, capped at taskQty and at least one, e.g. 3 rows give
                    // 1 task, 23 rows give 4, and 100 rows give 10.
                    _tasks = new System.Threading.Tasks.Task[Math.Max(1, Math.Min(items.Length / 5, taskQty))];
                    for (int taskIndex = 0; taskIndex < _tasks.Length; taskIndex++)
                    {
                        _tasks[taskIndex] = new System.Threading.Tasks.Task(DoWork);
                        _tasks[taskIndex].Start();
                    }
                }

                private void DoWork()
                {
                    while (true)
                    {
                        // _index starts at -1, so the atomic increments hand out 0, 1, 2 and so
                        // on; each row goes to exactly one task.
                        var index = System.Threading.Interlocked.Increment(ref _index);
                        if (index >= _datas.Count) break;

                        try
                        {
                            _datas[index].SuggestionsTitle = _viewModel.GetSuggestionsTitle(_datas[index]);
                        }
                        catch (Exception ex)
                        {
                            _datas[index].ErrorMessage = ex.Message;
                        }
                        // The finished count is incremented atomically, and the progress text
                        // reads it after that increment.
                        System.Threading.Interlocked.Increment(ref _finishQty);
                        _viewModel.WaitMessage = $"正在优化第 {_finishQty}/{_datas.Count} 个标题…";
                    }

                }

                public void WaitAll()
                {
                    // The tasks are disposed only after all of them have finished.
                    System.Threading.Tasks.Task.WaitAll(_tasks);
                    foreach (var task in _tasks) task.Dispose();
                }
            }
        }
    }

}

/*
 * Shows a paged list of inventory in/out records, optionally for one product, with search,
 * ordering, select-all and Excel export of the selected rows. The nested ViewModel is the
 * DataContext and holds the paging state and one shared filter object. Every load goes through
 * LoadDatas, which passes page index, page size, product id and filter to the BLL query via
 * ThreadProxy.Execute, and LoadDatasCallback applies the result. The window's handlers write
 * search text into the shared filter and then call LoadDatas. Changing PageIndex or PageSize in
 * the view model also reloads on its own.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.Libraries.ExcelTemplate;

namespace JSON.GTA.ControlLibrary
{
    public partial class InventoryRecord : BaseWindow
    {
        /// <summary>
        /// Binding source for the window; each setter raises PropertyChanged only when the value
        /// actually differs, so assigning the same value neither refreshes bindings nor triggers a
        /// reload.
        /// </summary>
        class ViewModel:INotifyPropertyChanged
        {
            public InventoryBLL _inventoryBLL { get; set; }
            /// <summary>
            /// Sets the backing field _pageSize rather than PageSize so that the setter's reload
            /// does not run before Sku, ProductId and the descending order are in place; the single
            /// initial load happens at the end.
            /// </summary>
            public ViewModel(string sku, long? productId)
            {
                _inventoryBLL = InventoryBLL.EnsureInstance();
                _pageSize = 100;
                this.Sku = sku;
                this.ProductId = productId;
                this.Filter.OrderByType = OrderBy.DESC;
                LoadDatas();
            }

            #region
            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// Explicit accessors over a private delegate field, which OnPropertyChanged invokes
            /// directly after a null check for when nothing is bound.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            #region properties
            public string Sku
            {
                get; private set;
            }

            public long? ProductId
            {
                get; private set;
            }
            private ObservableCollection<InventoryEntity> _datas;
            public ObservableCollection<InventoryEntity> Datas
            {
                get
                {
                    return _datas;
                }
                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }

            private int _pageCount;
            public int PageCount
            {
                get { return _pageCount; }
                set
                {
                    if (_pageCount != value)
                    {
                        _pageCount = value;
                        OnPropertyChanged("PageCount");
                    }
                }
            }

            /// <summary>
            /// Starts at 1. A change to any non-zero value calls LoadDatas, so paging controls
            /// bound here fetch the new page; a change to 0 only notifies.
            /// </summary>
            private int _pageIndex = 1;
            public int PageIndex
            {
                get { return _pageIndex; }
                set
                {
                    if (_pageIndex != value)
                    {
                        _pageIndex = value;
                        OnPropertyChanged("PageIndex");
                        if (value != 0)
                        {
                            LoadDatas();
                        }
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

            public int _pageSize;
            /// <summary>
            /// A different page size reloads at once, using the current PageIndex.
            /// </summary>
            public int PageSize
            {
                get
                {
                    return _pageSize;
                }
                set
                {
                    if (_pageSize != value)
                    {
                        _pageSize = value;
                        OnPropertyChanged("PageSize");
                        LoadDatas();
                    }
                }
            }

            /// <summary>
            /// The window's search handlers change SearchText on this same instance and then call
            /// LoadDatas; replacing the whole object raises PropertyChanged but does not reload.
            /// </summary>
            InventoryRecordFilter _filter = new InventoryRecordFilter();
            public InventoryRecordFilter Filter
            {
                get { return _filter; }
                set
                {
                    if (_filter != value)
                    {
                        _filter = value;
                        OnPropertyChanged("Filter");
                    }
                }
            }

            #endregion


            /// <summary>
            /// Marks the view model busy and hands the BLL query, its arguments and
            /// LoadDatasCallback to ThreadProxy.Execute; only the callback clears IsWaiting again.
            /// </summary>
            public void LoadDatas()
            {
                this.IsWaiting = true;
                this.WaitMessage = "正在加载数据……";
                JSON.GTA.Utilities.ThreadProxy.Execute(_inventoryBLL.GetInventoryRecord3
                    , this.PageIndex, this.PageSize, this.ProductId, Filter
                    , LoadDatasCallback);
            }
            /// <summary>
            /// Clears the busy flag first, so the wait state ends even when the result is null or
            /// failed; an error only shows a message and leaves the previous Datas in place.
            /// </summary>
            private void LoadDatasCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
            {
                this.IsWaiting = false;
                if (obj != null)
                {
                    if (!obj.HasError)
                    {
                        var lst = (ListResult<InventoryEntity>)obj.Result;
                        if (lst != null)
                        {
                            this.Datas = new ObservableCollection<InventoryEntity>(lst.Items);
                            this.PageCount = lst.PageCount;
                            // Writes the backing field, because the PageIndex setter would start
                            // another LoadDatas for the page just loaded; as a result, no
                            // PageIndex change notification is raised here.
                            this._pageIndex = lst.PageIndex;
                            // After a successful load the search text is reset to null, so a later
                            // reload from a paging or page-size change runs without it unless a
                            // search handler sets it again.
                            this.Filter.SearchText = null;
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(obj.Error.Message);
                    }
                }
            }


            /// <summary>
            /// Reads the column layout from the Excel template under the working directory and asks
            /// for a target path that defaults to the template's file name. The export starts only
            /// when the dialog returns true; cancelling does nothing.
            /// </summary>
            public void ExportExcel(InventoryEntity[] datas)
            {
                var templateInfo = new ExcelTemplateInfo(Environment.CurrentDirectory + "\\Inventory\\ExcelTemplates\\出入库记录.xls", 0, null);
                var template = JSON.GTA.BLL.ExcelTemplate.GetTemplateColumns(templateInfo);
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.CheckPathExists = true;
                saveFileDialog.FileName = System.IO.Path.GetFileName(templateInfo.TemplateFile);
                saveFileDialog.DefaultExt = System.IO.Path.GetExtension(templateInfo.TemplateFile);
                saveFileDialog.Filter = string.Format("{0}|*.{0}", saveFileDialog.DefaultExt);
                bool? dialog = saveFileDialog.ShowDialog();
                if (dialog == true)
                {
                    this.IsWaiting = true;
                    this.WaitMessage = lang.ExportExcelLoad;
                    JSON.GTA.Utilities.ThreadProxy.Execute(_inventoryBLL.ExportExcel<InventoryEntity>, template
                      , saveFileDialog.FileName, datas, ExportExcelCallBack);
                }
            }
            /// <summary>
            /// Ends the busy state and reports either the export error or success; a null result
            /// shows nothing.
            /// </summary>
            public void ExportExcelCallBack(JSON.GTA.Utilities.ThreadProxyCallbackResult result)
            {
                this.IsWaiting = false;
                this.WaitMessage = string.Empty;
                if (result != null)
                {
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("导出成功!");
                    }
                }
            }
        }

        private ViewModel _viewModel;
        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                OnSearch();
            }
        }

        /// <summary>
        /// Emptying the search box reloads with an empty search text, so clearing the field
        /// restores the unsearched list without pressing Enter.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtSearch.Text))
            {
                _viewModel.Filter.SearchText = string.Empty;
                _viewModel.LoadDatas();
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            OnSearch();
        }
        /// <summary>
        /// Shared by Enter, the search button and order-by changes; input that is only whitespace
        /// counts as no search.
        /// </summary>
        private void OnSearch()
        {
            // Skips the work while the XAML is still loading, when selection events such as the
            // order-by combo's can fire before _viewModel is assigned.
            if (this.IsInitialized)
            {
                if (!string.IsNullOrWhiteSpace(this.txtSearch.Text))
                {
                  
                _viewModel.Filter.SearchText = this.txtSearch.Text;
                } else {
                    _viewModel.Filter.SearchText = string.Empty;
                }
                _viewModel.LoadDatas();
            }
        }

        /// <summary>
        /// Exports only the selected rows; with none selected, a prompt appears and no save dialog
        /// opens.
        /// </summary>
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems.Count > 0)
            {
                var lst = listView.SelectedItems.Cast<InventoryEntity>().ToList();

                _viewModel.ExportExcel(lst.ToArray());
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要导出的数据!");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public InventoryRecord()
        {
            this.InitializeComponent();
            // Passes null SKU and product id, so the query receives no product id.
            this.DataContext = _viewModel = new ViewModel(null, null);
        }

        /// <summary>
        /// 一个产品（或一个商家编码）的进销存记录
        /// </summary>
        public InventoryRecord(string sku, long? productId)
        {
            this.InitializeComponent();
            this.DataContext = _viewModel = new ViewModel(sku, productId);
        }

        /// <summary>
        /// Checking selects every row, and unchecking (or an indeterminate state) clears the
        /// selection.
        /// </summary>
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

        private void cbxOrderBy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSearch();
        }
    }
}

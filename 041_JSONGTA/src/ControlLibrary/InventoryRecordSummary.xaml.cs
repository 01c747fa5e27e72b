/*
 * Shows inventory summaries one page at a time and exports the selected rows to an Excel file. The
 * window's handlers pass searches, hyperlink clicks and export requests to a ViewModels instance,
 * which is also the DataContext. The view model keeps the paging, sorting, summary-type and search
 * state. Setting SType, PageIndex, PageSize or SelectOrderBy reloads the list at once, while
 * SearchValue is only read on the next explicit search. Loading and exporting both go through
 * ThreadProxy.Execute with a callback that clears the waiting flag and then shows the error or
 * applies the result.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.IO;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventoryRecordSummary.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryRecordSummary : BaseWindow
    {
        ViewModels _viewModel;
        /// <summary>
        /// productId defaults to 0 and is stored on the view model, which sends it with every
        /// summary query.
        /// </summary>
        public InventoryRecordSummary(long productId = 0)
        {
            InitializeComponent();
            cmbSummaryType.ItemsSource = new List<SummaryType> { SummaryType.Sku, SummaryType.ProductId };
            cbxPageSize.ItemsSource = new List<int> { 10, 20, 30, 50, 100 };
            // The view model's constructor sets PageSize from 0 to 10, and that setter calls
            // LoadDatas, so the first page starts loading before DataContext is even assigned.
            this.DataContext = _viewModel = new ViewModels(productId);
        }
        #region 事件
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            this.Search();
        }

        /// <summary>
        /// PageIndex is not reset here, so a new search asks for whatever page is currently
        /// selected rather than page 1.
        /// </summary>
        private void Search()
        {
            _viewModel.LoadDatas();
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.Search();
            }
        }

        /// <summary>
        /// Reloads only when the box becomes empty or whitespace, so clearing the search brings
        /// back the unfiltered list without pressing Enter; typing other text triggers nothing
        /// here.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                this.Search();
            }
        }

        private void OpenUrl_Click(object sender, RoutedEventArgs e)
        {
            // The target URL travels in the hyperlink's Tag; a null Tag gives a null url and falls
            // through to the error message.
            var txtUrl = (System.Windows.Documents.Hyperlink)sender;
            var url = txtUrl.Tag != null ? txtUrl.Tag.ToString() : null;
            if (!string.IsNullOrWhiteSpace(url)
                && new System.Text.RegularExpressions.Regex("^https?:").IsMatch(url))
            {
                Utilities.WebUtility.OpenUrl(new Uri(url));
            }
            else
            {
                MessageBoxHelper.ShowMessage("产品链接无效，无法打开！");
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                // Only the rows selected in the list are exported, not the whole page; each is
                // cast back to InventorySummary.
                _viewModel.ExportExcel(this.listView.SelectedItems.Cast<JSON.GTA.API.Contract.InventorySummary>().ToList());
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要导出的项");
            }
        } 
        #endregion
    }

    /// <summary>
    /// Holds the query state bound by the window and runs the load and export calls against the
    /// single InventoryBLL instance obtained in the constructor.
    /// </summary>
    internal class ViewModels : INotifyPropertyChanged
    {
        #region Feilds
        private JSON.GTA.API.Contract.SummaryType _sType;
        /// <summary>
        /// Page numbers start at 1.
        /// </summary>
        private int _pageIndex = 1;
        private OrderBy _selectOrderBy = OrderBy.CreateDate_DESC;
        private Boolean _isWaiting;
        private string _waitMessage;
        private int _pageCount;
        private ObservableCollection<InventorySummary> _datas;
        public JSON.GTA.BLL.InventoryBLL _inventoryBLL { get; set; }
        public int _pageSize;
        private string _searchValue;
        #endregion

        #region 构造
        public ViewModels(long productId)
        {
            _inventoryBLL = InventoryBLL.EnsureInstance();
            this.ProductId = productId;
            this.PageSize = 10;
        }
        #endregion

        #region PropertyChanged
        /// <summary>
        /// The handler delegate lives in this explicit field behind custom add/remove accessors;
        /// NonSerialized keeps subscribers out of any serialized form of the object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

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
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 条件
        /// <summary>
        /// 汇总类型
        /// </summary>
        public JSON.GTA.API.Contract.SummaryType SType
        {
            get { return _sType; }
            set
            {
                // Each setter compares before assigning, so assigning the same value again neither
                // notifies nor reloads.
                if (_sType != value)
                {
                    _sType = value;
                    this.OnPropertyChanged("SType");
                    // The new summary type is queried with the current PageIndex, which is kept as
                    // it is.
                    this.LoadDatas();
                }
            }
        }

        public Int64 ProductId { get; set; }
        #endregion

        #region 列表展示的数据
        public ObservableCollection<InventorySummary> Datas
        {
            get { return _datas; }
            set
            {
                if (this._datas != value)
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                if (_pageCount != value)
                {
                    _pageCount = value;
                    this.OnPropertyChanged("PageCount");
                }
            }
        }

        /// <summary>
        /// 页码
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    this.OnPropertyChanged("PageIndex");
                    // A value of 0 is stored and announced but does not start a load.
                    if (value != 0)
                    {
                        this.LoadDatas();
                    }
                }
            }
        }

        /// <summary>
        /// 等待中
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// 等待消息
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                // Changing the size keeps PageIndex, so being on page 5 with size 10 and switching
                // to 100 requests page 5 of 100 rows.
                if (_pageSize != value)
                {
                    _pageSize = value;
                    this.OnPropertyChanged("PageSize");
                    this.LoadDatas();
                }
            }
        }

        public OrderBy SelectOrderBy
        {
            get { return _selectOrderBy; }
            set
            {
                if (_selectOrderBy != value)
                {
                    _selectOrderBy = value;
                    this.OnPropertyChanged("SelectOrderBy");
                    this.LoadDatas();
                }
            }
        }

        /// <summary>
        /// 查找的值
        /// </summary>
        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                // No reload here; the value is sent only when LoadDatas next runs.
                if (_searchValue != value)
                {
                    _searchValue = value;
                    this.OnPropertyChanged("SearchValue");
                }
            }
        }

        #endregion

        #region 方法
        /// <summary>
        /// Every current condition is read at this moment and passed as arguments to
        /// GetInventorySummary, with LoadDatasCallback receiving the outcome.
        /// </summary>
        public void LoadDatas()
        {
            IsWaiting = true;
            WaitMessage = "正在加载数据……";
            ThreadProxy.Execute(_inventoryBLL.GetInventorySummary,
                this.PageIndex,
                this.PageSize, this.SelectOrderBy, this.ProductId, this.SType, this.SearchValue, LoadDatasCallback);
        }
        private void LoadDatasCallback(ThreadProxyCallbackResult obj)
        {
            // The waiting flag is cleared whatever the outcome, but WaitMessage keeps the loading
            // text.
            IsWaiting = false;
            if (obj != null)
            {
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    var result = (ListResult<InventorySummary>)obj.Result;
                    if (result != null)
                    {
                        // A new collection replaces the old one, so the changed reference raises
                        // Datas and the bound list refreshes.
                        this.Datas = new ObservableCollection<InventorySummary>(result.Items);
                        // A result reporting 0 pages, such as an empty search, is shown as 1 page.
                        this.PageCount = result.PageCount < 1 ? 1 : result.PageCount;
                    }
                }
            }
        }

        /// <summary>
        /// 导出excel
        /// </summary>
        /// <param name="datas"></param>
        public void ExportExcel(List<JSON.GTA.API.Contract.InventorySummary> datas)
        {
            // The template is an .xls file under the executable's directory, inside
            // Inventory\ExcelTemplates.
            var templateInfo = new ExcelTemplateInfo(Path.Combine(AppUtility.ExecPath, "Inventory", "ExcelTemplates", "出入库汇总.xls"));
            // Column choices are kept in a file beside the template with the same name, its .xls
            // extension swapped for .config.
            var configFile = Path.ChangeExtension(templateInfo.TemplateFile, ".config");
            var template = JSON.GTA.BLL.ExcelTemplate.GetTemplateColumns(templateInfo);
            // The user picks which template columns to export; the dialog is given the config file
            // path, and cancelling it ends the export.
            var selectedOptions = new SelectExportColumns(template.ExcelColumns, configFile);
            if (selectedOptions.ShowDialog() == true)
            {
                template.SelectedColumns = selectedOptions.SelectedColumns;
                var sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.CheckPathExists = true;
                // The suggested output name is the template's own file name.
                sfd.FileName = Path.GetFileName(templateInfo.TemplateFile);
                sfd.DefaultExt = Path.GetExtension(templateInfo.TemplateFile);
                sfd.Filter = string.Format("{0}|*.{0}", sfd.DefaultExt);
                if (sfd.ShowDialog() == true)
                {
                    this.IsWaiting = true;
                    this.WaitMessage = lang.ExportExcelLoad;

                    // Null or whitespace ImageUrl values become empty strings; this changes the
                    // same objects the list displays.
                    datas.ForEach(d => d.ImageUrl = string.IsNullOrWhiteSpace(d.ImageUrl) ? "" : d.ImageUrl);

                    // The template with its selected columns, the chosen path and the rows are
                    // handed to ExportExcel, and ExportExcelCallBack reports the outcome.
                    ThreadProxy.Execute(_inventoryBLL.ExportExcel<InventorySummary>, template, sfd.FileName, datas, ExportExcelCallBack);
                }
            }
        }
        /// <summary>
        /// Clears both waiting state and message, then shows either the error text or a success
        /// notice; a null result shows nothing.
        /// </summary>
        private void ExportExcelCallBack(ThreadProxyCallbackResult result)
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
        #endregion
    }
}

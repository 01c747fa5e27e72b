/*
 * A WPF window imports SKU pairings for an overseas warehouse from an Excel or CSV sheet, and it
 * exports failed rows or a blank template back to Excel. Button handlers in the window pass the
 * view model's Save or ExportRecord to ThreadProxy.Execute and get the result back in a callback.
 * IsWaiting is set true before each call and cleared in its callback. Save reads the first sheet,
 * checks its header row, and sends the rows to the SKU pairing client. The per-row outcome becomes
 * the Data collection shown in the window.
 */
using JSON.GTA.API.Contract.Client;
using JSON.GTA.API.Contract.Entity.SkuPairing;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Excel;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Willv.Logistics.Sdk.Enums;
using JSON.GTA.LogisticsNew.BLL;

namespace JSON.GTA.Ali.Views.OverseaLocation
{
    /// <summary>
    /// ImportOverseaLocation.xaml 的交互逻辑
    /// </summary>
    public partial class ImportOverseaLocation : BaseWindow
    {
        public ImportOverseaLocationViewModels viewModels;
        public ImportOverseaLocation(LogisticsCompanyEnum company)
        {
            InitializeComponent();
            // The company list comes from LogisticsBLL. The chosen company itself is passed to the
            // view model, which becomes the binding source for the window.
            _companys.ItemsSource = LogisticsBLL.CreateInstance().OverseasCompanys;
            DataContext = viewModels = new ImportOverseaLocationViewModels(company);
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // A whitespace-only path counts as no file, so Save never runs until Import_Click has
            // stored a path.
            if (!string.IsNullOrWhiteSpace(viewModels.FileName))
            {
                viewModels.IsWaiting = true;
                // Reading the workbook and calling the API both happen inside viewModels.Save. Any
                // exception it throws comes back in SaveCallbackMethod as obj.Error.
                ThreadProxy.Execute(viewModels.Save, SaveCallbackMethod);
            }
            else
            {
                MessageBoxHelper.ShowMessage("需选择导入的文件");
            }
        }
        private void SaveCallbackMethod(ThreadProxyCallbackResult obj)
        {
            viewModels.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // The result is cast to PlusResponse, and its Data holds one SaveResult per
                // submitted row.
                var list = ((obj.Result as PlusResponse).Data);
                if (list.IsEmptyAndGreaterThanZero())
                {
                    // OrderBy on a bool puts false before true, so failed rows are listed first.
                    // For outcomes true, false, true, the false row comes first.
                    list = list.OrderBy(o => o.IsSave).ToList();
                    for (int i = 0; i < list.Count(); i++)
                    {
                        // Index is numbered from 1 after sorting. In the example, the failed row
                        // gets 1 and the two saved rows get 2 and 3.
                        list[i].Index = i + 1;
                    }
                    viewModels.Data = new System.Collections.ObjectModel.ObservableCollection<SaveResult>(list);
                }
                else
                {
                    // An empty collection replaces the old results, so rows from an earlier import
                    // do not stay on screen.
                    viewModels.Data = new System.Collections.ObjectModel.ObservableCollection<SaveResult>();
                }
            }
        }
        //导入
        public void Import_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = "*.csv;*.xls;*.xlsx";
            dialog.Filter = "Excel (*.csv;*.xlsx;*.xls)|*.csv;*.xlsx;*.xls";
            dialog.Multiselect = false;
            var result = dialog.ShowDialog();
            if (result == true)
            {
                // Choosing a file only records its path. Nothing is read until Save_Click runs.
                viewModels.FileName = dialog.FileName;
            }
        }
        //导出失败记录
        private void ExportFail_Click(object sender, RoutedEventArgs e)
        {
            // Only rows from the last Save with IsSave false are exported. Just ProductSku and
            // WareHouseSku are copied into new SkuPairingModel objects.
            var faieds = viewModels.Data.Where(o => o.IsSave == false).ToList();
            if (faieds.IsEmptyAndGreaterThanZero())
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                dialog.FilterIndex = 0;
                // The suggested name is the literal prefix Ali_ followed by the current date and
                // time. The quotes in the format string keep the prefix from being read as format
                // characters.
                dialog.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");
                var result = dialog.ShowDialog();
                if (result == true)
                {
                    viewModels.IsWaiting = true;
                    ThreadProxy.Execute<List<SkuPairingModel>, string>(viewModels.ExportRecord, faieds.Select(o =>
                   new SkuPairingModel
                   {
                       ProductSku = o.ProductSku,
                       WareHouseSku = o.WareHouseSku
                   }).ToList(), dialog.FileName, CallbackMethod);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有失败记录");
            }
        }
        //模板下载
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
            dialog.FilterIndex = 0;
            dialog.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");
            var result = dialog.ShowDialog();
            if (result == true)
            {
                viewModels.IsWaiting = true;
                // The template goes through the same ExportRecord path as the failed-row export,
                // with a list holding one default SkuPairingModel as its data.
                ThreadProxy.Execute(viewModels.ExportRecord, new List<SkuPairingModel>() { new SkuPairingModel() }, dialog.FileName, DownloadCallbackMethod);
            }
        }
        private void DownloadCallbackMethod(ThreadProxyCallbackResult obj)
        {
            viewModels.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                MessageBoxHelper.ShowMessage("下载成功");
            }
        }
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            viewModels.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                MessageBoxHelper.ShowMessage("导出成功");
            }
        }
    }
    public class ImportOverseaLocationViewModels : System.ComponentModel.INotifyPropertyChanged
    {
        #region INotifyPropertyChanged相关
        /// <summary>
        /// The field: target puts NonSerialized on the backing delegate field, which the explicit
        /// add and remove accessors below use.
        /// </summary>
        [field: NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 属性发生变化时激发
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        /// <summary>
        /// 属性发生变化时激发
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied only by this null check. With no subscribers, nothing is
            // raised.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged相关
        #region 属性
        private string _waitMessage;
        /// <summary>
        /// 任务等待时激发
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    // Every setter raises PropertyChanged only when the value actually changes.
                    // The string names must match the property names for WPF bindings to refresh.
                    OnPropertyChanged("WaitMessage");
                }
            }
        }
        private bool _isWaiting;
        /// <summary>
        /// 任务等待时激发
        /// </summary>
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
        /// Data starts as an empty collection, so ExportFail_Click can filter it before any import
        /// has run.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<SaveResult> _data = new System.Collections.ObjectModel.ObservableCollection<SaveResult>();
        public System.Collections.ObjectModel.ObservableCollection<SaveResult> Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    // SaveCallbackMethod replaces the whole collection rather than editing it, so
                    // this change notification is what makes the grid show new results.
                    OnPropertyChanged("Data");
                }
            }
        }
        /// <summary>
        /// IsCover is sent unchanged as AddNewRequest.IsCover each time Save runs.
        /// </summary>
        private bool _isCover;
        /// <summary>
        /// 是否覆盖已存在的数据
        /// </summary>
        public bool IsCover
        {
            get { return _isCover; }
            set
            {
                if (_isCover != value)
                {
                    _isCover = value;
                    OnPropertyChanged("IsCover");
                }
            }
        }
        private string _fileName;
        /// <summary>
        /// 上传产品文件路径
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }
        private LogisticsCompanyEnum _company;
        /// <summary>
        /// 海外仓
        /// </summary>
        public LogisticsCompanyEnum Company
        {
            get { return _company; }
            set
            {
                if (_company != value)
                {
                    _company = value;
                    OnPropertyChanged("Company");
                }
            }
        }
        #endregion
        private SkuPairingClient _client;
        public ImportOverseaLocationViewModels(LogisticsCompanyEnum company)
        {
            // The client is taken once per view model and reused by every Save(List) call.
            _client = ApiClient.GetSkuPairingClient();
            Company = company;
        }

        public void ExportRecord(List<SkuPairingModel> skuPairing, string fileName)
        {
            // A column is created for every OverseaLocationExcelColum value. The two below are
            // then deselected, so the warehouse name and update time are not written.
            var list = new List<ExportColumn>(ExportColumn.CreateItems(
                Enum.GetValues(typeof(OverseaLocationExcelColum)).Cast<OverseaLocationExcelColum>().ToArray()));
            list.FirstOrDefault(o => o.Id == ((int)OverseaLocationExcelColum.OverseasStockName)).IsSelected = false;
            list.FirstOrDefault(o => o.Id == ((int)OverseaLocationExcelColum.UpdateTime)).IsSelected = false;
            ExportSheet exportJpgSheet = new ExportSheet(ExportDataSource.Property, list.ToArray());
            // FileMode.Create overwrites an existing file. The workbook is written and closed
            // before the using block disposes the stream.
            using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
            {
                // The workbook format follows the extension of the path chosen in the save dialog,
                // .xls or .xlsx.
                IWorkbook workbook = ExcelUtility.CreateWorkbook(Path.GetExtension(fileName));
                var ds = new Dictionary<string, int>();

                // FunPLanShouPeople is the callback that turns each selected column into a value
                // accessor for SkuPairingModel rows.
                exportJpgSheet.Export(workbook, skuPairing.ToArray(), ref ds, FunPLanShouPeople, false);

                workbook.Write(fileStream);
                workbook.Close();
            }
        }

        private ExcelColumn<SkuPairingModel> FunPLanShouPeople(ExportColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            // The column Id is the enum's integer value, so it casts straight back to
            // OverseaLocationExcelColum. Any other Id returns null.
            switch ((OverseaLocationExcelColum)column.Id)
            {
                case OverseaLocationExcelColum.ProductSku:
                    return new ExcelColumn<SkuPairingModel>(column, o => o.ProductSku);
                case OverseaLocationExcelColum.OverseasStockCode:
                    return new ExcelColumn<SkuPairingModel>(column, o => o.WareHouseSku);
                case OverseaLocationExcelColum.OverseasStockName:
                    // This column ignores the row and writes the description of the view model's
                    // Company, so every row gets the same text.
                    return new ExcelColumn<SkuPairingModel>(column, o => DisplayHelper.GetDescription(Company));
                case OverseaLocationExcelColum.UpdateTime:
                    return new ExcelColumn<SkuPairingModel>(column, o => o.UpdateTime);
                default:
                    return null;
            }
        }
        public PlusResponse Save()
        {
            IWorkbook workBook = null;
            try
            {

                // The file is opened by path. Any failure, such as a locked or unreadable file, is
                // rethrown as one generic message without the original exception.
                workBook = WorkbookFactory.Create(FileName);
            }
            catch (Exception)
            {
                throw new Exception("读取excel异常");
            }
            ISheet sheet = workBook.GetSheetAt(0);
            //遍历excel文件中的所有行 
            List<SaveResult> dataSet = new List<SaveResult>();
            // The large bound only caps the loop. Reading actually stops at the first row GetRow
            // returns as null, so rows after a gap are never read.
            for (int i = 0; i < 9999999; i++)
            {
                if (i == 0)
                {
                    //那第一行来判断是否是我们的模板渠道
                    List<string> firstRow = sheet.GetRow(i).Select(o => o == null ? null : o.ToString()).ToList();
                    // The header row passes if both texts appear in any of its cells, in any
                    // order. Data rows are still read by position, however.
                    if (!(firstRow.Contains("产品SKU") && firstRow.Contains("海外仓SKU")))
                    {
                        throw new Exception("模板不支持");
                    }
                }
                else
                {
                    IRow row = sheet.GetRow(i);
                    if (row == null)
                    {
                        break;
                    }
                    //得到第i行的第一个单元格的内容
                    List<string> rowList = row.Select(o => o == null ? null : o.ToString()).ToList();
                    SaveResult item = new SaveResult();
                    // ProductSku always comes from the first cell and WareHouseSku from the
                    // second. A short row leaves the missing value null.
                    item.ProductSku = rowList.Count > 0 ? rowList[0] : null;
                    item.WareHouseSku = rowList.Count > 1 ? rowList[1] : null;
                    // A row with a blank or whitespace ProductSku is dropped but does not stop the
                    // loop. A row with only WareHouseSku filled is therefore ignored.
                    if (!string.IsNullOrWhiteSpace(item.ProductSku))
                    {
                        dataSet.Add(item);
                    }
                }
            }
            if (dataSet.IsEmptyAndGreaterThanZero())
            {
                return Save(dataSet);
            }
            // This is reached when no row had a ProductSku, including a sheet with only the header
            // row.
            throw new Exception("导入数据为空");
        }
        public PlusResponse Save(List<SaveResult> saves)
        {
            // Only the two SKU fields of each row are sent. Index and IsSave are not part of the
            // request.
            return _client.AddResponse(new AddNewRequest
            {
                IsCover = IsCover,
                Data = saves.Select(o => new SkuPairingSave
                {
                    ProductSku = o.ProductSku,
                    WareHouseSku = o.WareHouseSku,
                }).ToArray(),
                OverseasWarehouseCode = ((int)Company).ToString()
            });
        }
    }
}

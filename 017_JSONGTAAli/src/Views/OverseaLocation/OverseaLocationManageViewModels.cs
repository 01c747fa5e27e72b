/*
 * View model for the overseas-location list. It holds the paging, search, company and loaded-row
 * state, and raises PropertyChanged for each property so the window's bindings update. Load runs
 * when PageSize, PageIndex or Company changes, at construction, after a successful delete, and
 * from the window's buttons. ListCallbackMethod then copies the page result into PageCount,
 * PageIndex, Data and SelectedCount. Exports build an Excel workbook with one column for each
 * OverseaLocationExcelColum value, and FunPLanShouPeople maps each column to a row field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract.Entity.SkuPairing;
using JSON.GTA.Utilities;
using Willv.Logistics.Sdk.Enums;
using JSON.GTA.LogisticsNew.BLL;
using JSON.GTA.API.Contract.Client;
using System.IO;
using NPOI.SS.UserModel;
using JSON.GTA.Excel;

namespace JSON.GTA.Ali.Views.OverseaLocation
{
    public partial class OverseaLocationManageViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps subscribers out of binary serialization. The explicit add and remove
        /// accessors exist so the attribute can sit on this backing field.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Skips raising the event when nothing is subscribed.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int _pageSize = 100;
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    OnPropertyChanged("PageSize");
                    // A new size reloads the list at once; setting the same value does nothing.
                    this.Load();
                }
            }
        }

        private int _PageIndex = 1;
        public int PageIndex
        {
            get { return _PageIndex; }
            set
            {
                if (_PageIndex != value)
                {
                    _PageIndex = value;
                    this.OnPropertyChanged("PageIndex");
                    // Each change reloads the list, including the change ListCallbackMethod makes
                    // when the server returns a different page index. An equal value does not
                    // reload, which ends that cycle.
                    this.Load();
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

        private string _search;
        public string Search
        {
            get { return _search; }
            set
            {
                if (_search != value)
                {
                    _search = value;
                    // Unlike the paging and company properties, a new search text does not reload
                    // by itself.
                    OnPropertyChanged("Search");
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
        /// Starts as an empty array rather than null, so the window's Where calls work before the
        /// first page arrives.
        /// </summary>
        private SkuPairingModel[] _data = new SkuPairingModel[0];
        public SkuPairingModel[] Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        private int _selectedCount;
        public int SelectedCount
        {
            get { return _selectedCount; }
            set
            {
                if (_selectedCount != value)
                {
                    _selectedCount = value;
                    OnPropertyChanged("SelectedCount");
                }
            }
        }

        /// <summary>
        /// Initialised from the first overseas company; if that list is empty, FirstOrDefault gives
        /// the enum's default value. The value is already set when the constructor's first Load
        /// runs.
        /// </summary>
        private LogisticsCompanyEnum _company = LogisticsBLL.CreateInstance().OverseasCompanys.FirstOrDefault();
        public LogisticsCompanyEnum Company
        {
            get { return _company; }
            set
            {
                if (_company != value)
                {
                    _company = value;
                    OnPropertyChanged("Company");
                    // Switching company reloads the list for the new company.
                    Load();
                }
            }
        }
        private SkuPairingClient _client;
        public OverseaLocationManageViewModels()
        {
            // The client is assigned before Load, which runs during construction so the window
            // opens showing the first page.
            this._client = ApiClient.GetSkuPairingClient();
            Load();
        }

        private void ListCallbackMethod(ThreadProxyCallbackResult obj)
        {
            // The busy state is cleared before any other check, so the wait indicator also ends on
            // errors.
            this.WaitMessage = "";
            this.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            var data = obj.Result as PageResult;
            if (data.IsSuccess)
            {
                this.PageCount = data.Data.PageCount;
                // PageCount is set before PageIndex, because the PageIndex setter may reload when
                // the server's index differs from the current one.
                this.PageIndex = data.Data.PageIndex;

                this.Data = data.Data.Items;
                // Recounted from the new rows' Selected flags rather than reset to zero.
                this.SelectedCount = this.Data.Where(o => o.Selected).Count();
            }
            else
            {
                MessageBoxHelper.ShowMessage(data.ErrorMessage);
            }
        }

        private void DeleteCallbackMethod(ThreadProxyCallbackResult obj)
        {
            this.WaitMessage = "";
            this.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            var data = obj.Result as ResponseBase<bool>;
            if (data.IsSuccess)
            {
                MessageBoxHelper.ShowMessage("删除成功");
                // Reloads so the deleted rows leave the current page.
                this.Load();
            }
            else
            {
                MessageBoxHelper.ShowMessage(data.ErrorMessage);
            }
        }

        public void ExportRecord(List<SkuPairingModel> skuPairing, string fileName)
        {
            // One column for each OverseaLocationExcelColum value, in enum order.
            List<ExportColumn> columns = new List<ExportColumn>(ExportColumn.CreateItems(Enum.GetValues(typeof(OverseaLocationExcelColum)).Cast<OverseaLocationExcelColum>().ToArray()));
            ExportSheet sheet = new ExportSheet(ExportDataSource.Direct, columns.ToArray());
            // FileMode.Create overwrites any existing file of the same name.
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {

                // The workbook format follows the file extension, for example .xls or .xlsx from
                // the save dialog filter.
                IWorkbook book = ExcelUtility.CreateWorkbook(Path.GetExtension(fileName));
                Dictionary<string, int> mapping = new Dictionary<string, int>();
                // FunPLanShouPeople supplies the accessor for each column. The mapping is passed
                // by reference and is not read again in this method.
                sheet.Export(book, skuPairing.ToArray(), ref mapping, FunPLanShouPeople, false);
                book.Write(fs);
                book.Close();

            }
        }
        /// <summary>
        /// Maps each export column to a row accessor by its Id. OverseasStockName reads the current
        /// Company, so every row shows the same company description. An Id with no matching case
        /// returns null, and a null column throws ArgumentNullException.
        /// </summary>
        private ExcelColumn<SkuPairingModel> FunPLanShouPeople(ExportColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            switch ((OverseaLocationExcelColum)column.Id)
            {
                case OverseaLocationExcelColum.ProductSku:
                    return new ExcelColumn<SkuPairingModel>(column, o => o.ProductSku);
                case OverseaLocationExcelColum.OverseasStockCode:
                    return new ExcelColumn<SkuPairingModel>(column, o => o.WareHouseSku);
                case OverseaLocationExcelColum.OverseasStockName:
                    return new ExcelColumn<SkuPairingModel>(column, o => Company.GetDescription());
                case OverseaLocationExcelColum.UpdateTime:
                    return new ExcelColumn<SkuPairingModel>(column, o => o.UpdateTime);
                default:
                    break;
            }
            return null;
        }
        internal void ExportToAll(string name)
        {
            // Requests the full export for the current company, sent as its integer value in text;
            // for example, a company whose value is 3 is sent as "3". Neither Search nor paging is
            // part of the request.
            var result = this._client.ExportAnyAll(new ExportAnyAllRequest
            {
                OverseasWarehouseCode = ((int)Company).ToString(),
            });

            // The returned rows go through the same workbook writer as an export of selected rows.
            this.ExportRecord(result.Data, name);
        }
    }
}

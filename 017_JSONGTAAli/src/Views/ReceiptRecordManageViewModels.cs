/*
 * A view model for a screen of handover records. It loads either 4PX big-pack handovers or one
 * filtered page of Cainiao receipt records on a background thread through ThreadProxy, and the
 * matching callback publishes the result through change notifications. For Cainiao records, the
 * callback rebuilds the shop, pickup-warehouse and transfer-warehouse filter lists. It then starts
 * a second background pass that refreshes each record's weights, fees, state and package states
 * from Cainiao and saves them. Per-record actions (cancel, print the handover PDF, export packages
 * to Excel, add sub-bags) call ReceiptRecordBLL, using the shop of the record's first package.
 * Changing PageIndex or PageSize reloads the data.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.SubmitRecord;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Caching;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.FourPXBig;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Excel;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JSON.GTA.Ali.Views
{
    public class ReceiptRecordManageViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// The current page of Cainiao records. The background refresh pass also reads this and
        /// changes its items in place.
        /// </summary>
        private ListResult<AliReceiptRecord> _receiptRecords;
        private OnlineShop[] _currentShops;
        private string[] _transferOfWarehouse;
        private CaiNiaoHandoverType[] _lanShouWarehouses;

        /// <summary>
        /// Backing delegate for the PropertyChanged event, which adds and removes handlers here
        /// explicitly. OnPropertyChanged invokes it only when at least one handler is attached.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private bool _isWaiting;
        private string _waitMessage;
        /// <summary>
        /// The choices offered for page size. The first entry matches the default _pageSize of 20.
        /// </summary>
        private int[] _pageSizes = new int[] { 20, 50 };
        private ReceiptFilter _filter = new ReceiptFilter();
        /// <summary>
        /// Paging is 1-based here, so the first load asks for page 1.
        /// </summary>
        private int _pageIndex = 1;
        private int _pageSize = 20;
        private int _pageCount;

        public ReceiptRecordManageViewModels()
        {
            // Loads runs at once, and IsFourPX is still false, so this constructor always requests
            // paged Cainiao records.
            Loads();
        }

        /// <summary>
        /// isFourPX: 列出 4PX 大包交接（FourPXBig 库），不是菜鸟交接单。
        /// </summary>
        public ReceiptRecordManageViewModels(bool isFourPX)
        {
            // IsFourPX must be set before Loads, because Loads reads it to choose between the 4PX
            // source and the paged Cainiao source.
            IsFourPX = isFourPX;
            Loads();
        }

        public bool IsFourPX { get; private set; }

        private FourPXReceiptRecord[] _fourPXReceiptRecords;

        /// <summary>
        /// 4PX 大包交接记录
        /// </summary>
        public FourPXReceiptRecord[] FourPXReceiptRecords
        {
            get { return _fourPXReceiptRecords; }
            set
            {
                if (_fourPXReceiptRecords != value)
                {
                    _fourPXReceiptRecords = value;
                    OnPropertyChanged(nameof(FourPXReceiptRecords));
                }
            }
        }

        /// <summary>
        /// Completion handler for the 4PX load. The wait state is cleared before the error check,
        /// so the busy indicator is dismissed even when loading fails.
        /// </summary>
        private void LoadFourPXCallback(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                // On error the previous FourPXReceiptRecords stay in place.
                return;
            }
            FourPXReceiptRecords = (FourPXReceiptRecord[])obj.Result;
        }

        /// <summary>
        /// 取消的方法
        /// </summary>
        public void Cancel(AliReceiptRecord ReceiptRecord, MSOrderBLL _msOrderBLL)
        {
            // This call sits outside the try block, so any exception from the cancel request
            // reaches the caller and nothing after it runs.
            ReceiptRecordBLL.CreateInstance().CaiNiaoHandoverCancel(ReceiptRecord.HandoverData.HandoverContentId, ReceiptRecord.PackageRecords.FirstOrDefault().CurrentShop);
            try
            {
                // The content is queried again after the cancel so that the stored record shows
                // the state Cainiao now reports.
                var handoverContent = ReceiptRecordBLL.CreateInstance().CaiNiaoHandoverContentQuery(ReceiptRecord.HandoverData.HandoverContentCode, ReceiptRecord.PackageRecords.FirstOrDefault().CurrentShop);///发货的内容大包信息
                // Each of the four amounts is divided by 1000 before it is stored. For example, a
                // returned EstimateWeight of 2500 becomes 2.5.
                ReceiptRecord.EstimateWeight = Convert.ToDouble(handoverContent.EstimateWeight) / 1000;
                ReceiptRecord.PracticalWeight = Convert.ToDouble(handoverContent.ActualWeight) / 1000;
                ReceiptRecord.PracticalPrice = Convert.ToDouble(handoverContent.ActualFee) / 1000;
                ReceiptRecord.EstimatePrice = Convert.ToDouble(handoverContent.EstimateFee) / 1000;
                ReceiptRecord.State = handoverContent.Status;
                ReceiptRecord.TrackingNumber = handoverContent.TrackingNumber;
                ReceiptRecord.Quantity = handoverContent.SlaveBigbags.Count();
                ReceiptRecordBLL.CreateInstance().UpdateReceiptRecord(ReceiptRecord);
                // Collects each affected order only once, so that ReceiptMark receives one entry
                // per order even when several of its packages are in this record.
                List<AliOrder> aliOrders = new List<AliOrder>();
                foreach (PackageRecord pcitem in ReceiptRecord.PackageRecords)
                {
                    // Finds the order, among those already loaded in _msOrderBLL, that owns a
                    // package with this package record's PackagerID. Packages with no matching
                    // order are skipped.
                    var order = _msOrderBLL.Datas.FirstOrDefault(o => o.OrderPacketInfoList.Contains(i => i.PackageCode == pcitem.PackagerID));
                    if (order != null)
                    {
                        // Orders count as the same when both the ID and the shop identity match.
                        // If the order was already collected, the flag is cleared on that
                        // collected instance so its other changes are kept.
                        if (aliOrders.FirstOrDefault(o => o.ID == order.ID && o.CurrentShop.ShopIdentity == order.CurrentShop.ShopIdentity) != null)
                        {
                            aliOrders.FirstOrDefault(o => o.ID == order.ID && o.CurrentShop.ShopIdentity == order.CurrentShop.ShopIdentity).OrderPacketInfoList.FirstOrDefault(i => i.PackageCode == pcitem.PackagerID).IsReceipt = false;
                            // GetIsReceipt is called again after each package flag changes, so the
                            // order's overall state follows its individual package flags.
                            aliOrders.FirstOrDefault(o => o.ID == order.ID && o.CurrentShop.ShopIdentity == order.CurrentShop.ShopIdentity).GetIsReceipt();
                        }
                        else
                        {
                            order.OrderPacketInfoList.FirstOrDefault(i => i.PackageCode == pcitem.PackagerID).IsReceipt = false;
                            order.GetIsReceipt();
                            aliOrders.Add(order);
                        }
                    }
                }
                _msOrderBLL.ReceiptMark(aliOrders.ToArray());
                MessageBoxHelper.ShowMessage("取消成功");
            }
            catch (Exception e)
            {
                // This error text is treated as a completed cancel: the record is marked canceled
                // locally and saved. Any other error is rethrown to the caller.
                if (e.Message.Contains("PARCEL_ORDER_DATA_IS_NULL"))
                {
                    ReceiptRecord.State = CaiNiaoHandoverBigPackState.canceled;
                    ReceiptRecordBLL.CreateInstance().UpdateReceiptRecord(ReceiptRecord);
                    MessageBoxHelper.ShowMessage("取消成功");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 异步加载运货记录信息
        /// </summary>
        public void Loads()
        {
            // The wait indicator is set before the work is queued. The callback that receives the
            // result is the one that clears it.
            IsWaiting = true;
            WaitMessage = "正在加载数据.....";
            if (IsFourPX)
            {
                // The 4PX source is read in full, without PageIndex, PageSize or Filter, and its
                // result goes to LoadFourPXCallback.
                ThreadProxy.Execute<FourPXReceiptRecord[]>(ReceiptRecordBLL.CreateInstance().GetFourPXReceipts, new Action<ThreadProxyCallbackResult>(LoadFourPXCallback));
                return;
            }
            // Passes the current page, page size and filter to load on a background thread.
            // CallbackMethod receives the ListResult.
            ThreadProxy.Execute(load, PageIndex, PageSize, Filter, CallbackMethod);
        }

        /// <summary>
        /// 打印的方法
        /// </summary>
        public void Print(string fileName, AliReceiptRecord ali)
        {
            // Fetches the handover PDF bytes for this record, using the shop of its first package.
            var pdfbuffer = ReceiptRecordBLL.CreateInstance().CainiaoHandoverPdfGet(ali.HandoverData.HandoverContentId, ali.PackageRecords.FirstOrDefault().CurrentShop);
            var bufferList = new List<byte[]> { pdfbuffer };
            // The single PDF buffer is written to fileName through JointBytes. The user is then
            // asked whether to open it.
            LogisticsClientHelper.JointBytes(bufferList, fileName);
            Open(fileName);
        }

        /// <summary>
        /// Opens the file with the program the system associates with it, but only after the user
        /// confirms. Any failure to start that program is reported in a message instead of being
        /// thrown.
        /// </summary>
        public static void Open(string fileName)
        {
            if (MessageBoxHelper.ConfirmYesNo("是否打开当前文档？"))
            {
                try
                {
                    System.Diagnostics.Process.Start(fileName);
                }
                catch
                {
                    MessageBoxHelper.ShowMessage(string.Format("无法打开文件：{0}，请检查是否安装相关软件", fileName));
                }
            }
        }


        /// <summary>
        /// 加载的回调方法
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }

            this.ReceiptRecords = (ListResult<AliReceiptRecord>)obj.Result;
            foreach (AliReceiptRecord item in ReceiptRecords.Items)
            {
                if (item.WlbDomesticLogistic != null)
                {
                    // Replaces each record's logistics company with the matching instance from
                    // QureyWlbDomesticLogisticsCompany, matched on both Id and Code. If nothing
                    // matches, FirstOrDefault sets the field to null.
                    item.WlbDomesticLogistic = QuickOnlineSubmitBLL.Current.QureyWlbDomesticLogisticsCompany().FirstOrDefault(i => i.Id == item.WlbDomesticLogistic.Id && i.Code == item.WlbDomesticLogistic.Code);
                }
            }
            // The paging values are copied back from the result. The PageIndex and PageSize
            // setters call Loads when a value changes, so a result whose paging differs from the
            // current values starts another load.
            this.PageIndex = this.ReceiptRecords.PageIndex;
            this.PageSize = this.ReceiptRecords.PageSize;
            this.PageCount = this.ReceiptRecords.PageCount;
            // The filter lists are rebuilt only when IsEmptyAndGreaterThanZero holds for the
            // items. Otherwise the previous lists stay.
            if (ReceiptRecords.Items.IsEmptyAndGreaterThanZero())///加载筛选选项
            {
                List<OnlineShop> onlineShopsList = new List<OnlineShop>();
                // Each list starts with a 请选择 entry, so the user can leave that filter unselected.
                onlineShopsList.Add(new OnlineShop(99999999, ShopType.TaoBao, "-1") { Nickname = "请选择" });
                List<CaiNiaoHandoverType> caiNiaoHandoverTypes = new List<CaiNiaoHandoverType>();
                caiNiaoHandoverTypes.Add(CaiNiaoHandoverType.PleaseChoose);
                List<string> transferOfWarehouses = new List<string>();
                transferOfWarehouses.Add("请选择");
                // Each option comes from the first package record of every item, with duplicates
                // removed by Distinct.
                onlineShopsList.AddRange(ReceiptRecords.Items.Select(o => o.PackageRecords.FirstOrDefault().CurrentShop).Distinct().ToArray());
                caiNiaoHandoverTypes.AddRange(ReceiptRecords.Items.Select(o => o.PackageRecords.FirstOrDefault().LanShouWarehouse).Distinct().ToArray());
                transferOfWarehouses.AddRange(ReceiptRecords.Items.Select(o => o.PackageRecords.FirstOrDefault().TransferOfWarehouse).Distinct().ToArray());
                CurrentShops = onlineShopsList.ToArray();
                LanShouWarehouses = caiNiaoHandoverTypes.ToArray();
                TransferOfWarehouses = transferOfWarehouses.ToArray();
            }
            // The content refresh is queued after the page has been published, so the list appears
            // before the per-record Cainiao queries finish.
            ThreadProxy.Execute(CaiNiaoHandoverContentQuery);
        }

        /// <summary>
        /// 异步查询菜鸟发货内容
        /// </summary>
        public void CaiNiaoHandoverContentQuery()
        {
            if (ReceiptRecords.Items.IsEmptyAndGreaterThanZero())
            {
                foreach (AliReceiptRecord recode in ReceiptRecords.Items)
                {
                    if (recode.State != CaiNiaoHandoverBigPackState.canceled)
                    {
                        try
                        {
                            var handoverContent = ReceiptRecordBLL.CreateInstance().CaiNiaoHandoverContentQuery(recode.HandoverData.HandoverContentCode, recode.PackageRecords.FirstOrDefault().CurrentShop);///发货的内容大包信息
                            // Amounts are divided by 1000 here as in Cancel. For example, an
                            // ActualFee of 12500 is stored as 12.5.
                            recode.EstimateWeight = Convert.ToDouble(handoverContent.EstimateWeight) / 1000;
                            recode.PracticalWeight = Convert.ToDouble(handoverContent.ActualWeight) / 1000;
                            recode.PracticalPrice = Convert.ToDouble(handoverContent.ActualFee) / 1000;
                            recode.EstimatePrice = Convert.ToDouble(handoverContent.EstimateFee) / 1000;
                            recode.State = handoverContent.Status;
                            recode.TrackingNumber = handoverContent.TrackingNumber;
                            recode.Quantity = handoverContent.SlaveBigbags.Count();
                            foreach (CaiNiaoHandoverSmallPack SamllPack in handoverContent.SamllPacks)
                            {
                                // A small pack is matched to this record's package records when
                                // the package's LPLNumber equals the pack's OrderCode. More than
                                // one package record can match.
                                var packageRecordList = recode.PackageRecords.Where(o => o.LPLNumber == SamllPack.OrderCode);
                                if (packageRecordList.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var packageRecord in packageRecordList)
                                    {
                                        // Each matched package stores two states: MaxState takes
                                        // the big-pack status and MinState takes the small pack's
                                        // own status.
                                        packageRecord.MaxState = handoverContent.Status;
                                        packageRecord.MinState = SamllPack.Status;
                                        // The exception code text is converted by ToEmun, with
                                        // Exceptioncodes.other supplied.
                                        packageRecord.ExceptionCode = SamllPack.ExceptionCode.ToEmun(Exceptioncodes.other);
                                    }
                                }
                            }
                            ReceiptRecordBLL.CreateInstance().UpdateReceiptRecord(recode);
                        }
                        catch (Exception e)
                        {
                            // As in Cancel, this error marks the record canceled and saves it.
                            if (e.Message.Contains("PARCEL_ORDER_DATA_IS_NULL"))
                            {
                                recode.State = CaiNiaoHandoverBigPackState.canceled;
                                ReceiptRecordBLL.CreateInstance().UpdateReceiptRecord(recode);
                            }
                            else
                            {
                                // Any other error is kept only in memory on the record's Message.
                                // Nothing is saved for that record.
                                recode.Message = e.Message;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 加载发货记录
        /// </summary>
        public ListResult<AliReceiptRecord> load(int pageIndex, int pageSize, ReceiptFilter receiptFilter)
        {
            // Runs on the background thread started by Loads. It only forwards to ReceiptRecordBLL
            // and returns that page.
            return ReceiptRecordBLL.CreateInstance().GetAliReceiptRecords(pageIndex, pageSize, receiptFilter);
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        public void CreateExcel(string pathName, AliReceiptRecord aliReceiptRecor)
        {
            // Every value of ReceiptExcelColumn becomes a column, and the loop below selects all
            // of them, so the export always contains the full column set.
            var columns = new List<ExportColumn>(ExportColumn.CreateItems(Enum.GetValues(typeof(ReceiptExcelColumn)).Cast<ReceiptExcelColumn>().ToArray()));
            ExportSheet sheet = new ExportSheet(ExportDataSource.Items, columns.ToArray());
            foreach (var column in sheet.Columns)
            {
                column.IsSelected = true;
            }
            // FileMode.Create replaces any existing file at pathName.
            using (FileStream fileStream = new FileStream(pathName, FileMode.Create))
            {
                // The workbook type is chosen from the file's extension.
                IWorkbook workbook = ExcelUtility.CreateWorkbook(Path.GetExtension(pathName));
                System.Collections.Generic.Dictionary<string, int> dictionary = new System.Collections.Generic.Dictionary<string, int>();
                // Writes one row per package record of the given receipt. FunPackageRecords
                // supplies the value for each column.
                sheet.Export(workbook, aliReceiptRecor.PackageRecords.ToArray(), ref dictionary, FunPackageRecords, false);
                HSSFSheet T_Sheet = workbook.GetSheetAt(workbook.ActiveSheetIndex) as HSSFSheet;
                var E_row = T_Sheet.GetRow(0) as HSSFRow;
                // After MyInsertRow runs on the exported sheet, cells 1 and 2 of rows 0 and 1
                // receive captions and values. The captions go in row 0 and the big-pack code and
                // tracking number go in row 1.
                ExportSheet.MyInsertRow(T_Sheet, 0, 3, E_row);
                T_Sheet.GetRow(0).CreateCell(1).SetCellValue("大包单号");
                T_Sheet.GetRow(1).CreateCell(1).SetCellValue(aliReceiptRecor.HandoverData.HandoverContentCode);
                T_Sheet.GetRow(0).CreateCell(2).SetCellValue("大包运单号");
                T_Sheet.GetRow(1).CreateCell(2).SetCellValue(aliReceiptRecor.TrackingNumber);
                workbook.Write(fileStream);
                workbook.Close();
                MessageBoxHelper.ShowMessage("导出成功.");
            }
        }
        /// <summary>
        /// Maps an export column to the PackageRecord value shown in it. A null column throws, and
        /// any column id not listed here returns null.
        /// </summary>
        private ExcelColumn<PackageRecord> FunPackageRecords(ExportColumn column)
        {
            if (column == null) { throw new ArgumentNullException("column"); }
            switch ((ReceiptExcelColumn)column.Id)
            {
                case ReceiptExcelColumn.FullOrderCode:
                    return new ExcelColumn<PackageRecord>(column, o => o.OrderNumber);
                case ReceiptExcelColumn.LPLNumber:
                    return new ExcelColumn<PackageRecord>(column, o => o.LPLNumber);
                case ReceiptExcelColumn.PackagerID:
                    return new ExcelColumn<PackageRecord>(column, o => o.PackagerID);
                case ReceiptExcelColumn.TransferOfWarehouse:
                    return new ExcelColumn<PackageRecord>(column, o => o.TransferOfWarehouse);
                case ReceiptExcelColumn.CurrentShop:
                    // A null shop produces a null value here rather than an exception.
                    return new ExcelColumn<PackageRecord>(column, o => o.CurrentShop?.ToString());
            }
            return null;
        }

        public int[] PageSizes
        {
            get { return _pageSizes; }
            set
            {
                if (_pageSizes != value)
                {
                    _pageSizes = value;
                    OnPropertyChanged(nameof(PageSizes));
                }
            }
        }
        /// <summary>
        /// 筛选条件
        /// </summary>
        public ReceiptFilter Filter
        {
            get { return _filter; }
            set
            {
                if (_filter != value)
                {
                    _filter = value;
                    OnPropertyChanged(nameof(Filter));
                }
            }
        }

        public ListResult<AliReceiptRecord> ReceiptRecords
        {
            get { return _receiptRecords; }
            set
            {
                if (_receiptRecords != value)
                {
                    _receiptRecords = value;
                    OnPropertyChanged(nameof(ReceiptRecords));
                }
            }
        }

        /// <summary>
        /// Arrays compare by reference, so a new array with the same contents still raises the
        /// notification.
        /// </summary>
        public OnlineShop[] CurrentShops
        {
            get { return _currentShops; }
            set
            {
                if (_currentShops != value)
                {
                    _currentShops = value;
                    OnPropertyChanged(nameof(CurrentShops));
                }
            }
        }

        public string[] TransferOfWarehouses
        {
            get { return _transferOfWarehouse; }
            set
            {
                if (_transferOfWarehouse != value)
                {
                    _transferOfWarehouse = value;
                    OnPropertyChanged(nameof(TransferOfWarehouses));
                }
            }
        }

        public CaiNiaoHandoverType[] LanShouWarehouses
        {
            get { return _lanShouWarehouses; }
            set
            {
                if (_lanShouWarehouses != value)
                {
                    _lanShouWarehouses = value;
                    OnPropertyChanged(nameof(LanShouWarehouses));
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Raises PropertyChanged for the named property. It does nothing when no handler is
        /// attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }



        /// <summary>
        /// 发货补充接口
        /// </summary>
        public bool CainiaoHandoverContentSubbagAdd(AliReceiptRecord receipt, int Quantity)
        {
            if (ReceiptRecordBLL.CreateInstance().CainiaoHandoverContentSubbagAdd(receipt.HandoverData.HandoverContentCode, Quantity, receipt.PackageRecords.First().CurrentShop, receipt.TopUserKey))
            {
                receipt.Quantity = receipt.Quantity + Quantity;
                return ReceiptRecordBLL.CreateInstance().UpdateReceiptRecord(receipt);
            }
            return false;

        }

        /// <summary>
        /// 加载等待是否显示
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged(nameof(IsWaiting));
                }
            }
        }
        /// <summary>
        /// 加载等待提示显示
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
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
        /// 页码
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                // Only an actual change reloads, which stops the reload from repeating when the
                // callback writes the same value back.
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    OnPropertyChanged(nameof(PageIndex));
                    Loads();
                }
            }
        }

        /// <summary>
        /// 每页数量
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                // Changing the page size reloads at once with the current PageIndex.
                if (_pageSize != value)
                {
                    _pageSize = value;
                    OnPropertyChanged(nameof(PageSize));
                    Loads();
                }
            }
        }

        /// <summary>
        /// Set only from the load result. Unlike PageIndex and PageSize, changing it does not
        /// trigger a reload.
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                if (_pageCount != value)
                {
                    _pageCount = value;
                    OnPropertyChanged(nameof(PageCount));
                }
            }
        }
    }
}

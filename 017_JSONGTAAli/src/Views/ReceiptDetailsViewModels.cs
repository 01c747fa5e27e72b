/*
 * Shows one receipt record in a view model that raises change notifications, and runs actions on
 * that record. CreateExcel writes the package rows to a workbook, inserts rows at the top and puts
 * the handover content code and tracking number there, using FunPackageRecords to pick the value
 * each column reads. Cancel, Load and Printer each call ReceiptRecordBLL with the record's
 * handover data and the shop of the first package record. Load copies the queried weights, fees
 * and statuses into the record and saves it. Printer writes the returned bytes to a file and
 * offers to open it.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Excel;
using JSON.GTA.Logistics;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace JSON.GTA.Ali.Views
{
    public class ReceiptDetailsViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged, declared by hand so it can carry NonSerialized; a
        /// formatter that honors the attribute will not serialize the subscribers.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the delegate is null, and nothing is raised.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private AliReceiptRecord _ReceiptRecord;

        public AliReceiptRecord ReceiptRecord
        {
            get { return _ReceiptRecord; }
            set
            {
                // Notifies only on a real change, so assigning the same record again raises
                // nothing.
                if (_ReceiptRecord != value)
                {
                    _ReceiptRecord = value; // 设置新值 
                    OnPropertyChanged("ReceiptRecord"); // 引发通知  
                }
            }
        }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                // Same pattern as ReceiptRecord: PropertyChanged fires only when the flag flips.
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
        public ReceiptDetailsViewModels(AliReceiptRecord aliReceiptRecord)
        {
            // Goes through the setter, but no handler can be attached yet during construction, so
            // only the assignment has an effect.
            this.ReceiptRecord = aliReceiptRecord;
        }

        /// <summary>
        /// Works on the aliReceiptRecor argument, not on the ReceiptRecord property.
        /// </summary>
        public void CreateExcel(string pathName, AliReceiptRecord aliReceiptRecor)
        {
            // Makes one export column for each value of ReceiptExcelColumn, in the order
            // Enum.GetValues returns them (sorted by underlying value).
            var columns = new List<ExportColumn>((ExportColumn.CreateItems(((IEnumerable<ReceiptExcelColumn>)Enum.GetValues(typeof(ReceiptExcelColumn))).Cast<ReceiptExcelColumn>().ToArray())));
            ExportSheet exportSheet = new ExportSheet(ExportDataSource.PackageRecord, columns.ToArray());
            // FileMode.Create overwrites any existing file at pathName.
            using (var fileStream = new FileStream(pathName, FileMode.Create))
            {
                // The workbook type is chosen from the file extension, for example ".xls".
                var workbook = ExcelUtility.CreateWorkbook(Path.GetExtension(pathName));

                Dictionary<string, int> fieldsRecord = new Dictionary<string, int>();
                // FunPackageRecords supplies the value accessor for each column; fieldsRecord is
                // passed by ref and not read afterwards.
                exportSheet.Export(workbook, aliReceiptRecor.PackageRecords.ToArray(), ref fieldsRecord, FunPackageRecords, false);
                var sheet1 = workbook.GetSheetAt(workbook.ActiveSheetIndex) as HSSFSheet;
                var row = sheet1.GetRow(0) as HSSFRow;
                // Inserts rows at the top of the sheet with row 0 as the source row. The
                // label/value pairs below then go into rows 0 and 1, columns 1 and 2.
                ExportSheet.MyInsertRow(sheet1, 0, 3, row);
                sheet1.GetRow(0).CreateCell(1).SetCellValue("大包单号"); ;
                sheet1.GetRow(1).CreateCell(1).SetCellValue(aliReceiptRecor.HandoverData.HandoverContentCode);
                sheet1.GetRow(0).CreateCell(2).SetCellValue("大包运单号"); ;
                sheet1.GetRow(1).CreateCell(2).SetCellValue(aliReceiptRecor.TrackingNumber);
                // The workbook is written and closed while the stream is still open; the using
                // block disposes the stream afterwards.
                workbook.Write(fileStream);
                workbook.Close();
                MessageBoxHelper.ShowMessage("导出成功.");
            }
        }

        private ExcelColumn<PackageRecord> FunPackageRecords(ExportColumn column)
        {
            // A null column throws. Ids with no case below yield null instead of an accessor.
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            switch ((ReceiptExcelColumn)column.Id)
            {
                case ReceiptExcelColumn.FullOrderCode:
                    return new ExcelColumn<PackageRecord>(column, (o) => o.OrderNumber);
                case ReceiptExcelColumn.LPLNumber:
                    return new ExcelColumn<PackageRecord>(column, (o) => o.LPLNumber);
                case ReceiptExcelColumn.PackagerID:
                    return new ExcelColumn<PackageRecord>(column, (o) => o.PackagerID);
                case ReceiptExcelColumn.TransferOfWarehouse:
                    return new ExcelColumn<PackageRecord>(column, (o) => o.TransferOfWarehouse);
                case ReceiptExcelColumn.CurrentShop:
                    // CurrentShop is written as its ToString text.
                    return new ExcelColumn<PackageRecord>(column, (o) => o.CurrentShop.ToString());
                default:
                    return null;
            }
        }

        public void Cancel(JSON.GTA.Ali.BLL.MSOrderBLL _msOrderBLL)
        {
            // The remote cancel runs first. If it throws, no package is marked locally.
            JSON.GTA.Ali.BLL.ReceiptRecordBLL.CreateInstance().CaiNiaoHandoverCancel(this.ReceiptRecord.HandoverData.HandoverContentId, this.ReceiptRecord.PackageRecords.FirstOrDefault().CurrentShop);
            List<AliOrder> aliOrders = new List<AliOrder>();
            foreach (var item in this.ReceiptRecord.PackageRecords)
            {
                // Finds the loaded order that holds a packet with this package's PackagerID;
                // packages with no such order are skipped.
                var order = _msOrderBLL.Datas.FirstOrDefault(o => o.OrderPacketInfoList.Contains(c => c.PackageCode == item.PackagerID));
                if (order != null)
                {
                    // Folds packages of the same order (same ID and shop identity) into one list
                    // entry. Example: packages P1 and P2 of order 7 add order 7 once; P2 then
                    // updates that entry.
                    if (aliOrders.FirstOrDefault(o => o.ID == order.ID && o.CurrentShop.ShopIdentity == order.CurrentShop.ShopIdentity) != null)
                    {
                        // Clears IsReceipt on the matching packet, then GetIsReceipt is called
                        // again on the order after each change.
                        aliOrders.FirstOrDefault(o => o.ID == order.ID && o.CurrentShop.ShopIdentity == order.CurrentShop.ShopIdentity).OrderPacketInfoList.FirstOrDefault(i => i.PackageCode == item.PackagerID).IsReceipt = false;
                        aliOrders.FirstOrDefault(o => o.ID == order.ID && o.CurrentShop.ShopIdentity == order.CurrentShop.ShopIdentity).GetIsReceipt();
                    }
                    else
                    {                        
                        order.OrderPacketInfoList.FirstOrDefault(i => i.PackageCode == item.PackagerID).IsReceipt = false;
                        order.GetIsReceipt();
                        aliOrders.Add(order);
                    }
                }
            }
            // All affected orders are sent to ReceiptMark in one call.
            _msOrderBLL.ReceiptMark(aliOrders.ToArray());
        }

        public void Load()
        {
            var CaiNiaoHandoverContent = JSON.GTA.Ali.BLL.ReceiptRecordBLL.CreateInstance().CaiNiaoHandoverContentQuery(this.ReceiptRecord.HandoverData.HandoverContentCode, this.ReceiptRecord.PackageRecords.FirstOrDefault().CurrentShop);
            // Each queried amount is divided by 1000, e.g. an EstimateWeight of 2500 becomes 2.5.
            // The same factor is used for the fees.
            this.ReceiptRecord.EstimateWeight = Convert.ToDouble(CaiNiaoHandoverContent.EstimateWeight) / 1000;
            this.ReceiptRecord.PracticalWeight = Convert.ToDouble(CaiNiaoHandoverContent.ActualWeight) / 1000;
            this.ReceiptRecord.PracticalPrice = Convert.ToDouble(CaiNiaoHandoverContent.ActualFee) / 1000;
            this.ReceiptRecord.EstimatePrice = Convert.ToDouble(CaiNiaoHandoverContent.EstimateFee) / 1000;
            this.ReceiptRecord.State = CaiNiaoHandoverContent.Status;
            this.ReceiptRecord.TrackingNumber = CaiNiaoHandoverContent.TrackingNumber;

            foreach (var SamllPack in CaiNiaoHandoverContent.SamllPacks)
            {
                // Small packs are matched to package records by OrderCode against LPLNumber. One
                // small pack can update several records.
                var PackageRecords = this.ReceiptRecord.PackageRecords.Where(o => o.LPLNumber == SamllPack.OrderCode);
                // Records are updated only when IsEmptyAndGreaterThanZero accepts the match set.
                if (PackageRecords.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in PackageRecords)
                    {
                        item.MaxState = CaiNiaoHandoverContent.Status;
                        item.MinState = SamllPack.Status;
                        // The small pack's exception code text is converted to Exceptioncodes
                        // through ToEmun.
                        item.ExceptionCode = SamllPack.ExceptionCode.ToEmun<Exceptioncodes>();
                    }
                }
            }
            // Saves the updated record before the success message, so the message appears only
            // after UpdateReceiptRecord returns.
            JSON.GTA.Ali.BLL.ReceiptRecordBLL.CreateInstance().UpdateReceiptRecord(this.ReceiptRecord);
            MessageBoxHelper.ShowMessage("获取成功");
        }

        public void Printer(string fileName)
        {
            var v = JSON.GTA.Ali.BLL.ReceiptRecordBLL.CreateInstance().CainiaoHandoverPdfGet(this.ReceiptRecord.HandoverData.HandoverContentId, this.ReceiptRecord.PackageRecords.FirstOrDefault().CurrentShop);
            // The single returned byte array goes through JointBytes, which writes it to fileName.
            LogisticsClientHelper.JointBytes(new List<byte[]>() { v }, fileName);
            Open(fileName);
        }
        public static void Open(string fileName)
        {
            if (MessageBoxHelper.ConfirmYesNo("是否打开当前文档？"))
            {
                // Process.Start opens the file with its associated program. Any failure shows a
                // message instead of propagating.
                try { Process.Start(fileName); }
                catch
                {
                    MessageBoxHelper.ShowMessage(string.Format("无法打开文件：{0}，请检查是否安装相关软件", fileName));
                }
            }
        }
    }
}

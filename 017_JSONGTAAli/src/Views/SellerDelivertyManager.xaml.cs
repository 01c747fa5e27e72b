using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Views.Warehouse;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace JSON.GTA.Ali.Views
{
    using Controls = JSON.GTA.Controls;

    /// <summary>
    /// Interaction logic for SellerDelivertyManager.xaml
    /// </summary>
    public partial class SellerDelivertyManager : BaseWindow
    {
        private SellerDelivertyManagerViewModel viewModel;

        private bool _isScanning;
        /// <summary>
        /// In scanning mode, the config passed in is ignored and replaced by the saved setting, or
        /// by defaults when no setting has been saved.
        /// </summary>
        public SellerDelivertyManager(List<Entity.SellerDeliveryModel> deliverys, Entity.DeliveryConfig config, MSOrderBLL orderBLL, bool isScanning = false)
        {
            InitializeComponent();
            _isScanning = isScanning;
            if (isScanning)
            {
                string setting = GTA.BLL.SettingBLL.CreateInstance().GetSetting(GTA.Entity.SettingKeys.AliSellerDeliveryConfig);
                if (!string.IsNullOrWhiteSpace(setting))
                {
                    config = Newtonsoft.Json.JsonConvert.DeserializeObject<Entity.DeliveryConfig>(setting);
                }
                else
                {
                    config = new Entity.DeliveryConfig();
                }
                // This is called before the view model exists; it reads only _isScanning and the
                // named columns, so it is safe to call this early.
                UpdateVeiwColumns(true);
            }
            else
            {
                // Outside scanning mode, the toggle that turns scanning on is hidden, so the cover
                // can never be shown.
                toolButtonScanning.Visibility = Visibility.Collapsed;
            }
            this.txtCode.Focus();

            // The view model receives the config chosen above, so in scanning mode it sees the
            // saved setting and not the caller's value.
            DataContext = viewModel = new SellerDelivertyManagerViewModel(deliverys, config, orderBLL, isScanning, this);
        }

        /// <summary>
        /// While scanning, keys are taken in the preview phase so that a scanner's Tab or Return
        /// ends a code instead of moving focus or pressing a button.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (viewModel.IsScanning)
            {
                switch (e.Key)
                {
                    case Key.Tab:
                    case Key.Return:
                        e.Handled = true;
                        // The list scrolls only when a package was matched. The input is cleared
                        // in every case so the next scan starts empty.
                        if (viewModel.ScanAndAddCode(viewModel.CurrentInput))
                        {
                            this.listView.ScrollIntoView(viewModel.CurrentData);
                        }
                        viewModel.CurrentInput = "";
                        break;
                    case Key.Delete:
                        e.Handled = true;
                        viewModel.CurrentInput = "";
                        break;
                    // Backspace is handled here because the text box never receives typed input
                    // while scanning; it drops the last character of the buffered code.
                    case Key.Back:
                        e.Handled = true;
                        if (!string.IsNullOrWhiteSpace(viewModel.CurrentInput))
                        {
                            viewModel.CurrentInput = viewModel.CurrentInput.Remove(viewModel.CurrentInput.Length - 1);
                        }
                        break;
                    case Key.Escape:
                        e.Handled = true;
                        this.viewModel.IsScanning = false;
                        break;
                }
            }
        }
        /// <summary>
        /// While scanning, all typed text goes to CurrentInput in upper case, whatever control has
        /// focus; for example, "ab12" is stored as "AB12".
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            if (viewModel.IsScanning && e.Text != null)
            {
                viewModel.CurrentInput += e.Text.ToUpper();
                e.Handled = true;
            }
        }

        /// <summary>
        /// This runs from InitializeComponent, before the constructor has set _isScanning, so this
        /// first build always leaves out the scan-number and weight columns. The constructor
        /// rebuilds the columns for scanning mode.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            this.UpdateVeiwColumns(true);
        }


        private void UpdateVeiwColumns(bool isRefresh)
        {
            if (isRefresh)
            {
                // The columns are rebuilt from scratch with the select column always first; the
                // Contains check stops a column from being added twice.
                this.gridView.Columns.Clear();
                this.gridView.Columns.Add(this.SelectColumn);

                foreach (var column in GetDisplayColumns())
                {
                    if (!this.gridView.Columns.Contains(column))
                    {
                        this.gridView.Columns.Add(column);
                    }
                }
            }
        }

        /// <summary>
        /// The order of this list is the display order. The scan-number and weight columns are
        /// shown only in scanning mode.
        /// </summary>
        private List<Controls.MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            List<Controls.MultiFonctionGridViewColumn> list = new List<Controls.MultiFonctionGridViewColumn>();
            if (list.Count == 0)
            {
                list.Add(this.DeleteColumn);
                if (this._isScanning)
                    list.Add(this.ScanningNumberColumn);
                list.Add(this.StoreColumn);
                list.Add(this.PackageCodeColumn);
                list.Add(this.TrackingNumberColumn);
                list.Add(this.LogisticsColumn);
                if (this._isScanning)
                    list.Add(this.WeightColumn);
                list.Add(this.ContainOrdersColumn);
                list.Add(this.MarksColumn);
                list.Add(this.OutInventoryResultColumn);
                list.Add(this.DeliveryResultColumn);
                list.Add(this.MessageColumn);
                list.Add(this.PacketDetailColumn);
            }
            return list;
        }

        #region 按钮点击
        /// <summary>
        /// The submit runs off the UI thread; the wait cover is removed in the callback whether or
        /// not the submit succeeded.
        /// </summary>
        private void Submit_Click(object sender, RoutedEventArgs e)
        {    //修改为异步提交
            viewModel.IsWaiting = true;
            viewModel.WaitMessage = "正在处理提交任务，请稍后...";
            ThreadProxy.Execute(() =>
            {
                this.viewModel.AnewSubmit();
            },
            result =>
            {
                viewModel.IsWaiting = false;
            });
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
                this.listView.SelectAll();
            else
                this.listView.UnselectAll();
        }

        private void Scanning_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.IsScanning = true;
        }

        private void ToggleIsScanning_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.IsScanning = false;
        }

        private void UpdateSubmit_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliErpExpressOp);
            if (CheckSelect())
            {
                // Several rows can belong to the same order, so the orders are deduplicated before
                // they are passed to the dialog.
                var selectedItems = this.listView.SelectedItems
                                                .Cast<Entity.SellerDeliveryModel>()
                                                .Select(s => s.ShipOrder)
                                                .Distinct();
                var view = new Warehouse.ModifyShipments(viewModel.OrderBLL, selectedItems.ToArray());
                view.ShowDialog();
            }
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliErpExport);
            if (CheckSelect())
            {
                var selectedItems = this.listView.SelectedItems;
                Export(GetSelectedItems());
            }
        }

        private Entity.SellerDeliveryModel[] GetSelectedItems()
        {
            return this.listView.SelectedItems
                                .OfType<Entity.SellerDeliveryModel>()
                                .ToArray();
        }

        private void Export(Entity.SellerDeliveryModel[] datas)
        {
            // Every value of DelivertyExcelColumn becomes an export column, and all of them are
            // selected, so the file always contains every column.
            List<Excel.ExportColumn> list = new List<Excel.ExportColumn>(Excel.ExportColumn.CreateItems(Enum.GetValues(typeof(Excel.DelivertyExcelColumn)).Cast<Excel.DelivertyExcelColumn>().ToArray()));

            var exportSheet = new Excel.ExportSheet(Excel.ExportDataSource.Default, list.ToArray());
            foreach (Excel.ExportColumn exportColumn in exportSheet.Columns)
            {
                exportColumn.IsSelected = true;
            }
            this.ExportTemplate(exportSheet, "申明发货信息", datas);
        }

        private void ExportTemplate(Excel.ExportSheet sheet, string name, Entity.SellerDeliveryModel[] datas)
        {
            string saveFile;
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out saveFile, name))
            {
                var _datas = datas;

                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在导出Excel……";

                // Writing runs on a worker thread. The callback turns the wait cover off before
                // reporting the error or success.
                ThreadProxy.Execute<Excel.ExportSheet, string, Entity.SellerDeliveryModel[]>(this.Export, sheet, saveFile, _datas.ToArray(), new Action<ThreadProxyCallbackResult>(result =>
                {
                    this.viewModel.IsWaiting = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.ToString());
                        return;
                    }
                    MessageBoxHelper.ShowMessage("导出成功。");
                }), null);
            }
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file. The workbook type follows the extension
        /// picked in the save dialog.
        /// </summary>
        private void Export(Excel.ExportSheet sheet, string saveFile, Entity.SellerDeliveryModel[] datas)
        {
            using (FileStream fileStream = new FileStream(saveFile, FileMode.Create))
            {
                IWorkbook workbook = Excel.ExcelUtility.CreateWorkbook(Path.GetExtension(saveFile));
                Dictionary<string, int> dictionary = new Dictionary<string, int>();
                if (sheet.SelectedColumns != null && sheet.SelectedColumns.Length != 0)
                {
                    sheet.Export(workbook, datas, ref dictionary, new Func<Excel.ExportColumn, Excel.ExcelColumn<Entity.SellerDeliveryModel>>(this.GetExcelColumnForProduct), false);
                }

                workbook.Write(fileStream);
                workbook.Close();
            }
        }

        private Excel.ExcelColumn<Entity.SellerDeliveryModel> GetExcelColumnForProduct(Excel.ExportColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            // Column ids are cast straight to DelivertyExcelColumn; any id without a case here
            // throws ArgumentOutOfRangeException.
            switch ((Excel.DelivertyExcelColumn)column.Id)
            {
                case Excel.DelivertyExcelColumn.包裹号:
                    return new Excel.ExcelColumn<Entity.SellerDeliveryModel>(column, (Entity.SellerDeliveryModel o) => o.OrderPacket.PackageCode);
                case Excel.DelivertyExcelColumn.运单号:
                    return new Excel.ExcelColumn<Entity.SellerDeliveryModel>(column, (Entity.SellerDeliveryModel o) => o.OrderPacket.TrackingNumber);
                case Excel.DelivertyExcelColumn.物流方式名称:
                    return new Excel.ExcelColumn<Entity.SellerDeliveryModel>(column, (Entity.SellerDeliveryModel o) =>
                    {
                        if (o.OrderPacket == null)
                        {
                            return "";
                        }
                        // When Logistics is null this gives just "-"; MoreDisplayName is preferred
                        // over DisplayName when it is set.
                        return o.OrderPacket.Logistics?.CategoryName + "-" + (o.OrderPacket.Logistics?.MoreDisplayName ?? o.OrderPacket.Logistics?.DisplayName);
                    });
                case Excel.DelivertyExcelColumn.物流方式代号:
                    return new Excel.ExcelColumn<Entity.SellerDeliveryModel>(column, (Entity.SellerDeliveryModel o) => o.OrderPacket.PackageCode);
                case Excel.DelivertyExcelColumn.重量:
                    return new Excel.ExcelColumn<Entity.SellerDeliveryModel>(column, (Entity.SellerDeliveryModel o) => o.OrderPacket.Weight);
                case Excel.DelivertyExcelColumn.客户标识:
                    return new Excel.ExcelColumn<Entity.SellerDeliveryModel>(column, (Entity.SellerDeliveryModel o) =>
                    {
                        if (o.ShipOrder?.OtherMarks == null)
                        {
                            return "";
                        }

                        // Multiple customer marks are put on separate lines within one cell.
                        return string.Join("\r\n", o.ShipOrder.OtherMarks);
                    });
            }
            throw new ArgumentOutOfRangeException("Id");
        }

        /// <summary>
        /// 检查是否选择了列表中的项
        /// </summary>
        /// <returns></returns>
        private bool CheckSelect()
        {
            if (this.listView.SelectedItems.Count <= 0)
            {
                MessageBoxHelper.ShowMessage("请选择要操作的数据");
                return false;
            }
            return true;
        }


        /// <summary>
        /// 标记订单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MarkOrderForNormal_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliErpMarkOrderForNormal);
            OnMark(e.OriginalSource, false, MarkType.None);
        }


        /// <summary>
        /// A mark item of type Action opens the mark editor and does not need a selection. Every
        /// other type works on the orders of the selected rows.
        /// </summary>
        private void OnMark(object originalSource, bool isException, MarkType markType)
        {
            var markItem = ((FrameworkElement)originalSource).Tag as MarkItem;
            if (markItem.Type == MarkItemType.Action)
            {
                MarkView.ShowDialog(Window.GetWindow(this), markType);
            }
            else if (CheckSelect())
            {
                // Rows that share an order are reduced to one order, so each order is marked only
                // once.
                var selectedItems = this.listView.SelectedItems.Cast<Entity.SellerDeliveryModel>()
                                                               .Select(s => s.ShipOrder)
                                                               .Distinct().ToArray();

                viewModel.IsWaiting = true;
                viewModel.WaitMessage = lang.WaitingUpdateMarkMessage;
                ThreadProxy.Execute<Entity.AliOrder[], MarkItem, bool, object[]>((_items, _mark, _isException) =>
                {
                    if (_mark.Type == MarkItemType.AddMark)
                    {
                        return new object[] { viewModel.OrderBLL.AddMark(_items, new MemberMark[] { _mark.Parent.Value }), _items };
                    }
                    else if (_mark.Type == MarkItemType.RemoveMark)
                    {
                        return new object[] { viewModel.OrderBLL.RemoveMark(_items, _mark.Parent.Value), _items };
                    }
                    else if (_mark.Type == MarkItemType.RemoveAllMark)
                    {
                        return new object[] { viewModel.OrderBLL.RemoveAllMark(_items, _isException), _items };
                    }
                    else
                    {
                        // An unknown mark type changes nothing and reports false.
                        return new object[] { false, _items };
                    }
                }, selectedItems, markItem, isException, new Action<ThreadProxyCallbackResult>(UpdateMarksCallback));
            }
        }

        /// <summary>
        /// This only reports errors. The boolean result from the mark call is not shown to the
        /// user.
        /// </summary>
        private void UpdateMarksCallback(ThreadProxyCallbackResult result)
        {
            viewModel.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
        #endregion

        #region 扫描操作

        #region 按钮

        private void Max_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Config.IsMin = false;
        }
        private void Min_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Config.IsMin = true;
        }

        private void InputExcel_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.DefaultExt = "*.pkg;*.zip";
            openFileDialog.Filter = "Excel (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx";
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() == true)
            {
                var items = GetExcelData(openFileDialog.FileName);
                if (items != null)
                {
                    // Each imported code goes through the same lookup as a scan. CurrentInput is
                    // set first so the scan box shows the code being processed, then cleared
                    // afterwards.
                    foreach (var item in items)
                    {
                        viewModel.CurrentInput = item.Item1;
                        if (viewModel.GetPackage(item.Item1, item.Item2, hasMarks: true))
                        {
                            this.listView.ScrollIntoView(viewModel.CurrentData);
                        }
                        viewModel.CurrentInput = "";
                    }
                }
            }
        }
        private List<Tuple<string, string>> GetExcelData(string fileName)
        {
            try
            {
                using (var stream = new FileStream(fileName, FileMode.Open))
                {
                    // The format is chosen by whether the file name contains ".xlsx"; any other
                    // file, including .xls and .csv, is opened as an NPOI HSSF workbook, and only
                    // the first sheet is read.
                    var sheet = fileName.IndexOf(".xlsx") > 0 ? new XSSFWorkbook(stream).GetSheetAt(0) : new HSSFWorkbook(stream).GetSheetAt(0) as ISheet;
                    var header = sheet.GetRow(0);

                    var selectType = viewModel.Config.SelectScanningType;
                    //选择对应的列
                    var headers = new Dictionary<int, string> { };
                    // Header names are collected from the left until the first cell that is
                    // missing or not text; the mapping dialog only offers the columns gathered
                    // before that point.
                    for (var i = 0; i < header.LastCellNum; i++)
                    {
                        try
                        {
                            headers.Add(i, header.GetCell(i).StringCellValue);
                        }
                        catch
                        {
                            break;
                        }
                    }
                    var map = new SubmitOrdersExcelMap(headers, viewModel.Config.SelectScanningType, viewModel.ScanningTypes);
                    // The mapping dialog returns null when cancelled, and then nothing is
                    // imported. Otherwise index 0 is the code column and index 1 is the note
                    // column, with a negative value meaning no note column.
                    var dialogResult = map.ShowDialogExcel(out selectType);

                    if (dialogResult == null)
                        return null;

                    // The scanning type picked in the dialog is stored back into the config, so
                    // later scans use the same type.
                    viewModel.Config.SelectScanningType = selectType;

                    //根据列读取数据
                    var items = new List<Tuple<string, string>>();
                    // Row 0 is the header, so data starts at row 1; LastRowNum is zero-based,
                    // which is why the bound is inclusive.
                    for (var i = 1; i <= sheet.LastRowNum; i++)
                    {
                        var row = sheet.GetRow(i);
                        // A row that is null, or whose code cell is missing or not text, throws
                        // here and is skipped, so one bad row does not stop the import.
                        try
                        {
                            var note = string.Empty;
                            if (dialogResult[1] >= 0)
                            {
                                // The note cell is forced to string type first, so a numeric note
                                // is read as text instead of throwing.
                                row.GetCell(dialogResult[1]).SetCellType(CellType.String);
                                note = row.GetCell(dialogResult[1]).StringCellValue;
                            }
                            items.Add(new Tuple<string, string>(row.GetCell(dialogResult[0]).StringCellValue, note));
                        }
                        catch (Exception ex)
                        {

                        }
                    }

                    //处理批量扫描
                    var newLines = new List<Tuple<string, string>>();
                    foreach (var item in items)
                    {
                        // A cell may hold several codes separated by line feeds. Each code becomes
                        // its own entry with the same note, and blank lines are dropped; for
                        // example "A1\n\nB2" gives two entries, A1 and B2.
                        if (!item.Item1.Contains("\n"))
                        {
                            newLines.Add(new Tuple<string, string>(item.Item1, item.Item2));
                            continue;
                        }
                        var codes = item.Item1.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        if (codes == null)
                        {
                            continue;
                        }
                        foreach (var code in codes)
                        {
                            newLines.Add(new Tuple<string, string>(code, item.Item2));
                        }
                    }

                    return newLines;
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(ex.Message);
                return null;
            }
        }

        private void RemoveError_Click(object sender, RoutedEventArgs e)
        {
            // Rows with no ShipOrder are scans that matched no order; these are what "error" means
            // for removing and copying.
            if (viewModel.Datas.Where(o => o.ShipOrder == null).IsEmptyAndGreaterThanZero())
            {
                this.viewModel.Datas.RemoveAllForThread(d => d.ShipOrder == null);
                MessageBoxHelper.ShowMessage("移除成功");
            }
            else
            {
                MessageBoxHelper.ShowMessage("无错误的订单");
            }
        }

        private void CopyError_Click(object sender, RoutedEventArgs e)
        {
            var errorItems = viewModel.Datas.Where(o => o.ShipOrder == null);
            if (errorItems.IsEmptyAndGreaterThanZero())
            {
                // The original scanned codes are copied one per line, so they can be pasted back
                // and scanned again.
                ClipboardUtility.SetText(string.Join(Environment.NewLine, errorItems.Select(o => o.ScanningNumber)));
                MessageBoxHelper.ShowMessage("复制成功");
            }
            else
            {
                MessageBoxHelper.ShowMessage("无错误的订单");
            }

        }

        #endregion

        #region 其他区域
        /// <summary>
        /// 移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag is bound to its row, so this removes exactly the row that was
            // clicked.
            var obj = (sender as ImageButton).Tag as Entity.SellerDeliveryModel;
            this.viewModel.Datas.Remove(obj);
            MessageBoxHelper.ShowMessage("移除成功");
        }
        #endregion
        #endregion
    }
}

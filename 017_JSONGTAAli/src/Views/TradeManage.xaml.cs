/*
 * Shows the buyers of one online shop in a list view whose DataContext is a TradeBLL obtained for
 * that shop, and forwards search text and score bounds to it before each reload. Most actions work
 * on the selected rows: copying a field to the clipboard, emailing buyers, or exporting them to
 * Excel. The visible columns are rebuilt from a layout saved under a fixed key, with a built-in
 * default order used when nothing saved matches. Importing emails maps an Excel sheet to buyer
 * objects and runs the updates through ThreadProxy. When that finishes, a callback clears the
 * BLL's waiting state and searches again.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.CaptureData;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Utilities;
using JSON.Translators;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views
{
    using API = JSON.GTA.API;
    using Controls = JSON.GTA.Controls;
    public partial class TradeManage : Page
    {
        #region Variables
        /// <summary>
        /// Single business object behind the page: it is also the DataContext, so bindings and the
        /// handlers read and change the same state.
        /// </summary>
        readonly TradeBLL _tradeBLL;

        /// <summary>
        /// 当前选中的店铺
        /// </summary>
        readonly OnlineShop _currentShop;

        /// <summary>
        /// Key under which GridViewColumnConfig reads and saves this page's column layout;
        /// GetDisplayColumns and ListViewSetting_Click must use the same value.
        /// </summary>
        const string GridViewConfigKey = "Ali.TradeManage";
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TradeManage"/> class.
        /// </summary>
        public TradeManage(OnlineShop currentShop)
        {
            // Creates the named controls from XAML, so it has to run before shopNameHidden, the
            // combo boxes or the grid columns are touched below.
            InitializeComponent();
            //当前正在工作的店铺显示在采集界面上

            shopNameHidden.Text = currentShop.Nickname;
            _currentShop = currentShop;

            // The sort-field and order combo boxes list every value of their enums; page sizes are
            // limited to the fixed list below.
            cbxSortField.ItemsSource = Enum.GetValues(typeof(API.Contract.SortFieldForBuyer));
            cbxOrderBy.ItemsSource = Enum.GetValues(typeof(API.Contract.OrderBy));
            cbxPageSize.ItemsSource = new List<int>() { 10, 20, 30, 50, 100, 500 };
            // The BLL is assigned to the field and the DataContext in one step, so the field is
            // set before LoadDatas and the column setup run.
            DataContext = _tradeBLL = TradeBLL.EnsureInstance(currentShop);

            _tradeBLL.LoadDatas();
            UpdateVeiwColumns();
        }
        #endregion

        #region Events
        #region  刷新/全选/搜索

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Each action handler records its function in FunctionRecord before doing its work.
            FunctionRecord.Current.Record(GtaFunctions.刷新, null);
            this._tradeBLL.LoadDatas();
        }
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only true selects all; false or an indeterminate
            // null clears the selection.
            if ((sender as CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        /// <summary>
        /// Looks only at SelectedItem, so one selected row is enough; with none it shows a message
        /// and returns false, and callers then do nothing.
        /// </summary>
        private bool CheckIsSelelcted()
        {
            if (listView.SelectedItem == null)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return false;
            }
            return true;
        }


        private void Search_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.搜索, null);
            Search();
        }

        void Search_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter only searches when the box has text; clearing the box is handled by
            // Search_Changed instead.
            if (e.Key == Key.Return && !string.IsNullOrWhiteSpace(this.txtSearch.Text))
            {
                Search();
            }
        }
        private void Search_Changed(object sender, TextChangedEventArgs e)
        {
            // Typing does not search on every keystroke; only when the text becomes blank does the
            // list reload, dropping the text filter.
            if (string.IsNullOrWhiteSpace(this.txtSearch.Text))
            {
                Search();
            }
        }

        void Search()
        {
            // Does nothing until the page reports IsInitialized, since text-changed events can
            // arrive while the page is still being built.
            if (this.IsInitialized)
            {
                _tradeBLL.SearchValue = txtSearch.Text.Trim();
                int minScore = 0;
                // A box that does not parse leaves the previous bound in place: if MinScore was 5
                // and the box is emptied, TryParse fails and MinScore stays 5.
                if (int.TryParse(txtMinScore.Text, out minScore))
                {
                    _tradeBLL.MinScore = minScore;
                }
                int maxScore = 0;
                if (int.TryParse(txtMaxScore.Text, out maxScore))
                {
                    _tradeBLL.MaxScore = maxScore;
                }
                // Reloads with the search value and score bounds just written into the BLL.
                this._tradeBLL.LoadDatas();
            }
        }
        #endregion
        private void UpdateSelect_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SendEmail_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.发送邮件, null);
            if (CheckIsSelelcted())
            {
                var items = listView.GetSelectedItems<SmtBuyer2>();
                // One Data entry per selected buyer, filled by index so buyers[i] holds the email
                // and name of items[i].
                var buyers = new SendEmailTask.Data[items.Length];
                for (int i = 0; i < buyers.Length; i++)
                {
                    buyers[i] = new SendEmailTask.Data();
                    buyers[i].Email = items[i].BuyerEmail;
                    buyers[i].Name = items[i].BuyerName;
                }

                // Opens modally with the window that hosts this page as owner.
                SendEmailTaskView sendEmail = new SendEmailTaskView(buyers, EmailParameters.TradeTaggingManage) { Owner = Window.GetWindow(this) };
                sendEmail.ShowDialog();
            }

        }

        private void EmailAccountSet_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.邮箱帐户设置, null);
            EmailAccountSet.ShowDialog(Window.GetWindow(this));
        }
        private void EmailTemplateSet_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.邮件模板设置, null);
            EmailTemplateSet.ShowDialog(null, Window.GetWindow(this));
        }


        /// <summary>
        /// 复制买家账号
        /// </summary>
        private void CopyBuyerLoginId_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelelcted())
            {
                var items = listView.GetSelectedItems<SmtBuyer2>();
                // Writes one login id per line; the success message appears only when SetText
                // reports success.
                if (ClipboardUtility.SetText(string.Join(Environment.NewLine, items.Select(i => i.BuyerLoginId))))
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(lang.CopySucceedMessage);
                }
            }
        }

        private void CopyLastOrderId_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelelcted())
            {
                var items = listView.GetSelectedItems<SmtBuyer2>();
                // Same pattern as above, for the last order id of each selected buyer.
                if (ClipboardUtility.SetText(string.Join(Environment.NewLine, items.Select(i => i.LastOrderId))))
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(lang.CopySucceedMessage);
                }
            }
        }

        /// <summary>
        /// 复制买家姓名
        /// </summary>
        private void CopyBuyerName_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelelcted())
            {
                var items = listView.GetSelectedItems<SmtBuyer2>();
                // Same pattern, for buyer names.
                if (ClipboardUtility.SetText(string.Join(Environment.NewLine, items.Select(i => i.BuyerName))))
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(lang.CopySucceedMessage);
                }
            }
        }
        /// <summary>
        /// 复制邮箱
        /// </summary>
        private void CopyBuyerEmail_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelelcted())
            {
                var items = listView.GetSelectedItems<SmtBuyer2>();
                // Same pattern, for buyer emails.
                if (ClipboardUtility.SetText(string.Join(Environment.NewLine, items.Select(i => i.BuyerEmail))))
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(lang.CopySucceedMessage);
                }
            }
        }

        private void ListViewSetting_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the columns now displayed; only a true result saves the
            // layout and rebuilds the grid, so cancelling changes nothing.
            var config = new GridViewConfig(new System.Collections.ObjectModel.ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetDisplayColumns()))) { Owner = Window.GetWindow(this) };
            if (config.ShowDialog() == true)
            {
                GridViewColumnConfig.Save(GridViewConfigKey, config.DisplayColumns);
                UpdateVeiwColumns();
            }
        }

        List<Controls.MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            List<Controls.MultiFonctionGridViewColumn> list = new List<Controls.MultiFonctionGridViewColumn>();
            // Each saved entry is matched to a XAML column by name via FindName; names with no
            // matching column are skipped, and matches get their saved width and, if flagged,
            // their filter range.
            var setting = GridViewColumnConfig.Read(GridViewConfigKey);
            if (setting != null && setting.Length != 0)
            {
                foreach (var item in setting)
                {
                    Controls.MultiFonctionGridViewColumn column = this.FindName(item.Name) as Controls.MultiFonctionGridViewColumn;
                    if (column != null)
                    {
                        column.Width = item.Width;
                        if (item.IsFilterRange)
                        {
                            column.FilterRange = item.FilterRange;
                        }
                        list.Add(column);
                    }
                }
            }
            // Used when no layout is saved or none of its names matched: thirteen columns in this
            // fixed order.
            if (list.Count == 0)
            {
                list.Add(BuyerLoginIdColumn);
                list.Add(BuyerNameColumn);
                list.Add(ShopName);
                list.Add(BuyerEmailColumn);
                list.Add(LastOrderIdColumn);
                list.Add(LastGmtCreateColumn);
                list.Add(TotalAmountColumn);
                list.Add(TotalCountColumn);
                list.Add(PayAmountColumn);
                list.Add(PayCountColumn);
                list.Add(IssueAmountColumn);
                list.Add(IssueCountColumn);
                list.Add(GroupNamesColumn);

            }
            return list;
        }

        void UpdateVeiwColumns()
        {
            // Clearing first and adding SelectColumn before the others keeps the selection column
            // leftmost and stops columns being added twice.
            gridView.Columns.Clear();
            gridView.Columns.Add(SelectColumn);
            var columns = GetDisplayColumns();
            foreach (var item in columns)
            {
                gridView.Columns.Add(item);
            }
        }

        //查看订单详情
        private void Item_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // A row whose content is not an SmtBuyer2 is ignored; otherwise the buyer's login id
            // opens its trade details in a modal dialog.
            var message = (sender as ListViewItem).Content as SmtBuyer2;
            if (message != null)
            {
                TradeDetails chat = new TradeDetails(_tradeBLL.CurrentShop, message.BuyerLoginId, null) { Owner = Window.GetWindow(this) };
                chat.ShowDialog();
            }
        }

        private void ImportBuyerMsg_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.导入买家信息, null);
            // The && means the secondary password is asked for only when a row is selected.
            if (CheckIsSelelcted() && VerifySecondaryPassword.Verify(this, false))
            {
                // The template folder is taken from the app-wide current shop's PlatformPath,
                // under ExcelTemplates/Trade.
                string exceTemplatelPath = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates", "Trade");
                // A single sheet whose columns are built from every value of the BuyerMsgColumn
                // enum.
                var sheets = new[] { new ExportSheet(ExportDataSource.物流, new List<ExportColumn>(ExportColumn.CreateItems(Enum.GetValues(typeof(BuyerMsgColumn)).Cast<BuyerMsgColumn>().ToArray()).ToArray())) };
                ExportExcelDialog exportSelector = new ExportExcelDialog(ShopType.Ali, sheets, null, exceTemplatelPath, "", false, false, false);
                exportSelector.ShowDialog();
                string saveFilePath;

                // Exporting happens only when the dialog's btSelect is "SaveAndExport" and a save
                // path is chosen; the selected buyers are then written to that path.
                if (exportSelector.btSelect == "SaveAndExport")
                {
                    if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out saveFilePath))
                    {
                        _tradeBLL.ExportInfo(sheets[0], saveFilePath, listView.GetSelectedItems<SmtBuyer2>());
                    }
                }
            }
        }

        /// <summary>
        /// 客户统计
        /// </summary>
        private void LookChart_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.客户统计, null);
            OrderChart chart = new OrderChart() { Owner = Window.GetWindow(this) };
            chart.ShowDialog();
        }

        /// <summary>
        /// Runs through ThreadProxy from ImportEmail_Click. Each row counts as a failure unless
        /// UpdateBuyerEmail returns true: with 10 rows, 2 with blank email and 1 throwing, the
        /// summary reports 10 rows and 7 successes.
        /// </summary>
        void ExcelImport(SmtBuyer[] listSmtBuyer)
        {
            var failCount = 0;
            var listCount = listSmtBuyer.Length;
            for (int k = 0; k < listCount; k++)
            {
                // Progress text is 1-based, e.g. "正在导入3/10" while the third row is processed.
                _tradeBLL.WaitMessage = string.Format("正在导入{0}/{1}", k + 1, listCount);
                var updateResult = false;
                try
                {
                    if (!string.IsNullOrWhiteSpace(listSmtBuyer[k].BuyerLoginId) && !string.IsNullOrWhiteSpace(listSmtBuyer[k].BuyerEmail)) //如果邮箱不为空才导入
                    {
                        updateResult = _tradeBLL.UpdateBuyerEmail(AppContext.CurrentShop.ShopId, listSmtBuyer[k].BuyerLoginId, listSmtBuyer[k].BuyerEmail);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is shown and the loop continues, so one bad row does not stop
                    // the rest.
                    MessageBoxHelper.ShowDialogMessage(ex.ToString());
                }
                // Rows skipped for a blank login id or email also land here, since updateResult
                // stays false.
                if (!updateResult)
                {
                    failCount++;//导入失败数
                }
            }
            MessageBoxHelper.ShowMessage(string.Format("共导入{0}行数据,邮箱数据导入成功{1}", listCount, listCount - failCount));
        }

        /// <summary>
        /// The waiting flag and message are cleared whether or not the import failed; only on
        /// success does Search reload the list so the new emails appear.
        /// </summary>
        void ImprotExcelCallBack(ThreadProxyCallbackResult obj)
        {
            _tradeBLL.IsWaiting = false;
            _tradeBLL.WaitMessage = string.Empty;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                this.Search();
            }
        }

        /// <summary>
        /// 导入邮箱
        /// </summary>        
        private void ImportEmail_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.导入邮箱, null);
            List<ExcelMappingColumn> list = new List<ExcelMappingColumn>();


            // Maps the Excel headers 账号 and 邮箱 to the BuyerLoginId and BuyerEmail properties of
            // SmtBuyer.
            list.Add(new ExcelMappingColumn("账号", "BuyerLoginId", null, true, false, false, true));
            list.Add(new ExcelMappingColumn("邮箱", "BuyerEmail", null, true, false, false, true));

            // A null result ends the handler without importing anything.
            var result = ImportExeclMapping.ShowDialog(list, "ImportEmailForExcel", null, Visibility.Collapsed);
            if (result != null)
            {
                ImportExcelBLL importExcelBLL = new ImportExcelBLL();
                var importDatasource = importExcelBLL.GetTableSource<SmtBuyer>(result.Item1, result.Item2);

                // ExcelImport receives the mapped buyers, and ImprotExcelCallBack runs once it
                // completes.
                ThreadProxy.Execute<SmtBuyer[]>(ExcelImport, importDatasource, ImprotExcelCallBack);

            }
        }
        #region A
        /// <summary>
        /// Excel转换为DaataTable
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {
            // Only the first sheet is read, and its row 0 supplies the column names.
            DataTable dt = new DataTable("importTable");
            ISheet sheet = workbook.GetSheetAt(0);
            IRow headerRow = sheet.GetRow(0);

            for (int i = 0; i < headerRow.Cells.Count; i++)
            {
                string hearder = GetCellValue(headerRow.GetCell(i));
                string tempheard = hearder;
                int m = 0;
                // Duplicate headers get a numeric suffix: "Email", "Email", "Email" become
                // "Email", "Email(1)", "Email(2)"; blank headers are treated the same way, as
                // empty strings.
                while (dt.Columns.Contains(tempheard))
                {
                    m++;
                    tempheard = string.Format("{0}({1})", hearder, m);
                }


                dt.Columns.Add(new DataColumn(tempheard, typeof(string)));
            }


            // Data starts at row 1, and rows that GetRow returns as null are skipped.
            for (int i = 1; i < sheet.PhysicalNumberOfRows; i++)
            {
                IRow srow = sheet.GetRow(i);
                if (null != srow)
                {
                    // Cells beyond the header width are dropped; a row with no cells has a
                    // LastCellNum of -1 here, so colCount is not positive and the row is skipped.
                    int colCount = Math.Min(srow.LastCellNum, dt.Columns.Count);
                    if (colCount > 0)
                    {
                        DataRow dr = dt.NewRow();
                        for (int j = 0; j < colCount; j++)
                        {
                            var cell = srow.GetCell(j);

                            // A missing cell becomes an empty string through GetCellValue.
                            dr[j] = GetCellValue(cell);
                        }
                        dt.Rows.Add(dr);
                    }
                }
            }



            return dt;
        }

        /// <summary>
        /// Booleans become "True" or "False", numbers use the default double-to-string form (e.g. 3
        /// becomes "3"), strings pass through, and null cells, other cell types or any exception
        /// give an empty string.
        /// </summary>
        string GetCellValue(ICell cell)
        {
            if (null != cell)
            {
                try
                {
                    switch (cell.CellType)
                    {
                        case CellType.Boolean: return cell.BooleanCellValue + "";
                        case CellType.Numeric: return cell.NumericCellValue + "";
                        case CellType.String: return cell.StringCellValue;

                    }
                }
                catch { }
            }
            return string.Empty;
        }
        #endregion
        /// <summary>
        /// 管理本地客户
        /// </summary>
        private void LocalBuyer_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.管理本地客户, null);
            // The local-buyer manager opens modally for the same shop this page was created with.
            BuyerManage buyerManage = new BuyerManage(_currentShop) { Owner = Window.GetWindow(this) };
            buyerManage.ShowDialog();
        }

        /// <summary>
        /// 管理标签
        /// </summary>
        private void TagManage_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.管理标签, null);
            // The tag manager is created for the current shop and shown modally; unlike the other
            // dialogs here, no Owner is set.
            TradeGroupManage tradeTagManage = new TradeGroupManage(_currentShop);
            tradeTagManage.ShowDialog();
        }




        #endregion
    }
}

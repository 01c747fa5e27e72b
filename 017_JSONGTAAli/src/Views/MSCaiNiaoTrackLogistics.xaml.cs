/*
 * Code-behind for a window that lists Cainiao parcel-tracking rows and runs actions on the rows
 * selected in listView. The constructor builds a view model that is both the field and the
 * DataContext, and the handlers read and write it. Most actions first check the selection, and
 * some also narrow it to rows whose packet has a stored order (ShipOrder with ID > 0). These are
 * extending buyer acceptance time, marking orders and sending emails. Slow work, such as Excel
 * export, extension, marking and adding tracking numbers, runs through ThreadProxy.Execute, and
 * its callbacks clear the waiting or progress flags that were set before the call. Copy and export
 * turn each row into tab-separated text or Excel cells.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;

using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Resources;
using JSON.Trackers.Entity;
using JSON.GTA.API.Contract;

using NPOI.SS.UserModel;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// MSCaiNiaoTrackLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class MSCaiNiaoTrackLogistics : BaseWindow
    {
        /// <summary>
        /// 不支持手动追踪菜鸟网站的订单
        /// </summary>
        private const string AutoTrackError = "不支持自定义追踪的订单";

        /// <summary>
        /// 操作提示
        /// </summary>
        private const string CheckError = "请选中后再操作";

        /// <summary>
        /// Stays null in designer mode, because the constructors only create it outside the
        /// designer; the handlers use it without a null check.
        /// </summary>
        private MSCaiNiaoTrackLogisticsViewModel _viewModel;

        /// <summary>
        /// Rejects a null orderBLL before any UI is built, then hands the business object and the
        /// orders to a new view model.
        /// </summary>
        public MSCaiNiaoTrackLogistics(MSOrderBLL orderBLL, IEnumerable<AliOrder> orders)
        {
            if (orderBLL == null)
            {
                throw new ArgumentNullException("orderBLL");
            }
            this.InitializeComponent();
            // Skipping the view model in design mode lets the XAML designer render the window
            // without the business layer.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // One instance serves as both the binding source and the handlers' state, so
                // changes made by the handlers show up in the bindings.
                this.DataContext = this._viewModel = new MSCaiNiaoTrackLogisticsViewModel(this, orderBLL, orders);
            }
        }

        /// <summary>
        /// Overload that also passes tracking numbers and a shipping way straight to the view
        /// model.
        /// </summary>
        public MSCaiNiaoTrackLogistics(MSOrderBLL orderBLL, IEnumerable<AliOrder> orders, string[] trackingNumbers, LogisticsType shippingWay)
        {
            this.InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = this._viewModel = new MSCaiNiaoTrackLogisticsViewModel(this, orderBLL, orders, trackingNumbers, shippingWay);
            }
        }

        /// <summary>
        /// Refreshing is refused while a load is running; otherwise only the selected rows are
        /// refreshed.
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel.IsLoading)
            {
                MessageBoxHelper.ShowMessage(lang.LoadingTrackInfoMessage);
                return;
            }
            if (this.CheckIsSelelcted())
            {
                this._viewModel.Refresh(this.GetSelectedItems());
            }
        }

        /// <summary>
        /// OfType drops any item that is not a Data row, and ToArray takes a snapshot, so later
        /// selection changes do not alter the array.
        /// </summary>
        private MSCaiNiaoTrackLogisticsViewModel.Data[] GetSelectedItems()
        {
            return this.listView.SelectedItems.OfType<MSCaiNiaoTrackLogisticsViewModel.Data>().ToArray();
        }

        /// <summary>
        /// A non-null SelectedItem means at least one row is selected; otherwise the user is told
        /// and callers stop.
        /// </summary>
        private bool CheckIsSelelcted()
        {
            if (this.listView.SelectedItem != null)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
            return false;
        }

        /// <summary>
        /// Keeps only rows whose packet has a ShipOrder with a positive ID; rows without a stored
        /// order are excluded from order actions.
        /// </summary>
        private MSCaiNiaoTrackLogisticsViewModel.Data[] GetSelectedItemsAli()
        {
            return (from t in this.GetSelectedItems()
                    where (t.Packet.ShipOrder != null) && (t.Packet.ShipOrder.ID > 0)
                    select t).ToArray();
        }

        /// <summary>
        /// True when at least one selected row qualifies; callers use it to refuse order actions
        /// when only rows without orders are chosen.
        /// </summary>
        private bool CheckIsContinsAli()
        {
            var items = this.GetSelectedItemsAli();

            return (items != null) && (items.Length > 0);
        }

        /// <summary>
        /// IsChecked is a nullable bool, so both unchecked and indeterminate states unselect every
        /// row.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        /// <summary>
        /// Gathers the orders of the qualifying selected rows, asks for a day count, then extends
        /// acceptance time on a worker thread.
        /// </summary>
        private void ExtendsBuyerAcceptGoodsTime_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelelcted())
            {
                if (!this.CheckIsContinsAli())
                {
                    // The message is prefixed with the clicked button's Header text, so it names
                    // the action that was refused.
                    MessageBoxHelper.ShowMessage(((ToolButton)sender).Header + AutoTrackError);
                    return;
                }

                List<AliOrder> list = new List<AliOrder>();
                foreach (MSCaiNiaoTrackLogisticsViewModel.Data t in this.GetSelectedItemsAli())
                {
                    var order = GetOrder(t);
                    if (order != null)
                    {
                        list.Add(order);
                    }
                }
                if (list.Count > 0)
                {
                    // Starts at 0 and is filled by the dialog through ref; if the dialog returns
                    // false, nothing runs.
                    int extendsDays = 0;
                    if (InputDialog.ShowInputDialog("请输入延长买家收货天数", ref extendsDays))
                    {
                        // The view model method receives the order array and the day count off the
                        // UI thread; the callback reports the outcome.
                        ThreadProxy.Execute<AliOrder[], int, AliOrder[]>(_viewModel.ExtendsBuyerAcceptGoodsTime, list.ToArray(), extendsDays, ExtendsBuyerAcceptGoodsTimeCallback);
                    }
                }
                return;
            }
            MessageBoxHelper.ShowMessage(CheckError);
        }

        /// <summary>
        /// Runs after the extension finishes; it shows either the error text or a success message.
        /// </summary>
        private void ExtendsBuyerAcceptGoodsTimeCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage("操作成功");
        }

        /// <summary>
        /// Exports only the selected rows.
        /// </summary>
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelelcted())
            {
                this.Export(this.GetSelectedItems());
            }
        }

        /// <summary>
        /// Builds a sheet with one column per value of ExportCaiNiaoTrackFieids and marks every
        /// column selected, so every field is exported.
        /// </summary>
        private void Export(MSCaiNiaoTrackLogisticsViewModel.Data[] datas)
        {
            var columns = new List<ExportColumn>(ExportColumn.CreateItems(Enum.GetValues(typeof(ExportCaiNiaoTrackFieids)).Cast<ExportCaiNiaoTrackFieids>().ToArray()));
            ExportSheet sheet = new ExportSheet(ExportDataSource.OrderItem, columns.ToArray());
            foreach (ExportColumn item in sheet.Columns)
            {
                item.IsSelected = true;
            }

            this.ExportTemplate(sheet, "菜鸟追踪信息", datas);
        }

        /// <summary>
        /// The chosen path's extension later decides between xlsx and xls. IsWaitting is set before
        /// the background export and cleared in the callback whether or not it failed.
        /// </summary>
        private void ExportTemplate(ExportSheet sheet, string name, MSCaiNiaoTrackLogisticsViewModel.Data[] datas)
        {
            string path;
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out path, name))
            {
                // ToArray on the array gives the worker thread its own array of the same row
                // references.
                var datum = datas;
                _viewModel.IsWaitting = true;
                _viewModel.WaittingMessage = "正在导出Excel……";
                ThreadProxy.Execute<ExportSheet, string, MSCaiNiaoTrackLogisticsViewModel.Data[]>(this.Export, sheet, path, datum.ToArray(), delegate(ThreadProxyCallbackResult result)
                {
                    _viewModel.IsWaitting = false;
                    if (!result.HasError)
                    {
                        MessageBoxHelper.ShowMessage("导出成功。");
                        return;
                    }
                    MessageBoxHelper.ShowMessage(result.Error.ToString());
                });
            }
        }

        /// <summary>
        /// Runs on the worker thread. FileMode.Create overwrites an existing file, and the workbook
        /// format follows the file extension. With no selected columns, an empty workbook is still
        /// written.
        /// </summary>
        private void Export(ExportSheet sheet, string saveFile, MSCaiNiaoTrackLogisticsViewModel.Data[] datas)
        {
            using (FileStream fileStream = new FileStream(saveFile, FileMode.Create))
            {
                IWorkbook book = ExcelUtility.CreateWorkbook(Path.GetExtension(saveFile));
                Dictionary<string, int> dictionary = new Dictionary<string, int>();
                if ((sheet.SelectedColumns != null) && (sheet.SelectedColumns.Length > 0))
                {
                    // Each selected column is turned into a value getter by
                    // GetExcelColumnForProduct, then applied to every row.
                    sheet.Export<MSCaiNiaoTrackLogisticsViewModel.Data>(book, datas, ref dictionary, this.GetExcelColumnForProduct, false);
                }
                // The workbook is written and closed while the stream is still open; the using
                // block then disposes the stream.
                book.Write(fileStream);
                book.Close();
            }
        }

        /// <summary>
        /// Maps a column's Id, read as an ExportCaiNiaoTrackFieids value, to a getter over a row.
        /// Any Id without a case throws ArgumentOutOfRangeException. Because Export adds every enum
        /// value, a new enum member needs a case here.
        /// </summary>
        private ExcelColumn<MSCaiNiaoTrackLogisticsViewModel.Data> GetExcelColumnForProduct(ExportColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            switch ((ExportCaiNiaoTrackFieids)column.Id)
            {
                case ExportCaiNiaoTrackFieids.PackageCode:
                    // The null-conditional gives a null cell when the row has no packet.
                    return new ExcelColumn<MSCaiNiaoTrackLogisticsViewModel.Data>(column, (MSCaiNiaoTrackLogisticsViewModel.Data o) => o.Packet?.PackageCode);

                case ExportCaiNiaoTrackFieids.TrackingNumber:
                    return new ExcelColumn<MSCaiNiaoTrackLogisticsViewModel.Data>(column, (MSCaiNiaoTrackLogisticsViewModel.Data o) => o.Packet?.TrackingNumber);

                case ExportCaiNiaoTrackFieids.Logistics:
                    return new ExcelColumn<MSCaiNiaoTrackLogisticsViewModel.Data>(column, (MSCaiNiaoTrackLogisticsViewModel.Data o) =>
                    {
                        if (o.Packet?.Logistics == null)
                        {
                            return "";
                        }
                        // A category "A" and a display name "B" give the cell "A-B"; a missing
                        // Logistics gives an empty string.
                        return o.Packet.Logistics.CategoryName + "-" + o.Packet.Logistics.MoreDisplayName;
                    });

                case ExportCaiNiaoTrackFieids.ShippedDays:
                    return new ExcelColumn<MSCaiNiaoTrackLogisticsViewModel.Data>(column, (MSCaiNiaoTrackLogisticsViewModel.Data o) => o.ShippedDays);

                case ExportCaiNiaoTrackFieids.ExpiredDays:
                    return new ExcelColumn<MSCaiNiaoTrackLogisticsViewModel.Data>(column, (MSCaiNiaoTrackLogisticsViewModel.Data o) => o.ExpiredDays);

                case ExportCaiNiaoTrackFieids.ApartDay:
                    return new ExcelColumn<MSCaiNiaoTrackLogisticsViewModel.Data>(column, (MSCaiNiaoTrackLogisticsViewModel.Data o) => o.ApartDay);

                case ExportCaiNiaoTrackFieids.Status:
                    return new ExcelColumn<MSCaiNiaoTrackLogisticsViewModel.Data>(column, (MSCaiNiaoTrackLogisticsViewModel.Data o) => o.StatusDesc);

                case ExportCaiNiaoTrackFieids.LatestEvent:
                    return new ExcelColumn<MSCaiNiaoTrackLogisticsViewModel.Data>(column, (MSCaiNiaoTrackLogisticsViewModel.Data o) =>
                    {
                        if (o.Result?.LatestEvent == null)
                        {
                            return "";
                        }
                        // The cell holds the event date and its description separated by a comma.
                        return $"{o.Result.LatestEvent.EventDate},{o.Result.LatestEvent.EventDesc}";
                    });

                case ExportCaiNiaoTrackFieids.DestCountry:
                    return new ExcelColumn<MSCaiNiaoTrackLogisticsViewModel.Data>(column, (MSCaiNiaoTrackLogisticsViewModel.Data o) => o.DestCountry);
            }

            throw new ArgumentOutOfRangeException("Id");
        }

        /// <summary>
        /// Assumes Packet is not null; callers pass rows already filtered on Packet.ShipOrder.
        /// </summary>
        private static AliOrder GetOrder(MSCaiNiaoTrackLogisticsViewModel.Data data)
        {
            return data.Packet.ShipOrder;
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            this._viewModel.Search();
        }

        /// <summary>
        /// Lets the user paste many numbers. Line breaks, tabs and spaces become commas in
        /// SearchValue.
        /// </summary>
        private void OrderOrTrackNumInput_Click(object sender, RoutedEventArgs e)
        {
            string txt = string.Empty;
            if (InputDialog.ShowInputDialog("订单号/运单号输入(将换行、空格、跳格自动替换成逗号)", true, ref txt))
            {
                // "\r\n" is replaced first so a Windows line break gives one comma, not two. For
                // example, "A B\r\nC" becomes "A,B,C", while "A  B" becomes "A,,B".
                this._viewModel.SearchValue = txt.Replace("\r\n", ",").Replace('\r', ',')
                                                 .Replace('\n', ',').Replace('\t', ',').Replace(' ', ',');
            }
        }

        /// <summary>
        /// Clearing the search box resets the view model's search state.
        /// </summary>
        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(((TextBox)sender).Text))
            {
                this._viewModel.Reset();
            }
        }

        /// <summary>
        /// On Enter, focus moves to the search button before searching, so a Text binding that
        /// updates on lost focus commits first.
        /// </summary>
        private void Search_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btnSearch.Focus();
                this._viewModel.Search();
            }
        }

        /// <summary>
        /// A change of category re-runs listView's filter over all rows.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.listView.Refresh();
        }

        /// <summary>
        /// Rows are shown when the selected category is All, or when its Key shares at least one
        /// bit with the row's CategoryKeys. For example, Key 4 and CategoryKeys 6 give 4 &amp; 6 =
        /// 4, so the row is accepted. Items that are not Data rows are hidden.
        /// </summary>
        private void listView_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            if (e.Item is MSCaiNiaoTrackLogisticsViewModel.Data)
            {
                try
                {
                    MSCaiNiaoTrackLogisticsViewModel.Data _data = (MSCaiNiaoTrackLogisticsViewModel.Data)e.Item;
                    e.Accepted = this._viewModel.SelectedCategory.Key == MSCaiNiaoTrackLogisticsViewModel.CategoryKey.All || (this._viewModel.SelectedCategory.Key & _data.CategoryKeys) > 0;
                }
                catch
                { }
            }
            else
            {
                e.Accepted = false;
            }
        }
        #region 信息复制

        /// <summary>
        /// The clicked element's Tag is a comma list of field names (Number, OrderIds, Event,
        /// Events). Each selected row becomes one line, with each field followed by a tab, and
        /// names not listed are ignored. For example, the Tag "Number,OrderIds" gives lines like
        /// "TN\t123".
        /// </summary>
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelelcted())
            {
                var datas = GetSelectedItems();
                var args = (e.OriginalSource as FrameworkElement).Tag as string;

                var list = args.Split(',');
                string[] strings = new string[datas.Length];

                string format = "{0}\t";

                for (int b = 0; b < strings.Length; b++)
                {
                    StringBuilder value = new StringBuilder();
                    for (int k = 0; k < list.Length; k++)
                    {
                        switch (list[k])
                        {
                            case "Number":
                                value.AppendFormat(string.Format(format, GetTrackingNumber(datas[b])));
                                break;

                            case "OrderIds":
                                value.AppendFormat(string.Format(format, GetOrderIds(datas[b])));
                                break;

                            case "Event":
                                value.AppendFormat(string.Format(format, GetEvent(datas[b])));
                                break;

                            case "Events":
                                value.AppendFormat(string.Format(format, GetEvents(datas[b])));
                                break;
                        }
                    }
                    // Trim drops the tab after the last field, plus any other whitespace at the
                    // ends of the line.
                    strings[b] = value.ToString().Trim();
                }
                // Rows are joined with the platform newline, and success is reported only when
                // SetText returns true.
                if (ClipboardUtility.SetText(string.Join(Environment.NewLine, strings)))
                {
                    MessageBoxHelper.ShowMessage(lang.CopySuccessMessage);
                }
            }
        }
      

        private static string GetTrackingNumber(MSCaiNiaoTrackLogisticsViewModel.Data data)
        {
            return data.Packet.TrackingNumber;
        }

        /// <summary>
        /// For a merged order, the child order IDs are joined with tabs, so in pasted text they
        /// fill separate cells. Otherwise the single OrderID is used, or an empty string when there
        /// is no ShipOrder.
        /// </summary>
        private static string GetOrderIds(MSCaiNiaoTrackLogisticsViewModel.Data data)
        {
            if (data.Packet.ShipOrder != null)
            {
                if (data.Packet.ShipOrder.MergeFlag)
                {
                    return string.Join<long>("\t", (from tmp in data.Packet.ShipOrder.ChildOrders select tmp.OrderID));
                }
                return data.Packet.ShipOrder.OrderID.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the latest event's ToString, or an empty string when there is no result or latest
        /// event.
        /// </summary>
        private static string GetEvent(MSCaiNiaoTrackLogisticsViewModel.Data data)
        {
            if ((data.Result != null) && (data.Result.LatestEvent != null))
            {
                return data.Result.LatestEvent.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Lists the origin-side events, then the destination-side events, one per line. The copied
        /// field can therefore span several lines.
        /// </summary>
        private string GetEvents(MSCaiNiaoTrackLogisticsViewModel.Data data)
        {
            StringBuilder builder = new StringBuilder();
            if (data.Result != null)
            {
                if (data.Result.FromEventList != null)
                {
                    foreach (LogisticsTrackingResult item in data.Result.FromEventList)
                    {
                        builder.AppendLine(item.ToString());
                    }
                }
                if (data.Result.ToEventList != null)
                {
                    foreach (LogisticsTrackingResult item in data.Result.ToEventList)
                    {
                        builder.AppendLine(item.ToString());
                    }
                }
            }
            return builder.ToString();
        }
        #endregion
        /// <summary>
        /// Builds one email record per qualifying selected row from the buyer info, order IDs,
        /// tracking number, logistics name and latest event. It then opens the modal email view
        /// owned by this window.
        /// </summary>
        private void SendEmail_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelelcted())
            {
                if (!CheckIsContinsAli())
                {
                    MessageBoxHelper.ShowMessage(((ToolButton)sender).Header + AutoTrackError);
                    return;
                }

                var sources = this.GetSelectedItemsAli();
                // The array has the same length and order as sources, so index i pairs each record
                // with its row.
                SendEmailTask.Data[] emailEventDatum = new SendEmailTask.Data[sources.Length];
                for (int i = 0; i < emailEventDatum.Length; ++i)
                {
                    var source = sources[i];

                    emailEventDatum[i] = new SendEmailTask.Data();
                    if (source.Packet != null)
                    {
                        if (source.Packet.ShipOrder != null)
                        {
                            if (source.Packet.ShipOrder.BuyerInfo != null)
                            {
                                emailEventDatum[i].Email = source.Packet.ShipOrder.BuyerInfo.Email;
                                emailEventDatum[i].Name = source.Packet.ShipOrder.BuyerInfo.Name;
                            }
                            if (source.Packet.ShipOrder.MergeFlag && source.Packet.ShipOrder.ChildOrders != null)
                            {
                                // Merged orders use the distinct positive child IDs joined by
                                // commas; children 5, 5, 0 and 7 give "5,7".
                                emailEventDatum[i].OrderIds =
                                    string.Join(",",
                                    (from tmp in source.Packet.ShipOrder.ChildOrders.Where(tmp => tmp.OrderID > 0) select tmp.OrderID).Distinct());
                            }
                            else
                            {
                                emailEventDatum[i].OrderIds = source.Packet.ShipOrder.OrderID.ToString();
                            }
                        }
                        emailEventDatum[i].TrackingNumber = source.Packet.TrackingNumber;
                        if (source.Packet.Logistics != null)
                        {
                            emailEventDatum[i].LogisticsCompany = source.Packet.Logistics.DisplayName;
                        }
                    }
                    if (source.Result != null && source.Result.LatestEvent != null)
                    {
                        emailEventDatum[i].LastEventTime = source.Result.LatestEvent.EventDate;
                        emailEventDatum[i].LastEventMessage = source.Result.LatestEvent.EventDesc;
                    }
                }

                // This flag set is handed to the email view along with the records.
                var parameters = EmailParameters.TrackNumber | EmailParameters.OrderId | EmailParameters.EmailAddress | EmailParameters.LogisticName
                                | EmailParameters.TrackInfomation | EmailParameters.UserName | EmailParameters.LogisticInfo | EmailParameters.CurrentDate;
                var form = new SendEmailTaskView(emailEventDatum, parameters);
                form.Owner = this;
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the email account settings dialog with this window as owner.
        /// </summary>
        private void EmailAccountSet_Click(object sender, RoutedEventArgs e)
        {
            EmailAccountSet.ShowDialog(this);
        }

        /// <summary>
        /// Opens the email template settings dialog with a null first argument and this window as
        /// owner.
        /// </summary>
        private void EmailTemplateSet_Click(object sender, RoutedEventArgs e)
        {
            EmailTemplateSet.ShowDialog(null, this);
        }

        /// <summary>
        /// The hyperlink's Tag carries its row. Rows with a blank PackageCode are refused;
        /// otherwise a non-modal order window opens for the packet.
        /// </summary>
        private void RelevanceOrder_Click(object sender, RoutedEventArgs e)
        {
            var str = (sender as System.Windows.Documents.Hyperlink);
            var viewModel = (str.Tag as MSCaiNiaoTrackLogisticsViewModel.Data);
            if (viewModel != null)
            {
                if (string.IsNullOrWhiteSpace(viewModel.Packet.PackageCode))
                {
                    MessageBoxHelper.ShowMessage("自定义追踪物流信息无法查看订单信息！");
                    return;
                }
                var order = new MessageOrderInfo(viewModel.Packet);
                order.Show();
            }
        }

        /// <summary>
        /// One shared popup serves all rows. When a different row's link is clicked, the popup
        /// closes, takes the new target and rebinds, so it reopens beside the new link.
        /// </summary>
        private void ShowDetails_Click(object sender, RoutedEventArgs e)
        {
            var text = (TextBlock)(((System.Windows.Documents.Hyperlink)sender).Parent);
            if (this.popup.PlacementTarget != text)
            {
                this.popup.IsOpen = false;
                this.popup.PlacementTarget = text;
                this.popup.DataContext = text.DataContext;
            }
            MSCaiNiaoTrackLogisticsViewModel.Data data = text.DataContext as MSCaiNiaoTrackLogisticsViewModel.Data;
            // The packet comes from the TextBlock's Tag, and the tracking result comes from its
            // row.
            this.logisticsInfoView.SelectPacketInfo = (text.Tag as OrderPacketInfo);
            this.logisticsInfoView.DataContext = data.Result;
            if (!this.popup.IsOpen)
            {
                this.popup.IsOpen = true;
            }
        }

        #region 异常标记
        /// <summary>
        /// Exception marks pass isException true together with MarkType.Exception.
        /// </summary>
        private void ExceptionMark_Click(object sender, RoutedEventArgs e)
        {
            this.OnMark(e.OriginalSource, true, MarkType.Exception);
        }

        /// <summary>
        /// Normal marks pass isException false together with MarkType.Normal.
        /// </summary>
        private void NormalMark_Click(object sender, RoutedEventArgs e)
        {
            this.OnMark(e.OriginalSource, false, MarkType.Normal);
        }

        /// <summary>
        /// The clicked menu item's Tag is a MarkItem. The Edit type opens the mark editor and
        /// ignores the selection. Other types need qualifying rows, show the progress bar, and run
        /// the matching add or remove call on a worker thread.
        /// </summary>
        private void OnMark(object originalSource, bool isException, MarkType markType)
        {
            MarkItem mark = (originalSource as FrameworkElement).Tag as MarkItem;
            if (mark.Type == MarkItemType.Edit)
            {
                MarkView.ShowDialog(Window.GetWindow(this), markType);
                return;
            }
            if (CheckIsSelelcted())
            {
                if (!CheckIsContinsAli())
                {
                    MessageBoxHelper.ShowMessage("标记订单不支持自定义追踪的订单");
                    return;
                }

                base.IsShowProgressBar = true;
                // Runs off the UI thread and returns the BLL result paired with the orders. A mark
                // type without a case returns false.
                Func<AliOrder[], MarkItem, bool, object[]> func = delegate(AliOrder[] _items, MarkItem _mark, bool _isException)
                {
                    switch (_mark.Type)
                    {
                        case MarkItemType.Mark:
                            // Adds the mark held by the item's Parent to every given order.
                            return new object[] { this._viewModel.OrderBLL.AddMark(_items, new MemberMark[] { _mark.Parent.Value }), _items };

                        case MarkItemType.Cancel:
                            return new object[] { this._viewModel.OrderBLL.RemoveMark(_items, _mark.Parent.Value), _items };

                        case MarkItemType.CancelAll:
                            // isException is passed through, so only that kind of mark is cleared.
                            return new object[] { this._viewModel.OrderBLL.RemoveAllMark(_items, _isException), _items };
                    }
                    return new object[] { false, _items };
                };
                var packet = GetSelectedItemsAli();
                AliOrder[] orders;
                if (packet == null)
                {
                    orders = null;
                }
                else
                {
                    // Distinct means an order shared by several selected packets is sent once.
                    orders = packet.Select(d => d.Packet.ShipOrder).Distinct().ToArray();
                }
                ThreadProxy.Execute<AliOrder[], MarkItem, bool, object[]>(func, orders, mark, isException, UpdateMarksCallback);
            }
        }
        /// <summary>
        /// Hides the progress bar set in OnMark and shows any error; success shows no message.
        /// </summary>
        private void UpdateMarksCallback(ThreadProxyCallbackResult result)
        {
            base.IsShowProgressBar = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error);
            }
        }
        #endregion
        /// <summary>
        /// Opens the tracking-number dialog. If it is confirmed, the numbers are added to the view
        /// model as Cainiao tracking on a worker thread.
        /// </summary>
        private void CustomTrack_Click(object sender, RoutedEventArgs e)
        {
            InputTrackingNumber trackingNumberWindow = new InputTrackingNumber(7, "仅支持菜鸟追踪");
            bool? showDialog = trackingNumberWindow.ShowDialog();
            bool flag = true;
            // Together the two checks are the same as showDialog == true, so cancelling or closing
            // the dialog does nothing.
            if ((showDialog.GetValueOrDefault() == flag) & showDialog.HasValue)
            {
                this._viewModel.IsWaitting = true;
                // The callback only clears IsWaitting; the result is not inspected and no message
                // is shown.
                ThreadProxy.Execute<string[], LogisticsType>(this._viewModel.AddAutoDefine, trackingNumberWindow.TrackingNumbers, LogisticsType.Cainiao, delegate(ThreadProxyCallbackResult result)
                {
                    this._viewModel.IsWaitting = false;
                });
            }
        }

    }
}

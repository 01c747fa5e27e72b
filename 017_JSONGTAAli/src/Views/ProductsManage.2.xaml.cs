/*
 * Partial code-behind for the product management view, covering toolbar actions for marks, Excel
 * export and import, templates, regional pricing and copying products to other shops. Most
 * handlers log a usage entry through FunctionRecord and then either open a dialog, call the view
 * model, or hand work to ThreadProxy.Execute or TaskEngine.AddTask so it runs off the UI thread.
 * Each background call is paired with a callback that clears the view model's loading state and
 * reports errors. Export depends on template XML files in the shop's ExcelTemplates\Product
 * folder. GetExcelTemplate lists those files, SetTemplate copies their column settings into the
 * export sheets, and Excel_fresh or ExportExcel writes the selected products out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.BatchEdit;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Tasks;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Utilities;
using JSON.GTA.Excel;
using JSON.GTA.Entity;
using JSON.GTA.DAL;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using Newtonsoft.Json;
using Microsoft.Win32;
using JSON.GTA.BLL;
using JSON.Libraries.ExcelTemplate;
using System.Xml;


namespace JSON.GTA.Ali.Views
{
    using Entity;
    

    /// <summary>
    /// ProductsManage.xaml 的交互逻辑
    /// </summary>
    public partial class ProductsManage
    {
        /// <summary>
        /// 获取产品明细
        /// </summary>
        /// <returns></returns>
        private AliProductItem[] GetDetail(AliProductItem[] products)
        {
            // Builds the result by copying the input in order. After each item it updates the wait
            // message with the share done so far. For 4 products the message shows 25.00, 50.00,
            // 75.00 and then 100.00. count is a double so the division is not truncated to zero.
            List<AliProductItem> list = new List<AliProductItem>();
            double count = 1;
            _viewModel.ProductBLL.IsLoadingData = true;
            foreach (var item in products)
            {
                var percent = count / products.Length * 100;
                count++;
                _viewModel.ProductBLL.WaitMessage = string.Format("正在从速卖通加载数据{0}%", percent.ToString("0.00"));
                list.Add(item);
            }
            return list.ToArray();
        }
        /// <summary>
        /// 查询产品明细回调
        /// </summary>
        /// <param name="obj"></param>
        private void GetDetailCallback(ThreadProxyCallbackResult obj)
        {
            // The loading state is cleared before the error check, so the busy indicator goes away
            // whether or not the work failed.
            _viewModel.ProductBLL.IsLoadingData = false;
            _viewModel.ProductBLL.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                return;
            }
            // A null or empty result is ignored and no export task is queued.
            var products = obj.Result as AliProductItem[];


            if (products != null && products.Length > 0)
            {
                // Queues the export as a task that reuses the _template and _fileName fields.
                // Those fields must already hold the template and the target path when this
                // callback runs.
                TaskEngine.AddTask(new GTATask("执行导出产品信息...", new Action<TemplateInfo, string, AliProductItem[], GTATask>(ExportExcel<AliProductItem>), true, true, _template, _fileName, products));
            }
        }
        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="templateInfo">模板</param>
        /// <param name="fileName">文件名</param>
        /// <param name="datas">数据</param>
        /// <param name="task">任务</param>
        public void ExportExcel<T>(TemplateInfo templateInfo, string fileName, IList<T> datas, GTATask task = null)
        {
            // Any existing file at the target path is deleted first, so the export replaces it
            // instead of adding to it.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            // The namespace list from GetNamespaces is passed to the template exporter together
            // with the file name, template and data.
            ExcelTemplates.Export<T>(fileName, templateInfo, datas, GetNamespaces());
            // task is optional. Without a task the export runs the same way and only the title
            // update is skipped.
            if (task != null)
            {
                task.Title = "导出产品信息完成";
            }
        }

        private IList<string> GetNamespaces()
        {
            // Builds a new four-entry list on every call, so the exporter never shares one list
            // between calls.
            List<string> result = new List<string>();

            result.Add("JSON.GTA");
            result.Add("JSON.Libraries.ExcelTemplate");
            result.Add("System");
            result.Add("System.Text");
            return result;
        }

        private void ExportExcelCallBack(ThreadProxyCallbackResult result)
        {
            // A null result is ignored. Otherwise the handler shows either the error text or a
            // success message.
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


        /// <summary>
        /// 标记单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductMarks_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's Tag carries the MarkItem. If the Tag is not a MarkItem, a null
            // reaches OnMark.
            var item = (e.OriginalSource as FrameworkElement).Tag as MarkItem;
            OnMark(item);
        }

        /// <summary>
        /// 标记
        /// </summary>
        /// <param name="mark"></param>
        private void OnMark(MarkItem mark)
        {
            // Edit only opens the mark editor dialog and returns. It does not need a product
            // selection, unlike the other mark types.
            if (mark.Type == MarkItemType.Edit)
            {
                MarkView.ShowDialog(Window.GetWindow(this), MarkType.ProductMark);
                return;
            }


            // The remaining mark types need at least one selected product. The work runs on a
            // background thread, and its object[] result of {operation result, items} goes to
            // UpdateMarksCallback.
            if (_viewModel.CheckIsSelected())
            {
                _viewModel.ProductBLL.IsLoadingData = true;
                _viewModel.ProductBLL.WaitMessage = lang.WaitingUpdateMarkMessage;
                ThreadProxy.Execute(new Func<AliProductItem[], MarkItem, object[]>((_items, _mark) =>
                {
                    #region 添加标记
                    // Adding a mark first updates local data through AddMark and then sends the
                    // same mark id to the remote service. Ids that the service reports as failed
                    // are listed in one message. Parent is a nullable and its .Value throws if it
                    // holds no value.
                    if (_mark.Type == MarkItemType.Mark)
                    {
                        FunctionRecord.Current.Record(GtaFunctions.AddProdudtMark);
                        object[] _result = new object[] { _viewModel.ProductBLL.AddMark(_items, _mark.Parent.Value), _items };
                        if (_result != null && _result.Any())
                        {
                            var errorIds = _viewModel.ProductBLL.AddMarkService(_items, new[] { _mark.Parent.Value });
                            if (errorIds != null && errorIds.Any())
                            {
                                MessageBoxHelper.ShowMessage("部分产品上传添加产品标记信息失败，产品Ids如下:" + String.Join(",", errorIds));
                            }
                        }
                        return _result;
                    }
                    #endregion

                    #region 取消标记
                    else if (_mark.Type == MarkItemType.Cancel)
                    {
                        // RemoveMark fills tmpDic through its out parameter with the marks it
                        // removed for each product id. DeleteMarkService then uses that map to
                        // delete the same marks remotely.
                        FunctionRecord.Current.Record(GtaFunctions.RemoveProductMark);

                        Dictionary<long, IList<MemberMark>> tmpDic = new Dictionary<long, IList<MemberMark>>();
                        object[] _result = new object[] { _viewModel.ProductBLL.RemoveMark(_items, _mark.Parent.Value, out tmpDic), _items };
                        if (_result != null && _result.Any())
                        {
                            var errorIds = _viewModel.ProductBLL.DeleteMarkService(tmpDic);
                            if (errorIds != null && errorIds.Any())
                            {
                                MessageBoxHelper.ShowMessage("部分产品上传取消产品标记信息失败，产品Ids如下:" + String.Join(",", errorIds));
                            }
                        }
                        return _result;
                    }
                    #endregion

                    #region 去除全部标记
                    else if (_mark.Type == MarkItemType.CancelAll)
                    {
                        FunctionRecord.Current.Record(GtaFunctions.RemoveAllProductMark);

                        // Same flow as a single removal, except RemoveAllMark collects every mark
                        // of each item into itemMap before the remote delete.
                        Dictionary<long, IList<MemberMark>> itemMap = new Dictionary<long, IList<MemberMark>>();

                        object[] _result = new object[] { _viewModel.ProductBLL.RemoveAllMark(_items, out itemMap), _items };
                        if (_result != null && _result.Any())
                        {
                            var errorIds = _viewModel.ProductBLL.DeleteMarkService(itemMap);
                            if (errorIds != null && errorIds.Any())
                            {
                                MessageBoxHelper.ShowMessage("部分产品上传取消产品标记信息失败，产品Ids如下:" + String.Join(",", errorIds));
                            }
                        }
                        return _result;
                    }
                    #endregion

                    // Any other mark type changes nothing and returns false with the items, so the
                    // callback still runs.
                    return new object[] { false, _items };
                }), _viewModel.GetSelectedItems(), mark, UpdateMarksCallback);
            }
        }

        /// <summary>
        /// 标记操作
        /// </summary>
        /// <param name="mark"></param>
        private void OnMark(MemberMark mark)
        {

            // Overload for a MemberMark: it applies ModifyMark to the selected items on a
            // background thread and reports back through the same callback as the MarkItem
            // overload.
            if (_viewModel.CheckIsSelected())
            {
                _viewModel.ProductBLL.IsLoadingData = true;
                _viewModel.ProductBLL.WaitMessage = lang.WaitingUpdateMarkMessage;
                ThreadProxy.Execute(new Func<AliProductItem[], MemberMark, object[]>((_items, _mark) =>
                {
                    
                    return new object[] { _viewModel.ProductBLL.ModifyMark(_items, _mark), _items };
                }), _viewModel.GetSelectedItems(), mark, UpdateMarksCallback);
            }
        }
        private void UpdateMarksCallback(ThreadProxyCallbackResult result)
        {

            // On error the message is shown and the method returns before the selection reset. On
            // success the selection is reset and the loading flag is cleared.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            productControl.ResetSelectItem();
            _viewModel.ProductBLL.IsLoadingData = false;

        }

        /// <summary>
        /// 单击营销模块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MarketingModule_Click(object sender, RoutedEventArgs e)
        {
            // Opening the marketing module requires the current shop to be authorized. Otherwise
            // the user is told to authorize first.
            if (!AppContext.CurrentShop.Authrized)
            {
                MessageBoxHelper.ShowMessage("您未授权使用当前店铺，请授权之后再操作！");
                return;
            }
            FunctionRecord.Current.Record(GtaFunctions.OpenTheMarketingModuleForTheProductFormExcel);
            // The module is opened as a modal dialog owned by the window that hosts this view, so
            // it stays on top of that window.
            MarketingModule module = new MarketingModule(true);
            module.Owner = Window.GetWindow(this);
            module.ShowDialog();
        }

        /// <summary>
        /// 跳转到自动刊登
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoOnlineAeProdcut_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl("http://auto.listing-tools.example");
        }

        /// <summary>
        /// 下载全部产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadALL_Click(object sender, RoutedEventArgs e)
        {
            // The download only starts after the user confirms. It then runs as a queued
            // background task whose title names the current shop.
            if (MessageBoxHelper.Confirm(lang.ConfirmDownloadSelectMessage))
            {
                FunctionRecord.Current.Record(GtaFunctions.DownloadProductOfTheStore);
                TaskEngine.AddTask(new GTATask(string.Format(Lang.SyncAllProducts, _viewModel.CurrentShop), new Action<bool, ProductOnlineState?, AliProductGroup, GTATask>(_viewModel.ProductBLL.DownloadAll), true, true, true, null, null));
            }
        }
        //模板维护
        private void Template_Click(object sender, RoutedEventArgs e)
        {
            // Fresh sheet definitions are passed to the template editor. Product templates live as
            // XML files under the shop's ExcelTemplates\Product folder.
            var sheets = new OrderExportBLL().GetSheets_product();
            string path = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates", "Product");
            ExprotExcelTemplateView exportTemplateView = new ExprotExcelTemplateView(ShopType.Ali, path, "*.xml", sheets, true);
            exportTemplateView.Owner = Window.GetWindow(this);
            exportTemplateView.ShowDialog();
            // Exports the selected products only when something is selected and the editor was
            // closed with SaveAndExport.
            if (CheckIsSelectProducts() && exportTemplateView.btSelect == "SaveAndExport")
            {
                AliProductItem[] products = productList.SelectedItems.Cast<AliProductItem>().ToArray();
                _viewModel.Excel_fresh(sheets, products);
            }
            // The template list is reloaded afterwards, so templates saved or deleted in the
            // editor show up in the export menu.
            GetExcelTemplate();
        }

        private bool CheckIsSelectProducts()
        {
            // Returns false after showing the no-selection message. Callers use this as a guard
            // before acting on productList.SelectedItems.
            if (!productList.IsSelected)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return false;
            }
            return true;
        }

        //读取文件模板
        public void GetExcelTemplate()
        {
            //查询导出文件模板，如果没有则手动创建文件夹
            string file = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates", "Product");
            // Creates the folder if it is missing, so a shop without templates gets an empty list
            // instead of an exception.
            if (!Directory.Exists(file))
            {
                Directory.CreateDirectory(file);
            }

            DirectoryInfo myDir = new DirectoryInfo(file);
            // Only .xml files directly in the folder are read. Subfolders are ignored.
            FileInfo[] info = myDir.GetFiles("*.xml", SearchOption.TopDirectoryOnly);
            // Each call assigns a new collection rather than clearing the old one, so the bound
            // menu sees a full replacement.
            _viewModel.ExportSheet = new ObservableCollection<GTA.Entity.ExcelTemplateInfo>();
            foreach (FileInfo fi in info)
            {
                // The display name is the file name with ".xml" removed, for example "Basic.xml"
                // becomes "Basic". Replace removes every occurrence of the text, not just the
                // extension.
                _viewModel.ExportSheet.Add(new GTA.Entity.ExcelTemplateInfo(fi.Name.Replace(".xml", ""), 1, null));
            }
        }

        /// <summary>
        /// 根据模板批量导出产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportExcel2_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's header is the template name, and the matching file is that name
            // plus ".xml" in the product template folder.
            string title = ((ToolButton)sender).Header.ToString();
            string name = Path.Combine(Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates", "Product"), title + ".xml");
            var sheets = new OrderExportBLL().GetSheets_product();
            // SetTemplate loads the saved column settings into the fresh sheets before any check
            // on selected columns.
            SetTemplate(sheets, name);

            //是否有流量数据导出
            bool flow = sheets[0].SelectedColumns.Select(o => o.Id).Intersect(daochu).Any();
            // Traffic columns need fresh data before export. The confirm message estimates 0.7
            // seconds per selected product, so 10 products are shown as 7 seconds.
            if (flow)
            {
                if (MessageBoxHelper.Confirm($"导出流量数据需要先进行刷新，预计耗时 {productList.SelectedItems.Count() * 0.7} 秒"))
                {
                    AliProductItem[] products = productList.SelectedItems.Cast<AliProductItem>().ToArray();
                    _viewModel.ProductBLL.IsLoadingData = true;
                    // The traffic update runs on a background thread with the sheets and products,
                    // and DeleteTemplateCallback is called when it finishes.
                    ThreadProxy.Execute(new Action<ExportSheet[], AliProductItem[], bool>(UpdateTraffic), sheets, products, false, DeleteTemplateCallback);
                }
            }
            else
            {
                // Without traffic columns, the selected products are exported right away with the
                // template settings.
                var items = productList.SelectedItems.Cast<AliProductItem>().ToArray();
                _viewModel.Excel_fresh(sheets, items);
            }
        }

        /// <summary>
        /// 设置为本地文件中的模板
        /// </summary>
        public void SetTemplate(ExportSheet[] sheets, string name)
        {
            // If the file does not exist, the sheets are left unchanged.
            if (File.Exists(name))
            {
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, loading does not fetch external resources such as referenced
                // DTDs or entities.
                xDoc.XmlResolver = null;
                xDoc.Load(name);
                XmlNodeList xList = xDoc.GetElementsByTagName("Sheet");

                foreach (XmlNode xn in xList)
                {
                    XmlAttributeCollection attrs = xn.Attributes;
                    //iterate over all Column elements
                    foreach (XmlNode ChildNode in xn.ChildNodes)
                    {
                        // Column attributes are read by position, not by name. In order they are:
                        // id, title, tooltip, format, width, horizontal alignment, vertical
                        // alignment and wrap text. A file with fewer or reordered attributes fails
                        // or fills the wrong fields.
                        XmlAttributeCollection attrs1 = ChildNode.Attributes;
                        //iterate over all existing columns in sheets...
                        foreach (var item in sheets[0].Columns)
                        {
                            //find matching columns...
                            if (item.Id == Int32.Parse(attrs1[0].Value))
                            {
                                // Only columns of the first sheet whose Id equals the saved id are
                                // updated, and they are marked selected. Columns not found in the
                                // file keep their current settings.
                                item.Title = attrs1[1].Value;
                                item.Tooltip = attrs1[2].Value;
                                item.Format = attrs1[3].Value;
                                item.Width = Int32.Parse(attrs1[4].Value);
                                // The row height comes from the third attribute of the enclosing
                                // Sheet element, not from the column. Every matched column in that
                                // sheet gets the same height.
                                item.Height = Int32.Parse(attrs[2].Value);
                                // The alignment values are parsed by enum name, so they must match
                                // the NPOI HorizontalAlignment and VerticalAlignment member names
                                // exactly.
                                item.Alignment = (NPOI.SS.UserModel.HorizontalAlignment)Enum.Parse(typeof(NPOI.SS.UserModel.HorizontalAlignment), attrs1[5].Value);
                                item.VerticalAlignment = (NPOI.SS.UserModel.VerticalAlignment)Enum.Parse(typeof(NPOI.SS.UserModel.VerticalAlignment), attrs1[6].Value);
                                item.WrapText = Boolean.Parse(attrs1[7].Value);
                                item.IsSelected = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 从Excel导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewExcelToLead_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ImportFromdataPackage);
            // Warns before picking a file that only files in the newer export format are
            // supported, and that the import can change existing local products but cannot add new
            // ones.
            MessageBoxHelper.ShowMessage("该导入excel仅支持助手上导出的excel(新版)格式，并且只能修改本地数据不能新增产品，如需要新增产品请用-数据包");
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = "*.csv;*.xls;*.xlsx";
            dialog.Filter = "Excel (*.csv;*.xlsx)|*.csv;*.xlsx";
            dialog.Multiselect = false;
            if (dialog.ShowDialog() == true)
            {
                // The file is imported for the current shop. The filter allows only .csv and .xlsx
                // files.
                ProductDataPacket.Import(dialog.FileName, _viewModel.CurrentShop);
            }
        }

        /// <summary>
        /// 单击销管家绑定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlibabaLogin_Click(object sender, RoutedEventArgs e)
        {
            // Opens the shop manager as a modal dialog.
            FunctionRecord.Current.Record(GtaFunctions.OPenWeavingAliExpressManager);
            JSON.GTA.CaptureData.AlibabaShopManager shopManager = new JSON.GTA.CaptureData.AlibabaShopManager();
            shopManager.ShowDialog();
        }

        private void Capture1688_Click(object sender, RoutedEventArgs e)
        {
            // Opens the capture window as a modal dialog with no owner set.
            FunctionRecord.Current.Record(GtaFunctions.Capture_1688);
            JSON.GTA.CaptureData.CaptureCnAlibaba view = new JSON.GTA.CaptureData.CaptureCnAlibaba();
            view.ShowDialog();
        }

        /// <summary>
        /// 单击 从该店铺导入产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportProduct_Click(object sender, RoutedEventArgs e)
        {
            // Passes the current shop and the ImportProduct mode to MutualShop. Show is non-modal,
            // so this view stays usable while it is open.
            FunctionRecord.Current.Record(GtaFunctions.ImportStoreProducts);
            JSON.GTA.PMS.View.MutualShop view = new JSON.GTA.PMS.View.MutualShop(_viewModel.CurrentShop, ProductImport.ImportProduct);
            view.Show();
        }

        /// <summary>
        /// 刷新供应信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshProductSupplyState_Click(object sender, RoutedEventArgs e)
        {
            // The refresh itself is handled by the view model.
            FunctionRecord.Current.Record(GtaFunctions.RefreshTheProductAvailabilityStatus);
            _viewModel.RefreshProductSupplyState();
        }

        /// <summary>
        /// 批量修复属性值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BatchRepair_Click(object sender, RoutedEventArgs e)
        {
            // The usage record is written before the selection check, so it is logged even when
            // nothing is selected.
            FunctionRecord.Current.Record(GtaFunctions.BatchRepairTheAttribute);
            if (CheckIsSelectProducts())
            {
                BatchRepairAttr view = new BatchRepairAttr(productList.SelectedItems.Cast<AliProductItem>().ToArray(), AppContext.CurrentShop);
                view.ShowDialog();
            }
        }

        /// <summary>
        /// 替换禁限词
        /// </summary>
        private void BannedWord_Click(object sender, RoutedEventArgs e)
        {
            // Here the usage record is written only after a selection exists, and the replacement
            // runs through the view model.
            if (CheckIsSelectProducts())
            {
                FunctionRecord.Current.Record(GtaFunctions.BatchReplaceProhibitedWords);
                _viewModel.BatchBannedWord();
            }
        }

        private void Publish_Click(object sender, EventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Upload);
            // A menu item tagged "More" starts a batch publish. Any other tag, or no tag,
            // publishes normally.
            bool IsBatch = (sender as MenuItem).Tag?.ToString() == "More";
            Publish(IsBatch);
        }
        //批量修改SKU变种价格
        private void BatchSkuAttrPrice_Click(object sender, RoutedEventArgs e)
        {
            // Both SKU handlers open the shared batch edit with a localized key that picks the
            // field to edit.
            FunctionRecord.Current.Record(GtaFunctions.BatchModifytTheSkuVariationPrice);
            BatchEdit(JSON.GTA.Ali.BatchEdit.lang.BatchSkuAttrPrice);
        }

        private void BatchSkuAttrQuantity_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BatchModifytTheSkuVariationStock);
            BatchEdit(JSON.GTA.Ali.BatchEdit.lang.BatchSkuAttrQuantity);
        }

        private void ExportRegionalPricing_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ExportRegionalPricing);
            // Builds the sheet in code instead of using a template. It has 11 fixed columns plus
            // one column per supported country, titled with the country's Chinese name. With 3
            // supported countries the sheet has 14 columns.
            if (productList.CheckIsSelected())
            {
                try
                {
                    AliProductItem[] pros = productList.SelectedItems.Cast<AliProductItem>().ToArray();
                    var national = NationalQuoteConfigurationSettings.Current.SupportCountries;
                    List<ExportColumn> columnList = new List<ExportColumn>();
                    columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = "本地序号（必须）", IsSelected = true });
                    columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = "线上ID", IsSelected = true });
                    columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = "运费模板(不支持修改)", IsSelected = true });
                    // Columns tagged ChildType.Sku appear at the SKU level. The three columns
                    // before this one appear at the product level.
                    columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = "规格属性ID（有规格属性则必填）", ChildObj = ChildType.Sku, IsSelected = true });
                    columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = "规格1", IsSelected = true, ChildObj = ChildType.Sku });
                    columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = "规格2", IsSelected = true, ChildObj = ChildType.Sku });
                    columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = "规格3", IsSelected = true, ChildObj = ChildType.Sku });
                    columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = "规格4", IsSelected = true, ChildObj = ChildType.Sku });
                    columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = "规格5", IsSelected = true, ChildObj = ChildType.Sku });
                    columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = "SKU", IsSelected = true, ChildObj = ChildType.Sku });
                    columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = "售价", IsSelected = true, ChildObj = ChildType.Sku });
                    for (int i = 0; i < national.Count; i++)
                    {
                        columnList.Add(new ExportColumn(ExcelColumnType.String) { Title = CountryCodeBll.EnsureInstance()[national[i]].CnName, IsSelected = true, ChildObj = ChildType.Sku });
                    }

                    // Exports one sheet with the DefaultTrackProduct source and passes 1 as the
                    // extra argument to Excel_fresh. Any exception while building the sheet is
                    // shown as a message.
                    _viewModel.Excel_fresh(new ExportSheet[1] { new ExportSheet(ExportDataSource.DefaultTrackProduct, columnList.ToArray()) }, pros, 1);

                }
                catch (Exception r)
                {
                    MessageBoxHelper.ShowMessage(r.Message);
                }
            }
        }

        /// <summary>
        ///批量导入区域溢价
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToLeadRegionalPricing_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ExportRegionalPricing);
            // The options dialog must be confirmed first. Its index value is passed to Import with
            // the chosen file.
            RegionalPricingOptions options = new RegionalPricingOptions();
            if ((bool)options.ShowDialog())
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.DefaultExt = "*.csv;*.xls;*.xlsx";
                dialog.Filter = "Excel (*.csv;*.xlsx)|*.csv;*.xlsx";
                dialog.Multiselect = false;
                if (dialog.ShowDialog() == true)
                {
                    RegionalPricingDataPacket model = new RegionalPricingDataPacket();
                    // CanImprot is checked before importing. If it fails, the user is told the
                    // package is unsupported or the file is in use.
                    if (model.CanImprot(dialog.FileName))
                        model.Import(dialog.FileName, _viewModel.CurrentShop, options.index);
                    else
                        UserInterfaceFactory.Message.ShowMessage("暂不支持该数据包或数据文件正在使用！");
                }
            }

        }


        /// <summary>
        /// 批量下载标记
        /// </summary>
        private void MarkDownload_Click(object sender, RoutedEventArgs e)
        {
            // The download of marks is handled by the view model.
            FunctionRecord.Current.Record(GtaFunctions.BatchDownloadTags);
            _viewModel.DownloadProductMarks();
        }

        private void ExportToShop_Click(object sender, RoutedEventArgs e)
        {
            if (productList.CheckIsSelected())
            {
                FunctionRecord.Current.Record(GtaFunctions.ExportSelectedProductsToOtherStores);
                ImportSelectShop view = new ImportSelectShop(_viewModel.CurrentShop);
                // Continues only if the dialog was confirmed and at least one shop was chosen.
                if ((bool)view.ShowDialog() && view.SelectShops.Any())
                {
                    // The first chosen shop's type decides the path for all chosen shops. Ali
                    // targets are saved directly through the view model. Other targets go through
                    // a queued import task.
                    if (view.SelectShops.FirstOrDefault().ShopType == ShopType.Ali)
                    {
                        _viewModel.SaveProductToOtherShop(view.SelectShops, productList.SelectedItems);
                    }
                    else
                    {
                        // improtTask is always run on the UI thread. If this code runs elsewhere,
                        // the call is marshalled through the dispatcher with Invoke.
                        if (Application.Current.IsUIThread())
                        {
                            improtTask(view.SelectShops, productList.SelectedItems, view.IsDirectImport);
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action<List<OnlineShop>, AliProductItem[], bool>(improtTask), view.SelectShops, productList.SelectedItems, view.IsDirectImport);
                        }

                    }
                }
            }
        }

        private void improtTask(List<OnlineShop> importSelectShops, AliProductItem[] items, bool isDirectImport)
        {
            // Queues the import method as a background task with the chosen shops, the items and
            // the direct-import flag.
            TaskEngine.AddTask(new GTATask("导出选中产品至其他店铺...", new Action<List<OnlineShop>, AliProductItem[], bool, GTATask>(import), true, false, importSelectShops, items, isDirectImport));
        }
    }
}

/*
 * Implements the export-menu, batch-update and logistics actions of the order management page. The
 * export menu is built from the XML templates in the shop's "MSExcelTemplates" folder, followed by
 * fixed entries and a submenu of the older templates; every entry is wired to ExportExcel2_Click,
 * which tells them apart by the ExcelTemplateInfo passed as CommandParameter. Most actions first
 * check the selection with CheckIsSelectOrders and CheckOrderIsNotArchive, then work on
 * NotArchiveOrder. Long work runs through ThreadProxy.Execute with a callback that runs when it
 * finishes. The actions share the busy flag and text held in _msOrderBLL.IsWaiting and
 * WaitMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.CustomControls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Caching;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using ExcelMappingColumn = JSON.GTA.Entity.ExcelMappingColumn;
using MessageBox = JSON.GTA.ControlLibrary.MessageBoxHelper;
using JSON.Libraries.ExcelTemplate;
using JSON.GTA.Excel;

namespace JSON.GTA.Ali.Views
{
    public partial class MSOrderManage : Page
    {

        /// <summary>
        /// 导出模板
        /// </summary>
        public void GetExcelTemplate()
        {
            // The menu is rebuilt from scratch on each call, so the items are cleared first to
            // avoid duplicates.
            exportToolButton.Items.Clear();

            // The folder must exist, because DirectoryInfo.GetFiles throws when the directory is
            // missing; only the top level is searched.
            DirectoryInfo driTemplate = new DirectoryInfo(Path.Combine(AppContext.CurrentShop.PlatformPath, "MSExcelTemplates"));     
            FileInfo[] files = driTemplate.GetFiles("*.xml", SearchOption.TopDirectoryOnly);

            // ExportSheet is reset to a new empty collection each time the menu is rebuilt.
            _msOrderBLL.ExportSheet = new ObservableCollection<ExcelTemplateInfo>();
            foreach (FileInfo file in files)
            {                
                // The menu header is the file name with ".xml" removed, so "Orders.xml" becomes
                // "Orders"; file-based templates get 0 as the second argument, while the built-in
                // entries below get 1.
                var ew = new ExcelTemplateInfo(file.Name.Replace(".xml", ""), 0);

                var exportToolWorkflow = new ToolButton
                {
                    Header = ew.TemplateName,
                    CommandParameter = ew
                };

                exportToolWorkflow.Click += ExportExcel2_Click;
                exportToolButton.Items.Add(exportToolWorkflow);              
            }

            // A separator after the file-based entries is added only when
            // IsEmptyAndGreaterThanZero holds for the file array.
            if (files.IsEmptyAndGreaterThanZero())
            {
                exportToolButton.Items.Add(new Separator());
            }

            //自定义导出
            ToolButton customExportToolWorkflow = new ToolButton
            {
                Header = "自定义导出",
                CommandParameter = new ExcelTemplateInfo("自定义导出", 1)
            };

            customExportToolWorkflow.Click += ExportExcel2_Click;
            exportToolButton.Items.Add(customExportToolWorkflow);

            ToolButton manageTemplateToolWorkflow = new ToolButton
            {
                Header = "模板管理",
                FontWeight = FontWeights.Bold,
                CommandParameter = new ExcelTemplateInfo("模板管理", 1)
            };

            manageTemplateToolWorkflow.Click += ExportExcel2_Click;
            exportToolButton.Items.Add(manageTemplateToolWorkflow);
            exportToolButton.Items.Add(new Separator());

            ToolButton oldExportExcel = new ToolButton
            {
                Header = "导出(旧版)",
                CommandParameter = new ExcelTemplateInfo("导出(旧版)", 1)
            };
            oldExportExcel.Click += ExportExcel2_Click;

            // The legacy submenu passes each template object from MSExcelTemplates itself as
            // CommandParameter, rather than a new ExcelTemplateInfo.
            foreach (var temp in OrderExcelTemplateBLL.Current.MSExcelTemplates)
            {
                ToolButton toolWorkflow = new ToolButton
                {
                    Header = temp.TemplateName,
                    CommandParameter = temp
                };
                toolWorkflow.Click += ExportExcel2_Click;
                oldExportExcel.Items.Add(toolWorkflow);
            }
            exportToolButton.Items.Add(oldExportExcel);
        }

        /// <summary>
        /// 导出模板
        /// </summary>
        /// <param name="sheets"></param>
        /// <param name="name"></param>
        public void ExportTemplate(ExportSheet[] sheets, string name, bool isNew = false)
        {
            string filePath;
            // The filter offers .xlsx and .xls; "name" is used as the suggested file name, and
            // nothing happens if the dialog is cancelled.
            if (MessageBox.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out filePath, name))
            {
                // The selection is read here on the UI thread, before the work moves to the
                // background.
                var selectItems = GetSelectedItems();

                _msOrderBLL.IsWaiting = true;
                _msOrderBLL.WaitMessage = "正在导出Excel……";
                // IsConfig is passed as a snapshot array taken at call time, so it holds whatever
                // the last GetIsConfig call stored.
                ThreadProxy.Execute(new OrderExportBLL().Export, sheets, filePath, selectItems, isNew, _msOrderBLL.IossTaxs,IsConfig.ToArray(), (result) =>
                {
                    // The busy flag is cleared before checking the result, so it is reset on both
                    // success and error.
                    _msOrderBLL.IsWaiting = false;
                    if (result.HasError)
                    {
                        MessageBox.ShowMessage(result.Error.ToString());
                        return;
                    }

                    MessageBox.ShowMessage("导出成功。");
                });
            }
        }

        /// <summary>
        /// 获取设置
        /// </summary>
        /// <param name="name"></param>
        private void GetIsConfig(string name)
        {
            // IsConfig is replaced with a new list each time, so it ends with at most one value:
            // the IsCoale attribute, or nothing when that attribute is blank or absent.
            IsConfig = new List<string>();
            var xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.Load(name);
            // ChildNodes[1] is the second top-level node; in a file that begins with an XML
            // declaration, that node is the root element.
            var p = xmlDoc.ChildNodes[1].GetAttributeValue("IsCoale");
            if (!string.IsNullOrWhiteSpace(p))
                IsConfig.Add(p);
        }


        private void ImportExcelOld()
        {
            // The answer decides whether same-named templates in the target folder are overwritten
            // or copied under a "_副本" name.
            if (MessageBoxHelper.ConfirmYesNo("导入", "<font color='red'><b>若模板名称相同是否覆盖?</b></font>"))
                CopyExcelOld(true);
            else
                CopyExcelOld(false);
            // After the copy, ExportOrder is called with an empty-named ExcelTemplateInfo of type
            // 1.
            ExportOrder(new ExcelTemplateInfo(string.Empty, 1));
        }

        /// <summary>
        /// 复制文件夹
        /// </summary>
        private void CopyExcelOld(bool isCover = false)
        {
            #region 复制文件
            // Files are copied from the shop's "ExcelTemplates" folder into "MsExcelTemplates".
            // Both folders must exist, because Directory.GetFiles throws otherwise.
            string currentTempDir = Path.Combine(AppContext.CurrentShop.PlatformPath, "ExcelTemplates");
            string targetTempDir = Path.Combine(AppContext.CurrentShop.PlatformPath, "MsExcelTemplates");
            string[] tempPaths = Directory.GetFiles(currentTempDir);

            string[] targetTempPaths = Directory.GetFiles(targetTempDir);

            if (tempPaths != null && tempPaths.Any())
                foreach (var tempPath in tempPaths)
                {
                    // Any path containing ".config" is skipped; every other file is copied.
                    if (!tempPath.Contains(".config"))
                    {
                        // The target path comes from replacing "ExcelTemplates" in the full source
                        // path, and it counts as existing only when it exactly matches a path
                        // already listed in the target folder.
                        if (targetTempPaths != null && targetTempPaths.Any() && targetTempPaths.Count(s => s == tempPath.Replace("ExcelTemplates", "MsExcelTemplates")) > 0)//存在
                        {
                            // With overwrite on, the existing target is replaced. Otherwise "_副本"
                            // is inserted before the extension, so "A.xml" becomes "A_副本.xml" and
                            // "A.xlsx" becomes "A_副本.xlsx"; an earlier copy with that name is
                            // overwritten, because !isCover is true here.
                            if (isCover)
                                File.Copy(tempPath, tempPath.Replace("ExcelTemplates", "MsExcelTemplates"), isCover);
                            else
                                File.Copy(tempPath, tempPath.Replace("ExcelTemplates", "MsExcelTemplates").Replace(".xls", "_副本.xls").Replace(".ini", "_副本.ini").Replace(".xml", "_副本.xml"), !isCover);
                        }
                        else
                            File.Copy(tempPath, tempPath.Replace("ExcelTemplates", "MsExcelTemplates"));
                    }
                }
            #endregion
        }

        /// <summary>
        /// 编辑订单筛选规则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EditFilterRule_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PMS_13184);
            // The current selection's Id is saved (0 when nothing is selected) so it can be looked
            // up again after the dialog closes.
            var id = _msOrderBLL.SelectFilterItem == null ? 0 : _msOrderBLL.SelectFilterItem.Id;
            var filter = ((System.Windows.Documents.Hyperlink)sender).Tag as OrderFilterModel;
            // Only a non-null, non-combined filter opens the single-rule editor; a null Tag or a
            // combined filter goes to the combined editor.
            if (filter != null && !filter.IsCombination)
            {
                var window = new OrderFilterEdit(ShopType.Ali, filter);
                window.ShowDialog();
            }
            else
            {
                var window = new OrderFilterCombinedEdit(ShopType.Ali, filter);
                window.ShowDialog();
            }
            // The selection is reset to the filter with the saved Id in the current Filters list;
            // it becomes null if no filter has that Id.
            _msOrderBLL.SelectFilterItem = _msOrderBLL.FilterBLL.Filters.FirstOrDefault(m => m.Id == id);
        }

        /// <summary>
        /// 添加订单筛选规则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AddFilterRule_Click(object sender, RoutedEventArgs e)
        {
            // Passing null opens the editor to create a new rule.
            var window = new OrderFilterEdit(ShopType.Ali, null);
            window.ShowDialog();
        }


        void BatchSkuStock_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PMS_12596);
            BatchSkuStock instance = null;
            // Any BatchSkuStock window belonging to another shop is discarded (instance set back
            // to null), so only a window for the current shop is reused.
            foreach (Window window in Application.Current.Windows)
            {
                if (window is BatchSkuStock)
                {
                    instance = (BatchSkuStock)window;
                    if (instance.OwnerShop == AppContext.CurrentShop)
                        break;
                    instance = null;
                }
            }
            // A reused window only gets the current shop list; a new window is created with the
            // current shop and that list.
            if (instance == null)
            {
                instance = new BatchSkuStock(AppContext.CurrentShop, _msOrderBLL.Shops);
            }
            else
            {
                instance.SetShops(_msOrderBLL.Shops);
            }
            // Show plus Activate opens the window without blocking and brings an already-open one
            // to the front.
            instance.Show();
            instance.Activate();
        }

        private void ExtendsBuyerAcceptGoodsTime_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PMS_12590);
            if (CheckIsSelectOrders())
            {
                // 7 is the default value shown in the input dialog.
                int day = 7;
                // When GetManualDatas returns null, the action stops before the day prompt is
                // shown.
                var orders = GetManualDatas(GetSelectedItems());
                if (orders == null)
                    return;
                if (InputDialog.ShowInputDialog("请输入延长买家收货天数", ref day))
                {
                    // Zero or negative input is rejected; for example, entering 0 shows the
                    // message and nothing is sent.
                    if (day <= 0)
                    {
                        MessageBox.ShowMessage("延长天数必须要大于0!");
                        return;
                    }

                    // The explicit type arguments match ExtendsBuyerAcceptGoodsTime: it takes the
                    // orders and the day count and returns an AliOrder array.
                    ThreadProxy.Execute<AliOrder[], int, AliOrder[]>(_msOrderBLL.ExtendsBuyerAcceptGoodsTime, orders, day, ExtendsBuyerAcceptGoodsTimeCallback);
                }
            }
        }

        void ExtendsBuyerAcceptGoodsTimeCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBox.ShowMessage(obj.Error.Message);
                return;
            }
            // On success, the list selection is replaced by the returned orders; if Result is not
            // an AliOrder array, the "as" cast gives null.
            listView.SelectedItems = obj.Result as AliOrder[];
        }

        /// <summary>
        /// 批量属性修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BatchUpdateProperty_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PMS_12588);
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                // The dialog is owned by the page's window, so it stays on top of that window.
                var setting = new BatchSetting();
                setting.Owner = Window.GetWindow(this);

                if (setting.ShowDialog() == true)
                {
                    var orders = GetManualDatas(NotArchiveOrder);
                    if (orders == null)
                        return;

                    _msOrderBLL.IsWaiting = true;
                    _msOrderBLL.WaitMessage = "订单批量处理中.....";
                    // Only the five options chosen in the dialog are copied; any other BatchConfig
                    // fields keep their defaults.
                    var config = new MSOrderBLL.BatchConfig
                    {
                        isCKG = setting.isCKG,
                        isDeclareInfo = setting.isDeclareInfo,
                        isTranslate = setting.isTranslate,
                        isWeight = setting.isWeight,
                        isSku = setting.isSku
                    };
                    ThreadProxy.Execute(_msOrderBLL.BatchUpdate, orders, config, DefaultCallback);
                }
            }
        }

        /// <summary>
        /// 批量修改商品申报信息
        /// </summary>
        public void BatchUpdateProductDeclareInfo(object sender, EventArgs e)
        {
            long productID = 0;
            // The product id travels as the sender's text, for example "12345" becomes 12345; text
            // that is not a number is ignored.
            if (long.TryParse(sender.ToString(), out productID))
            {
                _msOrderBLL.BatchUpdateProductDeclareInfo(productID);
            }
        }

        /// <summary>
        /// 批量处理订单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ListView_OnBatchClick(object sender, EventArgs e)
        {
            if (CheckOrderIsNotArchive())
            {
                var batchConfig = new MSOrderBLL.BatchConfig();
                // The sender's text picks exactly one option; "Weigth" must match the raiser's
                // spelling exactly.
                switch (sender.ToString())
                {
                    case "CN":
                        batchConfig.isTranslate = "CN";
                        break;
                    case "EN":
                        batchConfig.isTranslate = "EN";
                        break;
                    case "Weigth":
                        batchConfig.isWeight = true;
                        break;
                    case "CKG":
                        batchConfig.isCKG = true;
                        break;
                    case "DeclareInfo":
                        batchConfig.isDeclareInfo = true;
                        break;
                    case "DeclareInfoCost":
                        batchConfig.isDeclareInfoCost = true;
                        break;

                    // Unrecognised text still runs BatchUpdate, with a config left entirely at its
                    // defaults.
                    default:
                        break;
                }
                _msOrderBLL.IsWaiting = true;
                // Unlike the menu actions, this runs on NotArchiveOrder directly, with no
                // GetManualDatas step and no WaitMessage change.
                ThreadProxy.Execute(_msOrderBLL.BatchUpdate, NotArchiveOrder, batchConfig, DefaultCallback);
            }
        }

        /// <summary>
        /// 生成本地备注
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void GenLocalRemark_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PMS_12589);
            if (CheckIsSelectOrders()
                && CheckOrderIsNotArchive()
                )
            {
                var win = new GenerateRemark();
                win.Owner = Window.GetWindow(this);
                if (win.ShowDialog() == true)
                {
                    _msOrderBLL.IsWaiting = true;
                    _msOrderBLL.WaitMessage = "正在生成本地备注...";
                    // The edit type is passed as the text of the combo box's SelectedValue.
                    ThreadProxy.Execute(
                         this.GenerateRemark,
                         win.GenerateFormat,
                         win.cmbEditType.SelectedValue.ToString(),
                         NotArchiveOrder,
                         DefaultCallback);
                }
            }
        }

        void GenerateRemark(string generateFormat, string noteType, AliOrder[] orders)
        {
            int count = 0;
            int total = orders.Length;
            foreach (var o in orders)
            {
                count++;
                // This runs on the background thread and reports progress through WaitMessage, for
                // example "3/10" while the third of ten orders is handled.
                _msOrderBLL.WaitMessage = string.Format("正在生成备注...{0}/{1}", count, total);

                // For "Order", every order gets the format text unchanged; for any other type, the
                // text is built per order.
                if (noteType == "Order")
                {
                    o.LocalRemark = generateFormat;
                }
                else
                {
                    // The full type name is needed because inside this class the simple name
                    // GenerateRemark resolves to this method, not to the window type. The count
                    // passed is the 1-based position of the order.
                    o.LocalRemark = JSON.GTA.Ali.Views.GenerateRemark.RemarkFormat(o, generateFormat, count);
                }

            }
            // All remarks are saved in one call after the loop; with no orders the loop is skipped
            // and an empty array is saved.
            _msOrderBLL.GenerateRemark(orders);
        }

        void SelectedLogisticsForNull_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PMS_12605);
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                // Only orders whose PreferredChannel is null or whitespace are kept.
                var orders = NotArchiveOrder.Where(o => string.IsNullOrWhiteSpace(o.PreferredChannel)).ToArray();
                if (orders.Length == 0)
                {
                    MessageBox.ShowMessage("请选择未分配优选渠道的订单");
                    return;
                }
                var config = OrderLogisticsRuleBLL.CreateInstances();
                // At least one enabled channel rule for the Ali shop type is required; otherwise
                // the user can open the rule manager or cancel.
                if (config.ChannelRules.Where(f => f.IsEnable && f.OrderFilter.ShopType == ShopType.Ali).Count() == 0)
                {
                    if (MessageBox.ConfirmYesNo("请先配置快捷物流"))
                    {
                        var win = new ChannelRuleManager(ShopType.Ali);
                        win.ShowDialog();
                        // The rules are reloaded after the manager closes, and the action stops if
                        // there is still no enabled Ali rule.
                        if (OrderLogisticsRuleBLL.CreateInstances().ChannelRules.Where(f => f.IsEnable && f.OrderFilter.ShopType == ShopType.Ali).Count() == 0)
                            return;
                    }
                    else
                    {
                        return;
                    }
                }
                _msOrderBLL.SelectedLogistics(orders.ToList());
            }
        }

        private void SelectedLogistics_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PMS_12606);
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                var config = OrderLogisticsRuleBLL.CreateInstances();
                // Because of "?.", a null ChannelRules makes the comparison null == 0, which is
                // false, so the rule check is skipped and assignment proceeds.
                if (config.ChannelRules?.Where(f => f.IsEnable && f.OrderFilter.ShopType == ShopType.Ali).Count() == 0)
                {
                    if (MessageBox.ConfirmYesNo("请先配置快捷物流"))
                    {
                        var win = new ChannelRuleManager(ShopType.Ali);
                        win.ShowDialog();
                        if (OrderLogisticsRuleBLL.CreateInstances().ChannelRules.Where(f => f.IsEnable && f.OrderFilter.ShopType == ShopType.Ali).Count() == 0)
                            return;
                    }
                    else
                    {
                        return;
                    }
                }
                // Unlike the "for null" variant, this assigns channels to every selected
                // non-archived order.
                _msOrderBLL.SelectedLogistics(NotArchiveOrder.ToList());
            }
        }

        private void InputOrderLogisticsInfo_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PMS_12611);
            if (CheckIsSelectOrders() && CheckOrderIsNotArchive())
            {
                var orders = NotArchiveOrder;

                // The dialog receives the non-archived selection, and the list is refreshed only
                // if the dialog returns true.
                var window = new MSBatchInputLogistics(_msOrderBLL, orders);
                window.Owner = Window.GetWindow(this);
                if (window.ShowDialog() == true)
                {
                    RefreshCollection();
                }
            }
        }

        private void InputOrderLogisticsInfoByPackageCode_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PMS_12612);
            var window = new MSInputLogistics(_msOrderBLL);
            window.Owner = Window.GetWindow(this);

            if (window.ShowDialog() == true)
            {
                RefreshCollection();
            }
        }

        private void InputOrderLogisticsInfoForScan_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PMS_12613);
            // The cast chooses the constructor overload that takes a list of
            // MSScanningEditorLogistics.
            var window = new MSBatchInputLogistics(_msOrderBLL, (IList<MSScanningEditorLogistics>)null);
            window.Owner = System.Windows.Window.GetWindow(this);
            if (window.ShowDialog() == true)
            {
                RefreshCollection();
            }
        }
        private void InputOrderLogisticsInfoForImportExcel_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PMS_12614);
            // The busy flag is set before the mapping dialog opens and is cleared further down if
            // the dialog returns null.
            _msOrderBLL.IsWaiting = true;
            _msOrderBLL.WaitMessage = "批量导入物流信息...";
            // The dialog gets the column list below and the key "ImportPackageInfoForExcel", and
            // returns the chosen mapping (Item1) plus a second value (Item2), or null when
            // cancelled.
            var getMapping = ImportExeclMapping.ShowDialog(this.GetExcelMappingColumn(), "ImportPackageInfoForExcel");
            if (getMapping != null)
            {
                _msOrderBLL.IsWaiting = true;
                var import = new ImportExcelBLL();
                // The rows are read once as logistics rows and copied field by field into new
                // instances, each constructed with the shared BLL and false.
                var packages = import.GetTableSource<MSScanningEditorLogistics>(getMapping.Item1, getMapping.Item2);
                var items = new MSScanningEditorLogistics[packages.Length];
                for (int i = 0; i < packages.Length; i++)
                {
                    items[i] = new MSScanningEditorLogistics(_msOrderBLL, false);
                    items[i].PackageCode = packages[i].PackageCode;
                    items[i].TrackingNumber = packages[i].TrackingNumber;
                    items[i].Weight = packages[i].Weight;
                    items[i].Freight = packages[i].Freight;
                    items[i].PostAccountId = packages[i].PostAccountId;
                    items[i].PostAccountName = packages[i].PostAccountName;
                    items[i].PostAccountAddress = packages[i].PostAccountAddress;
                    items[i].ReturnPostOffice = packages[i].ReturnPostOffice;
                    items[i].Memo = packages[i].Memo;
                }

                // The same mapping is read a second time as ObjectColum rows, and these supply the
                // local remarks.
                var localRemarks = import.GetTableSource<ObjectColum>(getMapping.Item1, getMapping.Item2);
                // ErrorMessage is checked only after both reads; on error the busy flag is cleared
                // and nothing is imported.
                if (!string.IsNullOrEmpty(import.ErrorMessage))
                {
                    MessageBox.ShowMessage("导入失败!" + import.ErrorMessage);
                    _msOrderBLL.IsWaiting = false;
                    return;
                }

                // Overwrite is on when the "本地备注" column is mapped with its IsCheckBox set.
                var isOverWrite = getMapping.Item1.Any(m => m.DisplayName == "本地备注" && m.IsCheckBox);
                // The return right after this skips the IsWaiting reset below, so the flag stays
                // set while the background import runs.
                ThreadProxy.Execute(this.ExcelImport, items, localRemarks, isOverWrite, DefaultCallback);
                return;
            }
            _msOrderBLL.IsWaiting = false;
        }

        private List<ExcelMappingColumn> GetExcelMappingColumn()
        {
            var entity = new MSScanningEditorLogistics();
            var objectColum = new ObjectColum();
            // Each entry pairs an Excel header with a property name. Only the package-code entry
            // sets the fourth argument to true, and only the local-remark entry sets the fifth;
            // the local-remark entry is the one the import checks for IsCheckBox.
            return new List<ExcelMappingColumn>
                {
                    new ExcelMappingColumn("包裹号", "PackageCode", null, true, false, false, true),
                    new ExcelMappingColumn("物流单号", "TrackingNumber", null, false, false, false, true),
                    new ExcelMappingColumn("物流方式", "shippingWay", null, false, false, false, true),
                    new ExcelMappingColumn("包裹重量", "Weight", null, false, false, false, true),
                    new ExcelMappingColumn("运费", "Freight", null, false, false, false, true),
                    new ExcelMappingColumn("协议账号", "PostAccountId", null, false, false, false, true),
                    new ExcelMappingColumn("协议名称", "PostAccountName", null, false, false, false, true),
                    new ExcelMappingColumn("协议地址", "PostAccountAddress", null, false, false, false, true),
                    new ExcelMappingColumn("退件单位", "ReturnPostOffice", null, false, false, false, true),
                    new ExcelMappingColumn("物流备注", "Memo", null, false, false, false, true),
                    new ExcelMappingColumn("本地备注", "LocalRemark", null, false, true, false, true),
                };
        }
    }
}

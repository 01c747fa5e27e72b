namespace JSON.GTA.Ali.Views
{
    using global::GTA.Collect.Model;
    using global::GTA.Collect.Model.CollectBox;
    using JSON.GTA;
    using JSON.GTA.API.Contract;
    using JSON.GTA.Ali.API;
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.Ali.CaptureData;
    using JSON.GTA.Ali.Controls;
    using JSON.GTA.Ali.DAL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Ali.ViewModels;
    using JSON.GTA.BLL;
    using JSON.GTA.CaptureData;
    using CaptureDelegate = JSON.GTA.CaptureData.CaptureDelegate;
    using JSON.GTA.Caching;
    using JSON.GTA.ComponentModel;
    using JSON.GTA.Controls;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Excel;
    using JSON.GTA.Entity;
    using JSON.GTA.Tasks;
    using JSON.GTA.Utilities;
    using Microsoft.Win32;
    using Newtonsoft.Json.Linq;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;

    /// <summary>
    /// 产品管理页面
    /// </summary>
    public partial class ProductsManage : Page
    {
        /// <summary>
        /// 批量上架
        /// </summary>
        private void publishPro(bool isMultilin,AliProductItem[] selectedItems,ConfirmPublishProduct dialog,AliProduct[] products)
        {
            // The message counts the selected items, while the task publishes the products array
            // that passed the banned-word check.
            string message = string.Format(RSBll.PublishProducts, this._viewModel.CurrentShop.Nickname, selectedItems.Length);
            TaskEngine.AddTask(new GTATask(message, new Action<AliProduct[], ProhibitedProcessModes, bool ,GTATask>(this._viewModel.Publish), true, true, new object[] { products, dialog.ProcessMode, isMultilin }));
        }

        /// <summary>
        /// 立即下架
        /// </summary>
        /// <objsender">调用者</param>
        /// <e">参数</param>
        private void OfflinePublish_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.产品下架);
            string name = ((ToolButton)sender).KeyName;
            // Only the "More" button turns on multi mode. Every other button publishes the
            // selection once.
            this.OfflinePublish((name == "OfflinePublishMore_Click") ? true : false);
        }

        /// <summary>
        /// 定时下架
        /// </summary>
        /// <objsender">调用者</param>
        /// <e">参数</param>
        private void TimerTask_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.定时下架);
            string name = ((ToolButton)sender).KeyName;
            SelectTimer time = new SelectTimer();
            bool? nullable = time.ShowDialog();
            bool flag2 = true;
            // This is the same test as ShowDialog() == true. Cancel and close both leave the timer
            // unset.
            if ((nullable.GetValueOrDefault() == flag2) && nullable.HasValue)
            {
                this.OfflinePublish((name == "TimerTaskMore_Click") ? true : false, time.IntervalTime, time.SelectTime);
            }
        }
        /// <summary>
        /// 线下上架任务
        /// </summary>
        private void OfflinePublish(bool isMultilin, int? intervalTime = new int?(), DateTime? timer = new DateTime?())
        {
            // With nothing selected the method does nothing further.
            if (this._viewModel.CheckIsSelected())
            {
                try
                {
                    // A true result means the image bank has less than 1M free, and the whole
                    // publish is skipped.
                    if (this._viewModel.ProductBLL.VerifyImageBank())
                    {
                        MessageBoxHelper.ShowMessage("图片银行空间容量小于1M,请清理图片银行空间后发布产品!");
                    }
                    else
                    {
                        AliProductItem[] selectedItems = this._viewModel.GetSelectedItems();
                        ConfirmPublishProduct dialog = new ConfirmPublishProduct(selectedItems.Length,isMultilin);
                        dialog.Owner = Window.GetWindow(this);
                        bool? nullable = dialog.ShowDialog();
                        bool flag2 = true;
                        if ((nullable.GetValueOrDefault() == flag2) && nullable.HasValue)
                        {
                            // The loading overlay covers the whole banned-word check.
                            this._viewModel.ProductBLL.IsLoadingData = true;
                            this._viewModel.ProductBLL.WaitMessage = "正在检测违禁词，请稍后...";
                            // The banned-word check runs off the UI thread through RunWithTime,
                            // and its outcome is handled in the callback below, so the loading
                            // flag must be cleared there rather than after this call returns.
                            ThreadProxy.Execute<AliProduct[]>(()=>
                            {
                                return ThreadProxy.RunWithTime(9, () =>
                                {
                                    AliProduct[] productArray = ProhibitedShieldHelper.CheckMutilSouce(dialog.DataSource, dialog.ProcessMode);
                                    return productArray;
                                }, 30);
                            }, delegate(ThreadProxyCallbackResult obj) 
                            {
                                // The flag set before the check is cleared first, whichever branch
                                // follows.
                                this._viewModel.ProductBLL.IsLoadingData = false;
                                if (obj.HasError)
                                {
                                    // A ResiableException from the check does not stop publishing.
                                    // It is never shown to the user, and the run goes on as if the
                                    // check had passed.
                                    if (obj.Error.GetType() == typeof(ResiableException))
                                    {
                                        // The multi path here always needs intervalTime and timer
                                        // to have values, because .Value is read on both. Only
                                        // TimerTask_Click supplies them, so OfflinePublish_Click's
                                        // multi path must not reach this branch with them empty.
                                        if (isMultilin)
                                        {
                                            // The loading flag is set again before the timed task
                                            // is queued and is not cleared in this method.
                                            // Whatever ends the task is left to reset it.
                                            this._viewModel.ProductBLL.IsLoadingData = true;
                                            string message = string.Format(RSBll.PublishTimeProducts, this._viewModel.CurrentShop.Nickname, selectedItems.Count(),intervalTime.Value,timer.Value);
                                            // Only the product IDs are passed on, so the timed
                                            // publish works from the selected list, not from the
                                            // checked products in obj.Result.
                                            TaskEngine.AddTask(new GTATask(message, new Action<int[]>(this._viewModel.MutiTimerIntervalPublish), true, true, new object[] { selectedItems.Select(p => p.ID).ToArray() }));
                                        }
                                        else
                                        {
                                            // Here obj.Result is cast with "as", so a result of
                                            // another type reaches publishPro as null.
                                            this.publishPro(isMultilin, selectedItems, dialog, obj.Result as AliProduct[]);
                                        }
                                    }
                                    else
                                    {
                                        MessageBoxHelper.ShowMessage(obj.Error.Message);
                                    }
                                }
                                else
                                {
                                    this.publishPro(isMultilin, selectedItems, dialog, obj.Result as AliProduct[]);
                                }
                            }, null);
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBoxHelper.ShowMessage(exception.Message);
                }
            }
        }

        /// <summary>
        /// 速卖通采集
        /// </summary>
        /// <objsender">调用者</param>
        /// <e">参数</param>
        private void CaptureSmt_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.一键速卖通采集);
            this.CaptureSmt();
        }
        private void CaptureSmt()
        {
            string input = string.Empty;
            if (SmtCaptureInputDialog.ShowInputDialog("请输入采集的URL（仅针对速卖通）", true, ref input))
            {
                // Each non-empty line of the input is one URL. Blank lines and mixed \r\n breaks
                // produce no empty entries.
                string[] captureUrls = input.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // The last line may carry a page range after commas. For "url,2,5" the pieces are
                // [url, 2, 5]. The last line is cut back to the bare URL, and pages {2, 5} are
                // taken from the last two pieces.
                string[] finalUrls = captureUrls[captureUrls.Length - 1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                captureUrls[captureUrls.Length - 1] = finalUrls[0];
                int[] finalPages = null;
                // With fewer than three pieces no range is read and finalPages stays null. With
                // "url,3" the 3 is dropped. int.Parse throws if either range piece is not a whole
                // number.
                if (finalUrls.Length >= 3)
                {
                    finalPages = new int[] { int.Parse(finalUrls[finalUrls.Length - 2]), int.Parse(finalUrls[finalUrls.Length - 1]) };
                }
                this._viewModel.CatherSmt(captureUrls, finalPages, null);
            }
        }

        /// <summary>
        /// 单链接采集
        /// </summary>
        /// <objsender">调用者</param>
        /// <e">参数</param>
        private void CaptureSingle_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.单链接采集);
            this.CaptureSingle();
        }
        private void CaptureSingle()
        {
            CapturePerWindows window = new CapturePerWindows(this._viewModel.CurrentShop, new CaptureDelegate.ImportProduct(this.ImportDelegate));
            window.ShowDialog();
        }

        /// <summary>
        /// 批量采集
        /// </summary>
        /// <objsender">调用者</param>
        /// <e">参数</param>
        private void CaptureMultiple_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.批量采集);
            this.CaptureMultiple();
        }
        private void CaptureMultiple()
        {
            CaptureWindows window = new CaptureWindows(new CaptureViewModel(this._viewModel.CurrentShop, new CaptureDelegate.ImportProduct(this.ImportDelegate)));
            window.ShowDialog();
        }

        /// <summary>
        /// 智能采集
        /// </summary>
        /// <objsender">调用者</param>
        /// <e">参数</param>
        private void Capture_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl(CollectAPI.CreateInstance().GetUrl());
        }

        /// <summary>
        /// 已采集链接
        /// </summary>
        /// <objsender">调用者</param>
        /// <e">参数</param>
        private void ImprotForCapture_Click(object sender, RoutedEventArgs e)
        {
            ImportForCapture();
        }

        /// <summary>
        /// 已采集链接
        /// </summary>
        private void ImportForCapture(object sender, EventArgs e)
        {
            ImportForCapture();
        }

        private void ImportForCapture()
        {
            FunctionRecord.Current.Record(GtaFunctions.已采集链接);
            CaptureProducts window = new CaptureProducts(this._viewModel.CurrentShop, new CaptureDelegate.ImportProduct(this.ImportDelegate));
            window.ShowDialog();
        }

        /// <summary>
        /// 一键采集速卖通转换
        /// </summary>
        ///<objsender products="采集产品"></param>
        ///<objsender priceSet="价格计算方式"></param>
        private void CaptureSmtConverte(CaptureProduct[] products, SmtPriceSetEnum? priceSet, int lenght, int width, int height, double weight, GTATask tasks)
        {
            List<int> listId = new List<int>();
            int localSuccessfulCount = 0; //本地化成功
            int localFAiledCount = 0; //本地化失败
            // Categories are loaded once and shared by every conversion in the loop, rather than
            // queried per product.
            List<AliProductCategory> AliProductCategories = new ProductCategoryDAL(_viewModel.CurrentShop).GetCategoryList();

            foreach (CaptureProduct item in products)
            {
                // The loop stops at the first product that fails verification. Later products are
                // neither converted nor counted as failures, and the closing message below is
                // still set.
                if (!VerifyHelper.Verify(Modules.产品采集, true))
                {
                    break;
                }
                // CheckIsPause is called once per product, so a pause takes hold between products,
                // never partway through one.
                tasks.CheckIsPause();
                if (this._viewModel.ProductBLL.CaptureSmtConverte(item, priceSet, lenght, width, height, weight, AliProductCategories))
                {
                    localSuccessfulCount++;
                    listId.Add(item.ProductLocalId);
                }
                else
                {
                    localFAiledCount++;
                }
                tasks.Message = string.Format("正在保存采集的产品，成功{0}，失败{1}", localSuccessfulCount, localFAiledCount);
            }
            tasks.Message = "导入成功，可在新增列表内查看！";
            // Only products that converted successfully are reported in the import record. Failed
            // ones are not in listId.
            CaptureBLL.CreateInstance(this._viewModel.CurrentShop).UploadImportRecord(listId.ToArray());
        }

       

        private bool? ImportDelegate(CaptureProduct[] products, bool isDirectly, OnlineShop currentShop, CaptureDelegate.CallBackDetailTemplates detailTemplates)
        {
            // A null or empty array falls through to the false return with no dialog and no task.
            if ((products != null) && products.Any<CaptureProduct>())
            {
                foreach (CaptureProduct item in products)
                {
                    item.CaptureType = global::GTA.Collect.Model.CollectBox.ImportType.CaptureProductImport;
                }
                // Only the first product's URL type picks the route, so a mixed array follows
                // whatever platform products[0] came from.
                if (products[0].CaptureUrlType == PlatFormType.AliExpress)
                {
                    // With no saved setting, priceSet stays null and is passed on as null. A saved
                    // value that is not an enum name makes Enum.Parse throw.
                    SmtPriceSetEnum? priceSet = null;
                    string stringPriceSet = SettingBLL.CreateInstance().GetSetting(SettingKeys.KeySumPriceConvertAliprice);
                    if (!string.IsNullOrEmpty(stringPriceSet))
                    {
                        priceSet = (SmtPriceSetEnum)Enum.Parse(typeof(SmtPriceSetEnum), stringPriceSet);
                    }
                    // Package size and weight default to 0 when no package setting is saved. A
                    // saved JSON object without one of these keys gives that value's default
                    // through Value<T>.
                    int height = 0, width = 0, lenght = 0;
                    double weight = 0;
                    string value = JSON.GTA.BLL.SettingBLL.CreateInstance().GetSetting(JSON.GTA.Entity.SettingKeys.PackageInfo);
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        var sets = JObject.Parse(value);
                        height = sets.Value<int>("PackageHeight");
                        width = sets.Value<int>("PackageWidth");
                        lenght = sets.Value<int>("PackageLength");
                        weight = sets.Value<double>("PackageWeight");
                    }
                    // The array fills the first six parameters in the delegate's order, length,
                    // width, height, weight, after products and priceSet. Note lenght comes before
                    // width and height, unlike the local declarations. The GTATask parameter is
                    // not in the array.
                    TaskEngine.AddTask(new GTATask("导入采集产品", new Action<CaptureProduct[], SmtPriceSetEnum?, int, int, int, double, GTATask>(this.CaptureSmtConverte), true, true, new object[] { products, priceSet, lenght, width, height, weight }));
                    // The AliExpress route returns true as soon as the task is queued, before any
                    // product has been converted.
                    return true;
                }
                // isDirectly skips both selection dialogs. Otherwise one product opens the
                // single-product dialog and several open the batch template dialog.
                if (isDirectly)
                {
                    return ProductImport.CaptureImport(products);
                }
                if (products.Length == 1)
                {
                    return IsShowDialog(products[0], currentShop, detailTemplates); ;
                }
                else
                {
                    return IsShowDialog(products, currentShop, detailTemplates);
                }
            }
            return false;
        }

        /// <summary>
        /// 采集单个产品
        /// </summary>
        /// <param name="capturePro"></param>
        /// <param name="toShop"></param>
        /// <param name="detailTemplates"></param>
        /// <returns></returns>
        public bool IsShowDialog(CaptureProduct capturePro, OnlineShop toShop, CaptureDelegate.CallBackDetailTemplates detailTemplates)
        {
            // Called off the UI thread, the method hands itself to the dispatcher and returns that
            // call's result, so the dialog is always created on the UI thread.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                MatchingProduct spVar = new MatchingProduct(capturePro, new OnlineShop[] { toShop }, detailTemplates);
                bool? nullable = spVar.ShowDialog();
                bool flag = true;
                // Closing the dialog without a true result counts as not imported.
                return ((nullable.GetValueOrDefault() == flag) && nullable.HasValue);
            }
            // The dispatcher call blocks until the dialog is closed on the UI thread.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<CaptureProduct, OnlineShop, CaptureDelegate.CallBackDetailTemplates, bool>(IsShowDialog), new object[] { capturePro, toShop, detailTemplates });
        }

        /// <summary>
        /// 采集多个产品
        /// </summary>
        /// <param name="capturePros"></param>
        /// <param name="toShop"></param>
        /// <param name="detailTemplates"></param>
        /// <returns></returns>
        public bool IsShowDialog(CaptureProduct[] capturePros, OnlineShop toShop, CaptureDelegate.CallBackDetailTemplates detailTemplates)
        {
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                BatchImportSelectTemplate spVar = new BatchImportSelectTemplate(capturePros, new OnlineShop[] { toShop }, detailTemplates);
                bool? nullable = spVar.ShowDialog();
                bool flag = true;
                return ((nullable.GetValueOrDefault() == flag) && nullable.HasValue);
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<CaptureProduct[], OnlineShop, CaptureDelegate.CallBackDetailTemplates, bool>(IsShowDialog), new object[] { capturePros, toShop, detailTemplates });
        }

        /// <summary>
        /// 每日预加载浏览量收藏量
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        /// <objsender name="e"></param>
        private void QueryProductViewedInfoEveryday_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.刷新商品流量数据);
            this.QueryProductViewedInfoEveryday();
        }
        private void QueryProductViewedInfoEveryday()
        {
            if (this._viewModel.CheckIsSelected())
            {
                // Traffic data is fetched only for the current selection.
                this._viewModel.DownloadProductBusinessInfo(this._viewModel.GetSelectedItems());
            }
        }

        private void DeaultCallBack(ThreadProxyCallbackResult result)
        {
            this._viewModel.ProductBLL.IsLoadingData = false;
            this._viewModel.ProductBLL.WaitMessage = string.Empty;
            // A null result is accepted here, and it still clears the loading state.
            if ((result != null) && result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        /// <summary>
        /// 批量填写预计发货时间
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private void BatchSKU_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.批量填写预计发货时间);
            this.BatchSku();
        }
        private void BatchSku()
        {
            if (this._viewModel.CheckIsSelected())
            {
                ProgressBarHelper.SetIsShowProgressBar(true, Window.GetWindow(this));
                ProgressBarHelper.SetProgressMessage(Lang.ProductDetailLoadingMessage, Window.GetWindow(this));
                // The detail is read from local data, not from the shop, before the bulk
                // shipping-time editor opens.
                ThreadProxy.Execute<int[], ReadProductPropertyWays, Action<int, int>, AliProduct[]>(new Func<int[], ReadProductPropertyWays, Action<int, int>, AliProduct[]>(this._viewModel.GetSelectedItemsForDatail), (from p in this._viewModel.GetSelectedItems() select p.ID).ToArray<int>(), ReadProductPropertyWays.Local, null, new Action<ThreadProxyCallbackResult>(this.BatchSKUCallback));
            }
        }
        private void BatchSKUCallback(ThreadProxyCallbackResult obj)
        {
            // The progress bar is hidden before any message, so an error is never shown under the
            // overlay.
            ProgressBarHelper.SetIsShowProgressBar(false, Window.GetWindow(this));
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                BatchSKUSub sub = new BatchSKUSub(this._viewModel.CurrentShop, obj.Result as AliProduct[]) { Owner = Window.GetWindow(this) };
                sub.ShowDialog();
            }
        }

        /// <summary>
        /// 重置搜索条件
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private void ResetSearch_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.重置搜索条件);
            ResetSearch();
        }

        private void ResetSearch()
        {
            this.searchText.Text = string.Empty;
            this.searchMode.SelectedIndex = 0;
            // Only filter items that are selected are reset. Columns without filters are left
            // alone, and the search is run again afterwards.
            foreach (GridViewColumn column in this.productList.gridView.Columns)
            {
                MultiFonctionGridViewColumn column2 = column as MultiFonctionGridViewColumn;
                if ((column2 != null) && (column2.FilterItems != null))
                {
                    foreach (FilterItem item in column2.FilterItems)
                    {
                        if (item.IsSelected)
                        {
                            item.IsSelected = false;
                        }
                    }
                }
            }
            this.Search();
        }

        public static SortReadOnlyCollection<long> SelectGroup
        {
            get;
            set;
        }




        public AliShopSetting ShopSetting { get; set; }


        /// <summary>
        /// 已导入链接
        /// </summary>
        private void ImportForShop_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.已导入链接);
            this.ImportForShop();
        }
        private void ImportForShop()
        {
            SelectProducts products = new SelectProducts(this._viewModel.CurrentShop) { Owner = Window.GetWindow(this) };
            bool? nullable = products.ShowDialog();
            bool flag = true;
            if ((nullable.GetValueOrDefault() == flag) && nullable.HasValue && VerifyHelper.Verify(Modules.我的产品, false))
            {
                // SelectGroup is static, so the choice made here stays in place for any later
                // reader until the next shop import.
                ShopSetting = (AliShopSetting)_viewModel.CurrentShop.Setting;
                if (ShopSetting.IsSelectGroup)
                {
                    string groupMessage = string.Format("可忽略选择分组");
                    var seleceGroup = new JSON.GTA.Ali.Controls.SelectedProductGroups(_viewModel.CurrentShop, null, groupMessage, false);

                    seleceGroup.ShowDialog();

                    // If the group dialog is closed without a choice, SelectGroup takes whatever
                    // GroupIds the dialog holds at that point, which may be null.
                    SelectGroup = seleceGroup.GroupIds;
                }
                else
                {
                    // It is cleared when group selection is off, so no earlier choice carries
                    // over.
                    SelectGroup = null;
                }
                this._viewModel.ImprotForShop(products.SelectedItems, null);
            }
        }

        /// <summary>
        /// 分组
        /// </summary>
        public static SortReadOnlyCollection<long> GroupIds { get; set; }
        /// <summary>
        /// 是否选择分组
        /// </summary>
        public static bool isSelectGroup { get; set; }
        /// <summary>
        /// 通过数据包导入
        /// </summary>
        private void ImprotForDataPacket_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.通过数据包导入产品);
            this.ImportForDataPacket();
        }
        private void ImportForDataPacket()
        {
            OpenFileDialog ofd = new OpenFileDialog
            {
                DefaultExt = "*.pkg;*.zip",
                Filter = "Packet (*.pkg;*.zip;*.csv;*.xls;*.xlsx)|*.pkg;*.zip;*.csv;*.xls;*.xlsx|Packet (*.pkg)|*.pkg|Packet (*.zip)|*.zip|Excel (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx",
                Multiselect = false
            };
            bool? res = ofd.ShowDialog();
            if (res.HasValue && res.Value)
            {
                ShopSetting = (AliShopSetting)_viewModel.CurrentShop.Setting;
                if (ShopSetting.IsSelectGroup)
                {
                    string groupMessage = string.Format("可取消选择分组,直接导入");
                    var seleceGroup = new JSON.GTA.Ali.Controls.SelectedProductGroups(_viewModel.CurrentShop, null, groupMessage, false);

                    seleceGroup.ShowDialog();
                    // isSelectGroup true means no group was chosen, either because the dialog was
                    // cancelled or because selection is off. It is false only when groups were
                    // picked.
                    if (seleceGroup.GroupIds == null)
                    {
                        // GroupIds is not reset on this path and keeps any value from an earlier
                        // import. isSelectGroup is what marks it as not in use.
                        isSelectGroup = true;
                    }
                    else
                    {
                        GroupIds = seleceGroup.GroupIds;
                        isSelectGroup = false;
                    }
                }
                else
                {
                    isSelectGroup = true;
                }
                ProductDataPacket.Import(ofd.FileName, this._viewModel.CurrentShop);
            }
        }

        /// <summary>
        /// 通过数据包导出
        /// </summary>
        private void ExportForDataPacket_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.通过数据包导出产品);
            this.ExportForDataPacket();
        }

        public System.Data.DataTable ExcelToDataTable(string sheetName, string fileName)
        {
            ISheet sheet = null;
            DataTable data = new DataTable();

            try
            {
                // The stream is not closed in this method, so the file stays open after it
                // returns.
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // A workbook is created only when the name contains ".xlsx" after its first
                // character. For any other file the existing workbook field is used as it is.
                if (fileName.IndexOf(".xlsx") > 0)
                {
                    workbook = new XSSFWorkbook(fs);
                }

                if (sheetName != null)
                {

                    sheet = workbook.GetSheet(sheetName);

                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }

                // A sheet name that is not found gives an empty table with no columns, not null.
                if (sheet != null)
                {
                    IRow firstRow = sheet.GetRow(0);
                    // LastCellNum is one past the last cell index. A header with cells 0 to 4
                    // gives 5, which is the loop's exclusive bound.
                    int cellCount = firstRow.LastCellNum; //一行最后一个cell的编号 即总的列数
                    for (int j = firstRow.FirstCellNum; j < cellCount; ++j)
                    {
                        // Each header cell must be text and must be present. A missing cell or a
                        // duplicate name throws, and the catch below turns that into a null
                        // result.
                        DataColumn column = new DataColumn(firstRow.GetCell(j).StringCellValue);
                        data.Columns.Add(column);
                    }
                    // Data rows start after the header row. LastRowNum is inclusive, so the last
                    // row is read too.
                    for (int i = (sheet.FirstRowNum + 1); i <= sheet.LastRowNum; i++)
                    {
                        IRow row = sheet.GetRow(i);
                        DataRow dataRow = data.NewRow();
                        // Rows missing from the sheet add nothing, so the table can hold fewer
                        // rows than the sheet's row span.
                        if (row == null)
                        {
                            continue;
                        }
                        for (int j = row.FirstCellNum; j < cellCount; j++)
                        {
                            // Blank cells leave their column as DBNull. Values are stored by
                            // column index, which assumes data cells line up with the header's
                            // indexes.
                            if (row.GetCell(j) != null)
                                dataRow[j] = row.GetCell(j).ToString();
                        }
                        data.Rows.Add(dataRow);
                    }
                }

                return data;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception: " + ex.Message);
                // Any failure, including a missing file, returns null, so callers must handle both
                // null and an empty table.
                return null;
            }
        }

        /// <summary>
        /// 通过数据包导出
        /// </summary>
        private void ExportForDataPacket()
        {
            // The secondary password is asked only after the selection check passes. A cancelled
            // save dialog exports nothing.
            if (this.productList.CheckIsSelected() && VerifySecondaryPassword.Verify(this, false))
            {
                SaveFileDialog sfd = new SaveFileDialog
                {
                    DefaultExt = "*.zip",
                    Filter = "Packet (*.zip)|*.zip|Packet (*.pkg)|*.pkg",
                };
                bool? res = sfd.ShowDialog();
                if (res.HasValue && res.Value)
                    ProductDataPacket.Export(sfd.FileName, this.productList.GetSelectedItems(), this._viewModel.CurrentShop);
            }
        }


        /// <summary>
        /// 中转采集
        /// </summary>
        private void ImportForDistributor_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.中转采集);
            this.ImportForDistributor();
        }
        private void ImportForDistributor()
        {
            FindProducts products = new FindProducts { Owner = Window.GetWindow(this) };
            products.ShowDialog();
            // Closing the dialog without confirming, or a null selection, imports nothing. An
            // empty conversion result also stops the import before verification.
            if (products.Result && (products.SelectedDatas != null))
            {
                AliProduct[] products2 = ProductForDRP.DRPForAli(products.SelectedDatas.ToArray());
                if (((products2 != null) && (products2.Length != 0)) && VerifyHelper.Verify(Modules.我的产品, false))
                    this._viewModel.ImprotForProduct(products2, null);
            }
        }

        /// <summary>
        /// 导出为Excel
        /// </summary>
        /// <objsender">调用者</param>
        /// <e">参数</param>
        private void ExportForExcel_version_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.生成Excel版本);
            if (this.productList.CheckIsSelected())
            {
                ExportForExcel_product();

                // The template is fetched only after the export dialog above has closed.
                GetExcelTemplate();
            }
        }
        /// <summary>
        /// Excel导出获取模板
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private void ExportForExcel_product()
        {
            string templateDirectory = System.IO.Path.Combine(AppContext.CurrentShop.PlatformPath, @"ExcelTemplates\Product");
            ExportSheet[] sheets = new OrderExportBLL().GetSheets_product();
            ExportExcelDialog Exportdialog = new ExportExcelDialog(ShopType.AliExpress, sheets, null, templateDirectory, "修改规格属性的数据,必须导出规格属性ID!!", true, true);
            Exportdialog.ShowDialog();
            // A missing spec-attribute ID column only brings up a warning. The export still goes
            // on.
            if (sheets[0].SelectedColumns.FirstOrDefault(o => o.Id == (int)TradeColumn.规格属性Id) == null)
            {
                MessageBoxHelper.ShowMessage("修改规格属性的数据,必须导出规格属性ID!!");
            }


            if (Exportdialog.btSelect == "SaveAndExport")
            {
                // The traffic refresh runs only when one of the chosen columns is in daochu and at
                // least one selected item has a ProductId. Otherwise the export starts at once
                // with the figures already stored.
                if (sheets[0].SelectedColumns.Select(o => o.Id).Intersect(this.daochu).Any<int>() && productList.SelectedItems.Where(s => s.ProductId.HasValue).Any())
                {
                    // The wait estimate is 0.7 s per selected item, counting items without a
                    // ProductId too. Ten selected items show 7 seconds.
                    if (!MessageBoxHelper.Confirm(string.Format("导出流量数据需要先进行刷新，预计耗时 {0} 秒", productList.SelectedItems.Count() * 0.7)))
                    {
                        return;
                    }
                    var selectedItems = productList.SelectedItems.Cast<AliProductItem>().ToArray();
                    _viewModel.ProductBLL.IsLoadingData = true;

                    // The refresh and the export both run on a worker thread. The method returns
                    // here so the direct export below does not run a second time.
                    ThreadProxy.Execute<ExportSheet[], AliProductItem[], bool>(UpdateTraffic, sheets, selectedItems, Exportdialog.Specification,
                        DeleteTemplateCallback);
                    return;
                }

                var selecteds = productList.SelectedItems.Cast<AliProductItem>().ToArray();
                this._viewModel.Excel_fresh(sheets, selecteds, 0, Exportdialog.Specification);
            }
        }

        private void UpdateTraffic(ExportSheet[] sheets, AliProductItem[] orders, bool Specification = false)
        {
            int i = 1;
            // Only items with a ProductId are refreshed, but every selected item is still exported
            // below.
            var list = orders.Where(o => o.ProductId.HasValue).ToArray();
            foreach (var aliProductItem in list)
            {
                // The counter starts at 1, so the message reads 1/n to n/n.
                _viewModel.ProductBLL.WaitMessage = string.Format("正在刷新流量，请稍后...{0}/{1}", i++, list.Length);
                _viewModel.GetProductBusinessInfo1(aliProductItem);
            }
            _viewModel.ProductBLL.WaitMessage = "产品加载中";
            // The export runs only after every refresh call has returned, so it sees the updated
            // traffic figures.
            this._viewModel.Excel_fresh(sheets, orders, 0, Specification);
        }

        private void DeleteTemplateCallback(ThreadProxyCallbackResult e)
        {
            // The flag set before the worker started is cleared here whether the run succeeded or
            // failed.
            _viewModel.ProductBLL.IsLoadingData = false;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
        }

    }
}

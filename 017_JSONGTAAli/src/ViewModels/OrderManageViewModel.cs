/*
 * Drives an order-management screen for one online shop. It wraps a per-shop Order business object
 * and keeps a list of status categories with live order counts. Orders pass through a keyword,
 * date and state search plus an optional custom filter, and the screen launches order, logistics,
 * message, label and merge operations. Long work runs on ThreadProxy threads, BackgroundWorker or
 * GTATask jobs and reports through IsWaiting and WaitMessage, whose setters call ReCount when
 * waiting or downloading ends, because Items changes are not recounted while either flag is set.
 * Online labels are fetched as PDFs in batches of five into a temporary folder, with a retry and a
 * fallback per tracking number, then merged with iTextSharp into one file that can carry SKU or
 * invoice pages. The nested SearchInfo and Category types supply the two filters that Filter and
 * ReCount combine with SelectFilterItem.
 */
using JSON.DataTableConverter;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using Order = JSON.GTA.Ali.BLL.Order;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;
using Formats = JSON.GTA.Ali.BLL.Formats;
using OnlineLogisticsService = JSON.GTA.Entity.Warehouse.OnlineLogisticsService;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Caching;
using JSON.GTA.Entity.Warehouse;
using JSON.Libraries.ExcelTemplate;
using JSON.GTA.Logistics;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Threading;
using JSON.GTA.Entity.CaiNiao;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// View model for the order screen, exposed to bindings through INotifyPropertyChanged.
    /// OrderBLL.Items, ShopSetting, SearchValue and SelectFilterItem are read by ReCount, Filter
    /// and the Items handler, so the constructor sets all of them before anything can reach those
    /// methods. Operation methods typically set IsWaiting true and clear it in a ThreadProxy
    /// callback or a finally block; setting it back to false also clears WaitMessage and recounts
    /// the categories.
    /// </summary>
    public class OrderManageViewModel : INotifyPropertyChanged
    {
        #region 私有变量

        /// <summary>
        /// View callback typed as taking a dictionary from order to string and returning an order
        /// array; the constructor rejects null, and it is kept here only as a stored reference.
        /// </summary>
        readonly Func<Dictionary<AliOrder, string>, AliOrder[]> _handOrderConfirm;
        /// <summary>
        /// View callback that receives the refreshed orders from DownloadSelectCallback; the
        /// constructor rejects null, so the callback can call it without a check.
        /// </summary>
        readonly Action<AliOrder[]> _setSelectedItems;
        /// <summary>
        /// Message business object used by the four message menu actions; each one calls it from
        /// inside a ThreadProxy delegate, so it runs off the thread that started the action.
        /// </summary>
        readonly Message2BLL _messageBLL;

        /// <summary>
        /// Store for AliOnlineDelivery records, read by UpdatePackage to reuse an existing record
        /// and written by PackageInfoRecord.
        /// </summary>
        private OnlineDeliveryBLL onlindDeliveryBLL;
        /// <summary>
        /// Backing field for SelectFilterItem. ReCount and Filter only apply it when it is an
        /// OrderFilterConditions or an OrderFilterConditionsMulti; any other value, null included,
        /// lets every order through the custom step.
        /// </summary>
        OrderFilter _selectFilterItem;
        /// <summary>
        /// Total package count of the label job in progress, set at the start of
        /// GetOnlinePrintLables and read by GetOnlinePrintLablesTask_StatusChanged to turn finished
        /// batches into a package figure; it is a single field, so the value from the most recent
        /// job is the one in use.
        /// </summary>
        private int packageCentent;
        private Category _selectedCagegory;
        private AliOrder _selectedItem;
        /// <summary>
        /// Backing field for OneDelivery, which only raises a change notification.
        /// </summary>
        private int _oneDelivery;
        /// <summary>
        /// Backing field for IsDownloading; while it is true, Items changes are not recounted.
        /// </summary>
        private bool _isDownloading;
        /// <summary>
        /// Backing field for IsWaiting; while it is true, Items changes are not recounted either.
        /// </summary>
        private bool _isWaiting;
        private string _waitMessage;
        private ObservableCollection<ExcelTemplateInfo> _exportSheet;
        /// <summary>
        /// Guard so only one SelectedLogistics task runs at a time; set when the task is queued and
        /// cleared by its TaskCompleted handler.
        /// </summary>
        private bool IsSelectedLogistics;
        /// <summary>
        /// The running optimisation task; SelectedLogisticsTask_StatusChanged writes progress into
        /// its Message.
        /// </summary>
        private GTATask selectedLogisticsTask;

        #endregion

        /// <summary>
        /// Order of setup matters: the callbacks are checked, then the categories and search are
        /// built, and only then is the per-shop OrderBLL obtained. If OrderBLL is still loading,
        /// counting is deferred until it raises LoadedOrders; otherwise it starts at once.
        /// </summary>
        public OrderManageViewModel(OnlineShop currentShop, Func<Dictionary<AliOrder, string>, AliOrder[]> handOrderConfirm, Action<AliOrder[]> setSelectedItems)
        {
            // setSelectedItems is checked before handOrderConfirm, so when both are null the
            // exception names setSelectedItems.
            if (setSelectedItems == null)
            {
                throw new ArgumentNullException("setSelectedItems");
            }
            if (handOrderConfirm == null)
            {
                throw new ArgumentNullException("handOrderConfirm");
            }
            this._handOrderConfirm = handOrderConfirm;
            this._setSelectedItems = setSelectedItems;

            // 状态分类
            Categories = Category.CreateCategories();
            // Starts on the WaitSend category. SelectedCategory is set before OrderBLL exists,
            // which is safe only because the setter calls ReCount while IsDownloading is true and
            // that flag is still false here.
            SelectedCategory = Categories.First(item => item.CategoryName == CategoryName.WaitSend);
            // A new SearchInfo runs Reset in its own constructor, so the fuzzy option is selected
            // and the search snapshot is empty before the first count.
            SearchValue = new SearchInfo();

            //订单业务相关
            this.CurrentShop = currentShop;
            // EnsureInstance is keyed on the shop, and its progress events drive IsWaiting and
            // WaitMessage on this view model through the two handlers below.
            this.OrderBLL = Order.EnsureInstance(this.CurrentShop);
            this.OrderBLL.IsShowProgressBar += OrderBLL_IsShowProgressBar;
            this.OrderBLL.ProgressMessage += OrderBLL_ProgressMessage;
            // Direct cast, so a shop whose Setting is not an AliShopSetting makes the constructor
            // throw InvalidCastException.
            this.ShopSetting = (AliShopSetting)this.CurrentShop.Setting;
            _messageBLL = new Message2BLL();
            // 自定义筛选
            FilterBLL = CustomFilterBLL.CreateInstances();
            //物流在线下单持久化数据
            onlindDeliveryBLL = new OnlineDeliveryBLL();
            // 筛选条件
            SelectFilterItem = OrderFilterConditions.Empty;
            // IsWaiting mirrors the business object's loading state. When loading, the
            // LoadedOrders handler performs the first count and hooks the Items collection later;
            // the false case calls ItemsLoaded directly because assigning false to an already
            // false IsWaiting does not reach the setter's ReCount.
            IsWaiting = OrderBLL.IsLoadingData;
            if (IsWaiting)
            {
                OrderBLL.LoadedOrders += OrderBLL_LoadedOrders;
                WaitMessage = Lang.LoadOrderWaitMessage;
            }
            else
            {
                ItemsLoaded();
            }
        }

        /// <summary>
        /// The progress text arrives in the sender argument. A sender that is not a string yields
        /// null, which becomes the new WaitMessage.
        /// </summary>
        private void OrderBLL_ProgressMessage(object sender, EventArgs e)
        {
            WaitMessage = sender as String;
        }

        private void OrderBLL_IsShowProgressBar(object sender, EventArgs e)
        {
            // The sender carries a boxed bool. A null sender or any non-bool value gives a null
            // bool?, which is treated like false and ends the waiting state.
            bool? isShow = sender as bool?;
            if (isShow == true)
            {
                IsWaiting = true;
            }
            else
            {
                IsWaiting = false;
            }
        }

        #region 自定义事件

        // 定义发送消息/下载完成
        public delegate void OpenSendMesasge(AliOrder[] aliOrder);
        public delegate void DownloadFinish();
        /// <summary>
        /// 打开窗体MessageDetails.xaml
        /// </summary>
        public event OpenSendMesasge SendMessage;
        /// <summary>
        /// 触发发送消息事件
        /// </summary>
        public void DoSendMessage(AliOrder[] aliOrder)
        {
            if (SendMessage != null)
            {
                SendMessage.Invoke(aliOrder);
            }
        }
        /// <summary>
        /// 出库事件
        /// </summary>
        public event OutInventory OutInventoryEnvent;
        /// <summary>
        /// 下载订单完成事件
        /// </summary>
        public event DownloadFinish DownloadFinishEvent;
        public delegate void OutInventory(AliOrder[] aliOrders);
        /// <summary>
        /// Raises OutInventoryEnvent only when a handler is attached; the orders array is passed
        /// through unchanged.
        /// </summary>
        public void DoOutInventory(AliOrder[] aliOrders)
        {
            if (OutInventoryEnvent != null)
            {
                OutInventoryEnvent.Invoke(aliOrders);
            }
        }

        #endregion

        #region 属性

        /// <summary>
        /// Per-shop business object from Order.EnsureInstance; most operations here delegate to it.
        /// </summary>
        public Order OrderBLL { get; private set; }

        public OnlineShop CurrentShop { get; private set; }

        public AliShopSetting ShopSetting { get; private set; }

        public CustomFilterBLL FilterBLL { get; private set; }

        /// <summary>
        /// Static and read from the LogisticsBLL singleton each time, so every instance of this
        /// view model sees the same collection.
        /// </summary>
        public static ObservableCollection<MemberAliLogisticsWay> Logisticses
        {
            get { return LogisticsBLL.EnsureInstance().Logisticses; }
        }

        #endregion

        #region 相关方法

        /// <summary>
        /// 保存备注
        /// </summary>
        /// <param name="orders"></param>
        public void GenerateRemark(AliOrder[] orders)
        {
            // Runs on the calling thread and does not set IsWaiting; it only updates WaitMessage
            // with a running count, for example "2/5" while saving the second of five remarks, and
            // stores each order's current LocalRemark.
            try
            {
                WaitMessage = "正在保存备注...";
                int count = 0, length = orders.Length;
                foreach (AliOrder aliOrder in orders)
                {
                    count++;
                    WaitMessage = string.Format("正在保存备注...{0}/{1}", count, length);
                    OrderBLL.UpdateLocalRemark(aliOrder, aliOrder.LocalRemark);
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Only shows a fixed message box; no order data is read or changed.
        /// </summary>
        public void GetProductWeight(AliOrder[] orders)
        {
            try
            {
                MessageBoxHelper.ShowMessage("获取重量无效！");
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 订单下载成功完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OrderBLL_LoadedOrders(object sender, EventArgs e)
        {
            // ItemsLoaded counts and hooks Items, then clearing IsWaiting counts once more and
            // empties WaitMessage, and only after that is DownloadFinishEvent raised.
            ItemsLoaded();
            IsWaiting = false;
            //触发订单下载完成后事件
            DownloadFinishEvent();
        }

        private void ItemsLoaded()
        {
            ReCount();
            // From here on, every change to Items reaches Items_CollectionChanged, which recounts
            // unless the screen is waiting or downloading.
            OrderBLL.Items.CollectionChanged += Items_CollectionChanged;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes that arrive during a wait or a download are not recounted here; the
            // IsWaiting and IsDownloading setters call ReCount when the flag goes back to false,
            // which brings the counts up to date.
            if (IsWaiting == false && IsDownloading == false)
            {
                ReCount();
                RefreshSelectedItem(e.OldItems, e.NewItems);
            }
        }

        private void RefreshSelectedItem(IList oldItems, IList newItems)
        {
            // Keeps the selection on the same order when the collection swaps an instance. This
            // applies only when both old and new item lists are present, as in a Replace, and the
            // old list holds the selected object. Example: the selected order with ID 7 is
            // replaced by a new object with ID 7, and SelectedItem moves to that new object.
            if (oldItems != null
                && newItems != null
                && SelectedItem != null
                && oldItems.Contains(SelectedItem))
            {
                foreach (AliOrder item in newItems)
                {
                    if (item.ID == SelectedItem.ID)
                    {
                        SelectedItem = item;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 重新计算各个菜单对应的订单数量
        /// </summary>
        public List<long> ReCount()
        {
            // Recomputes every category Count from OrderBLL.Items and returns the OrderIDs of
            // orders that pass the search filter. When Items is null, the counts become zero and
            // the list is empty.
            List<long> removes = new List<long>();

            // One slot per enum value. The slots are written through CategoryName and
            // AliOrderLocalState casts and read back through CategoryName, so both enums must stay
            // within twelve values.
            int[] counts = new int[12];
            if (OrderBLL.Items != null)
            {
                LogisticsBLL.EnsureInstance();
                foreach (AliOrder order in OrderBLL.Items)
                {
                    // 过滤器
                    if (SearchValue.Filter(order) == false)
                    {
                        continue;
                    }
                    // IDs are collected after the search filter but before the custom filter, so
                    // the returned list can include orders that the category counts leave out.
                    removes.Add(order.OrderID);
                    //已添加过滤功能

                    bool ofterCustom = true;
                    // The custom filter comes in two shapes: a single condition set, or a multi
                    // set whose list may be null and is passed through as a null array in that
                    // case.
                    if (SelectFilterItem is OrderFilterConditions)
                    {
                        ofterCustom = OrderFilterConditions.Filter(order, (OrderFilterConditions)SelectFilterItem);
                    }
                    else if (SelectFilterItem is OrderFilterConditionsMulti)
                    {
                        ofterCustom = OrderFilterConditionsMulti.Filter(order, ((OrderFilterConditionsMulti)SelectFilterItem).OrderFilterMulti?.ToArray());
                    }
                    if (ofterCustom == false)
                    {
                        continue;
                    }

                    //计算右键菜单数量
                    counts[(int)CategoryName.All]++;

                    // Exception orders always add to the Exception count. They add to one more
                    // category only when a mark and its matching shop setting agree, checked in
                    // this order: SeqId 5 with IsVisibilitySalesReturnForWaitSend, then 7 with
                    // IsVisibilityVirtualDeliver, then 6 with IsVisibilityFreezeForWaitSend. Only
                    // the first match counts.
                    if (IsException(order))
                    {
                        counts[(int)CategoryName.Exception]++;
                        //1.判断是否显示销退待发货
                        if (ShopSetting.IsVisibilitySalesReturnForWaitSend && order.Marks?.Contains(m => m.SeqId == 5) == true)
                        {
                            // Counted under the order's own local state.
                            counts[(int)order.LocalState]++;
                        }
                            //2.判断是否显示时效验证异常
                        else if (ShopSetting.IsVisibilityVirtualDeliver && order.Marks?.Contains(m => m.SeqId == 7) == true)
                        {
                            // Counted under PackDelivery whatever the order's local state is.
                            counts[(int)CategoryName.PackDelivery]++;
                        }
                            //3.判断是否显示冻结待发货
                        else if (ShopSetting.IsVisibilityFreezeForWaitSend && order.Marks?.Contains(m => m.SeqId == 6) == true)
                        {
                            counts[(int)order.LocalState] += 1;
                        }
                    }
                    else
                    {
                        // Non-exception orders count under their local state. The index comes from
                        // AliOrderLocalState, but the loop below reads it back by CategoryName, so
                        // a state only reaches a category when both enums share the same number.
                        counts[(int)order.LocalState] += 1;
                    }
                }
            }
            foreach (Category category in Categories)
            {
                // Only categories whose CategoryName value is at most All's receive a count; any
                // category with a larger value keeps its previous Count.
                if (category.CategoryName <= CategoryName.All)
                {
                    category.Count = counts[(int)category.CategoryName];
                }
            }
            return removes;
        }

        #endregion
        #region 自定义筛选操作

        public OrderFilter SelectFilterItem
        {
            get { return _selectFilterItem; }
            // Setting a different filter notifies bindings, raises SelectedFilterChanged with null
            // event args and records the function use. The setter does not recount, so category
            // counts stay as they were until something else calls ReCount.
            set
            {
                if (_selectFilterItem != value)
                {
                    _selectFilterItem = value;
                    OnPropertyChanged("SelectFilterItem");
                    OnSelectedFilterChanged(null);
                    FunctionRecord.Current.Record(GtaFunctions.CustomFilterSelectChanged);
                }
            }
        }

        private string RecordFilter { get; set; }

        protected virtual void OnSelectedFilterChanged(EventArgs e)
        {
            if (SelectedFilterChanged != null)
            {
                SelectedFilterChanged(this, e);
            }
        }
        public event EventHandler SelectedFilterChanged;

        /// <summary>
        /// Row predicate. Non-AliOrder items are rejected. An order must pass the selected
        /// category, the search snapshot and the custom filter.
        /// </summary>
        public bool Filter(object item)
        {
            var aliOrder = item as AliOrder;

            if (aliOrder != null)
            {
                bool ofterCustom = true;
                if (SelectFilterItem is OrderFilterConditions)
                {
                    ofterCustom = OrderFilterConditions.Filter(aliOrder, SelectFilterItem as OrderFilterConditions);
                }
                else if (SelectFilterItem is OrderFilterConditionsMulti)
                {
                    ofterCustom = OrderFilterConditionsMulti.Filter(aliOrder, (SelectFilterItem as OrderFilterConditionsMulti).OrderFilterMulti?.ToArray());
                }

                // The single & evaluates both the category test and the search test even when the
                // first one fails; the custom result was already computed above, so && adds no
                // saving here.
                return SelectedCategory.Filter(aliOrder, ShopSetting.IsVisibilityVirtualDeliver, ShopSetting.IsVisibilitySalesReturnForWaitSend, ShopSetting.IsVisibilityFreezeForWaitSend) & SearchValue.Filter(aliOrder) && ofterCustom;
            }
            return false;
        }

        #endregion

        #region 搜索条件

        public SearchInfo SearchValue { get; private set; }

        public AliOrderState[] SearchOrderStatusItems
        {
            get { return SearchInfo.SearchOrderStatusItems; }
        }

        public AliOrderDateType[] SearchDateTypeItems
        {
            get { return SearchInfo.SearchDateTypeItems; }
        }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 导出pdf文件
        /// </summary>
        /// <param name="printPackages"></param>
        /// <returns></returns>
        public OrderPacketInfo[] GetOnlinePrintLabels(Action<int, List<string>> action, string saveFileName, PdfGenerationType generationType, OrderPacketInfo[] printPackages)
        {
            #region 获取菜鸟线上标签
            // PdfGenerationType.Taobao writes the bytes of a single online call straight to the
            // file and returns every input package, without checking each one. Every other type
            // goes through the batched download, the confirmation and the merge below, and returns
            // only the packages whose label arrived.
            if (generationType == PdfGenerationType.Taobao)
            {
                // The Taobao path fetches every label in one request by tracking number; an
                // exception or a null result from that call propagates to the caller.
                File.WriteAllBytes(saveFileName, OrderBLL.GetPrintLabelsForOnline(printPackages.Select(p => p.TrackingNumber).ToArray()));
                return printPackages;
            }
            else
            {
                string directoryName;
                List<OrderPacketInfo> successPackages = new List<OrderPacketInfo>();
                // Unique folder under the executable path, so concurrent jobs don't share label
                // files; it is deleted in the finally block whether or not the merge succeeds.
                directoryName = Path.Combine(AppUtility.ExecPath, "_temp", "PDF", Guid.NewGuid().ToString());
                Directory.CreateDirectory(directoryName);
                try
                {
                    Multitask<OrderPacketInfo[], Dictionary<string, OrderPacketInfo>>.DataInfo[] finishDatas, errorDatas;
                    GetOnlinePrintLables(action, printPackages, directoryName, generationType, out finishDatas, out errorDatas);
                    // When not one batch finished, the method throws even if some labels were
                    // fetched. When some batches errored, the user is asked whether to continue
                    // with the rest; declining throws.
                    if (finishDatas.Length == 0)
                    {
                        throw new Exception("获取线上标签出错，请确认选中的订单是否是线上发货/是否存在运单号");
                    }
                    else if (errorDatas.Length == 0 || MessageBoxHelper.Confirm(string.Format("获取线上标签中有 {0} 个获取失败，是否继续生成标签？", errorDatas.Length)))
                    {
                        if (finishDatas != null && finishDatas.Any())
                        {
                            // Each finished batch yields a dictionary from temp file path to
                            // package; the values become the returned success list, in batch
                            // order.
                            foreach (var item in finishDatas)
                            {
                                if (item.Reulst != null && item.Reulst.Any())
                                {
                                    foreach (var kv in item.Reulst)
                                    {
                                        successPackages.Add(kv.Value);
                                    }
                                }
                            }
                        }
                        // Product images are fetched only for TaobaoWithImage; TaobaoWithImage2
                        // goes straight to the merge.
                        if (generationType == PdfGenerationType.TaobaoWithImage && finishDatas != null && finishDatas.Any())
                        {
                            DownloadImagesForOnlinePrintLabels(finishDatas);
                        }
                        // The success count becomes the invoice total. Example: three labels
                        // arrive, so the invoice pages are numbered 1, 2 and 3 of 3.
                        MergePdfForForOnlinePrintLabels(saveFileName, generationType, finishDatas, successPackages.Count);
                        return successPackages.ToArray();
                    }
                    else
                    {
                        throw new Exception("部分单号获取失败，客户中断当前操作");
                    }
                }
                catch
                {
                    // The rethrow keeps the original stack; its only purpose is to let the finally
                    // block run the cleanup.
                    throw;
                }
                finally
                {
                    try
                    {
                        // Cleanup errors are swallowed so a locked temp file can't hide the result
                        // or the real exception.
                        Directory.Delete(directoryName, true);
                    }
                    catch { }
                }
            }
            #endregion
        }

        /// <summary>
        /// 合并线上标签,中间插入一个发票
        /// </summary>
        /// <param name="saveFileName"></param>
        /// <param name="generationType"></param>
        /// <param name="finishDatas"></param>
        private void MergePdfForForOnlinePrintLabels(string saveFileName, PdfGenerationType generationType, Multitask<OrderPacketInfo, string>.DataInfo[] finishDatas)
        {
            // Merges one label file per DataInfo, whose Reulst holds a file path and whose Param
            // holds the package. The running index i and finishDatas.Length number the invoice
            // pages. FileMode.Create overwrites any existing output file.
            PdfHelper pdfHelper = new PdfHelper();

            // 把生成的文件合并
            using (Document doc = new Document())
            {
                using (FileStream fs = new FileStream(saveFileName, FileMode.Create))
                {
                    using (PdfCopy copy = new PdfCopy(doc, fs))
                    {
                        doc.Open();
                        int i = 0;
                        foreach (Multitask<OrderPacketInfo, string>.DataInfo item in finishDatas)
                        {
                            i++;
                            // Each label is read fully into memory so that the SKU step can
                            // rewrite the bytes before PdfReader opens them.
                            byte[] pdfData = File.ReadAllBytes(item.Reulst);
                            //taobao 的面单后面增加装箱单
                            if (generationType == PdfGenerationType.TaobaoWithSku)
                            {
                                // For TaobaoWithSku, PdfHelper returns new PDF bytes built from
                                // the label and the package's products.
                                pdfData = pdfHelper.AddPrintLableWithSku(pdfData, item.Param);
                            }

                            using (PdfReader reader = new PdfReader(pdfData))
                            {
                                copy.AddDocument(reader);
                            }
                            // 如果要生成相应的报关单就增加一页
                            if (generationType == PdfGenerationType.TaobaoWithImage)
                            {
                                //判断是否有商品信息
                                if (item.Param.PacketOrderProductList != null && item.Param.PacketOrderProductList.Length > 0)
                                {
                                    // An invoice page is added only for TaobaoWithImage and only
                                    // when the package has products; packages without products get
                                    // their label alone.
                                    using (PdfReader reader = new PdfReader(pdfHelper.CreateInvoiceForOnline(item.Param, i, finishDatas.Length)))
                                    {
                                        copy.AddDocument(reader);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="finishDatas"></param>
        private void DownloadImagesForOnlinePrintLabels(Multitask<OrderPacketInfo, string>.DataInfo[] finishDatas)
        {
            // Collects distinct, non-blank product image paths from every package and downloads
            // the missing ones into the ImageDownloader cache, with progress titled as product
            // images.
            List<string> urls = new List<string>();
            foreach (var item in finishDatas)
            {
                if (item.Param.PacketOrderProductList != null)
                {
                    foreach (PacketOrderProduct product in item.Param.PacketOrderProductList)
                    {
                        var fileName = product.Product?.ProductAbsoluteImagePath;
                        if (!string.IsNullOrWhiteSpace(fileName) && urls.Contains(fileName) == false)
                        {
                            urls.Add(fileName);
                        }
                    }
                }
            }

            // Each URL maps to its cache file. A file that already exists is not downloaded again,
            // and its folder is created first when absent. The lambda returns the cache path.
            using (Multitask<string, string> item = new Multitask<string, string>(5, urls.ToArray(), imageUri =>
            {
                string fileName = ImageDownloader.GetCacheFile(imageUri);
                if (!File.Exists(fileName))
                {
                    string dirName = Path.GetDirectoryName(fileName);
                    if (!Directory.Exists(dirName)) Directory.CreateDirectory(dirName);
                    File.WriteAllBytes(fileName, ImageUtility.DownloadImage(imageUri));
                }
                return fileName;
            }))
            {
                item.Title = "产品图片";
                // This overload reports through the label progress handler, which multiplies
                // finished tasks by five and caps at packageCentent, so its text is scaled for
                // label batches, not image counts.
                item.StatusChanged += GetOnlinePrintLablesTask_StatusChanged;
                item.WaitAll();
            }
        }

        /// <summary>
        /// Overload for batched results: walks every package in every finished dictionary and
        /// gathers distinct image paths in the same way. When nothing was collected, no task is
        /// started.
        /// </summary>
        private void DownloadImagesForOnlinePrintLabels(Multitask<OrderPacketInfo[], Dictionary<string, OrderPacketInfo>>.DataInfo[] finishDatas)
        {
            if (finishDatas != null && finishDatas.Any())
            {
                List<string> urls = new List<string>();
                foreach (var item in finishDatas)
                {
                    if (item.Reulst != null && item.Reulst.Any())
                    {
                        foreach (var kv in item.Reulst)
                        {
                            if (kv.Value.PacketOrderProductList != null)
                            {
                                foreach (PacketOrderProduct product in kv.Value.PacketOrderProductList)
                                {
                                    var fileName = product.Product?.ProductAbsoluteImagePath;
                                    if (!string.IsNullOrWhiteSpace(fileName) && urls.Contains(fileName) == false)
                                    {
                                        urls.Add(fileName);
                                    }
                                }
                            }
                        }
                    }
                }
                // With no image URLs, no Multitask is created, so no progress event fires.
                if (urls.Any())
                {
                    using (Multitask<string, string> item = new Multitask<string, string>(5, urls.ToArray(), imageUri =>
                    {
                        string fileName = ImageDownloader.GetCacheFile(imageUri);
                        if (!File.Exists(fileName))
                        {
                            string dirName = Path.GetDirectoryName(fileName);
                            if (!Directory.Exists(dirName)) Directory.CreateDirectory(dirName);
                            File.WriteAllBytes(fileName, ImageUtility.DownloadImage(imageUri));
                        }
                        return fileName;
                    }))
                    {
                        item.Title = "产品图片";
                        // Reports plain finished/total counts, because each task here is one
                        // image, not a batch of five.
                        item.StatusChanged += GetOnlinePrintLablesImgTask_StatusChanged;
                        item.WaitAll();
                    }
                }

            }
        }

        /// <summary>
        /// 合并线上标签,中间插入一个发票
        /// </summary>
        /// <param name="saveFileName"></param>
        /// <param name="generationType"></param>
        /// <param name="finishDatas"></param>
        private void MergePdfForForOnlinePrintLabels(string saveFileName, PdfGenerationType generationType, Multitask<OrderPacketInfo[], Dictionary<string, OrderPacketInfo>>.DataInfo[] finishDatas, int totalCount = 0)
        {
            // A null array leaves the output file untouched; an empty array still creates an
            // empty-document output.
            if (finishDatas == null)
            {
                return;
            }
            PdfHelper pdfHelper = new PdfHelper();

            // 把生成的文件合并
            using (Document doc = new Document())
            {
                using (FileStream fs = new FileStream(saveFileName, FileMode.Create))
                {
                    using (PdfCopy copy = new PdfCopy(doc, fs))
                    {
                        doc.Open();
                        int i = 0;
                        // Label files are merged in batch order, and within a batch in the
                        // dictionary's enumeration order; i counts labels across all batches and
                        // numbers the invoice pages against totalCount.
                        foreach (Multitask<OrderPacketInfo[], Dictionary<string, OrderPacketInfo>>.DataInfo item in finishDatas)
                        {
                            if (item.Reulst != null && item.Reulst.Any())
                            {
                                foreach (var kv in item.Reulst)
                                {
                                    i++;
                                    // The key is the temp file path written by
                                    // GetOnlinePrintLables, so this must run before the caller
                                    // deletes the temp folder.
                                    byte[] pdfData = File.ReadAllBytes(kv.Key);
                                    //taobao 的面单后面增加装箱单
                                    if (generationType == PdfGenerationType.TaobaoWithSku)
                                    {
                                        // For TaobaoWithSku, the label bytes are replaced by
                                        // PdfHelper's version that includes the package's
                                        // products.
                                        pdfData = pdfHelper.AddPrintLableWithSku(pdfData, kv.Value);
                                    }

                                    using (PdfReader reader = new PdfReader(pdfData))
                                    {
                                        copy.AddDocument(reader);
                                    }
                                    // 如果要生成相应的报关单就增加一页
                                    if (generationType == PdfGenerationType.TaobaoWithImage)
                                    {
                                        //判断是否有商品信息
                                        if (kv.Value.PacketOrderProductList != null && kv.Value.PacketOrderProductList.Length > 0)
                                        {
                                            // TaobaoWithImage appends the first invoice layout
                                            // after each label that has products.
                                            using (PdfReader reader = new PdfReader(pdfHelper.CreateInvoiceForOnline(kv.Value, i, totalCount)))
                                            {
                                                copy.AddDocument(reader);
                                            }
                                        }
                                    }
                                    // TaobaoWithImage2 appends the second invoice layout under the
                                    // same product condition; these two checks exclude each other
                                    // because generationType holds one value.
                                    if (generationType == PdfGenerationType.TaobaoWithImage2)
                                    {
                                        //判断是否有商品信息
                                        if (kv.Value.PacketOrderProductList != null && kv.Value.PacketOrderProductList.Length > 0)
                                        {
                                            using (PdfReader reader = new PdfReader(pdfHelper.CreateInvoiceForOnline2(kv.Value, i, totalCount)))
                                            {
                                                copy.AddDocument(reader);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the packages into batches of five, fetches each batch's label data, downloads
        /// each PDF into directoryName and reports results through the two out arrays. Tracking
        /// numbers that fail both the download and the fallback are passed to action together with
        /// the total package count.
        /// </summary>
        private void GetOnlinePrintLables(Action<int, List<string>> action, OrderPacketInfo[] printPackages, string directoryName, PdfGenerationType generationType, out Multitask<OrderPacketInfo[], Dictionary<string, OrderPacketInfo>>.DataInfo[] finishDatas, out Multitask<OrderPacketInfo[], Dictionary<string, OrderPacketInfo>>.DataInfo[] errorDatas)
        {
            // Stored for the progress handler before any task starts.
            packageCentent = printPackages.Length;

            List<OrderPacketInfo[]> poLists = new List<OrderPacketInfo[]>();
            // Worked example for 12 packages: i=0 takes items 0–4, i=1 takes 5–9, i=2 takes 10–11,
            // and count then reaches 15, which ends the loop. Zero packages produce no batches.
            for (int i = 0, count = 0; count < printPackages.Length; count = (++i) * 5)
            {
                //每批包裹5个
                poLists.Add(printPackages.Skip(i * 5).Take(5)?.ToArray());
            }

            // Shared by every batch lambda; failures are appended here from inside the Multitask
            // work.
            List<string> trackingNos = new List<string>();

            // Multitask is given 5 and the batch array; the lambda turns one batch into a
            // dictionary from saved file path to package. WaitAll blocks, and FinishDatas and
            // ErrorDatas are read after it returns.
            using (Multitask<OrderPacketInfo[], Dictionary<string, OrderPacketInfo>> item = new Multitask<OrderPacketInfo[], Dictionary<string, OrderPacketInfo>>(5, poLists?.ToArray(), p =>
             {
                 Dictionary<string, OrderPacketInfo> filePaths = new Dictionary<string, OrderPacketInfo>();
                 try
                 {
                     // One request per batch, by tracking number. A null result leaves the
                     // dictionary empty for this batch.
                     AliOrderPrintData[] datas = OrderBLL.GetPrintLabelsForOnlineOss(p.Select(s => s.TrackingNumber)?.ToArray());
                     if (datas != null)
                     {
                         foreach (var data in datas)
                         {
                             // Per-label attempt counter: the first failure retries, the second
                             // switches to the older single-number call, and then the loop always
                             // ends.
                             int reCount = 0;
                             while (true)
                             {
                                 // Each attempt writes to a new Guid file name, so a failed
                                 // partial write is never reused.
                                 string filePath = Path.Combine(directoryName, Guid.NewGuid().ToString() + ".pdf");
                                 try
                                 {
                                     // Matched by tracking number; when no package in the batch
                                     // matches, the saved file is stored against a null package.
                                     var po = p.FirstOrDefault(k => k.TrackingNumber == data.TrackingNo);
                                     // A reported error is raised as an exception so it enters the
                                     // retry path. The same error recurs on the retry, so such an
                                     // item ends in the fallback.
                                     if (!string.IsNullOrWhiteSpace(data.ErrorMsg))
                                     {
                                         throw new Exception(data.ErrorMsg);
                                     }
                                     // Url is tried first and OssUrl second; both downloads set a
                                     // Referer header before fetching.
                                     if (!string.IsNullOrWhiteSpace(data.Url))
                                     {
                                         using (WebClient mywebclient = new WebClient())
                                         {
                                             mywebclient.Headers.Add(HttpRequestHeader.Referer, "api.labels.example");
                                             var pdfData = mywebclient.DownloadData(data.Url);
                                             File.WriteAllBytes(filePath, pdfData);
                                         }
                                     }
                                     else if (!string.IsNullOrWhiteSpace(data.OssUrl))
                                     {
                                         using (WebClient mywebclient = new WebClient())
                                         {
                                             mywebclient.Headers.Add(HttpRequestHeader.Referer, "api.labels.example");
                                             var pdfData = mywebclient.DownloadData(data.OssUrl);
                                             File.WriteAllBytes(filePath, pdfData);
                                         }
                                     }
                                     else
                                     {
                                         // Neither URL present counts as a failure and enters the
                                         // retry path.
                                         throw new Exception();
                                     }
                                     // The path is the key, so each label gets its own entry even
                                     // when two labels map to the same package.
                                     filePaths.Add(filePath, po);
                                     break;
                                 }
                                 catch (Exception)
                                 {
                                     // First failure: try the whole sequence once more with a new
                                     // file name.
                                     if (reCount == 0)
                                     {
                                         reCount++;
                                         continue;
                                     }
                                     else if (reCount == 1)
                                     {
                                         // Second failure: ask the business object for this single
                                         // tracking number's PDF bytes and save them. If that
                                         // returns null or throws, the number is recorded as
                                         // failed.
                                         reCount++;
                                         //使用老的cainiao  接口补偿
                                         try
                                         {
                                             var pdfData = OrderBLL.GetPrintLabelsForOnline(new string[] { data.TrackingNo });
                                             if (pdfData != null)
                                             {
                                                 var po = p.FirstOrDefault(k => k.TrackingNumber == data.TrackingNo);
                                                 File.WriteAllBytes(filePath, pdfData);
                                                 filePaths.Add(filePath, po);
                                             }
                                             else
                                                 throw new Exception();
                                         }
                                         catch (Exception)
                                         {
                                             trackingNos.Add(data.TrackingNo);
                                         }
                                     }
                                     // Reached after the fallback whether it worked or not, so no
                                     // label is tried more than three ways.
                                     break;
                                 }
                             }
                         }
                     }
                 }
                 catch { }
                 // The empty catch above means an exception from the batch request still returns
                 // whatever labels were saved, possibly none, rather than failing the task.
                 return filePaths;
             }))
            {
                item.Title = "线上标签";
                item.StatusChanged += GetOnlinePrintLablesTask_StatusChanged;
                item.WaitAll();
                finishDatas = item.FinishDatas;
                errorDatas = item.ErrorDatas;
            }
            // The callback runs only when at least one number failed, and gets the total package
            // count with the failed numbers.
            if (trackingNos != null && trackingNos.Any())
            {
                action(printPackages.Length, trackingNos);

            }
        }

        /// <summary>
        /// Passthrough to OrderBLL for a single package's label; the CurrentShop parameter hides
        /// the property of the same name.
        /// </summary>
        public string GetOnlinePrintLables(OnlineShop CurrentShop, PdfGenerationType pdf, OrderPacketInfo info, string trackingNumber, string directoryName)
        {
            return OrderBLL.GetOnlinePrintLables(CurrentShop, pdf, info, trackingNumber, directoryName);
        }

        /// <summary>
        /// Each finished task stands for up to five packages, so the done count is FinishCount × 5,
        /// capped at the total. Example with 12 packages: two finished batches show 10/12, and
        /// three show 12/12 instead of 15/12.
        /// </summary>
        private void GetOnlinePrintLablesTask_StatusChanged(object sender, EventArgs e)
        {
            IMultitask multitask = (IMultitask)sender;
            if (multitask.FinishCount * 5 > packageCentent)
            {
                WaitMessage = string.Format("正在获取{2}……({0}/{1})", packageCentent, packageCentent, multitask.Title);
            }
            else
            {
                WaitMessage = string.Format("正在获取{2}……({0}/{1})", multitask.FinishCount * 5, packageCentent, multitask.Title);
            }
        }

        /// <summary>
        /// Plain finished/total over the image tasks.
        /// </summary>
        private void GetOnlinePrintLablesImgTask_StatusChanged(object sender, EventArgs e)
        {
            IMultitask multitask = (IMultitask)sender;
            WaitMessage = string.Format("正在获取{2}……({0}/{1})", multitask.FinishCount, multitask.Count, multitask.Title);
        }

        #region 下载订单
        /// <summary>
        /// Fixed set built by Category.CreateCategories in the constructor; ReCount updates their
        /// Count values in place.
        /// </summary>
        public Category[] Categories { get; private set; }

        /// <summary>
        /// 获取或设置选中的菜单
        /// </summary>
        public Category SelectedCategory
        {
            get
            {
                return _selectedCagegory;
            }
            set
            {
                // The previous value is kept so SelectedCategoryChanged carries both old and new.
                if (_selectedCagegory != value)
                {
                    Category old = _selectedCagegory;
                    _selectedCagegory = value;
                    OnPropertyChanged("SelectedCategory");
                    OnSelectedCategoryChanged(new ChangedEventArgs<Category>(value, old));
                    // While downloading, Items_CollectionChanged skips recounting, so a category
                    // switch is the moment counts are refreshed during a download.
                    if (IsDownloading)
                    {
                        ReCount();
                    }
                }
            }
        }

        protected virtual void OnSelectedCategoryChanged(ChangedEventArgs<Category> e)
        {
            if (SelectedCategoryChanged != null)
            {
                SelectedCategoryChanged(this, e);
            }
        }
        public event EventHandler<ChangedEventArgs<Category>> SelectedCategoryChanged;

        /// <summary>
        /// 获取或设置选中的订单
        /// </summary>
        public AliOrder SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Reference comparison; assigning a different object with the same ID still
                // notifies bindings.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }
        public int OneDelivery
        {
            get { return _oneDelivery; }
            set
            {
                if (_oneDelivery != value)
                {
                    _oneDelivery = value;
                    OnPropertyChanged("OneDelivery");
                }
            }
        }

        public List<AliOrder> AllWaitDeliveryOrders { get; set; }

        #region 滚动字体的属性
        /// <summary>
        /// Starts at 20; only raises a change notification when set.
        /// </summary>
        private int _clockSize = 20;
        public int ClockSize
        {
            get
            {
                return _clockSize;
            }
            set
            {
                if (_clockSize != value)
                {
                    _clockSize = value;
                    this.OnPropertyChanged("ClockSize");
                }
            }
        }
        #endregion
        /// <summary>
        /// 使用各种参数获取订单
        /// </summary>
        /// <param name="begin">下单开始日期</param>
        /// <param name="end">下单结束日期</param>
        /// <param name="states">订单状态</param>
        public void Download(DateTime? begin, DateTime? end, AliOrderState[] states, bool isSyncMsgCount, bool isLogistics = false, bool isInventory = false, bool isOrderRemark = false, bool isHighSpeed = false)
        {
            // Ignored while a download is running. The object array must match the Action's first
            // eight parameters in order; the ninth parameter, a GTATask, is not in the array.
            // Setting IsDownloading true pauses recounting until the task completes.
            if (IsDownloading == false)
            {
                GTATask task = new GTATask(Lang.DownloadOrderTaskTitle, new Action<DateTime?, DateTime?, AliOrderState[], bool, bool, bool, bool, bool, GTATask>(GetOnlineOrders), true, false, new object[] { begin, end, states, isSyncMsgCount, isLogistics, isInventory, isOrderRemark, isHighSpeed });
                TaskEngine.AddTask(task);
                task.TaskCompleted += task_TaskCompleted;
                IsDownloading = true;
            }
        }

        private void GetOnlineOrders(DateTime? begin, DateTime? end, AliOrderState[] states, bool isSyncMsgCount, bool isLogistics, bool isInventory, bool isOrderRemark, bool isHighSpeed, GTATask task)
        {
            if (!isHighSpeed)
            {
                // Both branches pass isInventory ahead of isLogistics, the reverse of this
                // method's own parameter order; isHighSpeed only picks GetOrders2 over GetOrders.
                OrderBLL.GetOrders(begin, end, states, isSyncMsgCount, isInventory, isLogistics, isOrderRemark, task);
            }
            else
            {
                OrderBLL.GetOrders2(begin, end, states, isSyncMsgCount, isInventory, isLogistics, isOrderRemark, task);
            }
        }

        /// <summary>
        /// Clearing IsDownloading recounts through its setter before DownloadFinishEvent is raised.
        /// </summary>
        private void task_TaskCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            IsDownloading = false;
            //触发订单下载完成后事件
            DownloadFinishEvent();
        }

        /// <summary>
        /// 获取或设置是否正在下载
        /// </summary>
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                // Going back to false recounts, which picks up the Items changes skipped during
                // the download.
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                    OnPropertyChanged("IsDownloading");
                    if (value == false)
                    {
                        ReCount();
                    }
                }
            }
        }
        /// <summary>
        /// 获取或设置是否正在等待
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                // Going back to false clears WaitMessage and recounts. Handlers that set
                // WaitMessage after clearing IsWaiting leave that text visible.
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                    if (value == false)
                    {
                        WaitMessage = string.Empty;
                        ReCount();
                    }
                }
            }
        }
        /// <summary>
        /// 获取或设置等待信息
        /// </summary>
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

        /// <summary>
        /// 下载一个订单
        /// </summary>
        /// <param name="order"></param>
        public void DownloadSingle(AliOrder order)
        {
            // Fetches one order on a ThreadProxy thread; the callback clears waiting, then either
            // shows the error or selects the returned order.
            IsWaiting = true;
            WaitMessage = Lang.DownloadOrderMessage;
            ThreadProxy.Execute<AliOrder, AliOrder>(OrderBLL.GetOnlineOrder, order, DownloadSingleCallback);
        }

        private void DownloadSingleCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            if (result.HasError == true)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                // The freshly downloaded instance becomes the selection; a non-AliOrder result
                // sets it to null.
                SelectedItem = result.Result as AliOrder;
            }
        }

        /// <summary>
        /// 获取多个订单信息
        /// </summary>
        /// <param name="datas"></param>
        public void DownloadSelect(AliOrder[] datas)
        {
            // Downloads several orders off the calling thread; the result array goes to the view's
            // setSelectedItems callback.
            IsWaiting = true;
            WaitMessage = Lang.DownloadOrderMessage;
            ThreadProxy.Execute(downloadSelect, datas, DownloadSelectCallback);
        }

        private void DownloadSelectCallback(ThreadProxyCallbackResult result)
        {
            // On error the view callback is not called; IsWaiting is cleared in both cases, after
            // the callback has run.
            if (result.HasError == true)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                _setSelectedItems((AliOrder[])result.Result);
            }
            IsWaiting = false;
        }

        private AliOrder[] downloadSelect(AliOrder[] datas)
        {
            return OrderBLL.DownloadSelect(datas);
        }
        #endregion

        #region 数据导出
        public ObservableCollection<ExcelTemplateInfo> ExportSheet
        {
            get
            {
                return _exportSheet;
            }
            set
            {
                if (_exportSheet != value)
                {
                    _exportSheet = value;
                    OnPropertyChanged("ExportSheet");
                }
            }
        }
        #endregion

        #region 操作菜单

        #region 优选物流
        /// <summary>
        /// 物流优选
        /// </summary>
        /// <param name="orders"></param>
        public void SelectedLogistics(AliOrder[] orders)
        {
            // Queues a GTATask for logistics optimisation unless one is already running, in which
            // case the user is told to wait.
            if (IsSelectedLogistics == false)
            {
                GTATask task = new GTATask("优选物流", new Action<AliOrder[], GTATask>(SelectedLogisticsTask), true, false, new object[] { orders });
                selectedLogisticsTask = task;
                TaskEngine.AddTask(task);
                task.TaskCompleted += selectedLogisticsTask_TaskCompleted;
                IsSelectedLogistics = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("正在优选物流中,请耐心等待");
            }
        }

        void selectedLogisticsTask_TaskCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            IsSelectedLogistics = false;
        }

        /// <summary>
        /// Runs inside the task. It subscribes the status handler on the shared
        /// QuickOnlineSubmitBLL.Current before starting the optimisation over the orders.
        /// </summary>
        void SelectedLogisticsTask(AliOrder[] orders, GTATask task = null)
        {
            QuickOnlineSubmitBLL.Current.OnSelectedLogisticsStatusChanged += SelectedLogisticsTask_StatusChanged;
            QuickOnlineSubmitBLL.Current.SelectedLogistics(orders.ToList(), true);
        }

        private void SelectedLogisticsTask_StatusChanged(object sender, EventArgs e)
        {
            IMultitask multitask = (IMultitask)sender;
            // Shows a done message when every part has finished, otherwise a finished/total count,
            // by writing to the stored task's Message.
            if (multitask.FinishCount == multitask.Count)
            {
                selectedLogisticsTask.Message = string.Format("{0}完成", multitask.Title);
            }
            else
            {
                selectedLogisticsTask.Message = string.Format("正在{2}……({0}/{1})", multitask.FinishCount, multitask.Count, multitask.Title);
            }
        }
        #endregion 优选物流

        #region 清除优选信息
        /// <summary>
        /// Clears each order's preferred-channel data one by one on the calling thread, showing an
        /// ordinal count in WaitMessage.
        /// </summary>
        public void ClearProferredChannelInfo(AliOrder[] orders)
        {
            IsWaiting = true;
            int Count = 0;
            foreach (AliOrder aliOrder in orders)
            {
                Count++;
                WaitMessage = string.Format("正在清除第{0}个优选信息...", Count);
                QuickOnlineSubmitBLL.Current.ClearProferredChannelInfo(aliOrder);
            }
        }
        #endregion

        #region 导出
        /// <summary>
        /// 导出订单
        /// </summary>
        /// <param name="templateInfo"></param>
        /// <param name="destFile"></param>
        public void ExportDatas(TemplateInfo templateInfo, string destFile, IEnumerable<AliOrder> orders)
        {
            // Exports through OrderBLL.Export on a ThreadProxy thread; the callback clears waiting
            // and shows any error.
            IsWaiting = true;
            WaitMessage = Lang.OrderExporttingWaitMessage;
            ThreadProxy.Execute(OrderBLL.Export, templateInfo, destFile, orders, ExportDatasCallback);
        }
        #endregion
        private void ExportDatasCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            if (result.HasError == true)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
        #region 删除
        /// <summary>
        /// The worker is started before IsWaiting is set. Called on the UI thread,
        /// RunWorkerCompleted is posted back to that thread, so it cannot run before the two lines
        /// below.
        /// </summary>
        public void Delete(AliOrder[] orders)
        {
            BackgroundWorker deleteBackgroundWorker = new BackgroundWorker();
            deleteBackgroundWorker.DoWork += deleteBackgroundWorker_DoWork;
            deleteBackgroundWorker.RunWorkerCompleted += deleteBackgroundWorker_RunWorkerCompleted;
            deleteBackgroundWorker.RunWorkerAsync(orders);

            IsWaiting = true;
            WaitMessage = Lang.WaitDeleteMessage;
        }

        /// <summary>
        /// Unhooks both handlers and disposes the worker before surfacing any error. A failure in
        /// ShiftDelete is rethrown here, on the thread that raised RunWorkerCompleted.
        /// </summary>
        void deleteBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsWaiting = false;
            BackgroundWorker deleteBackgroundWorker = (BackgroundWorker)sender;
            deleteBackgroundWorker.DoWork -= deleteBackgroundWorker_DoWork;
            deleteBackgroundWorker.RunWorkerCompleted -= deleteBackgroundWorker_RunWorkerCompleted;
            deleteBackgroundWorker.Dispose();
            if (e.Error != null)
            {
                throw e.Error;
            }
        }

        void deleteBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            OrderBLL.ShiftDelete(e.Argument as AliOrder[]);
        }
        #endregion

        #region 补发和售后

        /// <summary>
        /// An order counts as an exception when any of its marks has MType OrderException; null
        /// Marks means not an exception.
        /// </summary>
        private static bool IsException(AliOrder order)
        {
            if (order.Marks != null)
            {
                foreach (MemberMark item in order.Marks)
                {
                    if (item.MType == MarkType.OrderException)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
        #region 消息操作操作菜单
        /// <summary>
        /// 标记消息为已读
        /// </summary>
        /// <param name="datas"></param>
        public void MarkReadSelectOrderMsg(AliOrder[] datas)
        {
            // Marks the order message thread as read for each order on a ThreadProxy thread.
            // Merged orders mark each child order instead of the parent.
            IsWaiting = true;
            ThreadProxy.Execute(items =>
            {
                int count = 0;
                foreach (AliOrder item in items)
                {
                    count++;
                    WaitMessage = string.Format(Lang.MarkProgress, Lang.AliMsgSourcesOrderMsg, count, items.Length);
                    // A merged order with null ChildOrders is skipped without marking anything.
                    if (item.MergeFlag)
                    {
                        if (item.ChildOrders != null)
                        {
                            foreach (AliOrder child in item.ChildOrders)
                            {
                                _messageBLL.UpdateMsgRead(CurrentShop, child.OrderID.ToString(), MsgSources.OrderMsg);
                            }
                        }
                    }
                    else
                    {
                        _messageBLL.UpdateMsgRead(CurrentShop, item.OrderID.ToString(), MsgSources.OrderMsg);
                    }
                }
            }, datas, result =>
                {
                    IsWaiting = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                });
        }
        /// <summary>
        /// 同步消息数量
        /// </summary>
        /// <param name="datas"></param>
        public void UpdateSelectOrderMsgCount(AliOrder[] datas)
        {
            // Refreshes order message counts off the calling thread; merged orders update each
            // child and not the merged parent.
            IsWaiting = true;
            ThreadProxy.Execute(items =>
            {
                int count = 0;
                foreach (AliOrder item in items)
                {
                    count++;
                    WaitMessage = string.Format(Lang.SynchronizeProgress, Lang.AliMsgSourcesOrderMsg, count, items.Length);
                    if (item.MergeFlag)
                    {
                        foreach (var child in item.ChildOrders)
                        {
                            _messageBLL.UpdateOrderMsgCount(child);
                        }
                    }
                    else
                    {
                        _messageBLL.UpdateOrderMsgCount(item);
                    }
                }
            }, datas, result =>
               {
                   IsWaiting = false;
                   if (result.HasError)
                   {
                       MessageBoxHelper.ShowMessage(result.Error.Message);
                   }
               });
        }
        /// <summary>
        /// 同步买家消息数量
        /// </summary>
        /// <param name="datas"></param>
        public void UpdateSelectBuyerMsgCount(AliOrder[] datas)
        {
            IsWaiting = true;
            ThreadProxy.Execute(items =>
            {
                // Buyer infos are sorted by LoginId so repeated buyers sit next to each other; the
                // loop then queries each login once. Example: logins x, x, y cause two service
                // calls, and the second x copies the first x's count.
                BuyerPersonInfo[] buyerPersonInfos = items.Select(item => item.BuyerInfo)
                                                          .OrderBy(b => b.LoginId)
                                                          .ToArray();
                int count = 0;
                string lastloginId = string.Empty;
                int lastMsgCount = 0;
                foreach (var item in buyerPersonInfos)
                {
                    count++;
                    WaitMessage = string.Format(Lang.SynchronizeProgress, Lang.AliMsgSourcesMsgCenter, count, buyerPersonInfos.Length);
                    if (item != null && !String.IsNullOrEmpty(item.LoginId))
                    {
                        // The comparison ignores case, so a login differing only in letter case
                        // from the previous one reuses its count.
                        if (String.Compare(item.LoginId, lastloginId, true) == 0)
                        {
                            item.MsgCount = lastMsgCount;
                        }
                        else
                        {
                            _messageBLL.UpdateBuyerMsgCount(item);
                            lastloginId = item.LoginId;
                            lastMsgCount = item.MsgCount;
                        }
                    }
                }

            }, datas, result =>
               {
                   IsWaiting = false;
                   if (result.HasError)
                   {
                       MessageBoxHelper.ShowMessage(result.Error.Message);
                   }
               });
        }

        /// <summary>
        /// 更新买家未读消息
        /// </summary>
        /// <param name="datas"></param>
        public void MarkReadSelectBuyerMsg(AliOrder[] datas)
        {
            // Marks the buyer conversation as read for each order, keyed by the buyer's LoginId
            // with the MsgCenter source.
            IsWaiting = true;
            ThreadProxy.Execute(items =>
            {
                int count = 0;
                foreach (AliOrder item in items)
                {
                    count++;
                    WaitMessage = string.Format(Lang.MarkProgress, Lang.AliMsgSourcesMsgCenter, count, items.Length);
                    _messageBLL.UpdateMsgRead(CurrentShop, item.BuyerInfo.LoginId, MsgSources.MsgCenter);
                }
            }, datas, result =>
                {
                    IsWaiting = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                });
        }
        #endregion

        #region 上/下载订单
        /// <summary>
        /// 上传选中订单
        /// </summary>
        /// <param name="orders"></param>
        public void UploadToServer(AliOrder[] orders, bool isCompleteCoverage)
        {
            // OrderBLL.UploadToServer runs off the calling thread with SetMessage as its progress
            // callback; isCompleteCoverage is passed through unchanged.
            IsWaiting = true;
            ThreadProxy.Execute(OrderBLL.UploadToServer, orders, isCompleteCoverage, (Action<string>)SetMessage, Callback);
        }

        private void Callback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        /// <summary>
        /// 从服务器下载选中订单来更新
        /// </summary>
        /// <param name="items"></param>
        public void DownloadSelectFromServer(AliOrder[] items)
        {
            // Same pattern for refreshing the selected orders from the server.
            IsWaiting = true;
            ThreadProxy.Execute(OrderBLL.DownloadSelectFromServer, items, (Action<string>)SetMessage, Callback);
        }

        /// <summary>
        /// 从服务器下载所有订单
        /// </summary>
        public void DownloadAllFromServer()
        {
            // Same pattern for pulling every order from the server, with no selection.
            IsWaiting = true;
            ThreadProxy.Execute(OrderBLL.DownloadAllFromServer, (Action<string>)SetMessage, Callback);
        }
        /// <summary>
        /// Progress sink handed to business calls; assigning WaitMessage notifies bindings only
        /// when the text changes.
        /// </summary>
        public void SetMessage(string message)
        {
            WaitMessage = message;
        }
        #endregion

        #region 物流处理

        /// <summary>
        /// Runs synchronously. Submission happens only when the company is LogisticsCompany.CDEK or
        /// OrderBLL.IsLicense is true; otherwise the call just shows and then clears the waiting
        /// state.
        /// </summary>
        public void CreateOrdersForLogistics(LogisticsCompany company, AliOrder[] orders, string cdekJoin)
        {
            IsWaiting = true;
            WaitMessage = string.Format("正在获取数据并提交到{0}……", company.GetDisplayName());
            try
            {
                if (company == LogisticsCompany.CDEK||OrderBLL.IsLicense)
                {
                    CreateOrdersForLogistics1(company, orders, cdekJoin);
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        public void CreateOrdersForLogistics1(LogisticsCompany company, AliOrder[] orders, string cdekJoin)
        {
            using (ILogistics2 logistics = LogisticsFactory.Factory.CreateLogistics2(company, cdekJoin))
            {
                // The logistics orders are wrapped read-only. Entries whose Number already has a
                // package submit record, or whose first product's OrderId has an order submit
                // record, as judged by IsEmptyAndGreaterThanZero, are listed in the resubmit
                // dialog.
                ReadOnlyCollection<LogisticsOrder2> datas = new ReadOnlyCollection<LogisticsOrder2>(this.OrderBLL.CreateLogisticsOrders(orders));
                //判断当前datas是否存在已提交的物流单号
                var removes = datas.Where(o => SubmitRecordBLL.Current.SelectSubmitRecordPackageID(this.CurrentShop, o.Number).IsEmptyAndGreaterThanZero()
                                                                || SubmitRecordBLL.Current.SelectSubmitRecordOrderID(this.CurrentShop, Convert.ToInt64(o.Products.FirstOrDefault().OrderId)).IsEmptyAndGreaterThanZero())?.ToArray();
                //保存当前的物流订单信息
                if (removes != null && removes.Count() > 0)
                {
                    List<SelectResubmitClass> resubmitClass = new List<SelectResubmitClass>();

                    foreach (var item in removes)
                    {
                        resubmitClass.Add(new SelectResubmitClass(item.Number, CurrentShop));
                    }
                    // Numbers the user picks in the dialog are removed from the submission;
                    // cancelling the dialog leaves every entry, the already-submitted ones
                    // included.
                    datas = SelectResubmitShowDialog(resubmitClass, datas);
                }
                // Submits the remaining entries; the provider sets NewLogistics on the ones it
                // accepted.
                logistics.CreateOrders(datas, ShopType.Ali);
                //覆盖原持久化的物流单号
                var orderArray = datas.Where(d => d.NewLogistics != null)?.ToArray();
                // Only accepted entries are persisted to the packages and reported to the common
                // API with the shop ID, the company and their numbers.
                if (orderArray.Length > 0)
                {
                    OrderBLL.UpdateLogisticsInfos(orderArray.Select(d => new KeyValuePair<OrderPacketInfo, LogisticsResult2>((OrderPacketInfo)d.Source, d.NewLogistics)).ToList(), company, true);
                    ApiClient.GetCommonClient().RecordSubmitLogisticsItems(this.CurrentShop.ShopId, company.ToString(), orderArray.Select(d => d.Number).ToArray());
                }
            }
        }

        /// <summary>
        /// 是否弹框提示 重新提交窗体
        /// </summary>
        /// <param name="resubmitClass"></param>
        /// <param name="datas"></param>
        public ReadOnlyCollection<LogisticsOrder2> SelectResubmitShowDialog(List<SelectResubmitClass> resubmitClass, ReadOnlyCollection<LogisticsOrder2> datas)
        {
            // Shows the dialog on the UI thread. From another thread it re-invokes itself through
            // the Dispatcher and waits for the result.
            if (Application.Current.IsUIThread())
            {
                var dlg = new SelectResubmit(resubmitClass.ToArray());
                List<SelectResubmitClass> selectItems = new List<SelectResubmitClass>();
                // Any result other than true leaves the selection empty, so nothing is removed.
                if (dlg.ShowDialog() == true)
                {
                    selectItems = dlg.SelectedItems?.ToList();
                }
                if (selectItems.Count() > 0)
                {
                    List<LogisticsOrder2> list = datas.ToList();
                    //移除已提交的物流订单
                    foreach (var item in selectItems)
                    {
                        // Removes every entry with a matching Number, so duplicates of a selected
                        // number all go.
                        list.RemoveAll(o => o.Number == item.Number);
                    }

                    return new ReadOnlyCollection<LogisticsOrder2>(list);
                }
                else
                {
                    return datas;
                }
            }
            else
            {
                // Dispatcher.Invoke blocks the worker thread until the user closes the dialog.
                return (ReadOnlyCollection<LogisticsOrder2>)Application.Current.Dispatcher.Invoke(new Func<List<SelectResubmitClass>, ReadOnlyCollection<LogisticsOrder2>, ReadOnlyCollection<LogisticsOrder2>>(SelectResubmitShowDialog), resubmitClass, datas);


            }
        }

        /// <summary>
        /// Synchronous SMT submission wrapped in the waiting state; exceptions propagate after
        /// IsWaiting is cleared.
        /// </summary>
        public void CreateOrdersForSmt(LogisticsCompany company, AliOrder[] orders)
        {
            IsWaiting = true;
            WaitMessage = string.Format("正在获取数据并提交到{0}……", company.GetDisplayName());
            try
            {
                OrderBLL.CreateOrdersForSmt(company, orders);
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Synchronous logistics query; SetMessage receives progress text from the business call.
        /// </summary>
        public void GetLogisticsInfo(LogisticsCompany company, AliOrder[] orders)
        {
            IsWaiting = true;
            try
            {
                OrderBLL.GetLogisticsInfo(company, orders, SetMessage);
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Returns null when no package qualifies, otherwise the business call's success flag. The
        /// orders array is taken by ref but is never reassigned here.
        /// </summary>
        public bool? GetPrintLabelsForLogistics(LogisticsCompany company, ref AliOrder[] orders)
        {
            List<LogisticsPackage> packages = new List<LogisticsPackage>();
            List<AliOrder> prints = new List<AliOrder>();
            string searchInfo = company.GetDisplayName();

            // By default only packages shipped by the seller or with the default operator qualify.
            // A shop with IsOpenWarehouse replaces that list with every package not handled by
            // cainiaoInternationalWarehouse.
            foreach (AliOrder order in orders)
            {
                //非发货中不处理
                var purList = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || t.SendGoodsOperator == SendGoodsOperator.Default)?.ToList();
                //如果是多仓库
                if (order.CurrentShop.Setting != null)
                {
                    var setting = order.CurrentShop.Setting as AliShopSetting;
                    if (setting != null)
                    {
                        if (setting.IsOpenWarehouse)
                        {
                            //验证通过的订单可以获取面单
                            purList = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator != SendGoodsOperator.cainiaoInternationalWarehouse)?.ToList();
                        }
                    }
                }
                foreach (OrderPacketInfo package in purList)
                {
                    // A package is used only when its ThirdpartyLogistics text equals the
                    // company's display name exactly.
                    if (package.ThirdpartyLogistics == searchInfo)
                    {
                        packages.Add(new LogisticsPackage(package.PackageCode, package.TrackingNumber, package.PostAccountId, package.ActualCarrier));
                    }
                }
            }
            if (packages.Count > 0)
            {
                if (OrderBLL.GetPrintLabelsForLogistics(company, packages.ToArray()))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Fills tracking numbers for the orders' packages from ChinaPostImportNumber, only under a
        /// license. It throws for a null or empty order array; that happens inside the try, so the
        /// finally block still resets the waiting state.
        /// </summary>
        public void ImportPostLogisticsNumbers(ChinaPostAccount account, ChinaPostNumberType numberType, ChinaPostNumberFillType fillType, MemberAliLogisticsWay selectedShippingWay, AliOrder[] orders)
        {
            IsWaiting = true;
            WaitMessage = string.Format(Lang.AutoFillLogisticsNumber, 0);
            try
            {
                if (orders == null || orders.Length == 0)
                {
                    throw new ArgumentNullException("orders");
                }
                if (OrderBLL.IsLicense)
                {
                    MemberAliLogisticsWay chinaPostAirMail = LogisticsBLL.EnsureInstance().GetChinaPostAirMail();
                    List<OrderPacketInfo> logisticses = new List<OrderPacketInfo>();
                    foreach (AliOrder order in orders)
                    {

                        if (order.OrderPacketInfoList != null)
                        {
                            foreach (OrderPacketInfo item in order.OrderPacketInfoList)
                            {
                                // NoneNuber picks packages on the air-mail way with no tracking
                                // number; AllPackage picks those without a number;
                                // ChinaPostAirMail picks air-mail packages even when numbered;
                                // AllPackageButException picks every package; any other value
                                // picks none.
                                switch (fillType)
                                {
                                    case ChinaPostNumberFillType.NoneNuber:
                                        if (String.Compare(item.LogisticsNames, chinaPostAirMail.ToString(), true) != 0 || !String.IsNullOrWhiteSpace(item.TrackingNumber))
                                        {
                                            continue;
                                        }
                                        logisticses.Add(item);
                                        break;
                                    case ChinaPostNumberFillType.AllPackage:
                                        if (!String.IsNullOrWhiteSpace(item.TrackingNumber))
                                        {
                                            continue;
                                        }
                                        logisticses.Add(item);
                                        break;
                                    case ChinaPostNumberFillType.ChinaPostAirMail:
                                        if (String.Compare(item.LogisticsNames, chinaPostAirMail.ToString(), true) != 0)
                                        {
                                            continue;
                                        }
                                        logisticses.Add(item);
                                        break;
                                    case ChinaPostNumberFillType.AllPackageButException:
                                        logisticses.Add(item);
                                        break;
                                    default:
                                        continue;
                                }

                            }
                        }
                    }
                    if (logisticses.Count > 0)
                    {
                        // Numbers are fetched in groups of at most ten and used first-in
                        // first-out. With 23 packages, and each request giving the amount asked
                        // for, requests happen at i=0 for 10, i=10 for 10 and i=20 for 3.
                        Queue<string> numbers = new Queue<string>();
                        for (int i = 0; i < logisticses.Count; i++)
                        {
                            // Percentage before handling package i: with 23 packages, i=10 gives
                            // about 43.48.
                            WaitMessage = string.Format(Lang.AutoFillLogisticsNumber, (i * 100d) / logisticses.Count);
                            //获取下一批数字
                            if (numbers.Count > 0 || ChinaPostImportNumber.UseNumber(account, numberType, CurrentShop.Nickname, Math.Min(10, logisticses.Count - i), ref numbers))
                            {
                                OrderBLL.UpdatePackageInfo(logisticses[i], numbers.Dequeue(), String.Empty, selectedShippingWay
                                                            , logisticses[i].Memo, selectedShippingWay.TrackingWebSite, logisticses[i].Weight, logisticses[i].Freight, logisticses[i].DeclareValue
                                                            , account.AccountKey, account.AccountName, account.AccountAddress, account.ReturnPostOffice);
                            }
                        }
                    }
                    // The completion message appears under a license even when no package was
                    // selected.
                    MessageBoxHelper.ShowMessage(Lang.ImportPostLogisticsNumbersCompleted);
                }
            }
            finally
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
            }
        }
        #endregion

        #region 线上发货信息与本地状态（页面 OrderManage 调用）

        /// <summary>
        /// Created on first use for the current shop by the MsOrderBLL property.
        /// </summary>
        private MSOrderBLL _msOrderBLL;

        /// <summary>
        /// 线上发货的物流查询与本地状态设置：新一代订单业务（本店铺），与新订单页同一做法
        /// </summary>
        private MSOrderBLL MsOrderBLL
        {
            get { return _msOrderBLL ?? (_msOrderBLL = MSOrderBLL.CreateInstance(CurrentShop)); }
        }

        /// <summary>
        /// 没有配物流的订单提示（订单业务下载时引发）
        /// </summary>
        public event Order.ShowQuickLogisticsMessage ShowQuickLogisticsMessageEvent
        {
            // Subscribes straight on OrderBLL, so handlers live as long as that per-shop business
            // object and must be removed through remove.
            add { OrderBLL.ShowQuickLogisticsMessageEvent += value; }
            remove { OrderBLL.ShowQuickLogisticsMessageEvent -= value; }
        }

        /// <summary>
        /// 线上发货订单的包裹与平台生成的物流订单；notFound 不为空时收进没有查到物流订单的订单
        /// </summary>
        public Dictionary<OrderPacketInfo, Entity.LogisticsInfo[]> GetLogisticsInfoForOnlieNew(AliOrder[] orders, List<AliOrder> notFound, bool isReturnAll)
        {
            // The success count from the query is discarded.
            int successCount = 0;
            var result = MsOrderBLL.GetLogisticsInfoForOnlie(orders, isReturnAll, ref successCount);
            if (notFound != null)
            {
                // An order goes to notFound when none of its packages appears as a key in the
                // result.
                notFound.AddRange(orders.Where(o => !result.Keys.Any(p => o.OrderPacketInfoList.Contains(p))));
            }
            return result;
        }

        /// <summary>
        /// 同上，每个包裹一行（OnlineLogisticsInfo 窗口的数据）
        /// </summary>
        public IList<OnlineLogisticsInfoViewModel.DataInfo> GetLogisticsInfoForOnlie(AliOrder[] orders, List<AliOrder> notFound, bool isReturnAll)
        {
            // One row per package that has logistics results.
            return GetLogisticsInfoForOnlieNew(orders, notFound, isReturnAll)
                .Select(item => new OnlineLogisticsInfoViewModel.DataInfo(item.Key, item.Value)).ToList();
        }

        /// <summary>
        /// 设置订单的本地状态
        /// </summary>
        public void SetLocalState(AliOrder[] orders, AliOrderLocalState localState)
        {
            IsWaiting = true;
            // The cast fixes the ThreadProxy overload to the IEnumerable parameter;
            // DefaultCallback clears the waiting state.
            ThreadProxy.Execute(MsOrderBLL.SetLocalState, (IEnumerable<AliOrder>)orders, localState, DefaultCallback);
        }

        /// <summary>
        /// 按订单号取本地没有的订单：先本地再线上（线上取到的存到本地）
        /// </summary>
        public void GetOrdersForLocalOrOnline(long[] orderIds)
        {
            IsWaiting = true;
            // Orders are fetched one after another on one background thread; a failure stops the
            // loop and is shown by DefaultCallback.
            ThreadProxy.Execute(() =>
            {
                foreach (var orderId in orderIds)
                {
                    OrderBLL.GetOrderForLocalOrOnline(orderId);
                }
            }, DefaultCallback);
        }

        /// <summary>
        /// 把订单的包裹作为发货通知提交到速卖通（新订单页的发货管理同一做法）；isMessage 时按发货设置的模板给买家留言，isSham 时标记为虚假发货
        /// </summary>
        public void SubmitSendOut(AliOrder[] orders, bool isMessage = false, bool isSham = false)
        {
            // Starts from the stored delivery configuration, or a default one when the setting is
            // blank, then overrides the message and sham flags for this call only.
            var setting = SettingBLL.CreateInstance().GetSetting(SettingKeys.AliSellerDeliveryConfig);
            var config = string.IsNullOrWhiteSpace(setting) ? new DeliveryConfig() : JsonConvert.DeserializeObject<DeliveryConfig>(setting);
            config.LeaveAmessage = isMessage;
            config.IsMarkSham = isSham;
            IsWaiting = true;
            WaitMessage = "正在提交发货通知……";
            // MsOrderBLL.SubmitSendOut runs on the background thread before the delivery manager
            // processes its result with the adjusted configuration.
            ThreadProxy.Execute(() => JSON.GTA.Ali.BLL.DeliveryEvent.DeliveryManager.CreateInstance(MsOrderBLL).Delivery(MsOrderBLL.SubmitSendOut(orders), config, true), DefaultCallback);
        }

        /// <summary>
        /// 线上面单，不报告进度
        /// </summary>
        public OrderPacketInfo[] GetOnlinePrintLabels(string saveFileName, PdfGenerationType generationType, OrderPacketInfo[] printPackages)
        {
            // Passes an empty action, so tracking numbers that fail both download attempts are
            // dropped without notice.
            return GetOnlinePrintLabels((count, numbers) => { }, saveFileName, generationType, printPackages);
        }

        #endregion

        #region 合并
        /// <summary>
        /// 全部合并
        /// </summary>
        public void MergerAll(bool isSync = false)
        {
            // Refused while downloading. Cancelling the dialog does nothing. The ignore-merged
            // choice passes true as the second argument, the full-merge choice passes false.
            if (IsDownloading == false)
            {
                string result = MessageBoxHelper.ShowDialogWindow(Lang.ConfirmTitle, Confirms.IsIgnoreAlreadyMerged, new string[] { Keywords.IgnroeMergedButton, Keywords.FullMergerButten, Keywords.CancelButton }, Keywords.IgnroeMergedButton, Keywords.CancelButton);
                if (result == Keywords.IgnroeMergedButton || result == Keywords.FullMergerButten)
                {
                    IsWaiting = true;
                    WaitMessage = WaitMessage = Lang.AuotMergerOrderWaitMessage;
                    ThreadProxy.Execute(OrderBLL.MergerAll, isSync, result == Keywords.IgnroeMergedButton, DefaultCallback);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.OrderDownloadingMessage);
            }
        }

        /// <summary>
        /// Groups the selection by buyer login and the full address plus contact name, and starts
        /// one background merge for each group with more than one order. The ignore choice first
        /// drops already merged orders; the full choice keeps them.
        /// </summary>
        public void MergerSelect(AliOrder[] orderList)
        {
            if (!IsDownloading)
            {
                string result = MessageBoxHelper.ShowDialogWindow(Lang.ConfirmTitle, Confirms.IsIgnoreAlreadyMerged, new string[] { Keywords.IgnroeMergedButton, Keywords.FullMergerButten, Keywords.CancelButton }, Keywords.IgnroeMergedButton, Keywords.CancelButton);
                int notMergerCount = 0;//非合并状态中买家账号和地址相同所有订单的Count
                //忽略已合并的订单
                if (result == Keywords.IgnroeMergedButton)
                {
                    //以买家账号和地址分组订单,然后过滤所有非合并状态的订单的Count大于1的订单
                    var filterOrderList = from p in orderList.ToArray().Where(Item => !Item.MergeFlag) // MergeFlag: 是否合并订单, key 仍然可以用来分类
                                          group p by new { p.BuyerInfo.LoginId, p.DetailAddress, p.DetailAddress1, p.City, p.Province, p.Country, p.ContactName } into g
                                          select new { key = g.Key, g = g };//g.Count()
                    // Example: orders A and B share buyer and address and C does not, so one merge
                    // call gets A and B, and C adds to notMergerCount.
                    foreach (var item in filterOrderList)
                    {
                        // Each group gets its own ThreadProxy call, all sharing DefaultCallback,
                        // so several merges can run at once.
                        if (item.g.Count() > 1)//判断当前账号和地址相同的订单数是否大于1
                        {
                            IsWaiting = true;
                            WaitMessage = WaitMessage = Lang.MergerSelectedOrdersWaitMessage;
                            ThreadProxy.Execute(OrderBLL.Merger, item.g.ToArray(), DefaultCallback);
                        }
                        else
                        {
                            notMergerCount++;
                        }
                    }

                    // Also true for an empty selection, because zero groups equal zero skips.
                    if (notMergerCount == filterOrderList.Count())
                    {
                        MessageBoxHelper.ShowMessage(@"所选订单无法在进行合并....
'非合并状态'并且'地址相同'的订单数量小于2");
                    }
                }
                //不忽略已经合并的订单
                else if (result == Keywords.FullMergerButten)
                {
                    //以买家账号和地址分组订单,然后过滤当前账号和地址订单的Count大于1的订单
                    var filterOrderList = from p in orderList
                                          group p by new { p.BuyerInfo.LoginId, p.DetailAddress, p.DetailAddress1, p.City, p.Province, p.Country, p.ContactName } into g
                                          select new { key = g.Key, g = g };//g.Count()
                    // Same grouping as above, but merged orders take part too.
                    foreach (var item in filterOrderList)
                    {
                        if (item.g.Count() > 1)//判断当前账号和地址相同的订单数是否大于1
                        {
                            IsWaiting = true;
                            WaitMessage = WaitMessage = Lang.MergerSelectedOrdersWaitMessage;
                            ThreadProxy.Execute(OrderBLL.Merger, item.g.ToArray(), DefaultCallback);
                        }
                        else
                        {
                            notMergerCount++;
                        }
                    }

                    // Shown when no group holds two or more orders, an empty selection included.
                    if (notMergerCount == filterOrderList.Count())
                    {
                        MessageBoxHelper.ShowMessage(@"所选订单无法在进行合并....
'地址相同的订单数量小于2'");
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.OrderDownloadingMessage);
            }
        }
        #endregion

        #region 拆分

        /// <summary>
        /// 拆分选中订单
        /// </summary>
        public void SplitSelect(AliOrder[] orderList)
        {
            // Refused while downloading; otherwise splits the selected orders off the calling
            // thread and clears the waiting state in DefaultCallback.
            if (!IsDownloading)
            {
                IsWaiting = true;
                WaitMessage = Lang.SplitSelectedOrdersWaitMessage;
                ThreadProxy.Execute(OrderBLL.SplitSelect, orderList, DefaultCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.OrderDownloadingMessage);
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Shared completion for background actions: shows any error, then clears IsWaiting and
        /// WaitMessage, in that order.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError == true)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            IsWaiting = false;
            WaitMessage = string.Empty;
        }

        /// <summary>
        /// Saves each delivery record for the shop and writes an operating record with its package
        /// code and tracking number. Progress is (index+1)/count in percent: three records show
        /// 33.33%, 66.67% and 100%.
        /// </summary>
        private void PackageInfoRecord(List<AliOnlineDelivery> deliveryDict, GTATask task = null)
        {
            //把交易编号和追踪单号保存到localdata中
            task.Title = "更新物流信息及操作记录";
            for (int index = 0; index < deliveryDict.Count; index++)
            {
                task.Message = "正在保存记录..." + ((index + 1) * 1.0 / (deliveryDict.Count) * 100).ToString("0.##") + "%";
                onlindDeliveryBLL.Save(OrderBLL.CurrentShop, deliveryDict[index]);
                //添加获取追踪单号的操作记录
                OperatingRecordBLL.Current.SaveAliOperatingRecord(OrderBLL.CurrentShop,
                                                                 new OperatingRecordClass(deliveryDict[index].TradeOrderId.ToInt64(0), DateTime.Now, OperatingRecordEnum.UpdateTrackingNumber,
                                                                                          string.Format("包裹号:{0},获取运单号成功,运单号:{1}", deliveryDict[index].PacketCode, deliveryDict[index].TrackingNumber)));
            }
        }

        /// <summary>
        /// 更新包裹物流信息
        /// </summary>
        /// <param name="packet">包裹信息</param>
        /// <param name="info">物流信息</param>
        /// <returns></returns>
        private AliOnlineDelivery UpdatePackage(OrderPacketInfo packet, Entity.LogisticsInfo info)
        {
            // Reuses the stored delivery for the package when one exists, so shipping-way,
            // warehouse and sender details are only filled for new records. The logistics fields
            // below are always overwritten from info.
            AliOnlineDelivery delivery = onlindDeliveryBLL.Read(packet.ShipOrder.CurrentShop, packet.PackageID);
            if (delivery == null)
            {
                //构造物流单
                delivery = new AliOnlineDelivery(packet.PackageID);
                // The shipping-way name and warehouse come from the online logistics service whose
                // ID equals info.LogisticsType; with no match they stay unset.
                OnlineLogisticsService logistics = BasicDataBLL.OnlineLogistics.FirstOrDefault(s => s.LogisticsServiceId == info.LogisticsType);
                if (logistics != null)
                {
                    delivery.IntlShippingWayName = logistics.LogisticsServiceName;
                    delivery.IntlWarehouse = logistics.DeliveryAddress;
                }
                Addresser defaultAdress = AddresserBLL.EnsureInstance().GetShopDefaultAddress(packet.ShipOrder.CurrentShop);
                if (defaultAdress != null)
                {
                    // The sender comes from the shop's default address; the phone is Tel, or
                    // Mobile when Tel is null or empty.
                    delivery.Seller = defaultAdress.Name;
                    //检验发件人电话是否为null，有多为空白
                    if (string.IsNullOrEmpty(defaultAdress.Tel))
                    {
                        delivery.SellerPhone = defaultAdress.Mobile;
                    }
                    else
                    {
                        delivery.SellerPhone = defaultAdress.Tel;
                    }
                }
            }
            // Marks the package's order as updated and stores the logistics type on it before the
            // delivery fields are copied.
            packet.ShipOrder.SmtIsUpdateSuccess = true;
            packet.ShipOrder.SmtLogisticsCode = info.LogisticsType;

            delivery.PacketCode = packet.PackageCode;
            delivery.TrackingNumber = info.TrackingNumber;
            delivery.WarehouseOrderId = info.Id;
            // The same tracking number fills both TrackingNumber and IntlTrackingNumber.
            delivery.IntlTrackingNumber = info.TrackingNumber;
            delivery.IntlShippingWayId = info.LogisticsType;
            delivery.LPNumber = info.LPNumber;
            delivery.ChannelCode = info.ChannelCode;
            delivery.LogisticsFee = info.LogisticsFee;
            delivery.TradeOrderId = info.TradeOrderId;
            delivery.PresortingCode = info.PresortingCode;
            delivery.PrintPresorting = info.PrintPresorting;
            delivery.ZoningCode = info.ZoningCode;
            delivery.LogisticsFeeCurrency = info.LogistticsFeeCurrency;
            return delivery;
        }

        private void GetQueryLogisticsTask_StatusChanged(object sender, EventArgs e)
        {
            IMultitask multitask = (IMultitask)sender;
            // Progress as a percentage with two decimals: 3 of 8 finished shows 37.50.
            WaitMessage = string.Format("第2/2步：正在保存线上物流信息……({0:0.00}%)", multitask.FinishCount * 1.0 / multitask.Count * 100);
        }

        private void SetProgressForBatchProductProperty(double value)
        {
            // The P format multiplies by 100, so value is a fraction: 0.25 shows as a 25 percent
            // figure in the current culture's style.
            WaitMessage = string.Format("正在批量更新规格属性({0:P}).....", value);
        }

        /// <summary>
        /// 延长订单的买家收货时间
        /// </summary>
        public AliOrder[] ExtendsBuyerAcceptGoodsTime(AliOrder[] orders, int day)
        {
            // Runs synchronously and only under a license. Each order is extended in turn. Orders
            // that succeeded are fetched again online; the others are returned as given, in the
            // same positions.
            if (OrderBLL.IsLicense)
            {
                IsWaiting = true;
                try
                {
                    DateTime begin = DateTime.Now;
                    bool[] isExtendeds = new bool[orders.Length];
                    for (int i = 0; i < orders.Length; i++)
                    {
                        WaitMessage = string.Format("正在延长第{0}/{1}个订单的买家收货时间...", i + 1, orders.Length);
                        isExtendeds[i] = OrderBLL.ExtendsBuyerAcceptGoodsTime(orders[i], day);
                    }
                    // When no extension succeeded, the original array comes back without any
                    // refetch.
                    if (isExtendeds.Contains(o => o))
                    {
                        TimeSpan subtract = DateTime.Now - begin;
                        int seconds = (int)subtract.TotalSeconds;
                        // Makes sure about two seconds have passed before refetching. Elapsed time
                        // is truncated: after 0.7 s, seconds is 0 and the loop sleeps twice, about
                        // 2.7 s in all; after 2 s or more it does not sleep.
                        while (seconds < 2)
                        {
                            seconds++;
                            System.Threading.Thread.Sleep(1000);
                        }
                        AliOrder[] results = new AliOrder[isExtendeds.Length];
                        for (int i = 0; i < results.Length; i++)
                        {
                            WaitMessage = string.Format("延长买家收货时间已完成；正在刷新订单({0}/{1})...", i + 1, results.Length);
                            if (isExtendeds[i])
                            {
                                results[i] = OrderBLL.GetOnlineOrder(orders[i]);
                            }
                            else
                            {
                                results[i] = orders[i];
                            }
                        }
                        return results;
                    }
                    return orders;
                }
                finally
                {
                    IsWaiting = false;
                }
            }
            else
            {
                return orders;
            }
        }
        #region 发货

        public void Delivery(AliOrder[] orderList)
        {
            // Stock-out runs on a background thread with SetMessage for progress; the callback
            // reports the OperateResult.
            IsWaiting = true;
            ThreadProxy.Execute(OrderBLL.Delivery, orderList, (Action<string>)SetMessage, DeliveryCallback);
        }

        private void DeliveryCallback(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            if (obj.HasError == true)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                OperateResult result = obj.Result as OperateResult;
                // Fail == 0 reports full success; otherwise both counts are shown.
                if (result.Fail == 0)
                {
                    MessageBoxHelper.ShowMessage("选中项已全部出库（扣库存）成功。");
                }
                else
                {
                    MessageBoxHelper.ShowMessage(string.Format("批量出库（扣库存）操作中 {0} 个包裹成功，{1} 个包裹失败，详情请看订单标记与包裹错误消息", result.Success, result.Fail));
                }
            }
        }

        public void ForecastDelivery(AliOrder[] orderList)
        {
            // Forecast purchase follows the same pattern with its own callback and messages.
            IsWaiting = true;
            ThreadProxy.Execute(OrderBLL.ForecastDeliverty, orderList, (Action<string>)SetMessage, ForecastDeliveryCallback);
        }

        private void ForecastDeliveryCallback(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            if (obj.HasError == true)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                var result = obj.Result as OperateResult;

                if (result.Fail == 0)
                {
                    MessageBoxHelper.ShowMessage("选中项已全部预报采购成功。");
                }
                else
                {
                    MessageBoxHelper.ShowMessage(string.Format("批量预报采购操作中 {0} 个包裹成功，{1} 个包裹失败，详情请看订单标记与包裹错误消息", result.Success, result.Fail));
                }
            }
        }
        #endregion
        /// <summary>
        /// Public completion for an Excel import started elsewhere. A null result only clears the
        /// state; on success the text is set after IsWaiting is already false, so it stays shown.
        /// </summary>
        public void ImprotExcelCallBack(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError == true)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                else
                    WaitMessage = "导入成功!";
            }
        }

        #region 供应链全擦操作

        /// <summary>
        /// 更新供应链物流
        /// </summary>
        /// <param name="orders"></param>
        public void UpdateDRPLogisics(AliOrder[] orders)
        {
        }

        #endregion

        /// <summary>
        /// 批量获取订单用户黑名单
        /// </summary>
        /// <param name="orders"></param>
        public void BatchGetBuyerBlackListCount(AliOrder[] orders, GTATask task = null)
        {
            //查询黑名单数量
            int count = 0;
            // Orders without a buyer LoginId are skipped. Each remaining order gets its blacklist
            // count on the order and in storage, and count tallies orders with a positive value.
            foreach (AliOrder order in orders)
            {
                if (!string.IsNullOrEmpty(order.BuyerInfo.LoginId))
                {
                    int blackCount = BlackListBLL.EnsureInstance(order.CurrentShop).GetBuyerBlackList(order.BuyerInfo.LoginId);
                    if (blackCount > 0)
                    {
                        count++;
                    }
                    order.BuyerInfo.BlackListCount = blackCount;
                    OrderBLL.UpdateBuyerBlackListCount(order.BuyerInfo.LoginId, blackCount);
                }
            }
            // The summary gives the total number of orders passed in, including skipped ones, and
            // the number with blacklist records.
            task.Message = string.Format("批量获取订单用户黑名单信息完成,获取订单数量 {0} ,存在黑名单记录的的订单数量 {1}", orders.Count(), count);
        }

        /// <summary>
        /// 重建包裹号
        /// </summary>
        /// <param name="orders"></param>
        public void RecreatePackageCode(AliOrder[] orders)
        {
            // Runs only after the user confirms; each order with packages gets its package codes
            // rebuilt in turn on the calling thread.
            if (MessageBoxHelper.Confirm(string.Format("确定重建选中 {0} 个订单的包裹号（<font color='Red'>提交第三方物流公司的数据将无法关联</font>）？", orders.Count())))
            {
                IsWaiting = true;
                int count = 0;
                foreach (AliOrder item in orders)
                {
                    count++;
                    WaitMessage = string.Format("正在重建第{0}个包裹号并且清空运单号", count);
                    if (item.OrderPacketInfoList != null)
                    {
                        OrderBLL.RecreatePackageCode(item, item.OrderPacketInfoList, true);
                    }
                }
            }
        }

        /// <summary>
        /// 批量导出本地备注
        /// </summary>
        /// <param name="orders"></param>
        public void BatchExportLocalNote(AliOrder[] orders, string path)
        {
            // For each order whose parsed local remark has a TaskNo, writes an .xls named after it
            // into path; orders sharing a TaskNo target the same file name.
            IsWaiting = true;
            //EMS模版
            OrderRemarkCustomBLL orderRemarkCustomBLL = new OrderRemarkCustomBLL();
            foreach (var order in orders)
            {
                var remark = OrderRemarkCustom.Create(order.LocalRemark);
                if (!string.IsNullOrWhiteSpace(remark.TaskNo))
                {
                    orderRemarkCustomBLL.DownloadInvoiceExcel(order, remark, Path.Combine(path, remark.TaskNo + ".xls"));
                }
            }
        }

        /// <summary>
        /// 批量设置线上订单备注
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="remark"></param>
        public void BatchSetOrderRemark(AliOrder[] orders, string remark)
        {
            IsWaiting = true;
            WaitMessage = "正在修改订单备注至线上...";
            // The remark text is passed before the orders, matching SetOrderRemark's parameter
            // order.
            ThreadProxy.Execute(OrderBLL.SetOrderRemark, remark, orders, BatchSetOrderRemarkCallback);
        }

        private void BatchSetOrderRemarkCallback(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                MessageBoxHelper.ShowMessage("选中项已全部修改备注并上传至线上。");
            }
        }

        public void BatchDetectionProductImage(AliOrder[] orders)
        {
            IsWaiting = true;
            WaitMessage = "正在检测产品图片...";
            // The background check returns order IDs; the callback lists them or reports that none
            // were found.
            ThreadProxy.Execute(OrderBLL.BatchDetectionProductImage, orders, BatchDetectionProductImageCallback);
        }

        private void BatchDetectionProductImageCallback(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // A result that is not a List<long> is treated as no problem orders.
                var orderIds = obj.Result as List<long>;
                if (orderIds != null && orderIds.Any())
                {
                    MessageBoxHelper.ShowMessage("图片异常订单如下:" + String.Join(",", orderIds));
                }
                else
                {
                    MessageBoxHelper.ShowMessage("检测完成,没有图片异常的订单!");
                }
            }

        }

        /// <summary>
        /// Search state for the order list. The keyword, state, date type and date strings are
        /// edited freely, but Filter only sees the values copied by the last successful Search.
        /// IDataErrorInfo checks the two date strings.
        /// </summary>
        public class SearchInfo : INotifyPropertyChanged, IDataErrorInfo
        {
            public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

            /// <summary>
            /// Reset selects the first option in this array by default.
            /// </summary>
            public SearchInfo()
            {
                //OrderIdSearchOption 必须放到 FuzzySearchOption 下面
                SearchOptionList = new SearchOption[] {
                    new FuzzySearchOption(),
                    new OrderIdSearchOption(),
                    new PackageCodeSearchOption(),
                    new PackageLpNumberSearchOption(),
                    new TrackingNumberSearchOption(),
                    new ProductNameSearchOption(),
                    new ProductIDSeatchOption(),
                    new StoreCodeSearchOption(),
                    new BuyerNameSearchOption(),
                    new BuyerIDSearchOption(),
                    new ContactNameSearchOption(),
                    new ZipSearchOption(),
                    new BuyerLogisticsWaySearchOption(),
                    new CountrySearchOption(),
                    new LocalRemarkSearchOption()
                };
                Reset();
            }

            /// <summary>
            /// One search mode. Search parses the keyword into the option's own state; the instance
            /// Filter passes every order when that state is empty. The static Filter methods are
            /// reused by the fuzzy search.
            /// </summary>
            public abstract class SearchOption
            {
                public abstract void Search(string keyword);

                public abstract bool Filter(AliOrder order);

                /// <summary>
                /// Multi-value options get a tooltip that invites separated values; single-value
                /// options get the plain prompt.
                /// </summary>
                public SearchOption(string name, bool isMultiple)
                    : this(name, isMultiple ? string.Format("请输入{0}，多个{0}请用逗号、分号", name) : "请输入" + name)
                {
                }

                public SearchOption(string name, string toolTip)
                {
                    this.Name = name;
                    this.ToolTip = toolTip;
                }

                public string Name { get; private set; }

                public string ToolTip { get; private set; }

                /// <summary>
                /// Keeps only the parts that parse as long. "123, abc;456" gives 123 and 456; "abc"
                /// gives null instead of an empty array, which the order ID filter treats as no
                /// restriction.
                /// </summary>
                protected long[] GetNumberArray(string keyword)
                {
                    string[] strArray = GetStringArray(keyword);
                    if (strArray != null)
                    {
                        List<long> longs = new List<long>();
                        long v;
                        foreach (string item in strArray)
                        {
                            if (long.TryParse(item, out v))
                            {
                                longs.Add(v);
                            }
                        }
                        if (longs.Count > 0)
                        {
                            return longs.ToArray();
                        }
                    }
                    return null;
                }

                protected string[] GetStringArray(string keyword)
                {
                    if (!string.IsNullOrWhiteSpace(keyword))
                    {
                        // Splits on ASCII and full-width commas and semicolons, spaces, tabs and
                        // line breaks, dropping empty parts.
                        return keyword.Split(new char[] { ',', ';', ' ', '\r', '\n', '\t', '，', '；' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    return null;
                }

                protected string[] GetStringArray(string keyword, char[] splitChars)
                {
                    if (string.IsNullOrWhiteSpace(keyword))
                    {
                        return null;
                    }
                    // The caller chooses the separators; parts are trimmed and blanks dropped, so
                    // with only ',' and ':' a value containing spaces stays one keyword.
                    return keyword.Split(splitChars, StringSplitOptions.RemoveEmptyEntries)
                                  .Select(i => i.Trim())
                                  .Where(i => !string.IsNullOrEmpty(i))
                                  .ToArray();
                }

                public override string ToString()
                {
                    return this.Name;
                }
            }

            #region 模糊搜索
            /// <summary>
            /// Matches the trimmed keyword, unsplit, against every other option's static test and
            /// accepts the order when any of them matches.
            /// </summary>
            private class FuzzySearchOption : SearchOption
            {
                string _keyword;

                public FuzzySearchOption()
                  : base("模糊搜索", "请输入关键字(可搜索产品名称、买家名称、收件人姓名、运单号、包裹号、国家、买家所选物流、商家编码、本地备注)")
                {
                }

                public override void Search(string keyword)
                {
                    _keyword = keyword == null ? null : keyword.Trim();
                }

                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    // Short-circuits in this order, so the cheaper product-name and ID checks run
                    // first.
                    return ProductNameSearchOption.Filter(order, _keyword)
                        || ProductIDSeatchOption.Filter(order, _keyword)
                        || OrderIdSearchOption.Filter(order, _keyword)
                        || BuyerNameSearchOption.Filter(order, _keyword)
                        || BuyerIDSearchOption.Filter(order, _keyword)
                        || ContactNameSearchOption.Filter(order, _keyword)
                        || ZipSearchOption.Filter(order, _keyword)
                        || TrackingNumberSearchOption.Filter(order, _keyword)
                        || PackageCodeSearchOption.Filter(order, _keyword)
                        || PackageLpNumberSearchOption.Filter(order, _keyword)
                        || CountrySearchOption.Filter(order, _keyword)
                        || LocalRemarkSearchOption.Filter(order, _keyword)
                        || StoreCodeSearchOption.Filter(order, _keyword)
                        || BuyerLogisticsWaySearchOption.Filter(order, _keyword);
                }
            }
            #endregion

            #region 订单号搜索
            /// <summary>
            /// Exact match against the listed IDs, with merged orders matched through their
            /// children. The static form is a substring test used by the fuzzy search.
            /// </summary>
            public class OrderIdSearchOption : SearchOption
            {
                public OrderIdSearchOption()
                   : base("订单号", "请输入订单号，多个订单号请用逗号、分号、空格隔开，如果无法找到订单，将会自动同步")
                {
                }

                public long[] OrderIds { get; private set; }

                public override void Search(string keyword)
                {
                    // Input with no numeric part leaves OrderIds null, so every order passes this
                    // option.
                    OrderIds = GetNumberArray(keyword);
                }

                public override bool Filter(AliOrder val)
                {
                    if (OrderIds != null && OrderIds.Length > 0)
                    {
                        // A merged order matches only through a child's ID, never its own; with
                        // null ChildOrders it does not match.
                        if (val.MergeFlag)
                        {
                            if (val.ChildOrders != null)
                            {
                                foreach (var item in val.ChildOrders)
                                {
                                    if (Filter(OrderIds, item.OrderID))
                                    {
                                        return true;
                                    }
                                }
                            }
                            return false;
                        }
                        else
                        {
                            return Filter(OrderIds, val.OrderID);
                        }
                    }
                    return true;
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    if (!string.IsNullOrWhiteSpace(keyword))
                    {
                        var orderId = order.OrderID;
                        // When OwnOrder is null the nullable ID prints as an empty string, which
                        // cannot contain the non-blank keyword, so that part simply fails.
                        if (orderId.ToString().Contains(keyword) || (order.OwnOrder?.OrderID).ToString().Contains(keyword))
                        {
                            return true;
                        }
                        if (order.MergeFlag)
                        {
                            foreach (long item in order.ChildOrderIds)
                            {
                                if (item.ToString().Contains(keyword.ToString()))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }

                private bool Filter(long[] orderIds, long? orderId)
                {
                    // A null ID never matches.
                    return orderId.HasValue && orderIds.Contains(orderId.Value);
                }
            }
            #endregion

            #region 包裹号
            // 包裹号 就是包裹号上面的“条形码编号”
            private class PackageCodeSearchOption : SearchOption
            {
                private string[] _stringArray;

                public PackageCodeSearchOption()
                        : base("包裹号", true)
                {
                }

                public override void Search(string keyword)
                {
                    this._stringArray = this.GetStringArray(keyword);
                }

                /// <summary>
                /// Passes when any keyword appears, ignoring case, inside any package's
                /// PackageCode; no keywords means pass.
                /// </summary>
                public override bool Filter(AliOrder order)
                {
                    if (this._stringArray != null && this._stringArray.Length != 0)
                    {
                        for (int j = 0; j < this._stringArray.Length; j++)
                        {
                            string eqKeyword = this._stringArray[j];
                            if (PackageCodeSearchOption.Filter(order, eqKeyword))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    if (order.OrderPacketInfoList != null)
                    {
                        foreach (OrderPacketInfo item in order.OrderPacketInfoList)
                        {
                            // Packages with a null PackageCode are skipped.
                            if (item.PackageCode != null && item.PackageCode.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            #endregion

            #region LP单号
            /// <summary>
            /// Same scheme as the package code search, but on each package's PostAccountId.
            /// </summary>
            private class PackageLpNumberSearchOption : SearchOption
            {
                private string[] _stringArray;

                public PackageLpNumberSearchOption()
                        : base("LP单号", true)
                {
                }

                public override void Search(string keyword)
                {
                    this._stringArray = this.GetStringArray(keyword);
                }

                public override bool Filter(AliOrder order)
                {
                    if (this._stringArray != null && this._stringArray.Length != 0)
                    {
                        for (int j = 0; j < this._stringArray.Length; j++)
                        {
                            string eqKeyword = this._stringArray[j];
                            if (PackageLpNumberSearchOption.Filter(order, eqKeyword))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    if (order.OrderPacketInfoList != null)
                    {
                        foreach (OrderPacketInfo item in order.OrderPacketInfoList)
                        {
                            if (item.PostAccountId != null && item.PostAccountId.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            #endregion

            #region 物流单号
            /// <summary>
            /// Same scheme, matching each package's TrackingNumber.
            /// </summary>
            private class TrackingNumberSearchOption : SearchOption
            {
                private string[] _stringArray;

                public TrackingNumberSearchOption()
                        : base("物流单号", true)
                {
                }

                public override void Search(string keyword)
                {
                    this._stringArray = this.GetStringArray(keyword);
                }

                public override bool Filter(AliOrder order)
                {
                    if (this._stringArray != null && this._stringArray.Length != 0)
                    {
                        for (int j = 0; j < this._stringArray.Length; j++)
                        {
                            string eqKeyword = this._stringArray[j];
                            if (TrackingNumberSearchOption.Filter(order, eqKeyword))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    if (order.OrderPacketInfoList != null)
                    {
                        foreach (OrderPacketInfo item in order.OrderPacketInfoList)
                        {
                            if (item.TrackingNumber != null && item.TrackingNumber.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            #endregion

            #region 产品ID
            /// <summary>
            /// Single trimmed keyword tested against each product of the order.
            /// </summary>
            private class ProductIDSeatchOption : SearchOption
            {
                private string _keyword;

                public ProductIDSeatchOption()
                    : base("产品ID", false)
                {
                }

                public override void Search(string keyword)
                {
                    _keyword = keyword == null ? null : keyword.Trim();
                }

                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    if (order.OrderProducts != null)
                    {
                        foreach (AliOrderProduct item in order.OrderProducts)
                        {
                            // The test checks whether the keyword contains the product ID's
                            // digits, not the reverse: keyword 98765 matches product IDs 98765 and
                            // 876, while keyword 876 does not match 98765.
                            if (keyword.Contains(item.ProductID.ToString()))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            #endregion

            #region 产品名称
            /// <summary>
            /// Case-insensitive substring match of the trimmed keyword against each product name;
            /// null names are skipped.
            /// </summary>
            private class ProductNameSearchOption : SearchOption
            {
                string _keyword;

                public ProductNameSearchOption()
                    : base("产品名称", false)
                {
                }

                public override void Search(string keyword)
                {
                    _keyword = keyword == null ? null : keyword.Trim();
                }

                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    if (order.OrderProducts != null)
                    {
                        foreach (AliOrderProduct item in order.OrderProducts)
                        {
                            if (item.ProductName != null && item.ProductName.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            #endregion

            #region 商家编码
            /// <summary>
            /// Splits into several codes; an order passes when any product's StoreCode contains any
            /// code, ignoring case.
            /// </summary>
            private class StoreCodeSearchOption : SearchOption
            {
                private string[] _keyword;

                public StoreCodeSearchOption()
                    : base("商家编码", true)
                {
                }

                public override void Search(string keyword)
                {
                    _keyword = GetStringArray(keyword);
                }

                public override bool Filter(AliOrder order)
                {
                    if (_keyword != null && _keyword.Length != 0)
                    {
                        foreach (string key in _keyword)
                        {
                            if (order.OrderProducts != null)
                            {
                                foreach (AliOrderProduct item in order.OrderProducts)
                                {
                                    if (item.StoreCode != null && item.StoreCode.IndexOf(key, StringComparison.CurrentCultureIgnoreCase) != -1)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        return false;
                    }
                    return true;
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    if (order.OrderProducts != null)
                    {
                        foreach (AliOrderProduct item in order.OrderProducts)
                        {
                            if (item.StoreCode != null && item.StoreCode.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            #endregion

            #region 买家账号
            /// <summary>
            /// Splits only on ',' and ':', then passes when the buyer's LoginId contains any
            /// keyword, ignoring case; a null BuyerInfo or LoginId never matches.
            /// </summary>
            private class BuyerIDSearchOption : SearchOption
            {
                string[] _keywords;

                public BuyerIDSearchOption()
                    : base("买家账号", true)
                {
                }

                public override void Search(string keyword)
                {
                    _keywords = GetStringArray(keyword, new char[] { ',', ':' });
                }

                public override bool Filter(AliOrder order)
                {
                    return Filter(order, _keywords);
                }

                /// <summary>
                /// No keywords passes every order; otherwise any one keyword is enough.
                /// </summary>
                public static bool Filter(AliOrder order, string[] keywords)
                {
                    if (keywords == null || keywords.Length == 0)
                    {
                        return true;
                    }
                    foreach (string item in keywords)
                    {
                        if (Filter(order, item))
                        {
                            return true;
                        }
                    }
                    return false;
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.BuyerInfo != null && order.BuyerInfo.LoginId != null && order.BuyerInfo.LoginId.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }
            #endregion

            #region 买家名称
            /// <summary>
            /// Same scheme on the buyer's Name.
            /// </summary>
            private class BuyerNameSearchOption : SearchOption
            {
                string[] _keywords;

                public BuyerNameSearchOption()
                    : base("买家名称", true)
                {
                }

                public override void Search(string keyword)
                {
                    _keywords = GetStringArray(keyword, new char[] { ',', ':' });
                }

                public override bool Filter(AliOrder order)
                {
                    return Filter(order, _keywords);
                }

                public static bool Filter(AliOrder order, string[] keywords)
                {
                    if (keywords == null || keywords.Length == 0)
                    {
                        return true;
                    }
                    foreach (string item in keywords)
                    {
                        if (Filter(order, item))
                        {
                            return true;
                        }
                    }
                    return false;
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.BuyerInfo != null && order.BuyerInfo.Name != null && order.BuyerInfo.Name.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }
            #endregion

            #region 邮编
            /// <summary>
            /// Same scheme on the order's ZIP.
            /// </summary>
            private class ZipSearchOption : SearchOption
            {
                string[] _keywords;

                public ZipSearchOption()
                    : base("邮编", true)
                {
                }

                public override void Search(string keyword)
                {
                    _keywords = GetStringArray(keyword, new char[] { ',', ':' });
                }

                public override bool Filter(AliOrder order)
                {
                    return Filter(order, _keywords);
                }

                public static bool Filter(AliOrder order, string[] keywords)
                {
                    if (keywords == null || keywords.Length == 0)
                    {
                        return true;
                    }
                    foreach (string item in keywords)
                    {
                        if (Filter(order, item))
                        {
                            return true;
                        }
                    }
                    return false;
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.ZIP != null && order.ZIP.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }
            #endregion

            #region 收货人
            /// <summary>
            /// Same scheme on the order's ContactName.
            /// </summary>
            private class ContactNameSearchOption : SearchOption
            {
                string[] _keywords;

                public ContactNameSearchOption()
                    : base("收货人", true)
                {
                }

                public override void Search(string keyword)
                {
                    _keywords = GetStringArray(keyword, new char[] { ',', ':' });
                }

                public override bool Filter(AliOrder order)
                {
                    return Filter(order, _keywords);
                }

                public static bool Filter(AliOrder order, string[] keywords)
                {
                    if (keywords == null || keywords.Length == 0)
                    {
                        return true;
                    }
                    foreach (string item in keywords)
                    {
                        if (Filter(order, item))
                        {
                            return true;
                        }
                    }
                    return false;
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.ContactName != null && order.ContactName.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }
            #endregion

            #region 本地备注
            /// <summary>
            /// Single trimmed keyword matched inside LocalRemark, ignoring case.
            /// </summary>
            private class LocalRemarkSearchOption : SearchOption
            {
                string _keyword;

                public LocalRemarkSearchOption()
                    : base("本地备注", false)
                {
                }

                public override void Search(string keyword)
                {
                    _keyword = keyword == null ? null : keyword.Trim();
                }

                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.LocalRemark != null && order.LocalRemark.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }
            #endregion

            #region 收件人国家
            /// <summary>
            /// Single trimmed keyword matched against either the country name or the country code.
            /// </summary>
            private class CountrySearchOption : SearchOption
            {
                string _keyword;

                public CountrySearchOption()
                    : base("收件人国家", false)
                {
                }

                public override void Search(string keyword)
                {
                    _keyword = keyword == null ? null : keyword.Trim();
                }

                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    // A match in either field is enough; a null field simply does not match.
                    return (order.Country != null && order.Country?.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                        || (order.CountryCode != null && order.CountryCode?.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1);
                }
            }
            #endregion

            #region 买家所选物流
            /// <summary>
            /// Single trimmed keyword matched inside the order's LogisticsNames.
            /// </summary>
            private class BuyerLogisticsWaySearchOption : SearchOption
            {
                string _keyword;

                public BuyerLogisticsWaySearchOption()
                    : base("买家所选物流", false)
                {
                }

                public override void Search(string keyword)
                {
                    _keyword = keyword == null ? null : keyword.Trim();
                }

                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }

                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.LogisticsNames != null && order.LogisticsNames.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }
            #endregion

            public SearchOption[] SearchOptionList { get; private set; }

            SearchOption _selectedOption;
            /// <summary>
            /// Changing the option alone does not filter; Search must run to push the keyword into
            /// it.
            /// </summary>
            public SearchOption SelectedOption
            {
                get { return _selectedOption; }
                set
                {
                    if (_selectedOption != value)
                    {
                        _selectedOption = value;
                        OnPropertyChanged("SelectedOption");
                    }
                }
            }

            private string _keyword;
            public string Keyword
            {
                get { return _keyword; }
                set
                {
                    if (_keyword != value)
                    {
                        _keyword = value;
                        OnPropertyChanged("Keyword");
                    }
                }
            }

            private AliOrderState _orderStatus;
            public AliOrderState OrderStatus
            {
                get { return _orderStatus; }
                set
                {
                    if (_orderStatus != value)
                    {
                        _orderStatus = value;
                        OnPropertyChanged("OrderStatus");
                    }
                }
            }

            private AliOrderDateType _dateType;
            public AliOrderDateType DateType
            {
                get { return _dateType; }
                set
                {
                    if (_dateType != value)
                    {
                        _dateType = value;
                        OnPropertyChanged("DateType");
                    }
                }
            }

            #region 日期
            /// <summary>
            /// Every AliOrderDateType value in enum order, for the date type picker.
            /// </summary>
            public static readonly AliOrderDateType[] SearchDateTypeItems = Enum.GetValues(typeof(AliOrderDateType)).Cast<AliOrderDateType>().ToArray();

            private string _beginDate;
            public string BeginDate
            {
                get { return _beginDate; }
                set
                {
                    if (_beginDate != value)
                    {
                        _beginDate = value;
                        OnPropertyChanged("BeginDate");
                    }
                }
            }

            private string _endDate;
            public string EndDate
            {
                get { return _endDate; }
                set
                {
                    if (_endDate != value)
                    {
                        _endDate = value;
                        OnPropertyChanged("EndDate");
                    }
                }
            }
            #endregion

            /// <summary>
            /// Restores the defaults and applies them at once, so the snapshot matches the blank
            /// form.
            /// </summary>
            public void Reset()
            {
                SelectedOption = SearchOptionList.FirstOrDefault();
                Keyword = string.Empty;
                OrderStatus = AliOrderState.All;
                DateType = AliOrderDateType.OrderDate;
                BeginDate = null;
                EndDate = null;
                Search();
            }

            #region 条件过滤
            /// <summary>
            /// Fixed list and order of the states offered in the status picker, starting with All.
            /// </summary>
            public static readonly AliOrderState[] SearchOrderStatusItems = new AliOrderState[]
                        {
                AliOrderState.All,
                AliOrderState.PLACE_ORDER_SUCCESS,
                AliOrderState.WAIT_SELLER_SEND_GOODS,
                AliOrderState.WaitLogisticsTakeIn,
                AliOrderState.WaitLogisticsReceive,
                AliOrderState.WAIT_BUYER_ACCEPT_GOODS,
                AliOrderState.SendFailed,
                AliOrderState.IN_ISSUE,
                AliOrderState.IN_FROZEN,
                AliOrderState.FUND_PROCESSING,
                AliOrderState.FINISH,
                AliOrderState.IN_CANCEL
                        };

            /// <summary>
            /// Snapshot used by Filter; it changes only in Search, so edits to the public
            /// properties have no effect until the next Search.
            /// </summary>
            private AliOrderState _fOrderStatus;
            private bool _fHasBeginDate;
            private bool _fHasEndDate;
            private AliOrderDateType _fDateType;
            private DateTime _fBeginDate;
            private DateTime _fEndDate;

            /// <summary>
            /// 根据设置搜索订单，并重新刷新过滤选项
            /// </summary>
            /// <returns></returns>
            public bool Search()
            {
                // Refuses to apply while a date is invalid or begin is after end, leaving the
                // previous snapshot in place and returning false.
                if (string.IsNullOrWhiteSpace(Error))
                {
                    // Only the selected option receives the keyword; the others keep what they
                    // last parsed, but Filter only consults the selected one.
                    SelectedOption.Search(Keyword);
                    _fOrderStatus = OrderStatus;
                    _fDateType = DateType;
                    // A parsed date is written back in yyyy-MM-dd HH:mm:ss form, which normalises
                    // what the user typed; an unparsable or blank date means no bound.
                    _fHasBeginDate = DateTime.TryParse(BeginDate, out _fBeginDate);
                    if (_fHasBeginDate)
                    {
                        BeginDate = _fBeginDate.ToString(DateTimeFormat);
                    }
                    _fHasEndDate = DateTime.TryParse(EndDate, out _fEndDate);
                    if (_fHasEndDate)
                    {
                        EndDate = _fEndDate.ToString(DateTimeFormat);
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Null is rejected; otherwise state, date range and keyword must all pass, checked in
            /// that order.
            /// </summary>
            public bool Filter(AliOrder value)
            {
                if (value != null)
                {
                    return CompareOrderState(value)
                        && CompareDate(value)
                        && SelectedOption.Filter(value);
                }
                return false;
            }

            /// <summary>
            /// With no bound set, every order passes. Otherwise the field chosen by the date type
            /// is compared.
            /// </summary>
            private bool CompareDate(AliOrder value)
            {
                bool result = true;
                if (_fHasBeginDate || _fHasEndDate)
                {
                    switch (_fDateType)
                    {
                        case AliOrderDateType.OrderDate:
                            result = CompareDate(value.OrderBeginDate);
                            break;
                        case AliOrderDateType.PayDate:
                            result = CompareDate(value.OrderPayTime);
                            break;
                        case AliOrderDateType.SendDate:
                            result = CompareDate(value.SendGoodsTime);
                            break;
                        case AliOrderDateType.ExpiredDate:
                            result = CompareDate(value.ExpiredDate);
                            break;
                        // An unrecognised date type rejects every order while a bound is set.
                        default:
                            result = false;
                            break;
                    }
                }
                return result;
            }

            /// <summary>
            /// Both bounds are inclusive. A null date fails whenever a bound is set.
            /// </summary>
            private bool CompareDate(DateTime? value)
            {
                if (value != null)
                {
                    if (_fHasBeginDate && _fBeginDate > value)
                    {
                        return false;
                    }
                    if (_fHasEndDate)
                    {
                        return _fEndDate >= value;
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// All passes everything. Otherwise the state must match, except that IN_ISSUE also
            /// accepts orders flagged InIssue and IN_FROZEN also accepts orders flagged InFrozen.
            /// </summary>
            private bool CompareOrderState(AliOrder value)
            {
                if (_fOrderStatus != AliOrderState.All && value.OrderState != _fOrderStatus)
                {
                    if (_fOrderStatus == AliOrderState.IN_ISSUE && value.InIssue)
                    {
                        return true;
                    }
                    else if (_fOrderStatus == AliOrderState.IN_FROZEN && value.InFrozen)
                    {
                        return true;
                    }

                    return false;
                }
                return true;
            }
            #endregion

            #region 数据验证
            /// <summary>
            /// Joins the two date messages with newlines; an empty result means Search may apply.
            /// </summary>
            public string Error
            {
                get
                {
                    string[] errors = new string[] { this["BeginDate"], this["EndDate"] };
                    return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            /// <summary>
            /// Blank dates are valid. A date that fails to parse reports the invalid-format
            /// message, filled in with the current time. When both parse and begin is later than
            /// end, both fields report the ordering error.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    string result = string.Empty;
                    switch (columnName)
                    {
                        case "BeginDate":
                            if (!string.IsNullOrWhiteSpace(BeginDate))
                            {
                                DateTime bTime;
                                if (DateTime.TryParse(BeginDate, out bTime))
                                {
                                    DateTime eTime;
                                    if (DateTime.TryParse(EndDate, out eTime) && bTime > eTime)
                                    {
                                        return Lang.EndTimeMustBeGreaterThanStartTime;
                                    }
                                }
                                else
                                {
                                    return string.Format(Formats.InvalidDateTimeFormat, DateTime.Now);
                                }
                            }
                            break;
                        case "EndDate":
                            if (!string.IsNullOrWhiteSpace(EndDate))
                            {
                                DateTime eTime;
                                if (DateTime.TryParse(EndDate, out eTime))
                                {
                                    DateTime bTime;
                                    if (DateTime.TryParse(BeginDate, out bTime) && bTime > eTime)
                                    {
                                        return Lang.EndTimeMustBeGreaterThanStartTime;
                                    }
                                }
                                else
                                {
                                    return string.Format(Formats.InvalidDateTimeFormat, DateTime.Now);
                                }
                            }
                            break;
                    }
                    return result;
                }
            }

            #endregion
            #region 属性更改通知
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
        }

        /// <summary>
        /// One status category in the tree. Its Count is written by ReCount, and Filter decides
        /// which orders it shows.
        /// </summary>
        public class Category : INotifyPropertyChanged
        {
            public Category(CategoryName name)
            {
                this.CategoryName = name;
                switch (name)
                {
                    // Unknown names return early and keep a null Title and no LocalState. All and
                    // Exception also have no LocalState, which sends them down the second branch
                    // of Filter.
                    default:
                        return;
                    case CategoryName.All:
                        this.Title = Lang.OrderCategoryForAllTitle;
                        break;
                    case CategoryName.None:
                        this.Title = Lang.OrderCategoryForNoneTitle;
                        this.LocalState = AliOrderLocalState.None;
                        break;
                    case CategoryName.WaitSend:
                        this.Title = Lang.OrderCategoryForWaitSendTitle;
                        this.LocalState = AliOrderLocalState.WaitSend;
                        break;
                    case CategoryName.PackDelivery:
                        this.Title = Lang.OrderCategoryForPackDeliveryTitle;
                        this.LocalState = AliOrderLocalState.PackDelivery;
                        break;
                    case CategoryName.SendOff:
                        this.Title = Lang.OrderCategoryForSendOffTitle;
                        this.LocalState = AliOrderLocalState.SendOff;
                        break;
                    case CategoryName.Finish:
                        this.Title = Lang.OrderCategoryForFinishTitle;
                        this.LocalState = AliOrderLocalState.Finish;
                        break;
                    case CategoryName.Exception:
                        this.Title = Lang.OrderCategoryForExceptionTitle;
                        break;
                }
            }

            #region 属性

            public CategoryName CategoryName { get; private set; }

            string _title;
            public string Title
            {
                get { return _title; }
                set
                {
                    if (_title != value)
                    {
                        _title = value;
                        OnPropertyChanged("Title");
                    }
                }
            }

            /// <summary>
            /// Present only for the five state-based categories; Filter matches orders against it.
            /// </summary>
            public AliOrderLocalState? LocalState { get; private set; }

            private int _count;
            public int Count
            {
                get { return _count; }
                set
                {
                    if (_count != value)
                    {
                        _count = value;
                        OnPropertyChanged("Count");
                    }
                }
            }

            /// <summary>
            /// All, Exception, then the five local states in display order; the constructor selects
            /// WaitSend from this set.
            /// </summary>
            public static Category[] CreateCategories()
            {
                return new Category[] {
                    new Category(CategoryName.All),
                    new Category(CategoryName.Exception),
                    new Category(CategoryName.None),
                    new Category(CategoryName.WaitSend),
                    new Category(CategoryName.PackDelivery),
                    new Category(CategoryName.SendOff),
                    new Category(CategoryName.Finish),
                };
            }

            #endregion

            #region 方法

            /// <summary>
            /// 过滤是否合乎类型
            /// </summary>
            /// <param name="order">订单</param>
            /// <returns>如果订单合乎筛选条件则返回 <c>true</c>，否则返回 <c>false</c>。</returns>
            public bool Filter(AliOrder order, bool isVisibilityVirtualDeliver, bool isVisibilitySalesReturnForWaitSend, bool isVisibilityFreezeForWaitSend)
            {
                // State categories take non-exception orders in their state, plus exception orders
                // let through by a mark and setting pair. All takes every order, Exception takes
                // only exception orders. Null is rejected.
                if (order != null)
                {
                    if (LocalState.HasValue)
                    {
                        // Mark SeqId 5 with its setting shows the exception order under its own
                        // local state.
                        if (order.Marks?.Contains(m => m.SeqId == 5) == true && isVisibilitySalesReturnForWaitSend == true && IsException(order))
                        {
                            return order.LocalState == LocalState.Value;
                        }
                        else if (order.Marks?.Contains(m => m.SeqId == 7) == true && isVisibilityVirtualDeliver == true && IsException(order))
                        {
                            return order.LocalState == LocalState.Value;
                        }
                        else if (order.Marks?.Contains(m => m.SeqId == 6) == true && isVisibilityFreezeForWaitSend == true && IsException(order))
                        {
                            // Mark SeqId 6 with its setting shows the order only under WaitSend,
                            // whatever its own local state is.
                            return LocalState.Value == AliOrderLocalState.WaitSend;
                        }
                        // Without one of those marks, exception orders are kept out of every state
                        // category.
                        return order.LocalState == LocalState.Value && IsException(order) == false;
                    }
                    // For All this is always true; for Exception only exception orders pass.
                    return CategoryName != CategoryName.Exception || IsException(order) == true;
                }

                return false;
            }
            #endregion

            #region 属性更改通知
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
        }
    }
}

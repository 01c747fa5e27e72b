/*
 * Downloads a shop's Ali orders on ten concurrent workers, and filters orders with keyword search
 * options. In the first pass the workers refresh each order held in _orders from the online API:
 * they keep local product details, apply declare settings and rules, and collect the reconciled
 * results in SuccessOrder. Orders already in the archive are skipped. In the second pass they
 * fetch each ID in _syncOrderIds into _syncOrders. Workers claim work by incrementing shared index
 * fields with Interlocked, so no item is taken twice. They report running counts through
 * GTATask.Message. Each search option stores parsed state in Search(keyword), and Filter(order)
 * then tests an order against it; FuzzySearchOption ORs the static per-field Filter overloads.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.CaptureData;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 订单管理
    /// </summary>
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        /// <summary>
        ///下载订单信息
        /// </summary>
        private partial class DownlaodOrderTaskInfo
        {
            /// <summary>
            /// 下载成功的订单数量
            /// </summary>
            public long _succeedCount = 0;

            /// <summary>
            /// 由订阅推送触发下载的订单
            /// </summary>
            public long _syncSucceedCount = 0;
            /// <summary>
            /// 失败数量
            /// </summary>
            public long _failCount = 0;
            /// <summary>
            /// Owning business object; the workers use it for the archive query, the online order
            /// API, declare settings, rules, buyer level lookup and local reconciliation.
            /// </summary>
            private readonly MSOrderBLL _orderBLL;
            private readonly bool _isSyncMsgCount;
            private readonly List<long> _syncOrderIds;
            private readonly List<AliOrder> _syncOrders;
            /// <summary>
            /// Starts at -1 so the first Interlocked.Increment hands index 0 to a worker; every
            /// later increment gives a distinct index across all ten workers.
            /// </summary>
            private int _currentIndex = -1;
            /// <summary>
            /// Same claiming scheme as _currentIndex, but for positions in _syncOrderIds during the
            /// second pass.
            /// </summary>
            private int _currentSyncOrderIdsIndex = -1;
            /// <summary>
            /// Orders to refresh, read by index. Workers that claim an index past the current end
            /// wait and poll until the list reaches that index or ListDownloadCompleted becomes
            /// true, so the list may still grow while the download runs.
            /// </summary>
            public readonly List<AliOrder> _orders;
            /// <summary>
            /// Failures from the second pass, keyed by order ID and holding the exception message;
            /// each ID is entered at most once.
            /// </summary>
            public readonly Dictionary<long, string> _unsuccessfulOrders;
            /// <summary>
            /// Receives the result of EnsureLocalForSync for each order refreshed in the first
            /// pass, not the raw online order.
            /// </summary>
            public List<AliOrder> SuccessOrder;

            /// <summary>
            /// 店铺信息
            /// </summary>
            public readonly OnlineShop _currentShop;

            /// <summary>
            /// 初始化订单下载任务
            /// </summary>
            /// <param name="syncOrderIds">需要从网上同步的订单ID</param>
            /// <param name="orderBLL">订单下载业务实例</param>
            /// <param name="currentShop">所在的店铺</param>
            /// <param name="gtaTask">任务</param>
            /// <param name="isSyncMsgCount">是否需要同步消息数量</param>
            public DownlaodOrderTaskInfo(List<long> syncOrderIds, MSOrderBLL orderBLL, OnlineShop currentShop, GTATask gtaTask, bool isSyncMsgCount)
            {
                _currentShop = currentShop;
                _syncOrderIds = syncOrderIds;
                _orderBLL = orderBLL;
                _orders = new List<AliOrder>();
                SuccessOrder = new List<AliOrder>();
                _syncOrders = new List<AliOrder>();
                _unsuccessfulOrders = new Dictionary<long, string>();
                GTATask = gtaTask;
                _isSyncMsgCount = isSyncMsgCount;
                // Starts false so first-pass workers that run ahead of _orders keep polling
                // instead of quitting.
                ListDownloadCompleted = false;
            }

            /// <summary>
            /// Counts first-pass orders skipped because the archive query found them; it is
            /// appended to the second-pass progress text only when above zero.
            /// </summary>
            public int ExCount { get; set; }
            /// <summary>
            /// 是否查库存
            /// </summary>
            public bool IsInventory { get; set; }
            /// <summary>
            /// 已经完成订单列表下载
            /// </summary>
            public bool ListDownloadCompleted { get; set; }
            /// <summary>
            /// 全局的异步任务
            /// </summary>
            public GTATask GTATask { get; private set; }

            /// <summary>
            /// Created in Start; both worker loops test IsCancellationRequested before taking more
            /// work.
            /// </summary>
            private CancellationTokenSource _cancellationTokenSource;
            /// <summary>
            /// Stays null until Start runs with work to do, so it also acts as the guard that stops
            /// Start from launching a second set of workers.
            /// </summary>
            private Task[] _downloadTasks;

            /// <summary>
            /// Launches the workers at most once. If both _orders and _syncOrderIds are empty at
            /// this moment, nothing is started and _downloadTasks stays null, so a later call can
            /// still start the workers once there is work.
            /// </summary>
            internal void Start()
            {
                if (_downloadTasks == null)
                {
                    if (_orders.Count > 0 || _syncOrderIds.Count > 0)
                    {
                        _cancellationTokenSource = new CancellationTokenSource();
                        // Ten tasks all run the same method and share the index counters, so at
                        // most ten orders are downloaded at a time.
                        _downloadTasks = new Task[10]; //控制并发的线程
                        for (int i = 0; i < _downloadTasks.Length; i++)
                        {
                            // Each task gets the shared token, so cancelling the source affects
                            // all ten.
                            _downloadTasks[i] = new Task(DownlaodOrderForTask, _cancellationTokenSource.Token);
                            _downloadTasks[i].Start();
                        }
                        // The completion handler is attached only when workers were actually
                        // launched.
                        GTATask.TaskCompleted += task_TaskCompleted;
                    }
                }
            }
            /// <summary>
            /// 下载订单任务
            /// </summary>
            public void DownlaodOrderForTask()
            {
                // First pass. Each turn of this loop claims one index into _orders. The inner loop
                // then either handles that order, or waits for the list to grow, or sees that no
                // more orders will come. Example: with 3 orders and 10 workers, indexes 0 to 9 are
                // handed out; workers holding 3 to 9 poll until ListDownloadCompleted is set and
                // then leave this pass.
                for (; ; )
                {
                    int index = Interlocked.Increment(ref _currentIndex);
                    // Stays false unless an order was taken at this index; false after the inner
                    // loop means the list is finished or cancellation was requested, and the
                    // worker moves on to the second pass.
                    bool nextOrder = false;
                    while (!_cancellationTokenSource.IsCancellationRequested)
                    {
                        // The index is compared again on every poll, so a worker waiting on index
                        // 5 proceeds as soon as _orders holds six items.
                        if (index < _orders.Count)
                        {
                            AliOrder localOrder = _orders[index];
                            nextOrder = true;
                            try
                            {

                                var o = 0;
                                // Looks the order up in the archive (Year 0, page 0, size 10). A
                                // hit counts the order in ExCount and skips the download. The
                                // break leaves nextOrder true, so the worker claims another index,
                                // and the finally block still updates the progress text.
                                var list = _orderBLL.orderArchiveBLL.QueryArchiveOrders(new AliOrderArchiveSeach { Year = 0, OrderIds = new[] { localOrder.OrderID } }, 0, 10, out o);
                                if (list.Count > 0)
                                {
                                    ExCount++;
                                    break;
                                }

                                // Fetches the current online copy of the order for this shop;
                                // everything below modifies this copy, not localOrder.
                                AliOrder order =
                                    _orderBLL._orderApi.GetOrderByOrderId(_currentShop, localOrder.OrderID); //下载网上订单
                                // An online amount of zero is replaced with the locally stored
                                // amount; any non-zero online amount wins.
                                if (order.PayAmount == 0)  //没有付款金额，就采用本地旧订单的付款
                                {
                                    order.PayAmount = localOrder.PayAmount;
                                }
                                // Carries the seller operator, logistics, freight commit day and
                                // delivery time over from the local product with the same ChildId.
                                // If an online product has no local match, First throws, and the
                                // order goes to the catch block below as a failure.
                                for (int i = 0; i < order.OrderProducts.Length; i++)
                                {
                                    AliOrderProduct product = localOrder.OrderProducts.First(p => p.ChildId == order.OrderProducts[i].ChildId);
                                    order.OrderProducts[i].SellerOperator = product.SellerOperator;
                                    order.OrderProducts[i].Logistics = product.Logistics;
                                    order.OrderProducts[i].FreightCommitDay = product.FreightCommitDay;
                                    order.OrderProducts[i].DeliveryTime = product.DeliveryTime;
                                    // Declare settings are applied to each product first and then
                                    // to the whole order on the following call, both using
                                    // IsInventory.
                                    _orderBLL._orderApi.SetProductDeclare(_currentShop, IsInventory, order.OrderProducts[i]); //设置报关信息
                                }

                                _orderBLL.setDeclare(IsInventory, _currentShop, order);

                                // Rule lookup, the success record and the buyer level lookup run
                                // in their own try with an empty catch, so a failure there never
                                // marks the order as failed. It does skip the steps after the one
                                // that threw, so for example a rules exception also leaves
                                // AccountLevel unset.
                                try
                                {
                                    //设置平台规则
                                    _orderBLL.GetAliOrderRules(new AliOrder[] { order });
                                    //订单下载成功记录操作记录
                                    OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop,
                                                                                        new OperatingRecordClass(
                                                                                            order.OrderID, DateTime.Now,
                                                                                            OperatingRecordEnum.SynchronizationOrder,
                                                                                            string.Format("同步成功")));

                                    // Fills the buyer's account level from the data layer using
                                    // the buyer login ID.
                                    order.BuyerInfo.AccountLevel =
                                        _orderBLL._levelDal.GetBuyerLevel(order.BuyerInfo.LoginId);

                                }
                                catch { }

                                // Stores the order as reconciled with its local copy by
                                // EnsureLocalForSync, not the raw downloaded object.
                                SuccessOrder.Add(_orderBLL.EnsureLocalForSync(order, false)); //这里改用这个方法去解决同步(不同步未完成行条目)


                                // Only orders that reach this point count as succeeded; archived
                                // skips and failures do not.
                                Interlocked.Increment(ref _succeedCount);
                                break;
                            }
                            catch (Exception ex)
                            {
                                // Any exception from the archive query, the download, product
                                // matching, declare settings or reconciliation lands here. It is
                                // logged as a failed sync with the message, shown to the user and
                                // counted in _failCount; the break keeps nextOrder true so the
                                // worker continues with a new index.
                                OperatingRecordBLL.Current.SaveAliOperatingRecord(localOrder.CurrentShop,
                                                                                    new OperatingRecordClass(
                                                                                        localOrder.OrderID, DateTime.Now,
                                                                                        OperatingRecordEnum.SynchronizationOrder,
                                                                                        string.Format("同步失败-{0}", ex.Message)));
                                UserInterfaceFactory.Message.ShowMessage(string.Format("同步失败的订单号：{0},失败的原因：{1}", localOrder.OrderID, ex.Message));
                                Interlocked.Increment(ref _failCount);
                                break;

                            }
                            finally
                            {
                                // Runs after success, archive skip and failure alike, so the
                                // progress text always reflects the latest succeeded and failed
                                // counts for this shop.
                                GTATask.Message = string.Format(RSBll.DownloadOrdersProgress, _currentShop, Interlocked.Read(ref _succeedCount), Interlocked.Read(ref _failCount));
                            }

                        }
                        // Reached only when the claimed index is beyond the current end of
                        // _orders.
                        if (ListDownloadCompleted)
                        {
                            break;
                        }
                        else
                        {
                            // Polls every 300 ms for more orders, or for cancellation, which ends
                            // the inner loop through its while condition.
                            Thread.Sleep(300);
                        }
                    }
                    if (!nextOrder)
                    {
                        break;
                    }

                }

                // Second pass. A worker enters it as soon as it leaves the first pass, so some
                // workers may fetch by ID while others are still refreshing orders. _syncOrderIds
                // does not change, so nothing here waits.
                for (; ; )
                {
                    // The index is claimed before the cancellation check, so a cancelled worker
                    // uses up one number without processing it; after that, no worker processes an
                    // entry.
                    int index = Interlocked.Increment(ref _currentSyncOrderIdsIndex);
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }
                    if (index >= _syncOrderIds.Count)
                    {
                        break;
                    }
                    try
                    {
                        // Downloads the order by ID for this shop through the owning object; the
                        // false argument is passed through unchanged.
                        AliOrder order = _orderBLL.GetOrderForOnline(_syncOrderIds[index], false, _currentShop); //下载网上订单
                        // Several workers add to the same list, so each Add is made under the
                        // list's lock.
                        lock (_syncOrders)
                        {
                            _syncOrders.Add(order);
                        }
                        Interlocked.Increment(ref _syncSucceedCount);
                        // Continue still runs the finally block first, so the progress text
                        // updates after every ID.
                        continue;
                    }
                    catch (Exception ex)
                    {
                        UserInterfaceFactory.Message.ShowMessage(string.Format("同步失败的订单号：{0},失败的原因：{1}", _syncOrderIds[index], ex.Message));
                        // The failure is counted only the first time an ID fails, so an ID that
                        // appears twice in _syncOrderIds and fails twice adds one to _failCount
                        // and keeps the first message.
                        if (!_unsuccessfulOrders.ContainsKey(_syncOrderIds[index]))
                        {
                            Interlocked.Increment(ref _failCount);
                            _unsuccessfulOrders.Add(_syncOrderIds[index], ex.Message);
                        }
                        continue;
                    }
                    finally
                    {
                        // Shows the succeeded and failed counts, the count fetched by ID and, when
                        // ExCount is above zero, an extra note with the number of archived orders
                        // skipped.
                        GTATask.Message = string.Format(RSBll.DownloadOrdersProgressForOther, _currentShop,
                            Interlocked.Read(ref _succeedCount), Interlocked.Read(ref _failCount), Interlocked.Read(ref _syncSucceedCount),
                            ExCount > 0 ? $" 已归档订单{ExCount}个" : "");
                    }
                }
            }

        }

        /// <summary>
        /// 阿里订单搜索参数
        /// </summary>
        public partial class SearchInfo : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// 选项
            /// </summary>
            public abstract partial class SearchOption
            {
                /// <summary>
                /// 得到搜索字符串数组
                /// </summary>
                /// <param name="keyword"></param>
                /// <returns></returns>
                protected string[] GetStringArray(string keyword)
                {
                    // Splits a keyword on ASCII and full-width commas and semicolons, spaces, tabs
                    // and line breaks, and drops empty pieces. Example: "A1, B2；C3" gives ["A1",
                    // "B2", "C3"]. Null, empty or blank input gives null, which the Filter methods
                    // treat as "no filter".
                    if (!string.IsNullOrWhiteSpace(keyword))
                    {
                        return keyword.Split(new char[] { ',', ';', ' ', '\r', '\n', '\t', '，', '；' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    return null;
                }

                /// <summary>
                /// Splits only on the given characters, then trims each piece and drops any that
                /// are empty after trimming. Example with ',' and ':': "tom : ann,," gives ["tom",
                /// "ann"]. Spaces are not separators here, so "John Smith" stays one keyword.
                /// </summary>
                protected string[] GetStringArray(string keyword, char[] splitChars)
                {
                    if (string.IsNullOrWhiteSpace(keyword))
                    {
                        return null;
                    }
                    return keyword.Split(splitChars, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()).Where(i => !string.IsNullOrEmpty(i)).ToArray();
                }

                /// <summary>
                /// Returns Name, so any list that shows options through ToString displays that
                /// text.
                /// </summary>
                public override string ToString()
                {
                    return Name;
                }
            }

            /// <summary>
            /// 跟踪号
            /// </summary>
            private class PackageLpNumberSearchOption : SearchOption
            {
                /// <summary>
                /// Keywords split by the general separators; null means no filter.
                /// </summary>
                private string[] _stringArray;

                public PackageLpNumberSearchOption() : base("LP单号", true)
                {

                }
                public override void Search(string keyword)
                {
                    _stringArray = GetStringArray(keyword);
                }
                /// <summary>
                /// Keeps the order if any keyword matches; with keywords present and none matching
                /// it rejects the order; with no keywords it keeps every order.
                /// </summary>
                public override bool Filter(AliOrder order)
                {
                    if (_stringArray != null && _stringArray.Length > 0)
                    {
                        foreach (string each in _stringArray)
                        {
                            if (Filter(order, each))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }

                /// <summary>
                /// Case-insensitive substring test against the PostAccountId of each packet; an
                /// order without a packet list never matches. Fuzzy search calls this with its
                /// whole keyword, unsplit.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    if (order.OrderPacketInfoList != null)
                    {
                        foreach (var item in order.OrderPacketInfoList)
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

            /// <summary>
            /// 模糊搜索
            /// </summary>
            private class FuzzySearchOption : SearchOption
            {
                /// <summary>
                /// The trimmed keyword; it is passed whole to every field test and also parsed as
                /// numbers for the ID tests.
                /// </summary>
                private string _keyword;

                public FuzzySearchOption() : base("模糊搜索", "请输入关键字(可搜索序号、产品名称、买家名称、收件人姓名、运单号、包裹号、国家、买家所选物流、商家编码、本地备注、后台备注、买家备注、店铺名称)")
                {
                }
                public override void Search(string keyword)
                {
                    _keyword = keyword != null ? keyword.Trim() : keyword;
                }
                /// <summary>
                /// A blank keyword keeps every order. Otherwise the tests run in the order listed
                /// and stop at the first match. Because _keyword is a string, the single-keyword
                /// overloads are chosen for buyer, contact and zip, so the text is not split. The
                /// numbers parsed from the same text are matched against both order IDs and product
                /// IDs.
                /// </summary>
                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    long[] orderIds = GetNumberArray(_keyword);
                    return SerialNumberSearchOption.Filter(order, _keyword)
                        || OrderIdSearchOption.Filter(order, orderIds)
                        || ProductIdsSearchOption.Filter(order, orderIds)
                         || ProductNameSearchOption.Filter(order, _keyword)
                        || BuyerNameSearchOption.Filter(order, _keyword)
                        || BuyerIdSearchOption.Filter(order, _keyword)
                        || ContactNameSearchOption.Filter(order, _keyword)
                        || TrackingNumberSearchOption.Filter(order, _keyword)
                        || PackageCodeSearchOption.Filter(order, _keyword)
                        || CountrySearchOption.Filter(order, _keyword)
                        || ZipSearchOption.Filter(order, _keyword)
                        || LocalRemarkSearchOption.Filter(order, _keyword)
                        || StoreCodeSearchOption.Filter(order, _keyword)
                        || BuyerLogisticsWaySearchOption.Filter(order, _keyword)
                        || PackageLpNumberSearchOption.Filter(order, _keyword)
                        || ShopNameSearchOption.Filter(order,_keyword)
                        || BackstageRemarkSearchOption.Filter(order, _keyword)
                        || RemarkSearchOption.Filter(order,_keyword)
                        ;
                }
            }

            /// <summary>
            /// 订单号
            /// </summary>
            public class OrderIdSearchOption : SearchOption
            {
                public OrderIdSearchOption()
                    : base("订单号", "请输入订单号，多个订单号请用逗号、分号、空格隔开，如果无法找到订单，将会自动同步")
                {
                }

                /// <summary>
                /// Parsed order IDs from the last Search call; readable from outside, settable only
                /// here.
                /// </summary>
                public long[] OrderIds { get; private set; }

                public override void Search(string keyword)
                {
                    OrderIds = GetNumberArray(keyword);
                }

                /// <summary>
                /// With no IDs entered every order passes; otherwise the order must match one of
                /// them.
                /// </summary>
                public override bool Filter(AliOrder order)
                {
                    if (OrderIds == null || OrderIds.Length == 0)
                    {
                        return true;
                    }
                    return Filter(order, OrderIds);
                }
                /// <summary>
                /// A merged order matches only through the IDs of its child orders, never its own
                /// OrderID, and a merged order with no children list never matches. Example: a
                /// merged order with children 101 and 102 matches a search for [102]. An empty or
                /// null ID array matches nothing in this static form.
                /// </summary>
                public static bool Filter(AliOrder order, long[] orderIds)
                {
                    if (orderIds != null && orderIds.Length != 0)
                    {
                        if (order.MergeFlag)
                        {
                            if (order.ChildOrders != null)
                            {
                                foreach (AliOrder child in order.ChildOrders)
                                {
                                    if (Filter(orderIds, child.OrderID))
                                    {
                                        return true;
                                    }
                                }
                            }
                            return false;
                        }
                        return Filter(orderIds, order.OrderID);
                    }
                    return false;
                }
                /// <summary>
                /// A null order ID never matches.
                /// </summary>
                private static bool Filter(long[] orderIds, long? orderId)
                {
                    return orderId != null && orderIds.Contains(orderId.Value);
                }

            }

            /// <summary>
            /// 包裹号
            /// </summary>
            private class PackageCodeSearchOption : SearchOption
            {
                /// <summary>
                /// Keywords split by the general separators; null means no filter.
                /// </summary>
                private string[] _stringArray;

                public PackageCodeSearchOption() : base("包裹号", true)
                {

                }
                public override void Search(string keyword)
                {
                    _stringArray = GetStringArray(keyword);
                }
                /// <summary>
                /// Any keyword matching keeps the order; keywords with no match reject it; no
                /// keywords keeps every order.
                /// </summary>
                public override bool Filter(AliOrder order)
                {
                    if (_stringArray != null && _stringArray.Length > 0)
                    {
                        foreach (string each in _stringArray)
                        {
                            if (Filter(order, each))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }

                /// <summary>
                /// Case-insensitive substring test on each packet's PackageCode; no packet list
                /// means no match.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    if (order.OrderPacketInfoList != null)
                    {
                        foreach (var item in order.OrderPacketInfoList)
                        {
                            if (item.PackageCode != null && item.PackageCode.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                return true;
                            }
                        }

                    }
                    return false;
                }
            }
            /// <summary>
            /// 跟踪号
            /// </summary>
            private class TrackingNumberSearchOption : SearchOption
            {
                /// <summary>
                /// Keywords split by the general separators; null means no filter.
                /// </summary>
                private string[] _stringArray;

                public TrackingNumberSearchOption() : base("物流单号", true)
                {

                }
                public override void Search(string keyword)
                {
                    _stringArray = GetStringArray(keyword);
                }
                public override bool Filter(AliOrder order)
                {
                    if (_stringArray != null && _stringArray.Length > 0)
                    {
                        foreach (string each in _stringArray)
                        {
                            if (Filter(order, each))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }

                /// <summary>
                /// A keyword matches if it occurs, ignoring case, in either the current or the old
                /// tracking number of any packet.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    if (order.OrderPacketInfoList != null)
                    {
                        foreach (var item in order.OrderPacketInfoList)
                        {
                            if ((item.TrackingNumber != null && item.TrackingNumber.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1) ||
                                (item.OldTrackingNumber != null && item.OldTrackingNumber.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// 产品名称
            /// </summary>
            private class ProductNameSearchOption : SearchOption
            {
                /// <summary>
                /// The whole trimmed text; it is not split, so "red shirt" must appear as one
                /// phrase.
                /// </summary>
                private string _keyword;

                public ProductNameSearchOption() : base("产品名称", false)
                {

                }
                public override void Search(string keyword)
                {
                    _keyword = keyword != null ? keyword.Trim() : keyword;
                }
                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }
                /// <summary>
                /// Matches when any product's name contains the keyword, ignoring case; products
                /// with no name are skipped.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    if (order.OrderProducts != null)
                    {
                        foreach (AliOrderProduct product in order.OrderProducts)
                        {
                            if (product.ProductName != null)
                            {
                                if (product.ProductName.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// 产品Id
            /// </summary>
            private class ProductIdsSearchOption : SearchOption
            {
                /// <summary>
                /// Numbers parsed from the keyword; null or empty means no filter.
                /// </summary>
                private long[] _productIds;

                public ProductIdsSearchOption() : base("产品Id", true)
                {

                }
                public override void Search(string keyword)
                {
                    _productIds = GetNumberArray(keyword);
                }
                public override bool Filter(AliOrder order)
                {
                    if (_productIds == null || _productIds.Length == 0)
                    {
                        return true;
                    }

                    return Filter(order, _productIds);
                }

                /// <summary>
                /// Exact match of any product's ProductID against the list; unlike the text
                /// options, there is no partial match.
                /// </summary>
                public static bool Filter(AliOrder order, long[] productIds)
                {
                    if (productIds != null && productIds.Length != 0 && order.OrderProducts != null)
                    {
                        foreach (AliOrderProduct product in order.OrderProducts)
                        {
                            if (productIds.Contains(product.ProductID))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// 商家编码
            /// </summary>
            private class StoreCodeSearchOption : SearchOption
            {
                /// <summary>
                /// Keywords split by the general separators; null means no filter.
                /// </summary>
                private string[] _stringArray;
                public StoreCodeSearchOption() : base("商家编码", true)
                {
                }

                public override void Search(string keyword)
                {
                    _stringArray = GetStringArray(keyword);
                }

                /// <summary>
                /// Repeats the static test below inline for each keyword: any keyword found,
                /// ignoring case, in any product's StoreCode keeps the order.
                /// </summary>
                public override bool Filter(AliOrder order)
                {
                    if (_stringArray != null && _stringArray.Length > 0)
                    {
                        foreach (string keyword in _stringArray)
                        {
                            if (order.OrderProducts != null)
                            {
                                foreach (AliOrderProduct product in order.OrderProducts)
                                {
                                    if (product.StoreCode != null)
                                    {
                                        if (product.StoreCode.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                                        {
                                            return true;
                                        }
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
                        foreach (AliOrderProduct product in order.OrderProducts)
                        {
                            if (product.StoreCode != null)
                            {
                                if (product.StoreCode.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// 买家账号
            /// </summary>
            private class BuyerIdSearchOption : SearchOption
            {
                /// <summary>
                /// Keywords split only on commas and colons, then trimmed.
                /// </summary>
                private string[] _keywords;

                public BuyerIdSearchOption() : base("买家账号", true)
                {

                }
                public override void Search(string keyword)
                {
                    _keywords = GetStringArray(keyword, new char[] { ',', ':' });
                }
                /// <summary>
                /// Delegates to the array overload, which keeps every order when there are no
                /// keywords.
                /// </summary>
                public override bool Filter(AliOrder order)
                {
                    return Filter(order, _keywords);
                }

                public static bool Filter(AliOrder order, string[] keywords)
                {
                    if (keywords != null && keywords.Length > 0)
                    {
                        foreach (string keyword in keywords)
                        {
                            if (Filter(order, keyword))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }
                /// <summary>
                /// Case-insensitive substring test on the buyer login ID; a missing BuyerInfo or
                /// LoginId never matches.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.BuyerInfo != null && order.BuyerInfo.LoginId != null && order.BuyerInfo.LoginId.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }

            /// <summary>
            /// 买家名称
            /// </summary>
            private class BuyerNameSearchOption : SearchOption
            {
                /// <summary>
                /// Keywords split only on commas and colons, then trimmed.
                /// </summary>
                private string[] _keywords;

                public BuyerNameSearchOption() : base("买家名称", true)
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
                /// Any keyword matching keeps the order; keywords with no match reject it; null or
                /// empty keeps every order.
                /// </summary>
                public static bool Filter(AliOrder order, string[] keywords)
                {
                    if (keywords != null && keywords.Length > 0)
                    {
                        foreach (string keyword in keywords)
                        {
                            if (Filter(order, keyword))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }
                /// <summary>
                /// Case-insensitive substring test on the buyer's name; a missing BuyerInfo or Name
                /// never matches.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.BuyerInfo != null && order.BuyerInfo.Name != null && order.BuyerInfo.Name.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }

            /// <summary>
            /// 邮编
            /// </summary>
            private class ZipSearchOption : SearchOption
            {
                /// <summary>
                /// Keywords split only on commas and colons, then trimmed.
                /// </summary>
                private string[] _keywords;

                public ZipSearchOption() : base("邮编", true)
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
                    if (keywords != null && keywords.Length > 0)
                    {
                        foreach (string keyword in keywords)
                        {
                            if (Filter(order, keyword))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }
                /// <summary>
                /// Case-insensitive substring test on the order's ZIP; a null ZIP never matches.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.ZIP != null && order.ZIP.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }

            /// <summary>
            /// 收货人姓名
            /// </summary>
            private class ContactNameSearchOption : SearchOption
            {
                /// <summary>
                /// Keywords split only on commas and colons, then trimmed.
                /// </summary>
                private string[] _keywords;

                public ContactNameSearchOption() : base("收货人", true)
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
                    if (keywords != null && keywords.Length > 0)
                    {
                        foreach (string keyword in keywords)
                        {
                            if (Filter(order, keyword))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }
                /// <summary>
                /// Case-insensitive substring test on the recipient contact name; a null name never
                /// matches.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.ContactName != null && order.ContactName.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }

            /// <summary>
            /// 本地备注
            /// </summary>
            private class LocalRemarkSearchOption : SearchOption
            {
                /// <summary>
                /// The whole trimmed text, not split.
                /// </summary>
                private string _keyword;

                public LocalRemarkSearchOption() : base("本地备注", false)
                {

                }
                public override void Search(string keyword)
                {
                    _keyword = keyword != null ? keyword.Trim() : keyword;
                }
                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }
                /// <summary>
                /// Case-insensitive substring test on LocalRemark.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.LocalRemark != null && order.LocalRemark.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }

            /// <summary>
            /// 卖家备注
            /// </summary>
            private class BackstageRemarkSearchOption : SearchOption
            {
                private string _keyword;

                public BackstageRemarkSearchOption() : base("后台备注", false)
                { 
                
                }
                /// <summary>
                /// A null keyword leaves the previous _keyword in place, unlike the options that
                /// assign null; only a blank or whitespace string clears the filter.
                /// </summary>
                public override void Search(string keyword)
                {
                    if (keyword != null)
                    {
                        _keyword = keyword.Trim();
                    }
                }
                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }
                /// <summary>
                /// Case-insensitive substring test on the order's Memo.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.Memo != null && order.Memo.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }
            /// <summary>
            /// 买家备注--产品备注
            /// </summary>
            private class RemarkSearchOption : SearchOption
            {
                private string _keyword;
                public RemarkSearchOption() : base("买家备注", false)
                {

                }
                /// <summary>
                /// As with the backstage remark, a null keyword keeps the previous value.
                /// </summary>
                public override void Search(string keyword)
                {
                    if (keyword != null)
                    {
                        _keyword = keyword.Trim();
                    }
                }
                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }
                /// <summary>
                /// Matches when any product's Remark contains the keyword. This test is
                /// case-sensitive, unlike the other text options. Any exception during the test
                /// makes the order not match.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    try
                    {
                        return order.OrderProducts != null && order.OrderProducts.Count() > 0 && order.OrderProducts.ToList().Exists(e => !string.IsNullOrWhiteSpace(e.Remark) && e.Remark.Contains(keyword));
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// 店铺名称
            /// </summary>
            private class ShopNameSearchOption : SearchOption
            {
                private string _keyword;

                public ShopNameSearchOption()
                    : base("店铺名称", false)
                {

                }
                /// <summary>
                /// A blank keyword keeps every order; otherwise the shop nickname decides.
                /// </summary>
                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }
                public override void Search(string keyword)
                {
                    _keyword = keyword != null ? keyword.Trim() : keyword;
                }

                /// <summary>
                /// Case-insensitive substring test on the nickname of the order's CurrentShop.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.CurrentShop.Nickname != null && order.CurrentShop.Nickname.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }

            /// <summary>
            /// 国家
            /// </summary>
            private class CountrySearchOption : SearchOption
            {
                private string _keyword;

                public CountrySearchOption() : base("收件人国家", false)
                {

                }
                public override void Search(string keyword)
                {
                    _keyword = keyword != null ? keyword.Trim() : keyword;
                }
                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }
                /// <summary>
                /// Matches the keyword, ignoring case, against the country text, the country code,
                /// or the CnName looked up by that code. An unknown code gives an empty name, so
                /// only the first two tests can match. Example: a keyword found only in CnName
                /// still matches when Country is in another language.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    string cnName = CountryCodeBll.EnsureInstance()[order.CountryCode]?.CnName ?? string.Empty;
                    return (order.Country != null && order.Country?.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1) || (order.CountryCode != null && order.CountryCode.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1) || cnName?.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }

            /// <summary>
            /// 买家所选物流
            /// </summary>
            private class BuyerLogisticsWaySearchOption : SearchOption
            {
                private string _keyword;

                public BuyerLogisticsWaySearchOption() : base("买家所选物流", false)
                {

                }
                public override void Search(string keyword)
                {
                    _keyword = keyword != null ? keyword.Trim() : keyword;
                }
                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }
                /// <summary>
                /// Case-insensitive substring test on LogisticsNames.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    return order.LogisticsNames != null && order.LogisticsNames.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }

            /// <summary>
            /// 序号
            /// </summary>
            private class SerialNumberSearchOption : SearchOption
            {
                /// <summary>
                /// The trimmed keyword; a null argument to Search leaves the previous value.
                /// </summary>
                private string _keyword;

                public SerialNumberSearchOption() : base("序号", false)
                {
                }
                public override void Search(string keyword)
                {
                    if (keyword != null)
                    {
                        _keyword = keyword.Trim();
                    }
                }
                public override bool Filter(AliOrder order)
                {
                    if (string.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(order, _keyword);
                }
                /// <summary>
                /// Compares the keyword as an int with order.ID. "15" matches ID 15. Text that does
                /// not parse, such as "ABC", leaves num at 0, so the test becomes order.ID == 0. A
                /// blank keyword keeps every order.
                /// </summary>
                public static bool Filter(AliOrder order, string keyword)
                {
                    if (string.IsNullOrWhiteSpace(keyword))
                    {
                        return true;
                    }
                    int num = 0;
                    int.TryParse(keyword, out num);
                    return order.ID == num;
                }
            }
        }
    }
}

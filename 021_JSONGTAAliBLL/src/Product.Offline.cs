/*
 * Queues products for offline publishing and works through the queue. Each product becomes an
 * OfflineProduct task saved with its product data, and tasks move between the immediate (立即发布),
 * scheduled (定时发布), Failure and Cancel states. PublishDueOfflineProducts, guarded by one lock,
 * turns due scheduled tasks into immediate ones and publishes immediate tasks that have no online
 * ID yet. It also keeps a one-minute timer alive while scheduled tasks remain. The edit and retry
 * methods change tasks and then run that step on the thread pool, while SelectCategory, Search,
 * OfflineProducts and RefreshData reread the tasks shown on the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.OfflineProduct;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 离线发布（排队发布、定时发布）：任务与要发布的商品存在店铺商品库（ALI_OFFLINE_PRODUCT），
    /// 立即发布的任务依次发布，定时发布的任务到时加入排队；产品管理页的“定时推送”列表（017 ProductsManage.3）读写它们
    /// </summary>
    public partial class Product
    {
        /// <summary>
        /// 发布失败与已取消的任务保留的天数
        /// </summary>
        private const int OfflineKeepDays = 15;

        /// <summary>
        /// Lets only one publishing run work at a time, whether it was started by OfflinePublish,
        /// the timer or a thread-pool call.
        /// </summary>
        private readonly object _offlinePublishing = new object();
        /// <summary>
        /// Exists only while scheduled tasks remain; it is created and disposed inside the
        /// publishing lock.
        /// </summary>
        private Timer _offlineTimer;
        private OfflineCategory _selectCategory;
        private string _search;
        private ObservableCollection<OfflineProduct> _offlineProducts;

        /// <summary>
        /// 定时推送列表显示的任务状态；改变时重新读取列表并触发 SelectedCategoryChanged
        /// </summary>
        public OfflineCategory SelectCategory
        {
            get { return _selectCategory; }
            set
            {
                // RefreshData reads SelectCategory, so the field is set before the reload. Setting
                // the same value does nothing.
                if (_selectCategory != value)
                {
                    _selectCategory = value;
                    OnPropertyChanged("SelectCategory");
                    RefreshData();
                    SelectedCategoryChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 选中的任务状态改变后触发
        /// </summary>
        public event EventHandler SelectedCategoryChanged;

        /// <summary>
        /// 定时推送列表的搜索文本（标题或本地商品编号），RefreshData 时生效
        /// </summary>
        public string Search
        {
            get { return _search; }
            set
            {
                // Changing the text only raises PropertyChanged; the list is filtered by it on the
                // next RefreshData.
                if (_search != value)
                {
                    _search = value;
                    OnPropertyChanged("Search");
                }
            }
        }

        /// <summary>
        /// 定时推送列表：SelectCategory 状态下满足 Search 的任务
        /// </summary>
        public ObservableCollection<OfflineProduct> OfflineProducts
        {
            get
            {
                if (_offlineProducts == null)
                {
                    _offlineProducts = new ObservableCollection<OfflineProduct>();
                    RefreshData();
                }
                return _offlineProducts;
            }
        }

        /// <summary>
        /// 重新读取定时推送列表；失败与取消的任务超过保留天数的不再显示
        /// </summary>
        public void RefreshData()
        {
            // Creates the collection if needed, so a refresh can run before OfflineProducts is
            // first read.
            if (_offlineProducts == null)
                _offlineProducts = new ObservableCollection<OfflineProduct>();
            var items = _productDAL.GetOfflineProducts(SelectCategory, Search).ToList();
            if (SelectCategory == OfflineCategory.Failure || SelectCategory == OfflineCategory.Cancel)
            {
                // Failed and cancelled tasks last updated more than 15 days ago are marked deleted
                // and saved, not just hidden. For example, a task cancelled 16 days ago leaves the
                // list for good.
                foreach (var expired in items.Where(t => t.UpdateTime < DateTime.Now.AddDays(-OfflineKeepDays)).ToArray())
                {
                    expired.IsDelete = true;
                    _productDAL.SaveOfflineProduct(expired);
                    items.Remove(expired);
                }
            }
            // The same collection is cleared and refilled, so it stays the one the page holds.
            _offlineProducts.ClearForThread();
            _offlineProducts.AddRangeForThread(items);
        }

        /// <summary>
        /// 离线发布：每个商品建一个任务（连同商品存下）；有 time 时到该时间发布，intervalTime（分钟）时依次间隔发布，
        /// 否则立即发布。mode 为违禁词的处理方式：Ignore 不查，Filter 去掉违禁词，Remind 照常发布并记下，Exception 任务失败
        /// </summary>
        public void OfflinePublish(AliProduct[] products, ProhibitedProcessModes mode, bool isMultilin, DateTime? time, int? intervalTime, GTATask task)
        {
            if (products == null || products.Length == 0)
                return;
            if (task != null) task.Total = (uint)products.Length;
            DateTime now = DateTime.Now;
            for (int i = 0; i < products.Length; i++)
            {
                if (task != null) task.CheckIsPause();
                AliProduct product = products[i];
                DateTime? scheduled = time;
                // intervalTime spreads the tasks: product i is scheduled at time (or now) plus i ×
                // interval minutes. With no time and 10 minutes, three products get now, now+10
                // and now+20. A null interval makes the comparison false and leaves the plain
                // time.
                if (intervalTime > 0)
                    scheduled = (time ?? now).AddMinutes(intervalTime.Value * i);
                // A task is scheduled only when its time is later than now. A null or past time,
                // and the first product of an interval run without time (now + 0), make it
                // immediate.
                var entry = new OfflineProduct
                {
                    ProductId = product.ID.ToString(),
                    TaskType = OssBucketName.Product,
                    PlatFormType = PlatFormType.Aliexpress,
                    CreateTime = now,
                    UpdateTime = now,
                    ScheduledTime = scheduled,
                    ReleaseTaskStatus = scheduled > now ? OfflineCategory.定时发布 : OfflineCategory.立即发布,
                };
                // A task blocked by prohibited words is still saved, as Failure with the reason,
                // so it shows in the failure list.
                if (!CheckOfflineProhibited(product, mode, isMultilin))
                {
                    entry.ReleaseTaskStatus = OfflineCategory.Failure;
                    entry.ErrorMessage = product.ErrorMessage;
                }
                FillOfflineProduct(entry, product);
                _productDAL.SaveOfflineProduct(entry, product);
                if (task != null) task.PercentProgress = (uint)(i + 1);
            }
            // Publishing runs here on the caller's thread and reports to the same task, so this
            // method returns only after the due tasks are published.
            PublishDueOfflineProducts(task);
            RefreshData();
        }

        /// <summary>
        /// 编辑器保存离线任务的商品（违禁词按 mode 处理）；isPublish 时任务重新排队立即发布
        /// </summary>
        public bool OfflineUpdate(AliProduct product, ProhibitedProcessModes mode, OfflineProduct offlineProduct, bool isPublish = false)
        {
            if (product == null)
                throw new ArgumentNullException("product");
            if (offlineProduct == null)
                throw new ArgumentNullException("offlineProduct");
            // Unlike OfflinePublish, a blocked product makes the save fail with the reason. With
            // Filter, the cleaned product is what gets saved.
            if (!CheckOfflineProhibited(product, mode, true))
                throw new Exception(product.ErrorMessage);
            FillOfflineProduct(offlineProduct, product);
            offlineProduct.UpdateTime = DateTime.Now;
            // Republishing clears the old error and puts the task back in the immediate queue.
            if (isPublish)
            {
                offlineProduct.ReleaseTaskStatus = OfflineCategory.立即发布;
                offlineProduct.ErrorMessage = null;
                offlineProduct.ErrorCode = null;
            }
            _productDAL.SaveOfflineProduct(offlineProduct, product);
            if (isPublish)
                PublishOfflineLater();
            RefreshData();
            return true;
        }

        /// <summary>
        /// 重新发布（立即）
        /// </summary>
        public void Retry(int[] offlineIds)
        {
            ChangeOfflineProducts(offlineIds, t =>
            {
                t.ReleaseTaskStatus = OfflineCategory.立即发布;
                // Clearing ScheduledTime makes the queue order the task by its CreateTime.
                t.ScheduledTime = null;
                t.ErrorMessage = null;
                t.ErrorCode = null;
            });
            PublishOfflineLater();
        }

        /// <summary>
        /// 重新发布：到 time 时加入排队（time 已过时立即）
        /// </summary>
        public void RetryByTimer(DateTime time, int[] offlineIds)
        {
            ChangeOfflineProducts(offlineIds, t =>
            {
                // A time already past makes the task immediate at once; a future one waits for the
                // timer.
                t.ReleaseTaskStatus = time > DateTime.Now ? OfflineCategory.定时发布 : OfflineCategory.立即发布;
                t.ScheduledTime = time;
                t.ErrorMessage = null;
                t.ErrorCode = null;
            });
            PublishOfflineLater();
        }

        /// <summary>
        /// 取消发布（已发布成功的不变）
        /// </summary>
        public void Cancel(params int[] offlineIds)
        {
            // No background publishing is started, and cancelled tasks sit outside both queues.
            ChangeOfflineProducts(offlineIds, t => t.ReleaseTaskStatus = OfflineCategory.Cancel);
        }

        /// <summary>
        /// 修改定时发布的时间
        /// </summary>
        public void UpdateScheduledTime(DateTime time, params int[] taskIds)
        {
            ChangeOfflineProducts(taskIds, t =>
            {
                t.ScheduledTime = time;
                // Only immediate tasks are moved to scheduled, and only when the new time is in
                // the future. Scheduled tasks given a past time stay scheduled and become due on
                // the publishing run started below. Failed or cancelled tasks just take the time.
                if (t.ReleaseTaskStatus == OfflineCategory.立即发布 && time > DateTime.Now)
                    t.ReleaseTaskStatus = OfflineCategory.定时发布;
            });
            PublishOfflineLater();
        }

        /// <summary>
        /// 同步至销售中：已发布成功的任务，从线上下载其商品存入店铺商品库
        /// </summary>
        public void SyncProduct(OfflineProduct[] items, GTATask task)
        {
            // Only tasks that were published (that have an online ID) are synced. Their product is
            // downloaded with cover, replacing the local copy.
            var published = (items ?? new OfflineProduct[0]).Where(t => !string.IsNullOrWhiteSpace(t.OnlineProductIdentity)).ToArray();
            if (task != null) task.Total = (uint)published.Length;
            for (int i = 0; i < published.Length; i++)
            {
                if (task != null) task.CheckIsPause();
                DownloadOnlineProduct(long.Parse(published[i].OnlineProductIdentity), true);
                published[i].IsDownLoad = true;
                _productDAL.SaveOfflineProduct(published[i]);
                if (task != null) task.PercentProgress = (uint)(i + 1);
            }
            RefreshData();
        }

        /// <summary>
        /// 下载至新增：任务的商品存回店铺商品库（发布失败的记为发布失败，带失败原因）
        /// </summary>
        public void DownLoadProduct(OfflineProduct[] items, GTATask task)
        {
            items = items ?? new OfflineProduct[0];
            if (task != null) task.Total = (uint)items.Length;
            for (int i = 0; i < items.Length; i++)
            {
                if (task != null) task.CheckIsPause();
                // IsDownLoad is set only when a product was found and saved.
                if (DownloadProduct(items[i], true) != null)
                {
                    items[i].IsDownLoad = true;
                    _productDAL.SaveOfflineProduct(items[i]);
                }
                if (task != null) task.PercentProgress = (uint)(i + 1);
            }
            RefreshData();
        }

        /// <summary>
        /// 离线任务的商品：已发布成功的从线上读取，否则为任务存下的商品；isSave 时存回店铺商品库
        /// </summary>
        public AliProduct DownloadProduct(OfflineProduct item, bool isSave)
        {
            if (item == null)
                return null;
            // For a published task that is being saved, the online product is used instead of the
            // stored task data.
            if (isSave && !string.IsNullOrWhiteSpace(item.OnlineProductIdentity))
                return DownloadOnlineProduct(long.Parse(item.OnlineProductIdentity), true);
            AliProduct product = _productDAL.GetOfflineProductData(item.Id);
            int localId;
            // Without stored task data, ProductId is read as a local product number and that
            // product is used.
            if (product == null && int.TryParse(item.ProductId, out localId))
                product = GetLocalProductById(localId);
            if (product != null && isSave)
            {
                // Failed tasks are saved back as PublishFail with the task's error; all others are
                // saved as Changed.
                if (item.ReleaseTaskStatus == OfflineCategory.Failure)
                {
                    product.LocalState = LocalState.PublishFail;
                    product.ErrorMessage = item.ErrorMessage;
                }
                else
                {
                    product.LocalState = LocalState.Changed;
                }
                SaveLocal(product);
            }
            return product;
        }

        /// <summary>
        /// 发布到期的任务：立即发布的，与到了时间的定时发布（转为立即发布）；还有未到期的定时任务时每分钟再查一次
        /// </summary>
        private void PublishDueOfflineProducts(GTATask task)
        {
            lock (_offlinePublishing)
            {
                DateTime now = DateTime.Now;
                // Scheduled tasks with no time, or whose time has been reached, are switched to
                // immediate and saved before the queue is read, so they join it in this same run.
                var due = _productDAL.GetOfflineProducts(OfflineCategory.定时发布).Where(t => t.ScheduledTime == null || t.ScheduledTime <= now).ToList();
                foreach (var item in due)
                {
                    item.ReleaseTaskStatus = OfflineCategory.立即发布;
                    _productDAL.SaveOfflineProduct(item);
                }
                // Successful publishing leaves the status immediate and only sets
                // OnlineProductIdentity, so the empty-identity filter is what keeps published
                // tasks from being sent again. The queue is ordered by scheduled time, else
                // creation time, then Id.
                var queue = _productDAL.GetOfflineProducts(OfflineCategory.立即发布)
                    .Where(t => string.IsNullOrWhiteSpace(t.OnlineProductIdentity))
                    .OrderBy(t => t.ScheduledTime ?? t.CreateTime).ThenBy(t => t.Id).ToArray();
                foreach (var item in queue)
                {
                    if (task != null)
                    {
                        task.CheckIsPause();
                        task.Message = string.Format("正在发布：{0}", item.Title);
                    }
                    PublishOffline(item);
                }
                // Recounted after publishing: the timer starts when scheduled tasks remain and
                // none is running, and is disposed when none remain, so it ticks every minute only
                // while needed.
                bool hasScheduled = _productDAL.GetOfflineProducts(OfflineCategory.定时发布).Any();
                if (hasScheduled && _offlineTimer == null)
                    _offlineTimer = new Timer(_ => PublishOfflineNow(), null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
                else if (!hasScheduled && _offlineTimer != null)
                {
                    _offlineTimer.Dispose();
                    _offlineTimer = null;
                }
            }
        }

        /// <summary>
        /// 发布一个任务的商品：成功时记下线上编号与发布时间，失败时转入发布失败
        /// </summary>
        private void PublishOffline(OfflineProduct item)
        {
            AliProduct product = _productDAL.GetOfflineProductData(item.Id);
            try
            {
                if (product == null)
                    throw new Exception("任务的产品数据不存在");
                // A false result becomes an exception, so both failure paths end in the catch that
                // marks the task Failure.
                bool success = Publish(product, (message, p, bll) => false);
                if (!success)
                    throw new Exception(string.IsNullOrWhiteSpace(product.ErrorMessage) ? RSBll.PublishProductFail : product.ErrorMessage);
                // On success the status is left as it is; the online ID and release time mark the
                // task as published.
                item.OnlineProductIdentity = product.ProductId.ToString();
                item.ReleaseTime = DateTime.Now;
                item.ErrorMessage = product.ErrorMessage;
            }
            catch (Exception ex)
            {
                item.ReleaseTaskStatus = OfflineCategory.Failure;
                item.ErrorMessage = ex.Message;
            }
            item.UpdateTime = DateTime.Now;
            // The task is saved on both paths, together with the product data read at the start
            // (null when it was missing).
            _productDAL.SaveOfflineProduct(item, product);
        }

        /// <summary>
        /// Entry point for the timer and the thread pool. It catches and traces every exception
        /// because one escaping a timer or thread-pool callback would end the process.
        /// </summary>
        private void PublishOfflineNow()
        {
            try
            {
                PublishDueOfflineProducts(null);
                RefreshData();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// 在后台发布到期的任务（页上的按钮不等发布）
        /// </summary>
        private void PublishOfflineLater()
        {
            ThreadPool.QueueUserWorkItem(_ => PublishOfflineNow());
        }

        private void ChangeOfflineProducts(int[] ids, Action<OfflineProduct> change)
        {
            if (ids == null || ids.Length == 0)
                return;
            // Tasks already published are skipped, so retry, cancel and time changes never touch
            // them. Null or empty ids do nothing, not even a refresh.
            foreach (var item in _productDAL.GetOfflineProducts(null, null, ids).Where(t => string.IsNullOrWhiteSpace(t.OnlineProductIdentity)))
            {
                change(item);
                item.UpdateTime = DateTime.Now;
                _productDAL.SaveOfflineProduct(item);
            }
            RefreshData();
        }

        /// <summary>
        /// 任务的列表信息取自商品
        /// </summary>
        private static void FillOfflineProduct(OfflineProduct entry, AliProduct product)
        {
            entry.Title = product.Subject;
            // The list image is the URI of the first non-null image. Group IDs are joined with
            // commas, so 12 and 34 become "12,34".
            entry.Image = product.Images == null ? null : product.Images.Where(i => i != null).Select(i => i.ImageUri).FirstOrDefault();
            entry.Price = product.ProductPrice;
            entry.GroupInfo = product.GroupIds == null ? null : string.Join(",", product.GroupIds);
        }

        /// <summary>
        /// 违禁词按 mode 处理；返回是否可以发布（不可时原因在 product.ErrorMessage）
        /// </summary>
        private bool CheckOfflineProhibited(AliProduct product, ProhibitedProcessModes mode, bool isMultilin)
        {
            // Ignore skips the check entirely.
            if (mode == ProhibitedProcessModes.Ignore)
                return true;
            try
            {
                FindAeProductProhibitedWords(product, isMultilin);
                return true;
            }
            catch (ProhibitedException ex)
            {
                // FindAeProductProhibitedWords reports hits by throwing ProhibitedException.
                // Filter removes the words with ClearWord and allows the publish.
                if (mode == ProhibitedProcessModes.Filter)
                {
                    ClearWord(product, ex);
                    return true;
                }
                // Other modes record each distinct hit word once, joined by 、. Remind still allows
                // publishing, and any other mode blocks it.
                product.ErrorMessage = "包含违禁词：" + string.Join("、", ex.Details.Select(d => d.PrimaryWord).Distinct());
                return mode == ProhibitedProcessModes.Remind;
            }
        }
    }
}

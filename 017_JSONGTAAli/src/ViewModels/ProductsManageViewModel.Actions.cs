/*
 * Holds the product-management actions: the prohibited-word check, publishing, moving to the
 * recycle bin, downloads, custom-info sync, traffic refresh and Excel export. Most of them turn
 * the selected AliProductItem rows into either distinct online ProductId values or full local
 * AliProduct records. The work then goes to _productBLL, usually wrapped in a GTATask queued on
 * TaskEngine. Task bodies call CheckIsPause before each item and write their progress into
 * task.Message.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Tasks;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 产品管理页面（ProductsManage 各部分）调用、没有一部分写出的视图模型成员：发布前的违禁词检查与发布、
    /// 移至回收站、下载与同步自定义信息、流量数据、导出 Excel 与导出模板列表；多数交给 021 Product
    /// </summary>
    public partial class ProductsManageViewModel
    {
        private ObservableCollection<ExcelTemplateInfo> _exportSheet;

        /// <summary>
        /// 导出模板（页面从店铺的 ExcelTemplates/Product 文件夹读入）
        /// </summary>
        public ObservableCollection<ExcelTemplateInfo> ExportSheet
        {
            get { return _exportSheet; }
            set
            {
                _exportSheet = value;
                // The notification fires only when the whole list is replaced; changes inside the
                // collection are reported by the ObservableCollection itself.
                OnPropertyChanged("ExportSheet");
            }
        }

        /// <summary>
        /// 发布前检查选中产品的违禁词（店铺设置为不检查时不查）：读出本地的完整产品，返回没有错误的；
        /// 有违禁词的错误记在产品与列表行上（页面提示到“失败原因”中查看）
        /// </summary>
        public AliProduct[] CheckProhibited(AliProductItem[] items, bool isMultilin)
        {
            // Rows whose ID has no local product are dropped here, so those items are neither
            // checked nor returned.
            var products = items.Select(i => _productBLL.GetLocalProductById(i.ID)).Where(p => p != null).ToArray();
            var setting = _currentShop.Setting as AliShopSetting;
            // Only an AliShopSetting set to NoCheck skips the check; a null setting or a setting
            // of another type still runs it.
            if (setting == null || setting.SelectTortActionType != TortActionType.NoCheck)
                _productBLL.CheckProhibitedProcess(isMultilin, products);
            foreach (var product in products.Where(p => !string.IsNullOrEmpty(p.ErrorMessage)))
            {
                // The error is copied to the first list row with the same ID.
                var item = items.FirstOrDefault(i => i.ID == product.ID);
                if (item != null)
                    item.ErrorMessage = product.ErrorMessage;
            }
            // Only products without an error message are returned. For example, three selected
            // rows, one missing locally and one flagged, give a single product.
            return products.Where(p => string.IsNullOrEmpty(p.ErrorMessage)).ToArray();
        }

        /// <summary>
        /// 立即发布（页面的发布任务）：交给 Product 的离线发布，不定时、不间隔；mode 为违禁词的处理方式
        /// </summary>
        public void Publish(AliProduct[] products, ProhibitedProcessModes mode, bool isMultilin, GTATask task)
        {
            _productBLL.OfflinePublish(products, mode, isMultilin, null, null, task);
        }

        /// <summary>
        /// 选中的产品移至回收站（确认后）
        /// </summary>
        public void DeleteProductMethod()
        {
            if (!CheckIsSelected())
                return;
            // The count shown is the number of selected rows, including unpublished ones. Delete
            // receives the rows themselves, with false as its second argument.
            var items = GetSelectedItems();
            if (MessageBoxHelper.Confirm(string.Format("确定把选中的{0}个产品移至回收站吗？", items.Length)))
                _productBLL.Delete(items, false);
        }

        /// <summary>
        /// 下载选中的线上产品（覆盖本地）
        /// </summary>
        public void DownloadSelect(AliProductItem[] items)
        {
            // This works on the rows passed in rather than the current selection. Distinct makes
            // two rows for one online product download it only once, and unpublished rows are
            // skipped.
            long[] ids = items.Where(i => i.ProductId.HasValue).Select(i => i.ProductId.Value).Distinct().ToArray();
            if (ids.Length == 0)
            {
                MessageBoxHelper.ShowMessage("选中的产品都未发布到线上");
                return;
            }
            DownloadByProductIds(ids);
        }

        /// <summary>
        /// 从服务器下载选中产品的自定义信息（货源、参考信息）；是否覆盖本地由用户选
        /// </summary>
        public void DownloadSelectByCustom()
        {
            long[] ids = SelectedOnlineIds();
            if (ids == null)
                return;
            // Answering no still queues the download, with isCoverLocal set to false.
            bool isCoverLocal = MessageBoxHelper.Confirm("是否用服务器上的自定义信息覆盖本地的？");
            // The object array lines up in order with the delegate's leading long[] and bool
            // parameters.
            TaskEngine.AddTask(new GTATask(string.Format("{0}下载产品自定义信息", CurrentShop), new Action<long[], bool, GTATask>(_productBLL.DownloadSelectByCustom), true, true, new object[] { ids, isCoverLocal }));
        }

        /// <summary>
        /// 把选中产品的自定义信息同步到服务器
        /// </summary>
        public void UploadSelectByCustom()
        {
            long[] ids = SelectedOnlineIds();
            if (ids == null)
                return;
            TaskEngine.AddTask(new GTATask(string.Format("{0}同步产品自定义信息", CurrentShop), new Action<long[], GTATask>(_productBLL.UploadSelectByCustom), true, true, new object[] { ids }));
        }

        /// <summary>
        /// This is shared by the two custom-info actions. Null tells the caller to stop; when
        /// nothing selected is online, the user has already seen a message.
        /// </summary>
        private long[] SelectedOnlineIds()
        {
            if (!CheckIsSelected())
                return null;
            long[] ids = GetSelectedItems().Where(i => i.ProductId.HasValue).Select(i => i.ProductId.Value).Distinct().ToArray();
            if (ids.Length == 0)
            {
                MessageBoxHelper.ShowMessage("选中的产品都未发布到线上");
                return null;
            }
            return ids;
        }

        /// <summary>
        /// 刷新选中产品的流量数据（在任务中逐个取）
        /// </summary>
        public void DownloadProductBusinessInfo(AliProductItem[] items)
        {
            TaskEngine.AddTask(new GTATask(string.Format("{0}刷新产品流量数据", CurrentShop), new Action<AliProductItem[], GTATask>(DownloadProductBusinessInfoTask), true, true, new object[] { items }));
        }

        private void DownloadProductBusinessInfoTask(AliProductItem[] items, GTATask task)
        {
            // Unpublished rows are removed before counting, so progress reads i/N over online
            // products only. For example, with 5 rows of which 3 are online, it reads 1/3, 2/3,
            // 3/3.
            var online = items.Where(i => i.ProductId.HasValue).ToArray();
            for (int i = 0; i < online.Length; i++)
            {
                // Pausing takes effect between products.
                task.CheckIsPause();
                task.Message = string.Format("正在刷新流量 {0}/{1}", i + 1, online.Length);
                GetProductBusinessInfo1(online[i]);
            }
        }

        /// <summary>
        /// 取一个线上产品的每日流量，存到它的列表行上（未发布的、取不到的不变）
        /// </summary>
        public void GetProductBusinessInfo1(AliProductItem item)
        {
            if (!item.ProductId.HasValue)
                return;
            AliProEverydayBusinessInfo[] trafficData = _productBLL.GetTrafficByProductId(item.ProductId.Value);
            if (trafficData == null)
                return;
            // The BLL's cached summary with the same ID is preferred, and the row itself is the
            // fallback. Both receive the same array so the list and the cache agree, and the
            // summary is what gets saved.
            var summary = _productBLL.SummaryProducts.FirstOrDefaultForThread(s => s.ID == item.ID) ?? item;
            summary.ProductBusinessInfo = trafficData;
            item.ProductBusinessInfo = trafficData;
            _productBLL.SaveProductBusinessInfo(summary);
        }

        /// <summary>
        /// 导出选中的产品：选保存的文件后在任务中导出第一张表（Export_fresh）；type 为 1 时按价格表取列（区域定价表），
        /// 否则按产品字段
        /// </summary>
        public void Excel_fresh(ExportSheet[] sheets, AliProductItem[] items, int type = 0, bool Specification = false)
        {
            if (sheets == null || sheets.Length == 0 || items == null || items.Length == 0)
                return;
            string saveFile;
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out saveFile))
            {
                // FuncAliProduct is chosen before the task is queued. A type of 1 picks
                // ExcelColumnForProduct_Price; any other value picks
                // GetExcelColumnForProduct_Price.
                FuncAliProduct = type == 1 ? new Func<ExportColumn, ExcelColumn<AliProduct>>(ExcelColumnForProduct_Price) : GetExcelColumnForProduct_Price;
                // Specification passes straight through to Export_fresh. Cancelling the save
                // dialog queues nothing.
                TaskEngine.AddTask(new GTATask("执行导出产品信息...", new Action<ExportSheet, string, AliProductItem[], bool, GTATask>(Export_fresh), true, true, sheets[0], saveFile, items, Specification));
            }
        }
    }
}

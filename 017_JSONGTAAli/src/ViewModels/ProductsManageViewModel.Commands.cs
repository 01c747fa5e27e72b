/*
 * Holds the command handlers of the products-management view model as static methods that take the
 * view model as their argument. Apart from the two that open the auto-listing tool, each handler
 * first returns on a null vm or an empty selection. The selection becomes full local products
 * (property matching), distinct online ProductIds (batch on- and off-shelf) or the raw rows (image
 * download, title translation). Long work is queued on TaskEngine as a GTATask whose argument
 * array matches the delegate's parameters.
 */
using System;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Watermark;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 产品管理视图模型的命令（ProductsManageViewModel.4 声明的 RelayCommand）所执行的方法：
    /// 匹配属性、批量上架/下架、下载图片、自动刊登、批量翻译标题；命令参数为视图模型本身
    /// </summary>
    public partial class ProductsManageViewModel
    {
        /// <summary>
        /// 选中的产品按本地的完整数据打开属性匹配窗口
        /// </summary>
        private static void MatchPropertyExecuted(ProductsManageViewModel vm)
        {
            if (vm == null || !vm.CheckIsSelected())
                return;
            // Rows with no local product are left out, and the dialog opens even if that leaves
            // the list empty.
            var products = vm.GetSelectedItems().Select(i => vm.ProductBLL.GetLocalProductById(i.ID)).Where(p => p != null).ToList();
            new MatchProperty(vm.CurrentShop, products).ShowDialog();
        }

        /// <summary>
        /// 选中的线上产品批量上架（在任务中执行）
        /// </summary>
        private static void BatchOnlineAeProductExected(ProductsManageViewModel vm)
        {
            long[] ids = OnlineProductIds(vm);
            if (ids == null)
                return;
            // Putting products on shelf asks for no confirmation, unlike taking them off shelf
            // below.
            TaskEngine.AddTask(new GTATask(string.Format("{0}批量上架{1}个产品", vm.CurrentShop, ids.Length), new Action<long[]>(vm.ProductBLL.OnlineAeProducts), true, false, new object[] { ids }));
        }

        /// <summary>
        /// 选中的线上产品批量下架（在任务中执行）
        /// </summary>
        private static void BatchOfflineAeProductExected(ProductsManageViewModel vm)
        {
            long[] ids = OnlineProductIds(vm);
            // The confirmation appears only when there are online ids, and declining it queues
            // nothing.
            if (ids == null || !MessageBoxHelper.Confirm(string.Format("确定下架选中的{0}个产品吗？", ids.Length)))
                return;
            TaskEngine.AddTask(new GTATask(string.Format("{0}批量下架{1}个产品", vm.CurrentShop, ids.Length), new Action<long[]>(vm.ProductBLL.OfflineAeProducts), true, false, new object[] { ids }));
        }

        /// <summary>
        /// 选中产品中已在线上的编号；没有选中或选中的都未发布时提示并返回 null
        /// </summary>
        private static long[] OnlineProductIds(ProductsManageViewModel vm)
        {
            if (vm == null || !vm.CheckIsSelected())
                return null;
            // Distinct keeps duplicate rows from sending one product twice; for example, rows with
            // ProductId 5, 5 and null give [5].
            long[] ids = vm.GetSelectedItems().Where(i => i.ProductId.HasValue).Select(i => i.ProductId.Value).Distinct().ToArray();
            if (ids.Length == 0)
            {
                MessageBoxHelper.ShowMessage("选中的产品都未发布到线上");
                return null;
            }
            return ids;
        }

        /// <summary>
        /// 选择图片种类与保存的文件夹，在任务中把选中产品的图片存到各自的文件夹（DownloadImagesPath）
        /// </summary>
        private static void DownloadImagesExected(ProductsManageViewModel vm)
        {
            if (vm == null || !vm.CheckIsSelected())
                return;
            var download = new DownloadImages(new DownLoadWatermark[] { DownLoadWatermark.有标识, DownLoadWatermark.线型图有标识, DownLoadWatermark.线型图无标识, DownLoadWatermark.详情无标识, DownLoadWatermark.主图无标识, DownLoadWatermark.营销图无标识 });
            // Cancelling, closing the dialog or choosing no image kind ends here, before the
            // folder dialog opens.
            if (download.ShowDialog() != true || download.SelectedItem == null || download.SelectedItem.Length == 0)
                return;
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            // GetSelectedItems is evaluated here, when the task is queued, not when it runs.
            TaskEngine.AddTask(new GTATask(string.Format("{0}下载产品图片", vm.CurrentShop), new Action<DownLoadWatermark[], string, AliProductItem[], GTATask>(vm.DownloadImagesPath), true, true, new object[] { download.SelectedItem, folderDialog.SelectedPath, vm.GetSelectedItems() }));
        }

        /// <summary>
        /// 自动刊登：打开自动刊登工具（与页面上“跳转到自动刊登”相同）
        /// </summary>
        private static void AutoOnlineAeProductExected(ProductsManageViewModel vm)
        {
            WebUtility.OpenUrl(AutoListingUrl);
        }

        /// <summary>
        /// 自动刊登的管理：打开自动刊登工具的管理页
        /// </summary>
        private static void AutoOnlineAeProductManageExected(ProductsManageViewModel vm)
        {
            WebUtility.OpenUrl(AutoListingUrl + "/manage");
        }

        private const string AutoListingUrl = "http://auto.listing-tools.example";

        private static bool BatchTranslateCanExecuted(ProductsManageViewModel vm)
        {
            // Batch translation is disabled while the BLL is loading data and whenever there is no
            // view model.
            return vm != null && !vm.ProductBLL.IsLoadingData;
        }

        /// <summary>
        /// 批量翻译选中产品的标题：标题译为中文存进 SubjectTrans（产品列表显示的译文），在任务中逐个翻译并保存到本地
        /// </summary>
        private static void BatchTranslateExecuted(ProductsManageViewModel vm)
        {
            if (vm == null || !vm.CheckIsSelected())
                return;
            TaskEngine.AddTask(new GTATask(string.Format("{0}批量翻译产品标题", vm.CurrentShop), new Action<AliProductItem[], GTATask>(vm.BatchTranslateTask), true, true, new object[] { vm.GetSelectedItems() }));
        }

        private void BatchTranslateTask(AliProductItem[] items, GTATask task)
        {
            // Only thrown exceptions count as failures. The final message counts skipped items as
            // successes: for example, 10 items with 2 blank subjects and 1 exception report 9
            // succeeded and 1 failed.
            int failed = 0;
            for (int i = 0; i < items.Length; i++)
            {
                task.CheckIsPause();
                task.Message = string.Format("正在翻译第 {0}/{1} 个产品的标题…", i + 1, items.Length);
                var product = _productBLL.GetLocalProductById(items[i].ID);
                // A product missing locally or with a blank subject is skipped without touching
                // SubjectTrans.
                if (product == null || string.IsNullOrWhiteSpace(product.Subject))
                    continue;
                try
                {
                    // A new TranslatorBLL is created for each product, bound to the shop and that
                    // product's ProductId, and the source language is auto-detected.
                    product.SubjectTrans = new TranslatorBLL(_currentShop, product.ProductId).Translate(product.Subject, LanguagesEnum.Auto, LanguagesEnum.Chinese);
                    // Saving sits inside the try, so an exception while saving also counts as a
                    // failure.
                    _productBLL.EnsureLocalLatest(product, false, false);
                }
                catch (Exception)
                {
                    failed++;
                }
            }
            // The summary replaces the last progress message, so it is what the task shows when it
            // ends.
            task.Message = string.Format("翻译完成：成功 {0} 个，失败 {1} 个", items.Length - failed, failed);
        }
    }
}

/*
 * Starts the page's tool-button jobs on the shared TaskEngine. Most public entries first narrow or
 * check the selection, then queue a GTATask whose delegate calls the product business object and
 * writes a summary into task.Message. CatherSmt and the import path queue themselves with a null
 * task and do the work when called back with one: URLs are expanded into product pages, price and
 * package settings are read, and each captured product is converted and saved. Image recognition
 * and timed publishing run directly in the caller instead, with recognition marking list rows that
 * hold bad images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using global::GTA.Collect.Model;
using global::GTA.Collect.Model.CollectBox;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.CaptureData.Bll;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.CaptureMapping;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 产品管理页面的工具按键（ProductsManage 各部分）调用、没有一部分写出的视图模型成员：检索产品（诊断）、
    /// 多语种定时间隔发布、延长有效期、图片识别、速卖通采集；交给 021 Product 与 037 的采集
    /// </summary>
    public partial class ProductsManageViewModel
    {
        /// <summary>
        /// 检索产品：重新诊断选中的线上产品的完整信息
        /// </summary>
        public void RetrieveProduct(AliProductItem[] items)
        {
            Retrieve(AliDiagnosisType.RetrieveProduct, "检索产品", items);
        }

        /// <summary>
        /// 检索产品属性：关键属性图片与通用属性
        /// </summary>
        public void RetrieveProductAttribute(AliProductItem[] items)
        {
            Retrieve(AliDiagnosisType.RetrieveProductAttribute, "检索产品属性", items);
        }

        /// <summary>
        /// 检索产品图片：全部颜色图片与款式属性
        /// </summary>
        public void RetrieveProductImages(AliProductItem[] items)
        {
            Retrieve(AliDiagnosisType.RetrieveProductImages, "检索产品图片", items);
        }

        /// <summary>
        /// Shared by the three retrieve commands: only items with an online ProductId are passed
        /// on, and when none remain the user is told and nothing is queued.
        /// </summary>
        private void Retrieve(AliDiagnosisType type, string title, AliProductItem[] items)
        {
            var online = (items ?? new AliProductItem[0]).Where(i => i.ProductId != null).ToArray();
            if (online.Length == 0)
            {
                MessageBoxHelper.ShowMessage("选中的产品都未发布到线上");
                return;
            }
            // The object array supplies the delegate's first two arguments in order; the GTATask
            // parameter is the task itself.
            TaskEngine.AddTask(new GTATask(string.Format("{0}{1}", CurrentShop, title), new Action<AliDiagnosisType, AliProductItem[], GTATask>(RetrieveTask), true, false, new object[] { type, online }));
        }

        private void RetrieveTask(AliDiagnosisType type, AliProductItem[] items, GTATask task)
        {
            // counts is read at indexes 0 to 5, one per outcome in the message, so
            // RetrieveProducts must return at least six entries.
            int[] counts = _productBLL.RetrieveProducts(type, items);
            task.Message = string.Format("检索完成，共{0}个产品：运费问题{1}，未通过{2}，不提醒{3}，通过{4}，操作频繁{5}，商品识别{6}",
                items.Length, counts[0], counts[1], counts[2], counts[3], counts[4], counts[5]);
        }

        /// <summary>
        /// 多语种定时发布（违禁词检查超时后的任务）：选中的本地产品从 time 起每隔 intervalTime 分钟依次发布
        /// </summary>
        public void MutiTimerIntervalPublish(int[] localIds, ProhibitedProcessModes mode, DateTime time, int intervalTime)
        {
            // IDs that no longer resolve to a local product are dropped without notice before
            // OfflinePublish is called.
            var products = (localIds ?? new int[0]).Select(id => _productBLL.GetLocalProductById(id)).Where(p => p != null).ToArray();
            _productBLL.OfflinePublish(products, mode, true, time, intervalTime, null);
        }

        /// <summary>
        /// 选中的线上产品延长有效期
        /// </summary>
        public void EnlargeProdcutRenewExpire()
        {
            // CheckIsSelected shows its own prompt when nothing is selected, so this just returns.
            if (!CheckIsSelected())
                return;
            long[] ids = GetSelectedItems().Where(i => i.ProductId != null).Select(i => i.ProductId.Value).ToArray();
            if (ids.Length == 0)
            {
                MessageBoxHelper.ShowMessage("选中的产品都未发布到线上");
                return;
            }
            TaskEngine.AddTask(new GTATask(string.Format("{0}延长产品有效期", CurrentShop), new Action<long[], GTATask>((productIds, task) =>
            {
                // count is how many products were renewed, reported against the number of IDs
                // sent.
                int count = _productBLL.RenewExpire(productIds);
                task.Message = string.Format("延长有效期完成：{0}个产品中{1}个已延长", productIds.Length, count);
            }), true, false, new object[] { ids }));
        }

        /// <summary>
        /// 图片识别：读出选中产品的全部图片（主图、营销图、SKU 图），本地图片须存在且能读成图片；
        /// 有不能识别的图片的产品，列表行记下这些图片；返回不能识别的图片数
        /// </summary>
        public int Imagerecognizes(AliProductItem[] items)
        {
            int failed = 0;
            foreach (var item in items ?? new AliProductItem[0])
            {
                // Items with no local product are skipped, and their row keeps its current
                // ErrorMessage.
                AliProduct product = _productBLL.GetLocalProductById(item.ID);
                if (product == null)
                    continue;
                // Distinct keeps a bad path once per product even if it is both a main and a SKU
                // image; the same path in two products is counted twice.
                var bad = product.ProductALLImage().Where(i => !IsRecognizableImage(i)).Distinct().ToArray();
                if (bad.Length > 0)
                {
                    // Only rows with bad images get ErrorMessage set.
                    item.ErrorMessage = "图片无法识别：" + string.Join("；", bad);
                    failed += bad.Length;
                }
            }
            if (failed > 0)
                MessageBoxHelper.ShowMessage(string.Format("有{0}张图片无法识别，请在失败原因中查看", failed));
            else
                MessageBoxHelper.ShowMessage("选中产品的图片都能识别");
            return failed;
        }

        /// <summary>
        /// 网络图片不读；本地图片（路径或 file 地址）须存在，且文件头为 JPEG、PNG、GIF 或 BMP
        /// </summary>
        private static bool IsRecognizableImage(string image)
        {
            // Blank entries and anything that is not an absolute file URI after CompletionUri,
            // such as a web address, count as recognizable, so only local files are opened.
            if (string.IsNullOrWhiteSpace(image))
                return true;
            Uri uri;
            if (!Uri.TryCreate(StringUtility.CompletionUri(image), UriKind.Absolute, out uri) || !uri.IsFile)
                return true;
            if (!File.Exists(uri.LocalPath))
                return false;
            // Reads up to four header bytes; fewer than two read means the file is too short for
            // any accepted signature.
            byte[] head = new byte[4];
            using (var stream = File.OpenRead(uri.LocalPath))
            {
                if (stream.Read(head, 0, head.Length) < 2)
                    return false;
            }
            return (head[0] == 0xFF && head[1] == 0xD8)
                || (head[0] == 0x89 && head[1] == 0x50 && head[2] == 0x4E && head[3] == 0x47)
                || (head[0] == 0x47 && head[1] == 0x49 && head[2] == 0x46)
                || (head[0] == 0x42 && head[1] == 0x4D);
        }

        /// <summary>
        /// 速卖通采集：采集各网址（商品页一个商品，列表页其中的全部商品；pages 为最后一个网址的列表页范围 [起, 止]），
        /// 在任务中转成本店铺的产品保存（价格换算与包装尺寸按采集设置）
        /// </summary>
        public void CatherSmt(string[] urls, int[] pages, GTATask task)
        {
            // Called with a null task, it queues itself and returns; the engine calls it again
            // with the task, and the rest runs inside that task.
            if (task == null)
            {
                TaskEngine.AddTask(new GTATask("速卖通采集", new Action<string[], int[], GTATask>(CatherSmt), true, true, new object[] { urls, pages }));
                return;
            }
            var productUrls = new List<string>();
            for (int i = 0; i < urls.Length; i++)
            {
                task.CheckIsPause();
                JSON.GTA.CaptureData.CaptureCountType countType;
                PlatFormType platFormType;
                var engine = CaptureBLL.GetEngine(urls[i], out countType, out platFormType);
                // Any URL whose engine does not report a product list is kept as a single product
                // page.
                if (countType != JSON.GTA.CaptureData.CaptureCountType.ProductList)
                {
                    productUrls.Add(urls[i]);
                    continue;
                }
                var listUrls = new List<string> { urls[i] };
                // Matches digits right after a slash and right before .html, e.g. the 3 in
                // ".../3.html".
                var pageNumber = new Regex(@"(?<=/)\d+(?=\.html)", RegexOptions.IgnoreCase);
                // Only the last URL uses the range, and only when pages has exactly two values and
                // the URL has a page number; e.g. pages [2, 4] turns ".../1.html" into pages 2, 3
                // and 4, dropping page 1. If pages[0] exceeds pages[1] that URL contributes
                // nothing.
                if (i == urls.Length - 1 && pages != null && pages.Length == 2 && pageNumber.IsMatch(urls[i]))
                {
                    listUrls.Clear();
                    for (int page = pages[0]; page <= pages[1]; page++)
                        listUrls.Add(pageNumber.Replace(urls[i], page.ToString()));
                }
                foreach (string listUrl in listUrls)
                    productUrls.AddRange(engine.CaptureList(listUrl));
            }

            // An unset setting leaves priceSet null; a stored value must be a SmtPriceSetEnum
            // name, otherwise Enum.Parse throws.
            SmtPriceSetEnum? priceSet = null;
            string stringPriceSet = SettingBLL.CreateInstance().GetSetting(SettingKeys.KeySumPriceConvertAliprice);
            if (!string.IsNullOrEmpty(stringPriceSet))
                priceSet = (SmtPriceSetEnum)Enum.Parse(typeof(SmtPriceSetEnum), stringPriceSet);
            int height = 0, width = 0, lenght = 0;
            double weight = 0;
            string value = SettingBLL.CreateInstance().GetSetting(SettingKeys.PackageInfo);
            // Package sizes and weight stay 0 when the setting is empty; the JSON values are read
            // by key name.
            if (!string.IsNullOrWhiteSpace(value))
            {
                var sets = JObject.Parse(value);
                height = sets.Value<int>("PackageHeight");
                width = sets.Value<int>("PackageWidth");
                lenght = sets.Value<int>("PackageLength");
                weight = sets.Value<double>("PackageWeight");
            }
            List<AliProductCategory> categories = new ProductCategoryDAL(CurrentShop).GetCategoryList();
            // URLs found both directly and on list pages are captured once; Total comes from this
            // deduplicated count, and PercentProgress counts processed URLs, so it reaches Total
            // at the end.
            var distinct = productUrls.Distinct().ToArray();
            int success = 0, failed = 0;
            var localIds = new List<int>();
            task.Total = (uint)distinct.Length;
            foreach (string url in distinct)
            {
                task.CheckIsPause();
                CaptureProduct product = null;
                try
                {
                    product = CaptureBLL.CaptureOne(url);
                }
                catch (Exception)
                {
                    // 采集不到的网址记为失败，接着采集下一个
                }
                // A failed capture (null product) and a failed conversion both count as failures;
                // ProductLocalId is read only after CaptureSmtConverte returns true.
                if (product != null && _productBLL.CaptureSmtConverte(product, priceSet, lenght, width, height, weight, categories))
                {
                    success++;
                    localIds.Add(product.ProductLocalId);
                }
                else
                {
                    failed++;
                }
                task.PercentProgress = (uint)(success + failed);
                task.Message = string.Format("正在保存采集的产品，成功{0}，失败{1}", success, failed);
            }
            task.Message = string.Format("速卖通采集完成，成功{0}，失败{1}，可在新增列表内查看！", success, failed);
            // Only successfully saved local IDs are reported, once all URLs are done.
            CaptureBLL.CreateInstance(CurrentShop).UploadImportRecord(localIds.ToArray());
        }
    }
}

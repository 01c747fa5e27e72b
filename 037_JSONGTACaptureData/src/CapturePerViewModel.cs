/*
 * Captures a single product URL for the single-link window and keeps the result in a public field.
 * Also opens the template editor when the import step calls back. CaptureOne throws for URLs that
 * no engine supports or that are not single-product URLs.
 */
using System.Collections.Generic;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.CaptureData.Bll;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// 单链接采集（CapturePerWindows）：采集一个商品网址，采集到的商品交给导入
    /// </summary>
    public class CapturePerViewModel : ProcessViewModelBase
    {
        public CapturePerViewModel(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 采集到的商品
        /// </summary>
        public CaptureProduct _captureProductData;

        /// <summary>
        /// 采集网址（在后台线程执行）；不支持的网址抛出 NotSupportedException
        /// </summary>
        public void CaptureMethod(string url)
        {
            // Cleared first, so if CaptureOne throws, the field no longer holds the previous URL's
            // product.
            _captureProductData = null;
            _captureProductData = CaptureBLL.CaptureOne(url.Trim());
        }

        public void DetailTemplatesCallBack(bool isAdd, List<DetailTemplateEntity> listExistTemplates = null, DetailTemplateEntity template = null)
        {
            // Shown modally; the signature matches CallBackDetailTemplates, so this method can be
            // passed to an import delegate.
            new Templates(isAdd, listExistTemplates, template).ShowDialog();
        }
    }
}

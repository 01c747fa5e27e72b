using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// The publish options the page's offline publish (ProductsManage.9 OfflineProductsPublish_Click)
    /// reads from the dialog and stamps on every selected product.
    /// </summary>
    public partial class ConfirmPublishProduct
    {
        /// <summary>
        /// 离线发布用：不显示窗口，只取其选项（处理方式为默认）
        /// </summary>
        public ConfirmPublishProduct()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 这批产品的发布时间安排
        /// </summary>
        public BatchTimeSpecData BatchTimeSpecData { get; set; }

        /// <summary>
        /// 详描也用翻译后的图片
        /// </summary>
        public bool DescAlsoWithTranslateImage { get; set; }

        /// <summary>
        /// 翻译后的图片加水印
        /// </summary>
        public bool TranslateImageWaterMark { get; set; }

        /// <summary>
        /// 离线发布时标题的模板（空为原标题）
        /// </summary>
        public string OfflinePublishTitleModel { get; set; }
    }
}

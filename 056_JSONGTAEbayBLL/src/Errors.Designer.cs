namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// 本程序集的文字资源（Errors.resx）
    /// </summary>
    public class Errors
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ebay.BLL.Errors", typeof(Errors).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }
        /// <summary>
        /// 不能选择全部商品
        /// </summary>
        public static string CannotSelectAllProducts
        {
            get { return ResourceManager.GetString("CannotSelectAllProducts", Culture); }
        }

        /// <summary>
        /// 没有选择任何商品
        /// </summary>
        public static string NotSelectAnyProducts
        {
            get { return ResourceManager.GetString("NotSelectAnyProducts", Culture); }
        }

        /// <summary>
        /// 运单号错误
        /// </summary>
        public static string TrackIDErrors
        {
            get { return ResourceManager.GetString("TrackIDErrors", Culture); }
        }

        /// <summary>
        /// 上传失败
        /// </summary>
        public static string UploadFailed
        {
            get { return ResourceManager.GetString("UploadFailed", Culture); }
        }

        /// <summary>
        /// 商品 {0} 正在销售中，不能重新刊登
        /// </summary>
        public static string ProductIsActive
        {
            get { return ResourceManager.GetString("ProductIsActive", Culture); }
        }

        /// <summary>
        /// 商品 {0} 已经结束，不能再结束
        /// </summary>
        public static string ProductNoEnd
        {
            get { return ResourceManager.GetString("ProductNoEnd", Culture); }
        }

        /// <summary>
        /// 请检查订单的状态：该订单现在不能进行此操作
        /// </summary>
        public static string CheckedOperationStatus
        {
            get { return ResourceManager.GetString("CheckedOperationStatus", Culture); }
        }

        /// <summary>
        /// 订单已拆分成多个包裹，不能再修改订单商品
        /// </summary>
        public static string PackageSpitNotEditOrderProduct
        {
            get { return ResourceManager.GetString("PackageSpitNotEditOrderProduct", Culture); }
        }
    }
}

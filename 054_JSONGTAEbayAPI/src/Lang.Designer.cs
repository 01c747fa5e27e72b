namespace JSON.GTA.Ebay.API
{
    /// <summary>
    /// 本程序集的文字资源（Lang.resx）
    /// </summary>
    public class Lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ebay.API.Lang", typeof(Lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }
        /// <summary>
        /// eBay 接口发生未知错误：
        /// </summary>
        public static string ApiUnknownExceptionMessage
        {
            get { return ResourceManager.GetString("ApiUnknownExceptionMessage", Culture); }
        }

        /// <summary>
        /// 会话 ID 不能为空
        /// </summary>
        public static string ClientIdNotNull
        {
            get { return ResourceManager.GetString("ClientIdNotNull", Culture); }
        }

        /// <summary>
        /// 上传物流信息失败
        /// </summary>
        public static string UploadPackageError
        {
            get { return ResourceManager.GetString("UploadPackageError", Culture); }
        }

        /// <summary>
        /// 上传物流信息成功
        /// </summary>
        public static string UploadPackageSuccess
        {
            get { return ResourceManager.GetString("UploadPackageSuccess", Culture); }
        }
    }
}

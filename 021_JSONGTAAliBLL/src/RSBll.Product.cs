namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 021 产品部分的文本（同一资源 RSBll.resx）
    /// </summary>
    public partial class RSBll
    {
        /// <summary>
        /// 正在载入图片：{0}%
        /// </summary>
        public static string LoadData
        {
            get { return ResourceManager.GetString("LoadData", Culture); }
        }

        /// <summary>
        /// 上传描述图片失败
        /// </summary>
        public static string UploadDescImageFail
        {
            get { return ResourceManager.GetString("UploadDescImageFail", Culture); }
        }

        /// <summary>
        /// 产品发布成功，但设置产品分组或尺码表失败
        /// </summary>
        public static string PublishProductSuccessButGroupFail
        {
            get { return ResourceManager.GetString("PublishProductSuccessButGroupFail", Culture); }
        }

        /// <summary>
        /// 关联营销模块失败
        /// </summary>
        public static string MarketingFailMessage
        {
            get { return ResourceManager.GetString("MarketingFailMessage", Culture); }
        }

        /// <summary>
        /// 产品发布失败
        /// </summary>
        public static string PublishProductFail
        {
            get { return ResourceManager.GetString("PublishProductFail", Culture); }
        }

        /// <summary>
        /// 上传自定义信息的进度：{0}/{1}，成功 {2}，失败 {3}，出错 {4}
        /// </summary>
        public static string UploadSelectByCustomProgress
        {
            get { return ResourceManager.GetString("UploadSelectByCustomProgress", Culture); }
        }

        /// <summary>
        /// 上传自定义信息完成：共 {0}，成功 {1}，失败 {2}，出错 {3}，失败的产品 {4}
        /// </summary>
        public static string UploadSelectByCustomComplete
        {
            get { return ResourceManager.GetString("UploadSelectByCustomComplete", Culture); }
        }

        /// <summary>
        /// 下载自定义信息的进度：{0}/{1}，成功 {2}，失败 {3}，出错 {4}
        /// </summary>
        public static string DownloadSelectByCustomProgress
        {
            get { return ResourceManager.GetString("DownloadSelectByCustomProgress", Culture); }
        }

        /// <summary>
        /// 下载自定义信息完成：共 {0}，成功 {1}，失败 {2}，出错 {3}
        /// </summary>
        public static string DownloadSelectByCustomComplete
        {
            get { return ResourceManager.GetString("DownloadSelectByCustomComplete", Culture); }
        }
    }
}

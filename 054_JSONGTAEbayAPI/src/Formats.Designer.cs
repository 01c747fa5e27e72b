namespace JSON.GTA.Ebay.API
{
    /// <summary>
    /// 本程序集的文字资源（Formats.resx）
    /// </summary>
    public class Formats
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ebay.API.Formats", typeof(Formats).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }
        /// <summary>
        /// 绑定店铺失败，请重新操作
        /// </summary>
        public static string BindingExecption
        {
            get { return ResourceManager.GetString("BindingExecption", Culture); }
        }

        /// <summary>
        /// 绑定店铺时登录失败
        /// </summary>
        public static string BindingLoginExecption
        {
            get { return ResourceManager.GetString("BindingLoginExecption", Culture); }
        }

        /// <summary>
        /// 获取会话 ID 失败
        /// </summary>
        public static string GetSessionIdExecption
        {
            get { return ResourceManager.GetString("GetSessionIdExecption", Culture); }
        }
    }
}

namespace JSON.GTA.DHGate.API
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.DHGate.API.Lang", typeof(Lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 服务器未返回数据，请稍后重试。
        /// </summary>
        public static string ApiUnknownExceptionMessage
        {
            get { return ResourceManager.GetString("ApiUnknownExceptionMessage", Culture); }
        }

        /// <summary>
        /// 无效的授权码
        /// </summary>
        public static string InvalidAuthorizationCode
        {
            get { return ResourceManager.GetString("InvalidAuthorizationCode", Culture); }
        }
    }
}

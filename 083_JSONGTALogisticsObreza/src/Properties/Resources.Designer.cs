namespace JSON.GTA.Logistics.Obreza.Properties
{
    /// <summary>
    /// 本程序集的字符串资源（Resources.resx）
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Obreza.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 出口易账号的令牌无效，是否重新设置？
        /// </summary>
        internal static string AccountInvalidRetry
        {
            get { return ResourceManager.GetString("AccountInvalidRetry", Culture); }
        }

        /// <summary>
        /// 联系人不能超过60个字符长度
        /// </summary>
        internal static string ContactLength
        {
            get { return ResourceManager.GetString("ContactLength", Culture); }
        }

        /// <summary>
        /// 设置中文报关名
        /// </summary>
        internal static string DeclareCnNameSetAsTitle
        {
            get { return ResourceManager.GetString("DeclareCnNameSetAsTitle", Culture); }
        }

        /// <summary>
        /// 设置英文报关名
        /// </summary>
        internal static string DeclareEnNameSetAsTitle
        {
            get { return ResourceManager.GetString("DeclareEnNameSetAsTitle", Culture); }
        }

        /// <summary>
        /// 申报单价：{0}
        /// </summary>
        internal static string DeclarePriceTitleFormat
        {
            get { return ResourceManager.GetString("DeclarePriceTitleFormat", Culture); }
        }

        /// <summary>
        /// 不能为空
        /// </summary>
        internal static string NotNull
        {
            get { return ResourceManager.GetString("NotNull", Culture); }
        }

        /// <summary>
        /// 收件人地址不能超过499个字符长度
        /// </summary>
        internal static string RecipientAddressBeyond
        {
            get { return ResourceManager.GetString("RecipientAddressBeyond", Culture); }
        }

        /// <summary>
        /// 替换为
        /// </summary>
        internal static string ReplaceTitle
        {
            get { return ResourceManager.GetString("ReplaceTitle", Culture); }
        }

        /// <summary>
        /// 客户编号不能为空
        /// </summary>
        internal static string UserCodeNotNull
        {
            get { return ResourceManager.GetString("UserCodeNotNull", Culture); }
        }

        /// <summary>
        /// 授权码不能为空
        /// </summary>
        internal static string UserTokenNotNull
        {
            get { return ResourceManager.GetString("UserTokenNotNull", Culture); }
        }
    }
}

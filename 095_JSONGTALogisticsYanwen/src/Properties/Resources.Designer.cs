namespace JSON.GTA.Logistics.Yanwen.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Yanwen.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 发货渠道不能为空
        /// </summary>
        internal static string ChannelNotNull
        {
            get { return ResourceManager.GetString("ChannelNotNull", Culture); }
        }

        /// <summary>
        /// 请输入中文申报品名
        /// </summary>
        internal static string InputDeclareNameCn
        {
            get { return ResourceManager.GetString("InputDeclareNameCn", Culture); }
        }

        /// <summary>
        /// 请输入英文申报品名
        /// </summary>
        internal static string InputDeclareNameEn
        {
            get { return ResourceManager.GetString("InputDeclareNameEn", Culture); }
        }

        /// <summary>
        /// 确定修改全部订单的申报币种？
        /// </summary>
        internal static string InputDeclaredCurrency
        {
            get { return ResourceManager.GetString("InputDeclaredCurrency", Culture); }
        }

        /// <summary>
        /// 请输入申报价值
        /// </summary>
        internal static string InputDeclaredValue
        {
            get { return ResourceManager.GetString("InputDeclaredValue", Culture); }
        }

        /// <summary>
        /// 请输入海关编码
        /// </summary>
        internal static string InputHsCode
        {
            get { return ResourceManager.GetString("InputHsCode", Culture); }
        }

        /// <summary>
        /// 请输入申报数量
        /// </summary>
        internal static string InputQuantity
        {
            get { return ResourceManager.GetString("InputQuantity", Culture); }
        }

        /// <summary>
        /// 请输入重量
        /// </summary>
        internal static string InputWeight
        {
            get { return ResourceManager.GetString("InputWeight", Culture); }
        }

        /// <summary>
        /// 用户ID不能为空
        /// </summary>
        internal static string UserIdNotNull
        {
            get { return ResourceManager.GetString("UserIdNotNull", Culture); }
        }

        /// <summary>
        /// 密码不能为空
        /// </summary>
        internal static string UserPasswordNotNull
        {
            get { return ResourceManager.GetString("UserPasswordNotNull", Culture); }
        }
    }
}

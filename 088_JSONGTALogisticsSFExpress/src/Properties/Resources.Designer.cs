namespace JSON.GTA.Logistics.SFExpress.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.SFExpress.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 地址不能超过100个字符长度
        /// </summary>
        internal static string AddressLength
        {
            get { return ResourceManager.GetString("AddressLength", Culture); }
        }

        /// <summary>
        /// 城市不能超过25个字符长度
        /// </summary>
        internal static string CityLength
        {
            get { return ResourceManager.GetString("CityLength", Culture); }
        }

        /// <summary>
        /// 确认要移除当前海关申报信息？
        /// </summary>
        internal static string ConfirmTheRemovalTheCurrentCustomsProducts
        {
            get { return ResourceManager.GetString("ConfirmTheRemovalTheCurrentCustomsProducts", Culture); }
        }

        /// <summary>
        /// 联系人不能超过60个字符长度
        /// </summary>
        internal static string ContactLength
        {
            get { return ResourceManager.GetString("ContactLength", Culture); }
        }

        /// <summary>
        /// 申报价格不能为空
        /// </summary>
        internal static string DeclaredValueNotNull
        {
            get { return ResourceManager.GetString("DeclaredValueNotNull", Culture); }
        }

        /// <summary>
        /// 手机号码不能超过20个字符长度
        /// </summary>
        internal static string MobileLength
        {
            get { return ResourceManager.GetString("MobileLength", Culture); }
        }

        /// <summary>
        /// {0}:开启
        /// </summary>
        internal static string NeedTitle
        {
            get { return ResourceManager.GetString("NeedTitle", Culture); }
        }

        /// <summary>
        /// 否
        /// </summary>
        internal static string No
        {
            get { return ResourceManager.GetString("No", Culture); }
        }

        /// <summary>
        /// {0}:关闭
        /// </summary>
        internal static string NoNeedTitle
        {
            get { return ResourceManager.GetString("NoNeedTitle", Culture); }
        }

        /// <summary>
        /// 不能为空
        /// </summary>
        internal static string NotNull
        {
            get { return ResourceManager.GetString("NotNull", Culture); }
        }

        /// <summary>
        /// 当前仅支持俄罗斯订单
        /// </summary>
        internal static string OnlyRussianOrdersSupport
        {
            get { return ResourceManager.GetString("OnlyRussianOrdersSupport", Culture); }
        }

        /// <summary>
        /// 邮编不能超过10个字符长度
        /// </summary>
        internal static string PostCodeLength
        {
            get { return ResourceManager.GetString("PostCodeLength", Culture); }
        }

        /// <summary>
        /// 产品列表中最少包含一个产品申报信息
        /// </summary>
        internal static string ProductContainsAtLeastOneCustoms
        {
            get { return ResourceManager.GetString("ProductContainsAtLeastOneCustoms", Culture); }
        }

        /// <summary>
        /// 州/省不能超过25个字符长度
        /// </summary>
        internal static string ProvinceLength
        {
            get { return ResourceManager.GetString("ProvinceLength", Culture); }
        }

        /// <summary>
        /// 备注不能超过30个字符长度
        /// </summary>
        internal static string RemarkLength
        {
            get { return ResourceManager.GetString("RemarkLength", Culture); }
        }

        /// <summary>
        /// 发件邮编不能为空
        /// </summary>
        internal static string SendPostCodeNotNull
        {
            get { return ResourceManager.GetString("SendPostCodeNotNull", Culture); }
        }

        /// <summary>
        /// 联系电话不能超过20个字符长度
        /// </summary>
        internal static string TelLength
        {
            get { return ResourceManager.GetString("TelLength", Culture); }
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

        /// <summary>
        /// 重量为空
        /// </summary>
        internal static string WeightNouNull
        {
            get { return ResourceManager.GetString("WeightNouNull", Culture); }
        }

        /// <summary>
        /// 是
        /// </summary>
        internal static string Yes
        {
            get { return ResourceManager.GetString("Yes", Culture); }
        }
    }
}

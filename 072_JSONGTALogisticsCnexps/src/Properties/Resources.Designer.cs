namespace JSON.GTA.Logistics.Cnexps.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Cnexps.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 追加
        /// </summary>
        internal static string AddTitle
        {
            get { return ResourceManager.GetString("AddTitle", Culture); }
        }

        /// <summary>
        /// 客户Id必须为数字
        /// </summary>
        internal static string ClientIdInvalid
        {
            get { return ResourceManager.GetString("ClientIdInvalid", Culture); }
        }

        /// <summary>
        /// 授权密钥不能为空
        /// </summary>
        internal static string ClientKeyNotNull
        {
            get { return ResourceManager.GetString("ClientKeyNotNull", Culture); }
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
        /// 申报件数：{0}
        /// </summary>
        internal static string DeclarePiecesTitleFormat
        {
            get { return ResourceManager.GetString("DeclarePiecesTitleFormat", Culture); }
        }

        /// <summary>
        /// 申报单价：{0}
        /// </summary>
        internal static string DeclarePriceTitleFormat
        {
            get { return ResourceManager.GetString("DeclarePriceTitleFormat", Culture); }
        }

        /// <summary>
        /// 除以
        /// </summary>
        internal static string DivideTitle
        {
            get { return ResourceManager.GetString("DivideTitle", Culture); }
        }

        /// <summary>
        /// 10*10标签(带报关)
        /// </summary>
        internal static string Label10x10
        {
            get { return ResourceManager.GetString("Label10x10", Culture); }
        }

        /// <summary>
        /// 10*10标签
        /// </summary>
        internal static string Label10x102
        {
            get { return ResourceManager.GetString("Label10x102", Culture); }
        }

        /// <summary>
        /// A4标签(带报关)
        /// </summary>
        internal static string LabelA4
        {
            get { return ResourceManager.GetString("LabelA4", Culture); }
        }

        /// <summary>
        /// A4标签
        /// </summary>
        internal static string LabelA42
        {
            get { return ResourceManager.GetString("LabelA42", Culture); }
        }

        /// <summary>
        /// 乘以
        /// </summary>
        internal static string MultiplyTitle
        {
            get { return ResourceManager.GetString("MultiplyTitle", Culture); }
        }

        /// <summary>
        /// 其它标签
        /// </summary>
        internal static string OtherLabel
        {
            get { return ResourceManager.GetString("OtherLabel", Culture); }
        }

        /// <summary>
        /// 替换为
        /// </summary>
        internal static string ReplaceTitle
        {
            get { return ResourceManager.GetString("ReplaceTitle", Culture); }
        }

        /// <summary>
        /// 提交失败
        /// </summary>
        internal static string SubmitFailed
        {
            get { return ResourceManager.GetString("SubmitFailed", Culture); }
        }

        /// <summary>
        /// 减去
        /// </summary>
        internal static string SubtractTitle
        {
            get { return ResourceManager.GetString("SubtractTitle", Culture); }
        }

        /// <summary>
        /// 设置申报重量(KG)
        /// </summary>
        internal static string WeightSetAsTitle
        {
            get { return ResourceManager.GetString("WeightSetAsTitle", Culture); }
        }
    }
}

namespace JSON.GTA.Logistics.Fenlanor.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Fenlanor.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 加
        /// </summary>
        internal static string Add
        {
            get { return ResourceManager.GetString("Add", Culture); }
        }

        /// <summary>
        /// 追加
        /// </summary>
        internal static string AddTitle
        {
            get { return ResourceManager.GetString("AddTitle", Culture); }
        }

        /// <summary>
        /// 批量处理
        /// </summary>
        internal static string DataBatchHandling
        {
            get { return ResourceManager.GetString("DataBatchHandling", Culture); }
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
        /// 除
        /// </summary>
        internal static string Divide
        {
            get { return ResourceManager.GetString("Divide", Culture); }
        }

        /// <summary>
        /// 除以
        /// </summary>
        internal static string DivideTitle
        {
            get { return ResourceManager.GetString("DivideTitle", Culture); }
        }

        /// <summary>
        /// 查找替换
        /// </summary>
        internal static string FindAndReplace
        {
            get { return ResourceManager.GetString("FindAndReplace", Culture); }
        }

        /// <summary>
        /// 必须大于0
        /// </summary>
        internal static string GreaterThanZero
        {
            get { return ResourceManager.GetString("GreaterThanZero", Culture); }
        }

        /// <summary>
        /// 乘
        /// </summary>
        internal static string Multiply
        {
            get { return ResourceManager.GetString("Multiply", Culture); }
        }

        /// <summary>
        /// 乘以
        /// </summary>
        internal static string MultiplyTitle
        {
            get { return ResourceManager.GetString("MultiplyTitle", Culture); }
        }

        /// <summary>
        /// 不能为空
        /// </summary>
        internal static string NotNull
        {
            get { return ResourceManager.GetString("NotNull", Culture); }
        }

        /// <summary>
        /// 移除当前订单
        /// </summary>
        internal static string RemoveCurrentItem
        {
            get { return ResourceManager.GetString("RemoveCurrentItem", Culture); }
        }

        /// <summary>
        /// 移除已提交
        /// </summary>
        internal static string RemoveSubmitted
        {
            get { return ResourceManager.GetString("RemoveSubmitted", Culture); }
        }

        /// <summary>
        /// 替换
        /// </summary>
        internal static string Replace
        {
            get { return ResourceManager.GetString("Replace", Culture); }
        }

        /// <summary>
        /// 替换为
        /// </summary>
        internal static string ReplaceTitle
        {
            get { return ResourceManager.GetString("ReplaceTitle", Culture); }
        }

        /// <summary>
        /// 全部重置
        /// </summary>
        internal static string ResetAllItems
        {
            get { return ResourceManager.GetString("ResetAllItems", Culture); }
        }

        /// <summary>
        /// 重置当前订单
        /// </summary>
        internal static string ResetCurrentItem
        {
            get { return ResourceManager.GetString("ResetCurrentItem", Culture); }
        }

        /// <summary>
        /// 报关中文品名填写偏好
        /// </summary>
        internal static string SetPreferenceForFilling
        {
            get { return ResourceManager.GetString("SetPreferenceForFilling", Culture); }
        }

        /// <summary>
        /// 全部提交
        /// </summary>
        internal static string SubmitAllItems
        {
            get { return ResourceManager.GetString("SubmitAllItems", Culture); }
        }

        /// <summary>
        /// 提交当前订单
        /// </summary>
        internal static string SubmitCurrentItem
        {
            get { return ResourceManager.GetString("SubmitCurrentItem", Culture); }
        }

        /// <summary>
        /// 减
        /// </summary>
        internal static string Subtract
        {
            get { return ResourceManager.GetString("Subtract", Culture); }
        }

        /// <summary>
        /// 减去
        /// </summary>
        internal static string SubtractTitle
        {
            get { return ResourceManager.GetString("SubtractTitle", Culture); }
        }

        /// <summary>
        /// 设置重量
        /// </summary>
        internal static string WeightSetAsTitle
        {
            get { return ResourceManager.GetString("WeightSetAsTitle", Culture); }
        }

        /// <summary>
        /// 提交到Fenlanor
        /// </summary>
        internal static string WindowTitle
        {
            get { return ResourceManager.GetString("WindowTitle", Culture); }
        }
    }
}

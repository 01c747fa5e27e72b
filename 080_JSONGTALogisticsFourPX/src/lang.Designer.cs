namespace JSON.GTA.Logistics.FourPX
{
    /// <summary>
    /// 本程序集的字符串资源（lang.resx）
    /// </summary>
    internal class lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.FourPX.lang", typeof(lang).Assembly);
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
        /// 全部提交失败，请检查错误信息后重新提交
        /// </summary>
        internal static string AllSumbitFailMessage
        {
            get { return ResourceManager.GetString("AllSumbitFailMessage", Culture); }
        }

        /// <summary>
        /// 确认要移除选中的订单？
        /// </summary>
        internal static string ConfirmRemoveMessage
        {
            get { return ResourceManager.GetString("ConfirmRemoveMessage", Culture); }
        }

        /// <summary>
        /// 确认要移除当前海关申报信息？
        /// </summary>
        internal static string ConfirmTheRemovalTheCurrentCustomsProducts
        {
            get { return ResourceManager.GetString("ConfirmTheRemovalTheCurrentCustomsProducts", Culture); }
        }

        /// <summary>
        /// 设置中文品名
        /// </summary>
        internal static string DeclareCnNameSetAsTitle
        {
            get { return ResourceManager.GetString("DeclareCnNameSetAsTitle", Culture); }
        }

        /// <summary>
        /// 设置英文品名
        /// </summary>
        internal static string DeclareNameSetAsTitle
        {
            get { return ResourceManager.GetString("DeclareNameSetAsTitle", Culture); }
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
        /// 设置配货信息
        /// </summary>
        internal static string DeclareRemarkSetAsTitle
        {
            get { return ResourceManager.GetString("DeclareRemarkSetAsTitle", Culture); }
        }

        /// <summary>
        /// 除以
        /// </summary>
        internal static string DivideTitle
        {
            get { return ResourceManager.GetString("DivideTitle", Culture); }
        }

        /// <summary>
        /// 设置海关编码
        /// </summary>
        internal static string HsCodeSetAsTitle
        {
            get { return ResourceManager.GetString("HsCodeSetAsTitle", Culture); }
        }

        /// <summary>
        /// 设置保险金额
        /// </summary>
        internal static string InsurValueSetAsTitle
        {
            get { return ResourceManager.GetString("InsurValueSetAsTitle", Culture); }
        }

        /// <summary>
        /// 乘以
        /// </summary>
        internal static string MultiplyTitle
        {
            get { return ResourceManager.GetString("MultiplyTitle", Culture); }
        }

        /// <summary>
        /// 需要
        /// </summary>
        internal static string NeedTitle
        {
            get { return ResourceManager.GetString("NeedTitle", Culture); }
        }

        /// <summary>
        /// 不需要
        /// </summary>
        internal static string NoNeedTitle
        {
            get { return ResourceManager.GetString("NoNeedTitle", Culture); }
        }

        /// <summary>
        /// 部分订单提交成功，是否移除已提交成功的订单？
        /// </summary>
        internal static string PartSubmitSuccessComfirmIsRemoveForSuccessed
        {
            get { return ResourceManager.GetString("PartSubmitSuccessComfirmIsRemoveForSuccessed", Culture); }
        }

        /// <summary>
        /// 产品列表中最少包含一个产品申报信息
        /// </summary>
        internal static string ProductContainsAtLeastOneCustoms
        {
            get { return ResourceManager.GetString("ProductContainsAtLeastOneCustoms", Culture); }
        }

        /// <summary>
        /// 替换为
        /// </summary>
        internal static string ReplaceTitle
        {
            get { return ResourceManager.GetString("ReplaceTitle", Culture); }
        }

        /// <summary>
        /// 已设为默认值
        /// </summary>
        internal static string SetDefaultMessage
        {
            get { return ResourceManager.GetString("SetDefaultMessage", Culture); }
        }

        /// <summary>
        /// 减去
        /// </summary>
        internal static string SubtractTitle
        {
            get { return ResourceManager.GetString("SubtractTitle", Culture); }
        }

        /// <summary>
        /// Token不能为空
        /// </summary>
        internal static string TokenNotNull
        {
            get { return ResourceManager.GetString("TokenNotNull", Culture); }
        }

        /// <summary>
        /// 发件人信息配置不正确：
        /// </summary>
        internal static string WarehouseOrderSenderInvalidIsConfig
        {
            get { return ResourceManager.GetString("WarehouseOrderSenderInvalidIsConfig", Culture); }
        }

        /// <summary>
        /// 设置重量(KG)
        /// </summary>
        internal static string WeightSetAsTitle
        {
            get { return ResourceManager.GetString("WeightSetAsTitle", Culture); }
        }
    }
}

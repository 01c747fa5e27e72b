namespace JSON.GTA.Logistics.Ralvivan
{
    /// <summary>
    /// 本程序集的字符串资源（Resources.resx）
    /// </summary>
    internal class lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Ralvivan.lang", typeof(lang).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 英文品名不能超过200个字符
        /// </summary>
        internal static string DeclareENameNoMoreThan200Characters
        {
            get { return ResourceManager.GetString("DeclareENameNoMoreThan200Characters", Culture); }
        }

        /// <summary>
        /// 英文品名不能为空
        /// </summary>
        internal static string DeclareENameNotNull
        {
            get { return ResourceManager.GetString("DeclareENameNotNull", Culture); }
        }

        /// <summary>
        /// 中文品名不能超过200个字符
        /// </summary>
        internal static string DeclareNameNoMoreThan200Characters
        {
            get { return ResourceManager.GetString("DeclareNameNoMoreThan200Characters", Culture); }
        }

        /// <summary>
        /// 配货信息不能超过256个字符
        /// </summary>
        internal static string DeclareNoteNoMoreThan256Characters
        {
            get { return ResourceManager.GetString("DeclareNoteNoMoreThan256Characters", Culture); }
        }

        /// <summary>
        /// 数量必须大于0且小于1000
        /// </summary>
        internal static string DeclarePiecesMustBeGreaterThan0AndLessThan1000
        {
            get { return ResourceManager.GetString("DeclarePiecesMustBeGreaterThan0AndLessThan1000", Culture); }
        }

        /// <summary>
        /// 申报单价必须大于0
        /// </summary>
        internal static string DeclareUnitPriceMustBeGreaterThan0
        {
            get { return ResourceManager.GetString("DeclareUnitPriceMustBeGreaterThan0", Culture); }
        }

        /// <summary>
        /// 发件人城市不能为空
        /// </summary>
        internal static string SenderCityNotNull
        {
            get { return ResourceManager.GetString("SenderCityNotNull", Culture); }
        }

        /// <summary>
        /// 发件人姓名不能为空
        /// </summary>
        internal static string SenderNameNotNull
        {
            get { return ResourceManager.GetString("SenderNameNotNull", Culture); }
        }

        /// <summary>
        /// 请先设置店铺的默认发件人
        /// </summary>
        internal static string SenderNotNull
        {
            get { return ResourceManager.GetString("SenderNotNull", Culture); }
        }

        /// <summary>
        /// 发件人电话不能为空
        /// </summary>
        internal static string SenderPhoneNotNull
        {
            get { return ResourceManager.GetString("SenderPhoneNotNull", Culture); }
        }

        /// <summary>
        /// 发件人省份不能为空
        /// </summary>
        internal static string SenderProvinceNotNull
        {
            get { return ResourceManager.GetString("SenderProvinceNotNull", Culture); }
        }

        /// <summary>
        /// 发件人地址不能为空
        /// </summary>
        internal static string SenderStreetNotNull
        {
            get { return ResourceManager.GetString("SenderStreetNotNull", Culture); }
        }
    }
}

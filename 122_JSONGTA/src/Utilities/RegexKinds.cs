namespace JSON.GTA.Utilities
{
    /// <summary>
    /// Names the kinds of pattern checks; no values are assigned explicitly, so each member's
    /// number follows its position and inserting a member in the middle renumbers the ones after
    /// it.
    /// </summary>
    public enum RegexKinds
    {
        /// <summary>
        /// 电子邮箱地址
        /// </summary>
        IsEmail,

        /// <summary>
        /// 尝试提取其中可能存在的电子邮箱地址
        /// </summary>
        HasEmail,

        /// <summary>
        /// 网址
        /// </summary>
        IsURL,

        /// <summary>
        /// 尝试提取其中可能存在的网址
        /// </summary>
        HasURL,

        /// <summary>
        /// 是否为含有HTML标记的内容
        /// </summary>
        HasHTML,

        /// <summary>
        /// 含有属性定义的内容
        /// </summary>
        HasAttrMarkup,

        /// <summary>
        /// 是否为英语
        /// </summary>
        IsEnglish,

        /// <summary>
        /// 是否为关键字（中文、英语等）
        /// </summary>
        IsKeyword,

        /// <summary>
        /// 是否为包含英文双引号字符的内容
        /// </summary>
        HasDou,

        /// <summary>
        /// 是否为中文
        /// </summary>
        IsChinese,

        /// <summary>
        /// 是否为非中文内容
        /// </summary>
        IsNotChinese,

        /// <summary>
        /// 是否为英文字母
        /// </summary>
        IsEnLetter,

        /// <summary>
        /// 是否为数字
        /// </summary>
        IsNumber,

        /// <summary>
        /// 是否为整数
        /// </summary>
        IsInt,

        /// <summary>
        /// 是否为浮点数
        /// </summary>
        IsFloat,

        /// <summary>
        /// 是否为内容
        /// </summary>
        IsContent,

        /// <summary>
        /// 是否为属性值
        /// </summary>
        IsAttrVal,

        /// <summary>
        /// 是否为模块内容
        /// </summary>
        IsModule,

        /// <summary>
        /// 网址（http 或 https）
        /// </summary>
        Uri,

        /// <summary>
        /// 网店的链接
        /// </summary>
        ShopUri,

        /// <summary>
        /// 带域名的链接
        /// </summary>
        HaveANameRegex,

        /// <summary>
        /// 运单号（字母、数字或连字符，5 到 40 个）
        /// </summary>
        WaybilledNumber,

        /// <summary>
        /// 菜鸟物流订单号（LP 开头），不是运单号
        /// </summary>
        StationNumber,

        /// <summary>
        /// 非菜鸟物流订单号的运单号
        /// </summary>
        Noline,

        /// <summary>
        /// 不含脚本字符的单个名称
        /// </summary>
        ScriptWithoutCharForSingle,

        /// <summary>
        /// 不含脚本字符的值
        /// </summary>
        ScriptWithoutCharForValue,

        /// <summary>
        /// 请求付款的留言（不能含中文）
        /// </summary>
        RequestPavment
    }
}

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// The names of values 2 and 3 are used as they stand; numeric values are fixed explicitly.
    /// </summary>
    public enum SelectImageType
    {
        /// <summary>
        /// 仅本地可选
        /// </summary>
        Local = 0,

        /// <summary>
        /// 仅在线可选
        /// </summary>
        Online = 1,

        OnlineBank = 2,

        OnlineBankNoPoroductImage = 3,

        // 同一来源的其它名称（126 Wish 采集导入的添加图片：本地图片、按关键字在线搜图）
        LocalImage = Local,
        KeyWordSearch = Online
    }
}

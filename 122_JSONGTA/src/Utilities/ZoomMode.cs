namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 单图操作时大小变化模式
    /// </summary>
    public enum ZoomMode
    {
        /// <summary>
        /// 以宽度缩放为标准
        /// </summary>
        Width,
        /// <summary>
        /// 以高度缩放为标准
        /// </summary>
        Height,
        /// <summary>
        /// 同步宽度和高度
        /// </summary>
        WidthAndHeight,
        /// <summary>
        /// 已最大值为宽度和高度方向的标准
        /// </summary>
        MaxValue,
        /// <summary>
        /// 通过比例变化
        /// </summary>
        Percent
    }
}

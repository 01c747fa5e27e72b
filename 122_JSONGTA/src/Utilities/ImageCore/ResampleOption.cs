namespace JSON.GTA.Utilities.ImageCore
{
    /// <summary>
    /// 重取样选项
    /// </summary>
    public enum ResampleOption
    {
        /// <summary>
        /// 默认为双三次插值
        /// </summary>
        Default = 0,
        /// <summary>
        /// 低速模式,会损失图像质量,但处理速度很快,可以看做仅仅采集样本
        /// </summary>
        Low = 1,
        /// <summary>
        /// 双线性插值
        /// </summary>
        Bilinear = 6,
        /// <summary>
        /// 双三次插值
        /// </summary>
        Bicubic = 7,
        /// <summary>
        /// 最近邻域插值
        /// </summary>
        NearestNeighbor = 5
    }
}

namespace JSON.GTA.Magento.BLL
{
    /// <summary>
    /// 进度信息的格式
    /// </summary>
    internal static class Formats
    {
        /// <summary>
        /// {0}: 已完成的百分比
        /// </summary>
        public static string UpdateLogistics
        {
            get { return "正在更新物流信息 {0:F0}%"; }
        }
    }
}

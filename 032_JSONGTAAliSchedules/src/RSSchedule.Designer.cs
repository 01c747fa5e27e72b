namespace JSON.GTA.Ali.Schedules
{
    /// <summary>
    /// 计划任务的文字（RSSchedule.resx）
    /// </summary>
    internal class RSSchedule
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ali.Schedules.RSSchedule", typeof(RSSchedule).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 速卖通产品定时上架
        /// </summary>
        internal static string OfflineProduct
        {
            get { return ResourceManager.GetString("OfflineProduct", Culture); }
        }
    }
}

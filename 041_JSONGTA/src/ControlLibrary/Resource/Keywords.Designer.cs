namespace JSON.GTA.ControlLibrary.Resource
{
    /// <summary>
    /// 时间范围等选项的显示文字（Keywords.resx）；DateTimeRangKind 的 Display 特性按名称读取
    /// </summary>
    public class Keywords
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.ControlLibrary.Resource.Keywords", typeof(Keywords).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 全部
        /// </summary>
        public static string All
        {
            get { return ResourceManager.GetString("All", Culture); }
        }

        /// <summary>
        /// 一天
        /// </summary>
        public static string DateTimeKindForADays
        {
            get { return ResourceManager.GetString("DateTimeKindForADays", Culture); }
        }

        /// <summary>
        /// 三天
        /// </summary>
        public static string DateTimeKindForThreeDays
        {
            get { return ResourceManager.GetString("DateTimeKindForThreeDays", Culture); }
        }

        /// <summary>
        /// 一周
        /// </summary>
        public static string DateTimeKindForAWeek
        {
            get { return ResourceManager.GetString("DateTimeKindForAWeek", Culture); }
        }

        /// <summary>
        /// 一个月
        /// </summary>
        public static string DateTimeKindForAMonths
        {
            get { return ResourceManager.GetString("DateTimeKindForAMonths", Culture); }
        }

        /// <summary>
        /// 自定义
        /// </summary>
        public static string Custom
        {
            get { return ResourceManager.GetString("Custom", Culture); }
        }
    }
}

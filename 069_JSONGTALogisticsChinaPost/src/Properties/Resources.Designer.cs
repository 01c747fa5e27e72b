namespace JSON.GTA.Logistics.ChinaPost.Properties
{
    /// <summary>
    /// 本程序集的字符串资源（Resources.resx）
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.ChinaPost.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 长度超出限制
        /// </summary>
        public static string OverLength
        {
            get { return ResourceManager.GetString("OverLength", Culture); }
        }

        /// <summary>
        /// 寄件人城市不能为空
        /// </summary>
        public static string SenderCityNotNull
        {
            get { return ResourceManager.GetString("SenderCityNotNull", Culture); }
        }

        /// <summary>
        /// 寄件人邮编不能为空
        /// </summary>
        public static string SenderPhoneNotNull
        {
            get { return ResourceManager.GetString("SenderPhoneNotNull", Culture); }
        }
    }
}

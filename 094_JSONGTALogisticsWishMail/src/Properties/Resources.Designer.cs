namespace JSON.GTA.Logistics.WishMail.Properties
{
    /// <summary>
    /// 本程序集的字符串资源（Resources.resx）
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.WishMail.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 发件人邮编不能为空
        /// </summary>
        internal static string SendPostCodeNotNull
        {
            get { return ResourceManager.GetString("SendPostCodeNotNull", Culture); }
        }
    }
}

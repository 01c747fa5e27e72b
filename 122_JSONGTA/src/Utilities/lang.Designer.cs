namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 本程序集的文字资源（lang.resx）
    /// </summary>
    internal class lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Utilities.lang", typeof(lang).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 找不到资源：类型 {0} 中没有名为 {1} 的资源
        /// </summary>
        internal static string ResourceNotFoundMessageFormat
        {
            get { return ResourceManager.GetString("ResourceNotFoundMessageFormat", Culture); }
        }
    }
}

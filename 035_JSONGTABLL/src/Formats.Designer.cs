namespace JSON.GTA.BLL
{
    /// <summary>
    /// 本程序集的文字资源（Formats.resx）
    /// </summary>
    internal class Formats
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.BLL.Formats", typeof(Formats).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 保存失败：{0}
        /// </summary>
        public static string SaveFail
        {
            get { return ResourceManager.GetString("SaveFail", Culture); }
        }
    }
}

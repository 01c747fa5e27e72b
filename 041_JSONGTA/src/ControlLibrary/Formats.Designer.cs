namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 带参数的提示文字（Formats.resx），用 string.Format 填入
    /// </summary>
    internal class Formats
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.ControlLibrary.Formats", typeof(Formats).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 打印预览 - {0}（店铺昵称）
        /// </summary>
        internal static string PrintPreviewTitle
        {
            get { return ResourceManager.GetString("PrintPreviewTitle", Culture); }
        }

        /// <summary>
        /// 打印模板文件“{0}”不存在
        /// </summary>
        internal static string ReportFileNotExist
        {
            get { return ResourceManager.GetString("ReportFileNotExist", Culture); }
        }
    }
}

/*
 * Strongly typed access to the text resources of the conversion and matching windows. Each
 * property looks up its key through one lazily created ResourceManager, using Culture.
 */
namespace JSON.GTA.Ali.DataConverters
{
    /// <summary>
    /// 转换与匹配窗口的文本（资源 lang.resx）
    /// </summary>
    public class lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first use and reused afterwards.
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ali.DataConverters.lang", typeof(lang).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// When left null, the lookups use the current UI culture.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 确定匹配属性吗？
        /// </summary>
        public static string ConfirmMappingProperty
        {
            // GetString returns null if the key is missing from the resources.
            get { return ResourceManager.GetString("ConfirmMappingProperty", Culture); }
        }

        /// <summary>
        /// 正在初始化数据...
        /// </summary>
        public static string InitializingDatas
        {
            get { return ResourceManager.GetString("InitializingDatas", Culture); }
        }

        /// <summary>
        /// 正在匹配属性...
        /// </summary>
        public static string MatchPropertyExecuting
        {
            get { return ResourceManager.GetString("MatchPropertyExecuting", Culture); }
        }
    }
}

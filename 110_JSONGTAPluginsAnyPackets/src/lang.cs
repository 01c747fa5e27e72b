/*
 * Gives typed access to the data-packet plugin's localized strings. Each property asks one shared
 * ResourceManager for its key, and because no culture is passed, the current UI culture picks the
 * text.
 */
namespace JSON.GTA.Plugins.AnyPackets {
    using System.Resources;

    /// <summary>
    /// 数据包插件的本地化字符串（lang.resx）
    /// </summary>
    internal class lang {

        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager {
            get {
                // Created on first use and then reused; GetString returns null for a key that no
                // culture provides.
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new ResourceManager("JSON.GTA.Plugins.AnyPackets.lang", typeof(lang).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ConfirmCancelImportMessage {
            get {
                return ResourceManager.GetString("ConfirmCancelImportMessage");
            }
        }

        internal static string EmptyColumnName {
            get {
                return ResourceManager.GetString("EmptyColumnName");
            }
        }
    }
}

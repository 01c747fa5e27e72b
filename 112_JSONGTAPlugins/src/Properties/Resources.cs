/*
 * Returns the translation plugin's per-service language lists from its Properties.Resources
 * resource set, sharing one ResourceManager that is created on first access.
 */
namespace JSON.GTA.Plugins.Translate.Properties {
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// 翻译插件的资源：各翻译服务支持的语言（代码与名称的 JSON 列表）
    /// </summary>
    internal class Resources {

        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new ResourceManager("JSON.GTA.Plugins.Translate.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string GoogleLanguage {
            get {
                // The invariant culture is passed, so the same neutral text comes back whatever
                // the UI language; the result is null if the key is absent.
                return ResourceManager.GetString("GoogleLanguage", CultureInfo.InvariantCulture);
            }
        }

        internal static string YouDao {
            get {
                return ResourceManager.GetString("YouDao", CultureInfo.InvariantCulture);
            }
        }
    }
}

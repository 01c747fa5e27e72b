/*
 * Fetches the translation plugin's localized error text from the RSTranslate resource set through
 * a ResourceManager built on first access.
 */
namespace JSON.GTA.Plugins.Translate {
    using System.Resources;

    /// <summary>
    /// 翻译插件的本地化字符串（RSTranslate.resx）
    /// </summary>
    internal class RSTranslate {

        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new ResourceManager("JSON.GTA.Plugins.Translate.RSTranslate", typeof(RSTranslate).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string TranslateProviderError {
            get {
                // No culture is given, so the current UI culture picks the text and falls back to
                // the neutral resources.
                return ResourceManager.GetString("TranslateProviderError");
            }
        }
    }
}

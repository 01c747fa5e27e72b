/*
 * Strongly typed access to the plugin framework's localized strings. ResourceManager is created on
 * first use for the embedded resource JSON.GTA.Plugins.RSPlugins, and each string property looks
 * up its key with the culture held in Culture. While Culture is null, the lookup uses the current
 * UI culture.
 */
namespace JSON.GTA.Plugins {
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// 插件框架的本地化字符串（RSPlugins.resx）
    /// </summary>
    internal class RSPlugins {

        /// <summary>
        /// Cached manager; it is null until ResourceManager is first read.
        /// </summary>
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        /// <summary>
        /// Created once and then reused. If the base name does not match the embedded resource,
        /// GetString throws MissingManifestResourceException.
        /// </summary>
        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new ResourceManager("JSON.GTA.Plugins.RSPlugins", typeof(RSPlugins).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Static and shared: setting it changes the language of every later lookup in this class,
        /// on any thread.
        /// </summary>
        internal static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each property returns null when its key is missing from every fallback culture.
        /// </summary>
        internal static string ConfirmDeleteTaskFormat {
            get {
                return ResourceManager.GetString("ConfirmDeleteTaskFormat", resourceCulture);
            }
        }

        internal static string DownloadAndInstall {
            get {
                return ResourceManager.GetString("DownloadAndInstall", resourceCulture);
            }
        }

        internal static string DownloadUpdate {
            get {
                return ResourceManager.GetString("DownloadUpdate", resourceCulture);
            }
        }

        internal static string DownloadedInstallPackage {
            get {
                return ResourceManager.GetString("DownloadedInstallPackage", resourceCulture);
            }
        }

        internal static string DownloadedUpdatePackage {
            get {
                return ResourceManager.GetString("DownloadedUpdatePackage", resourceCulture);
            }
        }

        internal static string GetingDetails {
            get {
                return ResourceManager.GetString("GetingDetails", resourceCulture);
            }
        }

        internal static string InstallFail {
            get {
                return ResourceManager.GetString("InstallFail", resourceCulture);
            }
        }

        internal static string InstallingPackage {
            get {
                return ResourceManager.GetString("InstallingPackage", resourceCulture);
            }
        }

        internal static string InstallingUpdatePackage {
            get {
                return ResourceManager.GetString("InstallingUpdatePackage", resourceCulture);
            }
        }

        internal static string NoSavePlugin {
            get {
                return ResourceManager.GetString("NoSavePlugin", resourceCulture);
            }
        }

        /// <summary>
        /// Edit shows this both when no task is selected and when the dialog's kind, name or time
        /// is invalid.
        /// </summary>
        internal static string NoSelectTaskMessage {
            get {
                return ResourceManager.GetString("NoSelectTaskMessage", resourceCulture);
            }
        }

        internal static string NoTranslateProvider {
            get {
                return ResourceManager.GetString("NoTranslateProvider", resourceCulture);
            }
        }

        internal static string ShopInteraction {
            get {
                return ResourceManager.GetString("ShopInteraction", resourceCulture);
            }
        }

        internal static string ShopInteractionResult {
            get {
                return ResourceManager.GetString("ShopInteractionResult", resourceCulture);
            }
        }

        internal static string ShopInteractionTitle {
            get {
                return ResourceManager.GetString("ShopInteractionTitle", resourceCulture);
            }
        }
    }
}

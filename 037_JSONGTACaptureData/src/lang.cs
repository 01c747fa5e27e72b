/*
 * Gives typed access to the localized capture strings through a ResourceManager that is created
 * lazily on first use.
 */
namespace JSON.GTA.CaptureData {
    using System.Resources;

    /// <summary>
    /// 采集的本地化字符串（lang.resx）
    /// </summary>
    internal class lang {

        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's name.
                    resourceMan = new ResourceManager("JSON.GTA.CaptureData.lang", typeof(lang).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string NotChooseProduct {
            get {
                // Looks the key up for the current UI culture; ResourceManager.GetString returns
                // null when the key is missing.
                return ResourceManager.GetString("NotChooseProduct");
            }
        }
    }
}

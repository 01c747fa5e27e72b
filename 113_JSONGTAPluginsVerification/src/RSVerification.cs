/*
 * Strongly typed access to the localized strings of the permission dialogs. Each property looks
 * its key up through one lazily created ResourceManager bound to the embedded resources named
 * after this class. The lookup uses Culture when set, or the current UI culture when Culture is
 * null.
 */
using System.Text;
using System.Globalization;
using System.Resources;

namespace JSON.GTA.Plugins.Verification {
    using System.ComponentModel;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class RSVerification {
        
        /// <summary>
        /// Created on first use of ResourceManager and reused for every lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Null by default; ResourceManager.GetString then uses the thread's current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal RSVerification() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Not locked; threads racing here may each build a manager, and the last
                // assignment is kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource: this namespace plus the
                    // class name.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JSON.GTA.Plugins.Verification.RSVerification", typeof(RSVerification).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // Setting this changes the culture for every property below.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   查找类似 购买 的本地化字符串。
        /// </summary>
        internal static string Buy {
            get {
                // GetString returns null when the key is absent from every culture searched.
                return ResourceManager.GetString("Buy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 如果要使用此功能，请先购买。 的本地化字符串。
        /// </summary>
        internal static string BuyFunc {
            get {
                return ResourceManager.GetString("BuyFunc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 如果要使用此功能，请选择购买或试用。 的本地化字符串。
        /// </summary>
        internal static string BuyOrTryFunc {
            get {
                return ResourceManager.GetString("BuyOrTryFunc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 取消 的本地化字符串。
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 无权限使用此功能 的本地化字符串。
        /// </summary>
        internal static string NoRight {
            get {
                return ResourceManager.GetString("NoRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 您的权限已过期，如果要继续使用此功能，请先购买。 的本地化字符串。
        /// </summary>
        internal static string PluginExpired {
            get {
                return ResourceManager.GetString("PluginExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 试用 的本地化字符串。
        /// </summary>
        internal static string Try {
            get {
                return ResourceManager.GetString("Try", resourceCulture);
            }
        }
    }
}

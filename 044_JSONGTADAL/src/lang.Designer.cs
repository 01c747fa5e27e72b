namespace JSON.GTA.DAL {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class lang {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal lang() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.DAL.lang", typeof(lang).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ShopDBMaintainTitle {
            get {
                return ResourceManager.GetString("ShopDBMaintainTitle", resourceCulture);
            }
        }

        internal static string StartCreateDatabase {
            get {
                return ResourceManager.GetString("StartCreateDatabase", resourceCulture);
            }
        }

        internal static string StartUpgradeDatabase {
            get {
                return ResourceManager.GetString("StartUpgradeDatabase", resourceCulture);
            }
        }

        internal static string UpgradeFailMessage {
            get {
                return ResourceManager.GetString("UpgradeFailMessage", resourceCulture);
            }
        }

        internal static string UserDBMaintainTitle {
            get {
                return ResourceManager.GetString("UserDBMaintainTitle", resourceCulture);
            }
        }
    }
}

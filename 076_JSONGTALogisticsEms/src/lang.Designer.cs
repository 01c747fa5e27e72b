namespace JSON.GTA.Logistics.Ems {
    using System;
    
    
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class lang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal lang() {
        }
        
        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Ems.lang", typeof(lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   针对使用此强类型资源类的所有资源查找
        ///   重写当前线程的 CurrentUICulture 属性。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   查找类似 添加 的本地化字符串。
        /// </summary>
        internal static string AddTitle {
            get {
                return ResourceManager.GetString("AddTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 客户卡号错误 - 只能由数字和 3 个点组成 (X.XX.XXX/XXXX) 的本地化字符串。
        /// </summary>
        internal static string ClientIdInvalid {
            get {
                return ResourceManager.GetString("ClientIdInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 客户 Key 不能为空 的本地化字符串。
        /// </summary>
        internal static string ClientKeyNotNull {
            get {
                return ResourceManager.GetString("ClientKeyNotNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 请确认您是否要清除当前报关品明细？ 的本地化字符串。
        /// </summary>
        internal static string ConfirmTheRemovalTheCurrentCustomsProducts {
            get {
                return ResourceManager.GetString("ConfirmTheRemovalTheCurrentCustomsProducts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似  报关品中文名称 设置为 的本地化字符串。
        /// </summary>
        internal static string DeclareCnNameSetAsTitle {
            get {
                return ResourceManager.GetString("DeclareCnNameSetAsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似  报关品英文名称 设置为 的本地化字符串。
        /// </summary>
        internal static string DeclareEnNameSetAsTitle {
            get {
                return ResourceManager.GetString("DeclareEnNameSetAsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似  报关件数 {Type} 的本地化字符串。
        /// </summary>
        internal static string DeclarePiecesTitleFormat {
            get {
                return ResourceManager.GetString("DeclarePiecesTitleFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似  报关总价 {Type} 的本地化字符串。
        /// </summary>
        internal static string DeclarePriceTitleFormat {
            get {
                return ResourceManager.GetString("DeclarePriceTitleFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 除 的本地化字符串。
        /// </summary>
        internal static string DivideTitle {
            get {
                return ResourceManager.GetString("DivideTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 乘 的本地化字符串。
        /// </summary>
        internal static string MultiplyTitle {
            get {
                return ResourceManager.GetString("MultiplyTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 每张订单中，至少包含一个报关品。 的本地化字符串。
        /// </summary>
        internal static string ProductContainsAtLeastOneCustoms {
            get {
                return ResourceManager.GetString("ProductContainsAtLeastOneCustoms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 替换 的本地化字符串。
        /// </summary>
        internal static string ReplaceTitle {
            get {
                return ResourceManager.GetString("ReplaceTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 减 的本地化字符串。
        /// </summary>
        internal static string SubtractTitle {
            get {
                return ResourceManager.GetString("SubtractTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似  报关重量 设置为 的本地化字符串。
        /// </summary>
        internal static string WeightSetAsTitle {
            get {
                return ResourceManager.GetString("WeightSetAsTitle", resourceCulture);
            }
        }
    }
}

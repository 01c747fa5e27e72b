namespace JSON.GTA.Logistics.Zalroria.Properties {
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
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Zalroria.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   使用此强类型资源类，为所有资源查找
        ///   返回当前线程的 CurrentUICulture 属性。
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
        ///   查找类似 添加英文品名当中的所有重音符变为英文字母之后添加 的本地化字符串。
        /// </summary>
        internal static string AddTitle {
            get {
                return ResourceManager.GetString("AddTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 报关时的英文品名与批次英文品名设置为英文品名 的本地化字符串。
        /// </summary>
        internal static string DeclareEnNameSetAsTitle {
            get {
                return ResourceManager.GetString("DeclareEnNameSetAsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 报关数量除以英文品名匹配的数量 的本地化字符串。
        /// </summary>
        internal static string DeclarePiecesTitleFormat {
            get {
                return ResourceManager.GetString("DeclarePiecesTitleFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 报关价格除以英文品名匹配的数量 的本地化字符串。
        /// </summary>
        internal static string DeclarePriceTitleFormat {
            get {
                return ResourceManager.GetString("DeclarePriceTitleFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 英文品名中级联 " / " 并且选取以中间文件 DeclareCnName 中的数据匹配数量 的本地化字符串。
        /// </summary>
        internal static string DivideTitle {
            get {
                return ResourceManager.GetString("DivideTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 Mr_MailTreasure 的本地化字符串。
        /// </summary>
        internal static string MrMailTreasureKEY {
            get {
                return ResourceManager.GetString("MrMailTreasureKEY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 英文品名中级联 " * " 并且选取以中间文件 DeclareCnName 中的数据匹配数量 的本地化字符串。
        /// </summary>
        internal static string MultiplyTitle {
            get {
                return ResourceManager.GetString("MultiplyTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 内容不能为空 的本地化字符串。
        /// </summary>
        internal static string NotNull {
            get {
                return ResourceManager.GetString("NotNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 替换英文品名当中的所有重音符变为英文字母 的本地化字符串。
        /// </summary>
        internal static string ReplaceTitle {
            get {
                return ResourceManager.GetString("ReplaceTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 发货城市邮编 的本地化字符串。
        /// </summary>
        internal static string SendPostCodeNotNull {
            get {
                return ResourceManager.GetString("SendPostCodeNotNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 英文品名中级联 " - " 并且选取以中间文件 DeclareCnName 中的数据匹配数量 的本地化字符串。
        /// </summary>
        internal static string SubtractTitle {
            get {
                return ResourceManager.GetString("SubtractTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 领尾会员账户 的本地化字符串。
        /// </summary>
        internal static string UserIdNotNull {
            get {
                return ResourceManager.GetString("UserIdNotNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 领尾会员 APIKEY 的本地化字符串。
        /// </summary>
        internal static string UserPasswordNotNull {
            get {
                return ResourceManager.GetString("UserPasswordNotNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 您暂时没有创建分仓订单的权限,请联系管理员(0-1) 的本地化字符串。
        /// </summary>
        internal static string WarehouseOrderSenderInvalidIsConfig {
            get {
                return ResourceManager.GetString("WarehouseOrderSenderInvalidIsConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 系统会根据描述推断英文品名中品名的重量（公斤），推断重量每行认为相同 的本地化字符串。
        /// </summary>
        internal static string WeightSetAsTitle {
            get {
                return ResourceManager.GetString("WeightSetAsTitle", resourceCulture);
            }
        }
    }
}
